/*
 * Shows a continue prompt with YES and NO. Up or down on the pad or stick toggles the choice, and
 * Start or A confirms it. Either choice adds the next screen to the game's components, then
 * removes and disposes this one, so the prompt acts once. YES counts a continue on the shared
 * GameObserver, starts a new match, lowers difficulty and opens character select. NO clears the
 * continue count and opens the game over screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BattleHighSB.Characters;
using Microsoft.Xna.Framework.Storage;
using BattleHighLibrary;
using BattleHighLibraryTwo;

namespace BattleHighSB.Menu
{
    public class BHContinue : DrawableGameComponent
    {
        private const string CONTINUE = "CONTINUE";
        private const string CONTINUE_YES = "YES";
        private const string CONTINUE_NO = "NO";
        
        private BHInput _input;
        private bool _choosingYes = true;
        private GameObserver _observer;
        /// <summary>
        /// Half of each string's measured size; Draw uses it as the origin, so each label is
        /// centred on its position, and all three positions sit on x = 640, the middle of the
        /// 1280-wide framebuffer.
        /// </summary>
        private Vector2 _yesMeasurement, _noMeasurement, _contMeasurement;
        /***
         * Framebuffer static 1280 x 720
         * ***/
        private readonly Vector2 _yesPosition = new Vector2(1280 / 2, 324);
        private readonly Vector2 _noPosition = new Vector2(1280 / 2, 324 + 72); //396
        private readonly Vector2 _contPosition = new Vector2(1280 / 2, 324 - 216); //108
        
        public BHContinue(Game game, GameObserver observer, BHInput input)
            : base(game)
        {
            _observer = observer;
            _input = input;
            _yesMeasurement = BHRoot.fontLarge.MeasureString(CONTINUE_YES) * 0.5f;
            _noMeasurement = BHRoot.fontLarge.MeasureString(CONTINUE_NO) * 0.5f;
            _contMeasurement = BHRoot.fontLarge.MeasureString(CONTINUE) * 0.5f;
        }
        public override void Update(GameTime gameTime)
        {
            // While the system guide overlay is open, input is neither read nor acted on.
            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }
            _input.Update(gameTime);

            // Confirmation is checked before the toggle, so a frame with both presses acts on the
            // option that was highlighted before that frame.
            if (_input.CheckGamePadPress(Buttons.Start) || _input.CheckGamePadPress(Buttons.A))
            {
                if (_choosingYes)
                    YesChosen();
                else
                    NoChosen();
            }
            // With only two options, up and down both just flip the choice.
            bool toggle = _input.CheckGamePadPress(Buttons.DPadDown) || _input.CheckGamePadPress(Buttons.DPadUp)
                || _input.CheckThumbStickPress(true, true, false, 0.5f) || _input.CheckThumbStickPress(true, true, true, -0.5f);
            if (toggle)
                _choosingYes = !_choosingYes;

            base.Update(gameTime);
        }

        private void NoChosen()
        {
            // Clearing the count here means a later continue prompt starts counting from zero.
            _observer.continuesUsed = 0;
            Game.Components.Add(new BHGameOver(Game, _input));
            Game.Components.Remove(this);
            Dispose();
        }
        private void YesChosen()
        {
            _observer.continuesUsed ++;
            _observer.NewMatch();
            // Subtracts 0.5 and caps the result at 0.5; for example, 1.2 becomes 0.5 and 0.8
            // becomes 0.3.
            GameObserver.difficulty = Math.Min(.50f, GameObserver.difficulty - 0.5f);
            Game.Components.Add(new BHCharSelect(Game, _observer.ModeType, true));
            // The component is removed before Dispose so the game stops updating and drawing it.
            Game.Components.Remove(this);
            Dispose();
        }
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            // Clears to dark red, then draws both menu backgrounds tinted dark gray behind the
            // text.
            Game.GraphicsDevice.Clear(Color.DarkRed);
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            sb.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW, Color.DarkGray);
            sb.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, Color.DarkGray);

            sb.DrawString(BHRoot.fontLarge, CONTINUE, _contPosition, Color.White, 0, _contMeasurement, 1.0f, SpriteEffects.None, 0);
            // The highlighted option is red and the other gray; the two colour choices are swapped
            // so exactly one is red.
            sb.DrawString(BHRoot.fontLarge, CONTINUE_YES, _yesPosition, _choosingYes ? Color.Red : Color.Gray, 0, _yesMeasurement, 1.0f, SpriteEffects.None, 0);
            sb.DrawString(BHRoot.fontLarge, CONTINUE_NO, _noPosition, _choosingYes ? Color.Gray : Color.Red, 0, _noMeasurement, 1.0f, SpriteEffects.None, 0);
            
            sb.End();
           
            base.Draw(gameTime);
        }
    }
}
