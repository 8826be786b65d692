/*
 * Shows an overlay that scrolls through a vertical stack of command-list images, opened over a
 * parent component that is re-enabled when the viewer leaves. It polls its own BHInput in Update,
 * so the input object advances there. Holding up or down scrolls with growing speed, Y jumps back
 * to the top, and B or Back closes it. Screen positions of the images are computed once into a
 * static array on first construction and shared by later viewers. Draw dims the whole window,
 * draws every image shifted up by the scroll offset, and adds text instructions on the right.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BattleHighSB.Characters;

namespace BattleHighSB.Menu
{
    public class BHCommandListViewer : DrawableGameComponent
    {
        private Rectangle drawRect = new Rectangle(280, 25, 720, 670);
        private Rectangle viewRect = new Rectangle(0, 3, 720, 670);
        private Vector2 viewVec = Vector2.Zero;

        BHInput input;
        GameComponent parent;

        /// <summary>
        /// Must be loaded before the first viewer is built: index 0 sets the shared x position, and
        /// its length must not exceed the eleven position slots.
        /// </summary>
        public static Texture2D[] CommandListTextures;
        static Vector2[] CommandListPositions;

        /// <summary>
        /// Scroll offset in pixels; setting it keeps viewRect.Y and viewVec.Y equal, and viewVec is
        /// what Draw subtracts from each image position.
        /// </summary>
        private int yPos {
            get { return viewRect.Y; }
            set { viewRect.Y = value; viewVec.Y = value; }
        }

        /// <summary>
        /// Pixels added per frame while a scroll direction is held; it grows by one each held frame
        /// and returns to zero on release.
        /// </summary>
        private int incAmount;

        public static int[] Y_POSITIONS;

        public BHCommandListViewer(Game game, GameComponent parent, BHInput input, int FighterIndex)
            : base(game)
        {
            this.input = input;
            this.parent = parent;

            if (CommandListPositions == null)
            {
                // Images are centred on the first image's width and stacked from 10 px below the
                // title-safe top with 25 px gaps; null entries are skipped and keep position zero.
                // Example: first heights 100 and 200 put the first three images at top+10, top+135
                // and top+360.
                CommandListPositions = new Vector2[11];

                float xPos = (BHRoot.RECT_TITLE_SAFE.Center.X - CommandListTextures[0].Width * 0.5f);
                // This local float is the running position inside the block; the yPos assigned
                // after the block is the scroll property.
                float yPos = BHRoot.RECT_TITLE_SAFE.Top + 10;

                for (int i = 0; i < CommandListTextures.Length; i++)
                {
                    if (CommandListTextures[i] != null)
                    {
                        CommandListPositions[i] = new Vector2(xPos, yPos);
                        yPos += 25 + CommandListTextures[i].Height;
                    }
                }
            }

            // Opens scrolled so that entry FighterIndex + 1 is drawn at screen y 35; FighterIndex
            // + 1 must index one of the eleven slots.
            yPos = (int)CommandListPositions[FighterIndex + 1].Y - 35;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // While the guide is showing, input is not polled, so presses meant for the message
            // box neither scroll nor close the viewer.
            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }

            input.Update(gameTime);

            if (input.IsGamePadButtonDown(Buttons.DPadDown) ||
                input.IsGamePadButtonDown(Buttons.LeftThumbstickDown))
            {
                // Clamped at the last slot's y less the first entry's start, which brings that
                // slot up to where the first entry began. Since incAmount starts at zero, the
                // first held frame does not move; four held frames move 0+1+2+3 = 6 px.
                yPos = Math.Min(yPos + incAmount, (int)CommandListPositions[CommandListPositions.Length - 1].Y - (BHRoot.RECT_TITLE_SAFE.Top + 10));
                incAmount++;
            }

            if (input.IsGamePadButtonDown(Buttons.DPadUp) ||
                input.IsGamePadButtonDown(Buttons.LeftThumbstickUp))
            {
                // Clamped at zero, the top of the list.
                yPos = Math.Max(yPos - incAmount, 0);
                incAmount++;
            }

            // Releasing any of the four directions resets the speed, so the next hold starts
            // slowly again.
            if (input.CheckGamePadRelease(Buttons.LeftThumbstickDown) ||
                input.CheckGamePadRelease(Buttons.LeftThumbstickUp) ||
                input.CheckGamePadRelease(Buttons.DPadDown) ||
                input.CheckGamePadRelease(Buttons.DPadUp))
            {
                incAmount = 0;
            }

            if (input.CheckGamePadPress(Buttons.B) || input.CheckGamePadPress(Buttons.Back))
            {
                // Removing itself and re-enabling parent hands control back; Dispose does the same
                // when the viewer is torn down another way.
                Game.Components.Remove(this);
                Enabled = false;
                parent.Enabled = true;
            }

            if (input.CheckGamePadPress(Buttons.Y))
            {
                yPos = 0;
            }

            base.Update(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            Game.Components.Remove(this);
            parent.Enabled = true;

            base.Dispose(disposing);
        }

        void DrawIntstructions(ref SpriteBatch sb)
        {
            sb.DrawString(BHRoot.fontMedium, "Slide:  Up, Down", new Vector2(1000, 150), Color.White);
            sb.DrawString(BHRoot.fontMedium, "Exit:  ", new Vector2(1000, 200), Color.White);
            // Button glyphs from ButtonFont are drawn at half scale, placed just after the
            // measured label width and 30 px above the label's y.
            sb.DrawString(BHRoot.ButtonFont, "jod", new Vector2(1000 + BHRoot.fontMedium.MeasureString("Exit:   ").X, 170), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);

            sb.DrawString(BHRoot.fontMedium, "See Basics:  ", new Vector2(1000, 250), Color.White);
            sb.DrawString(BHRoot.ButtonFont, "i", new Vector2(1000 + BHRoot.fontMedium.MeasureString("See Basics:  ").X, 220), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;

            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // NonPremultiplied blending uses the colour's alpha directly, so alpha 192 covers the
            // window at about 75 percent black.
            sb.Draw(BHRoot.pixel, BHRoot.RECT_GAME_WINDOW, new Color(0, 0, 0, 192));
            
            for (int i = 0; i < CommandListTextures.Length; i++)
            {
                if (CommandListTextures[i] != null)
                    sb.Draw(CommandListTextures[i], CommandListPositions[i] - viewVec, Color.White);
            }

            DrawIntstructions(ref sb);

            sb.End();

            base.Draw(gameTime);
        }

    }
}
