/*
 * Shows a credits screen that scrolls upward until the last line passes the top or the player
 * presses A or B. Either way it hands control back: it removes itself, re-adds the options menu it
 * was opened from, or creates a new main menu if there was none, and then disposes itself. The
 * credit lines and their half-sizes are static, so they load only on the first construction.
 * position holds the title's place, and each Draw lays the lines out below it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BattleHighSB.Characters;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;

namespace BattleHighSB.Menu
{
    public class BHCredits : DrawableGameComponent
    {
        /// <summary>
        /// Static, so the lines and their measured half-sizes are shared by every later credits
        /// screen.
        /// </summary>
        private static string[] CreditsList;
        private static Vector2[] Middle;
        private static SpriteFont font;
        private BHInput input;
        /// <summary>
        /// Tracks the title's top edge; Update moves it up and Draw measures every line from it.
        /// </summary>
        Vector2 position = new Vector2(640, 750);
        float speed = 1f;

        private BHOptionsMenu options;

        public BHCredits(Game game, BHOptionsMenu options)
            : base(game)
        {
            this.options = options;
            // The options menu is taken out of the component list while credits show and is added
            // back on exit.
            if (Game.Components.Contains(options))
                Game.Components.Remove(options);
            input = new BHInput(game, BHRoot.ControllingPlayer);
            if (CreditsList == null)
            {
                font = Game.Content.Load<SpriteFont>(@"Fonts\CreditsFont");
                CreditsList = Game.Content.Load<string[]>("Credits");
                Middle = new Vector2[CreditsList.Length];
                for (int i = 0; i < Middle.Length; i++)
                {
                    // Half of each line's measured size, used as the draw origin so each line is
                    // centred on position.X.
                    Middle[i] = font.MeasureString(CreditsList[i]) * 0.5f;
                }
            }
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // While the Guide is open, input is ignored and scrolling pauses.
            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }
            input.Update(gameTime);
            if (input.CheckGamePadPress(Buttons.A) || input.CheckGamePadPress(Buttons.B))
            {
                Game.Components.Remove(this);
                if (options != null)
                {
                    Game.Components.Add(options);
                }
                else
                {
                    BHMainMenu main = new BHMainMenu(Game);
                    Game.Components.Add(main);
                }
                Dispose();
                return;
            }
            // Reset each update, so the fast speed lasts only while a button is held.
            speed = 1f;
            foreach (var v in BHInput.DefaultInputDict.Keys)
            {
                switch (v)
                {
                    case Buttons.A:
                        break;
                    case Buttons.B:
                        break;
                    // Holding any mapped button other than A or B scrolls at 5 pixels per update
                    // instead of 1.
                    default:
                        if (input.IsGamePadButtonDown(v))
                            speed = 5f;
                        break;
                }
            }
            position.Y -= speed;
            base.Update(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            if (input != null)
                input.Dispose();
            // Clears the global sound-effect instance list as the screen goes away.
            BHSFXList.CleanSFXInstanceList(ref BHRoot.GlobalSFXList.SFXIntList);
 	        base.Dispose(disposing);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            Game.GraphicsDevice.Clear(Color.DarkRed);
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            sb.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW, Color.DarkGray);
            sb.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, Color.DarkGray);
            // position is advanced for each line while drawing, so its value is saved here and
            // restored at the end.
            float oldY = position.Y;
            sb.Draw(BHMainMenu.selections, position, BHMainMenu.ModesRects[9], Color.White, 0, new Vector2(BHMainMenu.selections.Width * 0.5f, 0), 1f, SpriteEffects.None, 0);
            position.Y += 100;
            for (int i = 0; i < CreditsList.Length; i++)
            {
                sb.DrawString(font, CreditsList[i], position, Color.White, 0, Middle[i], 1f, SpriteEffects.None, 0);
                position.Y += 40;
            }
            // After the loop, position.Y is the title's y plus 100 plus 40 per line. With 10
            // lines, the test passes once the title is above -600.
            if (position.Y < -100)
            {
                // The batch is ended here because the return skips the End call below.
                sb.End();
                Game.Components.Remove(this);
                if (options != null)
                {
                    Game.Components.Add(options);
                }
                else
                {
                    BHMainMenu main = new BHMainMenu(Game);
                    Game.Components.Add(main);
                }
                Dispose();
                return;
            }
            position.Y = oldY;
            sb.End();
            base.Draw(gameTime);
        }
    }
}
