/*
 * Shows the five arcade high scores, each row holding a name, a zero-padded score and a character
 * portrait. The rows slide in from the right one at a time, from the bottom row (index 4) up to
 * the top row (index 0). Row 0 uses a large, horizontally flipped portrait of the top character,
 * and the other rows use small portraits drawn at double size. The data comes from
 * BHSaveLoad.GameData, which is initialised first if no arcade characters are loaded. Pressing B
 * or Back plays a menu sound, adds a new main menu and removes and disposes this screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using BattleHighSB.Characters;
using BattleHighSB.Menu;

namespace BattleHighSB.Menu
{
    public class BHHonorRoll : DrawableGameComponent
    {
        /// <summary>
        /// This is the row that is sliding in now. It counts down from 4 to 0.
        /// </summary>
        int _currentWorkingIndex = 4;
        /// <summary>
        /// Starting at -0.5 delays the slide-in by half a second of game time. Setting it to
        /// negative infinity once row 0 lands keeps it below zero for good.
        /// </summary>
        double _elapsedCounter = -0.5;

        string[] _nameSets;
        string[] _scoreSets;
        Texture2D[] _characterPortraits = new Texture2D[5];

        Vector2[] namePositions;

        Vector2[] nameGoalPositions;

        Vector2[] scorePositions;

        Vector2[] scoreGoalPositions;

        Vector2[] portraitPositions;

        Vector2[] portraitGoalPositions;
        private float largeScale;

        public BHHonorRoll(Game game)
            :base(game)
        {
            if (BHSaveLoad.GameData.ArcadeCharacters == null)
                BHSaveLoad.InitArcadeData();

            // Every row starts at x = 1280 and slides left to its goal. The rows are spaced 100
            // pixels apart, from y = 120 to y = 520.
            namePositions = new Vector2[] {
                new Vector2(1280, 120f),
                new Vector2(1280, 220f),
                new Vector2(1280, 320f),
                new Vector2(1280, 420f),
                new Vector2(1280, 520f) };

            nameGoalPositions = new Vector2[] {
                new Vector2(80, 120f),
                new Vector2(80, 220f),
                new Vector2(80, 320f),
                new Vector2(80, 420f),
                new Vector2(80, 520f) };

            // Slot 0 is the large portrait, whose origin is its bottom-right corner, so this point
            // is where that corner lands. The goal x is 1390 instead of 1280 when
            // ArcadeTopCharacter is 5.
            portraitGoalPositions = new Vector2[]{
                new Vector2((BHSaveLoad.GameData.ArcadeTopCharacter == 5) ? 1390 : 1280, 720),
                new Vector2(850, 220f),
                new Vector2(850, 320f),
                new Vector2(850, 420f),
                new Vector2(850, 520f) };

            // The large portrait starts at x = 2400, further right than the other rows.
            portraitPositions = new Vector2[]{
                new Vector2(2400, 720),
                new Vector2(1280, 220f),
                new Vector2(1280, 320f),
                new Vector2(1280, 420f),
                new Vector2(1280, 520f) };

            scorePositions = new Vector2[] {
                new Vector2(1280, 120f),
                new Vector2(1280, 220f),
                new Vector2(1280, 320f),
                new Vector2(1280, 420f),
                new Vector2(1280, 520f) };

            scoreGoalPositions = new Vector2[] {
                new Vector2(515, 120f),
                new Vector2(515, 220f),
                new Vector2(515, 320f),
                new Vector2(515, 420f),
                new Vector2(515, 520f) };

            // LOAD ALL OF THE HIGH SCORES AND CHARACTER SETS!
            _scoreSets = new string[BHSaveLoad.GameData.ArcadeScores.Length];

            for (int i = 0; i < BHSaveLoad.GameData.ArcadeScores.Length; i++){
                // Each score is padded with leading zeros to 12 characters, so 4500 becomes
                // "000000004500".
                _scoreSets[i] = BHSaveLoad.GameData.ArcadeScores[i].ToString().PadLeft(12, '0');
                _characterPortraits[i] = game.Content.Load<Texture2D>("Interface\\SmallPortraits\\" +
                    BHSaveLoad.GameData.ArcadeCharacters[i] + "_SML");
            }

            // SET THE 'LARGE' SCALE
            largeScale = 700f / BHRoot.CharLargePortraits[BHSaveLoad.GameData.ArcadeTopCharacter].Height;

            _nameSets = BHSaveLoad.GameData.ArcadeNames;

            _input = new BHInput(game, BHRoot.ControllingPlayer);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// The main menu is added before this component removes itself, and then the input and this
        /// component are disposed.
        /// </summary>
        void ReturnToMenu()
        {
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList,
                BHRoot.GlobalSFXList.MenuSelect, (BHSaveLoad.GameData.SFXVol / 100f), -0.25f, 0f);

            // Put the component back
            BHMainMenu mm = new BHMainMenu(Game);
            Game.Components.Add(mm);

            Game.Components.Remove(this);
            _input.Dispose();
            Dispose(true);
        }
        BHInput _input;
        public override void Update(GameTime gameTime)
        {
            _input.Update(gameTime);

            if (_input.CheckGamePadPress(Buttons.B) || _input.CheckGamePadPress(Buttons.Back)){
                ReturnToMenu();
            }

            if (_input.CheckGamePadPress(Buttons.Y))
                System.Console.WriteLine("\"Y\" PRESSED");

            // Each frame a row moves a fraction t of its remaining distance, so it eases out. At
            // 60 frames per second t is about 0.05, which is 5% of the remaining distance per
            // frame.
            if (_elapsedCounter >= 0){
                float t = (float)gameTime.ElapsedGameTime.TotalSeconds * 3f;
                namePositions[_currentWorkingIndex] = Vector2.Lerp(namePositions[_currentWorkingIndex],
                    nameGoalPositions[_currentWorkingIndex], t);
                scorePositions[_currentWorkingIndex] = Vector2.Lerp(scorePositions[_currentWorkingIndex],
                    scoreGoalPositions[_currentWorkingIndex], t);
                portraitPositions[_currentWorkingIndex] = Vector2.Lerp(portraitPositions[_currentWorkingIndex],
                    portraitGoalPositions[_currentWorkingIndex], t);

                // Only the name's distance is checked. Once it is under 5 pixels, all three
                // elements snap to their goals and the row above becomes the working row.
                if (Vector2.Distance(namePositions[_currentWorkingIndex], nameGoalPositions[_currentWorkingIndex]) < 5f){
                    namePositions[_currentWorkingIndex] = nameGoalPositions[_currentWorkingIndex];
                    portraitPositions[_currentWorkingIndex] = portraitGoalPositions[_currentWorkingIndex];
                    scorePositions[_currentWorkingIndex] = scoreGoalPositions[_currentWorkingIndex];

                    _currentWorkingIndex--;
                    if (_currentWorkingIndex < 0)
                    {
                        // After row 0 finishes, the index is clamped to 0 and the counter is set
                        // to negative infinity. Adding finite time never lifts negative infinity
                        // above zero, so the animation block stops.
                        _currentWorkingIndex = 0;
                        _elapsedCounter = Double.NegativeInfinity;
                    }
                }     
            }

            _elapsedCounter += gameTime.ElapsedGameTime.TotalSeconds;

            base.Update(gameTime);
        }

        public void DrawInstructions(ref SpriteBatch sb)
        {
            sb.DrawString(BHRoot.fontMedium, "Exit:  ", new Vector2(525, 610), Color.White);

            // The string is drawn in the button font at half scale. It is placed after the
            // measured width of "Exit:   " and raised 30 pixels.
            sb.DrawString(BHRoot.ButtonFont, "jod", new Vector2(
                525 + BHRoot.fontMedium.MeasureString("Exit:   ").X, 610 - 30f), Color.White, 0f, Vector2.Zero, 0.5f,
                SpriteEffects.None, 0f);
                
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;

            Game.GraphicsDevice.Clear(Color.Black);

            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            sb.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW, Color.White);
            sb.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, Color.White);

            // ModesRects[10] selects the heading from the selections texture. Its origin is half
            // the full texture width, placed at x = 320.
            sb.Draw(BHMainMenu.selections, new Vector2(320, 50), BHMainMenu.ModesRects[10],
                Color.White, 0f, new Vector2(BHMainMenu.selections.Width*0.5f, 0), 1f, SpriteEffects.None, 0f);

            // Because the origin is the texture's bottom-right corner, portraitPositions[0] marks
            // where that corner is drawn.
            Vector2 largePortOriginPoint = new Vector2(BHRoot.CharLargePortraits[BHSaveLoad.GameData.ArcadeTopCharacter].Width,
                    BHRoot.CharLargePortraits[BHSaveLoad.GameData.ArcadeTopCharacter].Height);

            sb.Draw(BHRoot.CharLargePortraits[BHSaveLoad.GameData.ArcadeTopCharacter],
                portraitPositions[0], null, Color.White, 0f, largePortOriginPoint, largeScale, SpriteEffects.FlipHorizontally, 0f);
            sb.DrawString(BHScoreTallier.TallyFont, _scoreSets[0], scorePositions[0], Color.White);
            sb.DrawString(BHScoreTallier.TallyFont, _nameSets[0], namePositions[0], Color.White);

            // The rows in the loop are drawn between setting BHRoot.CustomeSamplerState and
            // restoring BHRoot.DefaultSamplerState.
            sb.GraphicsDevice.SamplerStates[0] = BHRoot.CustomeSamplerState;
            // This loop draws only rows 4 down to 1, because row 0 is drawn above with the large
            // portrait.
            for (int i = 4; i > 0; i--)
            {
                sb.Draw(_characterPortraits[i], portraitPositions[i], null,
                    Color.White, 0f, Vector2.Zero, Vector2.One * 2f, SpriteEffects.None, 0f);
                sb.DrawString(BHScoreTallier.TallyFont, _scoreSets[i], scorePositions[i], Color.White);
                sb.DrawString(BHScoreTallier.TallyFont, _nameSets[i], namePositions[i], Color.White);
            }
            sb.GraphicsDevice.SamplerStates[0] = BHRoot.DefaultSamplerState;

            DrawInstructions(ref sb);
            
            sb.End();

            base.Draw(gameTime);
        }
    }
}
