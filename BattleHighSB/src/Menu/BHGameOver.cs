/*
 * Shows a game-over screen. It plays the game-over sound once, fades the menu background toward
 * black and the caption in from transparent, and returns to a new main menu after 7.5 seconds or
 * when A, B, Start or Back is pressed. Input comes through the BHInput passed in, which this
 * screen disposes, along with cleaning the shared sound list, when it is disposed. Nothing updates
 * while the Guide overlay is visible, so the timer pauses too.
 */
using BattleHighSB.Characters;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
namespace BattleHighSB.Menu
{
    public class BHGameOver : DrawableGameComponent
    {
        private const string GAME_OVER_STR = "GAME OVER";

        private bool playedSFX = false;

        private Vector2 _gameOverPos = new Vector2(1280, 720) * 0.5f;
        private Vector2 _gameOverMeas;


        private Color _currentColor = Color.DarkGray;
        private Color _stringColor = new Color(1f, 1f, 1f, 0f);

        private BHTimer _timer;

        private BattleHighSB.Characters.BHInput _input;

        private SpriteBatch sb;

        public BHGameOver(Game game, BHInput input)
            : base(game)
        {
            _input = input;

            // Half the text size, used as the draw origin so the caption is centred on
            // _gameOverPos, the middle of a 1280x720 screen (640, 360).
            _gameOverMeas = BHRoot.fontLarge.MeasureString(GAME_OVER_STR) * 0.5f;


            _timer = new BHTimer(7.5f, new BHTimer.BHTimerEndFunction(ExitGameOver), true);

            sb = game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
        }

        private void ExitGameOver()
        {
            // Removes itself before adding the new main menu, then disposes. Disposing also
            // disposes the input and cleans the sound list.
            Game.Components.Remove(this);

            BHMainMenu _mm = new BHMainMenu(Game);

            Game.Components.Add(_mm);

            this.Dispose();
        }

        public override void Update(GameTime gameTime)
        {
            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }

   


            if (!playedSFX)
            {

                // The volume setting is divided by 100, so a setting of 80 plays at 0.8.
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Attacks["GAMEOVER"], (float)BHSaveLoad.GameData.SFXVol/100, 0, 0);
                playedSFX = true;
            }

            _input.Update(gameTime);

            if (_input.CheckGamePadPress(Buttons.A) || _input.CheckGamePadPress(Buttons.Start) || _input.CheckGamePadPress(Buttons.Back) || _input.CheckGamePadPress(Buttons.B))
            {
                // This runs before _timer.Update, so the update ends here and a timer expiry in the
                // same frame cannot call ExitGameOver a second time.
                ExitGameOver();
                return;
            }

            _timer.Update(gameTime);

            base.Update(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            if (_input != null) { _input.Dispose(); }

            BHSFXList.CleanSFXInstanceList(ref BHRoot.GlobalSFXList.SFXIntList);


            base.Dispose(disposing);
        }

        public override void Draw(GameTime gameTime)
        {
            Game.GraphicsDevice.Clear(Color.DarkRed);

            // These lerps run in Draw, so each drawn frame closes elapsed-seconds of the gap:
            // about 1.7% per frame at 60 fps, leaving roughly 5% of the gap after three seconds.
            _currentColor = Color.Lerp(_currentColor, Color.Black, (float)gameTime.ElapsedGameTime.TotalSeconds);

            _stringColor = Color.Lerp(_stringColor, Color.White, (float)gameTime.ElapsedGameTime.TotalSeconds);

            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            sb.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW, _currentColor);
            sb.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, _currentColor);

            sb.DrawString(BHRoot.fontLarge, GAME_OVER_STR, _gameOverPos, _stringColor, 0, _gameOverMeas, 1 ,SpriteEffects.None, 0);

            sb.End();

            base.Draw(gameTime);
        }
    }
}
