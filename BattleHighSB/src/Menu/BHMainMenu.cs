/*
 * A mode-select menu component that shows game modes on a rotating wheel. The constructor builds a
 * 16-row, one-column list in which each mode id appears twice. It sets the rotation step to
 * 360/rows degrees and starts on row 1. Update reads the controlling player's pad. Back raises the
 * static exiting flag, Y in trial mode opens the marketplace, and up/down move both the list and
 * the wheel's goal angle. A or Start calls MakeSelection, which adds the next component; on
 * success the menu removes and disposes itself. curAngle eases toward goalAngle every update. Draw
 * places each row by the sine and cosine of its angle, so rows facing away fade and shrink to
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using BattleHighSB.Characters;

namespace BattleHighSB.Menu
{
    public class BHMainMenu : DrawableGameComponent
    {
        public static Texture2D backgroundTexture, backgroundTextureInk, backgroundMask, gameTitle, selections, pressStart;
        /// <summary>
        /// Once set, Update only calls base.Update; nothing in this class clears the flag.
        /// </summary>
        public static Boolean exiting = false;

        private Vector2 instructionPos = new Vector2(121, 636), TITLE_ORIGIN;
        private String TITLE = "MODE SELECT";
        /// <summary>
        /// There are 12 strips of the selections texture, each 60 pixels tall, indexed by mode id.
        /// </summary>
        public static Rectangle[] ModesRects = new Rectangle[12];
        private Vector2 SelectionCenter = new Vector2(640, 472), ModeOrigins;
        private Color CenterColor = Color.White;
        private Vector2[] modePositions = new Vector2[6];

        private float curAngle, goalAngle, goalIncrement;

        private BHInput input;
        private Vector2 startPosition;

        private BHMenuList modeList;

        private int[] showChoice;

        public BHMainMenu(Game game) : base(game)
        {
            BHRoot.SubPlayer = BHRoot.ControllingPlayer;
            BHMatch.observer = null;

            input = new BHInput(game, BHRoot.ControllingPlayer);
            // Each row holds one mode id cast to BHModeType, and the eight ids repeat to fill 16
            // slots.
            modeList = new BHMenuList(new int[][]{new int[]{0},
                                                  new int[]{1},
                                                  new int[]{2},
                                                  new int[]{11},
                                                  new int[]{3},
                                                  new int[]{4},
                                                  new int[]{10},
                                                  new int[]{5},
                                                  new int[]{0},
                                                  new int[]{1},
                                                  new int[]{2},
                                                  new int[]{11},
                                                  new int[]{3},
                                                  new int[]{4},
                                                  new int[]{10},
                                                  new int[]{5}}, true);

            // With 16 rows the step is 22.5 degrees, about 0.3927 radians.
            goalIncrement = MathHelper.ToRadians(360f / modeList.Rows);
            modeList.CurrentRow = 1;
            // Row i is drawn at curAngle + step*i. With the goal at minus one step, row 1 settles
            // at angle 0, the front of the wheel.
            goalAngle -= goalIncrement * 1;

            // The static selections texture is read here, so it must be loaded before the menu is
            // constructed.
            for(int i = 0; i < ModesRects.Length; i++)
                ModesRects[i] = new Rectangle(0, i * 60, selections.Width, 60);

            ModeOrigins = new Vector2(selections.Width * .5f, 30);

            startPosition = new Vector2(base.Game.GraphicsDevice.PresentationParameters.BackBufferWidth, base.Game.GraphicsDevice.PresentationParameters.BackBufferHeight) * .5f;

 
            TITLE_ORIGIN = BHRoot.fontDebug.MeasureString(TITLE) * .5f;
            showChoice = new int[] { 10, 11, 0, 1, 2 };
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // While exiting or while the system guide is open, pad input is ignored.
            if (exiting || Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }
            input.Update(gameTime);

            //quit program
            if (input.CheckGamePadPress(Buttons.Back))
            {
                exiting = true;
                return;
            }
            else if (input.CheckGamePadPress(Buttons.Y) && Guide.IsTrialMode)
            {
                try
                {
                    Guide.ShowMarketplace(BHRoot.ControllingPlayer);
                }
                catch (Microsoft.Xna.Framework.GamerServices.GamerPrivilegeException ex)
                {
                    // Without purchase privilege, the sign-in message box is shown instead, and
                    // this frame ends after it.
                    Console.WriteLine(ex);
                    Guide.BeginShowMessageBox(BHRoot.ControllingPlayer, "Sign-In Required", "Please sign-in with an Xbox LIVE enabled account if you wish to purchase the full game.", new String[1] { "OK" }, 0, MessageBoxIcon.Warning, null, null);
                }
                base.Update(gameTime);
                return;
            }
            //down
            else if (input.CheckGamePadPress(Buttons.DPadDown) || input.CheckThumbStickPress(true, true, true, -.1f))
            {
                modeList.moveDown();
                // Lowering the goal by one step rotates the newly current row to angle 0.
                goalAngle -= goalIncrement;

                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol / 100f, .1f, 0f);
            }
            //up
            else if (input.CheckGamePadPress(Buttons.DPadUp) || input.CheckThumbStickPress(true, true, false, .1f))
            {
                modeList.moveUp();
                goalAngle += goalIncrement;
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol / 100f, -.1f, 0f);
            }
            //A
            if (input.CheckGamePadPress(Buttons.A) || input.CheckGamePadPress(Buttons.Start))
            {
                if (MakeSelection(modeList.CurrentChoice))
                {
                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, BHSaveLoad.GameData.SFXVol / 100f, 0f, 0f);
                    // The menu is removed only after MakeSelection has added its replacement and
                    // returned true.
                    base.Game.Components.Remove(this);
                    base.Dispose();
                }
            }

            // Each update closes 10% of the gap. A full step of 0.3927 leaves 0.3534 after one
            // update and about 0.137 after ten.
            curAngle = curAngle * .9f + ( .1f * goalAngle );

            base.Update(gameTime);
        }


        //Create the new component and remove the menu
        private Boolean MakeSelection(int choice)
        {
            BHModeType selectedMode = (BHModeType)choice;
            Console.WriteLine(selectedMode);
#region
            switch (selectedMode)
            {

                case BHModeType.Options:
                    BHOptionsMenu option = new BHOptionsMenu(base.Game);
                    base.Game.Components.Add(option);
                    return true;

                // In trial mode, Challenge, Journal, HonorRoll and Extracurriculars show the demo
                // reminder and return false, so the menu stays.
                case BHModeType.Challenge:
                    if (Guide.IsTrialMode)
                    {
                        RevealDemoReminder();
                        return false;
                    }

                    BHCharSelect cs = new BHCharSelect(base.Game, selectedMode, false);
                    base.Game.Components.Add(cs);

                    return true;
                case BHModeType.Journal:
                    if (Guide.IsTrialMode)
                    {
                        RevealDemoReminder();
                        return false;
                    }
                    BHJournal Journal = new BHJournal(base.Game);
                    base.Game.Components.Add(Journal);
                    return true;

                case BHModeType.HonorRoll:
                    if (Guide.IsTrialMode)
                    {
                        RevealDemoReminder();
                        return false;
                    }
                    BHHonorRoll Honorroll = new BHHonorRoll(base.Game);
                    base.Game.Components.Add(Honorroll);
                    return true;

                case BHModeType.Extracurriculars:
                    if (Guide.IsTrialMode)
                    {
                        RevealDemoReminder();
                        return false;
                    }
                    BHMiniGameSelect mgs = new BHMiniGameSelect(base.Game);
                    base.Game.Components.Add(mgs);
                    
                    return true;


                // Every other mode opens character select with that mode passed through.
                default:
                        cs = new BHCharSelect(base.Game, selectedMode, false);
                        base.Game.Components.Add(cs);
                        return true;

            }
#endregion
        }

        private void RevealDemoReminder()
        { 
            // The reminder texture is loaded only the first time it is needed.
            if (BHDemoReminder.DemoTexture == null)
                BHDemoReminder.DemoTexture = base.Game.Content.Load<Texture2D>("Interface\\DemoReminder");

            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Buzz, BHSaveLoad.GameData.SFXVol / 100f, 0f, 0f);
            // The reminder is centred on x 640 and given start y 0, end y 500 and a value of 10.
            new BHDemoReminder(base.Game, new Vector2(640f - BHDemoReminder.DemoTexture.Width / 2f, 0f), new Vector2(640f - BHDemoReminder.DemoTexture.Width / 2f, 500f), 10f);
        }

        protected override void Dispose(bool disposing)
        {
            // The input helper is disposed and the shared sound-effect instance list is cleaned
            // along with the component.
            input.Dispose();
            BHSFXList.CleanSFXInstanceList(ref BHRoot.GlobalSFXList.SFXIntList);


            base.Dispose(disposing);
        }

        private void DrawInstruction(ref SpriteBatch sb) {

            //text line
            sb.DrawString(BHRoot.fontMedium, "Select:  ", new Vector2(125, 610), Color.White);
            // The button glyph is drawn at half scale, 30 pixels above the label, starting after
            // the label's measured width.
            sb.DrawString(BHRoot.ButtonFont, "hof", new Vector2(125 + BHRoot.fontMedium.MeasureString("Select:   ").X, 580) , Color.White, 0f, Vector2.Zero, .5f, SpriteEffects.None, 0f);
            
            //text line
            sb.DrawString(BHRoot.fontMedium, "Exit:  ", new Vector2(425, 610), Color.White);
            sb.DrawString(BHRoot.ButtonFont, "d", new Vector2(425 + BHRoot.fontMedium.MeasureString("Exit:   ").X, 580), Color.White, 0f, Vector2.Zero, .5f, SpriteEffects.None, 0f);
            if (Guide.IsTrialMode)
            {
                //text line
                sb.DrawString(BHRoot.fontMedium, "Purchase Full Version:  ", new Vector2(600, 610), Color.White);
                sb.DrawString(BHRoot.ButtonFont, "i", new Vector2(600 + BHRoot.fontMedium.MeasureString("Purchase Full Version:  ").X, 580), Color.White, 0f, Vector2.Zero, .5f, SpriteEffects.None, 0f);
            }
        }

        /// <summary>
        /// As a byte, flicker wraps around. Adding 16 per journal-row draw cycles it through 0 to
        /// 240 every 16 draws.
        /// </summary>
        private byte flicker = 0;

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = base.Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            base.Game.GraphicsDevice.Clear(Color.DarkRed);
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            sb.Draw(backgroundTexture, BHRoot.RECT_GAME_WINDOW, Color.White);
            sb.Draw(backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, Color.White);
            sb.Draw(gameTitle, Vector2.Zero, null, Color.White);

            for (int i = 0; i < modeList.Rows; i++)
            {
                CenterColor = Color.White;
                // The vertical offset is sin(angle)*112, so a row at 90 degrees sits 112 pixels
                // below the centre.
                Vector2 curOffset = new Vector2(0, (float)Math.Sin(curAngle + goalIncrement * i) * 112);
                // Alpha is max(0, cos*4/3 - 1/3)*255. At 0 degrees this gives 255; at 22.5
                // degrees, about 229; at 67.5 degrees, about 45; from about 75.5 degrees onward,
                // 0.
                CenterColor.A = (byte)(Math.Max(0, (Math.Cos(curAngle + goalIncrement * i)) * (4.0 / 3.0) - (1.0 / 3.0)) * 255);
                if (modeList.CurrentRow != i)
                {
                    // Rows other than the current one are tinted dark red (128, 0, 32).
                    CenterColor.R = 128; CenterColor.B = 32; CenterColor.G = 0;
                }
                // When the journal has a new entry, its row pulses. A white current row pulses
                // grey on all channels, and a tinted row pulses red with blue at a quarter.
                if (BHJournal.newEntry && modeList.GetColRow(i, 0) == (int)BHModeType.Journal)
                {
                    flicker += 16;
                    if (CenterColor.R == CenterColor.G)
                    {
                        CenterColor.R = flicker;
                        CenterColor.G = flicker;
                        CenterColor.B = flicker;
                    }
                    else
                    {
                        CenterColor.R = flicker;
                        CenterColor.B = (byte)(flicker / 4);
                    }

                }
                // The scale is max(0, cos), so rows past 90 degrees shrink to zero size.
                float modeScale = (float)Math.Max(0, (Math.Cos(curAngle + goalIncrement*i)));
                // The row's mode id selects its 60-pixel strip, drawn centred on ModeOrigins.
                sb.Draw(selections, SelectionCenter + curOffset, ModesRects[modeList.GetColRow(i, 0)], CenterColor, 0f, ModeOrigins, modeScale, SpriteEffects.None, 0f);
            }

            DrawInstruction(ref sb);
            
            sb.End();
            
            base.Draw(gameTime);
        }

    }
}
