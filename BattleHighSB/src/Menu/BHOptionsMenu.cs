/*
 * Shows an options screen that reads and changes the shared BHSaveLoad.GameData settings
 * (difficulty, round time, music and sound volume) from gamepad input, and hands off to button
 * configuration, save, load, credits or the main menu. An Update that goes ahead reads input
 * through the BHInput this screen owns, moves the BHMenuList selection, then acts on the selected
 * row. SecondaryString holds the value text shown beside each row and must be rewritten whenever
 * GameData changes, which UpdateFromGameData does at construction and after a load. Draw renders
 * OptionsStrings and SecondaryString side by side. Leaving adds a new main menu, removes this
 * component and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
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
    public class BHOptionsMenu : DrawableGameComponent 
    {
        #region Declarations

        /// <summary>
        /// The index of each entry is the row number used by menuList, by the switch in Update and
        /// by SecondaryString, so reordering this array means renumbering those cases as well.
        /// </summary>
        string[] OptionsStrings = { "Difficulty", "Round Time", "Button Configuration", "Music Volume", "Sound Volume",
                                  "Save", "Load", "Reset", "Credits", "Exit" };
        /// <summary>
        /// Round time choices, stepped through by RoundTimeIndex. The last entry is infinity, and
        /// its float ToString text is what the value column shows for it.
        /// </summary>
        float[] RoundTimeValues = { 30, 60, 75, 99, float.PositiveInfinity };
        /// <summary>
        /// Value text drawn beside each row. Only entries 0, 1, 3 and 4 are ever written by this
        /// class; the rest stay empty.
        /// </summary>
        string[] SecondaryString = { "", "", "", "", "","","", "", "", "" };
        /// <summary>
        /// Key-repeat state for the volume rows. The sign is the direction of the last left or
        /// right press, and the size counts the Updates it has been held. Once it passes 30 (for
        /// example -31 after about thirty held frames), the volume steps by one on every Update
        /// until the direction is released.
        /// </summary>
        float holdDown;
        BattleHighSB.Characters.BHInput input;
        BHButtonConfigLayover buttonConfig;
        /// <summary>
        /// Static, so the selected round time index is shared by every instance and outlives this
        /// screen. It starts at 3, which selects 99 in RoundTimeValues.
        /// </summary>
        static int RoundTimeIndex = 3;
        /// <summary>
        /// Set when the credits screen opens so that the following Update refreshes input but acts
        /// on no press.
        /// </summary>
        bool justLeft = false;
        /// <summary>
        /// Ten rows of one column each, numbered 0 to 9 to match OptionsStrings.
        /// </summary>
        BHMenuList menuList = new BHMenuList(new int[][] { new int[] { 0 }, new int[] { 1 }, new int[] { 2 }, 
                                                                                 new int[] { 3 }, new int[] { 4 }, new int[] { 5 }, 
                                                                                 new int[] { 6 }, new int[] { 7 }, new int[] {8}, new int[] {9}
                                                                               }, true);

        #endregion
        
        public BHOptionsMenu(Game game)
            : base(game)
        {
            // Input is read for BHRoot.ControllingPlayer only.
            input = new BHInput(game, BHRoot.ControllingPlayer);
            // Fills the value column before the first Draw.
            UpdateFromGameData();
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // While the Guide overlay is shown, input is not read, so presses meant for the
            // overlay do not change options.
            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }

            // Input is updated before the justLeft check so the press state still moves forward on
            // a skipped frame.
            input.Update(gameTime);
            if (justLeft)
            {
                justLeft = false;
                return;
            }

            if (input.CheckGamePadPress(Buttons.DPadDown) || input.CheckThumbStickPress(true, true, true, -.5f))
            {
                menuList.moveDown();
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol / 100f, -.25f);
            }

            if (input.CheckGamePadPress(Buttons.DPadUp) || input.CheckThumbStickPress(true, true, false, .5f))
            {
                menuList.moveUp();
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol / 100f, .25f);
            }

            // Runs after the up or down move above, so it acts on the row selected in this same
            // frame.
            switch (menuList.CurrentChoice)
            {
                case 0:
                    if (checkLeftPress(input))
                    {
                        // Difficulty is kept between 1 and 8. For example, pressing left at 1
                        // gives 0, which Math.Max raises back to 1.
                        BHSaveLoad.GameData.Difficulty = Math.Max(1f, BHSaveLoad.GameData.Difficulty - 1);
                        SecondaryString[0] = BHSaveLoad.GameData.Difficulty.ToString();
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol / 100f, 0, -1);
                    }

                    if (checkRightPress(input))
                    {
                        BHSaveLoad.GameData.Difficulty = Math.Min(8f, BHSaveLoad.GameData.Difficulty + 1);
                        SecondaryString[0] = BHSaveLoad.GameData.Difficulty.ToString();
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol / 100f, 0, 1);
                    }

                    break;
                case 1:
                    if (checkLeftPress(input))
                    {
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol / 100f, 0, -1);
                        // The index is clamped to 0..4. Pressing right at 4 (infinity) leaves it
                        // at 4.
                        RoundTimeIndex = Math.Max(0, RoundTimeIndex - 1);
                        SecondaryString[1] = RoundTimeValues[RoundTimeIndex].ToString();
                        // GameData stores the seconds value rather than the index, so
                        // UpdateFromGameData has to look the index up again.
                        BHSaveLoad.GameData.RoundTimer = RoundTimeValues[RoundTimeIndex];
                    }

                    if (checkRightPress(input))
                    {
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol / 100f, 0, 1);
                        RoundTimeIndex = Math.Min(RoundTimeValues.Length - 1, RoundTimeIndex + 1);
                        SecondaryString[1] = RoundTimeValues[RoundTimeIndex].ToString();
                        BHSaveLoad.GameData.RoundTimer = RoundTimeValues[RoundTimeIndex];
                    }
                    break;

                case 2:
                    if(input.CheckGamePadPress(Buttons.A) || input.CheckGamePadPress(Buttons.Start))
                    {
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, BHSaveLoad.GameData.SFXVol / 100f);

                        // Disabling this component stops its Update from handling the same presses
                        // as the overlay. The overlay gets this screen and the shared input.
                        this.Enabled = false;

                        // The overlay is created once and reused when the row is chosen again. The
                        // Contains check keeps it from being added to Components twice.
                        if (buttonConfig == null) buttonConfig = new BHButtonConfigLayover(Game, this, input);
                        buttonConfig.Enabled = true;

                        if(!Game.Components.Contains(buttonConfig)) Game.Components.Add(buttonConfig);
                    }
                    break;

                case 3: case 4:
                    if (checkLeftPress(input))
                    {
                        // Arms left key-repeat for the hold logic below.
                        holdDown = -1;
                        int vol;
                        if (menuList.CurrentChoice == 3)
                        {
                            // Volumes are whole numbers from 0 to 100. The click plays at the
                            // volume being edited, so each step can be heard at its new level.
                            BHSaveLoad.GameData.BGMVol = Math.Max(BHSaveLoad.GameData.BGMVol - 1, 0);
                            vol = BHSaveLoad.GameData.BGMVol;
                            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.BGMVol / 100f);
                        }
                        else
                        {
                            BHSaveLoad.GameData.SFXVol = Math.Max(BHSaveLoad.GameData.SFXVol - 1, 0);
                            vol = BHSaveLoad.GameData.SFXVol;
                            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol / 100f);
                        }
                        SecondaryString[menuList.CurrentChoice] = vol.ToString();
                    }

                    if (checkRightPress(input))
                    {
                        // Arms right key-repeat for the hold logic below.
                        holdDown = 1;
                        int vol;
                        if (menuList.CurrentChoice == 3)
                        {
                            BHSaveLoad.GameData.BGMVol = Math.Min(BHSaveLoad.GameData.BGMVol + 1, 100);
                            vol = BHSaveLoad.GameData.BGMVol;
                            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.BGMVol / 100f);
                        }
                        else
                        {
                            BHSaveLoad.GameData.SFXVol = Math.Min(BHSaveLoad.GameData.SFXVol + 1, 100);
                            vol = BHSaveLoad.GameData.SFXVol;
                            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol / 100f);
                        }

                        SecondaryString[menuList.CurrentChoice] = vol.ToString();
                    }

                    // This runs in the same Update as the first press, so a held direction counts
                    // up from there. Within the same frame, -1 becomes -2.
                    if(holdDown < 0)
                    {
                        if (input.IsGamePadButtonDown(Buttons.LeftThumbstickLeft) || input.IsGamePadButtonDown(Buttons.DPadLeft))
                        {
                            holdDown--;
                            if (holdDown < -30) 
                            {
                                int vol;
                                if (menuList.CurrentChoice == 3) 
                                {
                                    BHSaveLoad.GameData.BGMVol = Math.Max(BHSaveLoad.GameData.BGMVol - 1, 0);
                                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.BGMVol / 100f);
                                    vol = BHSaveLoad.GameData.BGMVol;
                                }
                                else
                                {
                                    BHSaveLoad.GameData.SFXVol = Math.Max(BHSaveLoad.GameData.SFXVol - 1, 0);
                                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol / 100f);
                                    vol = BHSaveLoad.GameData.SFXVol;
                                }
                                SecondaryString[menuList.CurrentChoice] = vol.ToString(); 
                            } 
                        }
                        else
                        {
                            // Releasing the direction sets holdDown to 0, which disarms repeat
                            // until the next fresh press.
                            holdDown = 0;
                        }
                    }
                    
                    else if(holdDown > 0)
                    {
                        if (input.IsGamePadButtonDown(Buttons.LeftThumbstickRight) || input.IsGamePadButtonDown(Buttons.DPadRight))
                        {
                            holdDown++;
                            if (holdDown > 30)
                            {
                                int vol;
                                if (menuList.CurrentChoice == 3)
                                {
                                    BHSaveLoad.GameData.BGMVol = Math.Min(BHSaveLoad.GameData.BGMVol + 1, 100);
                                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.BGMVol / 100f);
                                    vol = BHSaveLoad.GameData.BGMVol;
                                }

                                else
                                {
                                    BHSaveLoad.GameData.SFXVol = Math.Min(BHSaveLoad.GameData.SFXVol + 1, 100);
                                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol / 100f);
                                    vol = BHSaveLoad.GameData.SFXVol;
                                }

                                SecondaryString[menuList.CurrentChoice] = vol.ToString();
                            }
                        }

                        else
                        {
                            // Releasing the direction sets holdDown to 0, which disarms repeat
                            // until the next fresh press.
                            holdDown = 0;
                        }   
                    }

                    break;

                case 5:
                    if(input.CheckGamePadPress(Buttons.A) || input.CheckGamePadPress(Buttons.Start))
                    {
                        // The shared save object is created lazily on first use. Save and Load
                        // differ only in the arguments passed to RequestDevice and in their sound.
                        if (BHRoot.GlobalSaveLoad == null) BHRoot.GlobalSaveLoad = new BHSaveLoad();
                        BHRoot.GlobalSaveLoad.RequestDevice(true, true);
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, BHSaveLoad.GameData.SFXVol / 100f, .5f,1f);
                    }

                    break;

                case 6:
                    if(input.CheckGamePadPress(Buttons.A) || input.CheckGamePadPress(Buttons.Start))
                    {
                        if (BHRoot.GlobalSaveLoad == null) BHRoot.GlobalSaveLoad = new BHSaveLoad();
                        // The callback is attached before the request, whose worker thread may
                        // finish first. When loading completes, it refreshes the displayed values
                        // and the round time index from the loaded GameData.
                        BHRoot.GlobalSaveLoad.LoadFinishAction = this.UpdateFromGameData;
                        BHRoot.GlobalSaveLoad.RequestDevice(false);
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, BHSaveLoad.GameData.SFXVol / 100f, -.5f,1f);
                    }

                    break;
                case 7:
                    if (input.CheckGamePadPress(Buttons.A) || input.CheckGamePadPress(Buttons.Start))
                    {
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, BHSaveLoad.GameData.SFXVol / 100f, 0, 1f);
                        // Reset restores index 3 (99 seconds), difficulty 4 and both volumes at
                        // 50, then rewrites the matching value text. Button configuration is left
                        // untouched.
                        RoundTimeIndex = 3;
                        BHSaveLoad.GameData.RoundTimer = RoundTimeValues[RoundTimeIndex];
                        BHSaveLoad.GameData.Difficulty = 4;
                        BHSaveLoad.GameData.SFXVol = 50;
                        BHSaveLoad.GameData.BGMVol = 50;
                        SecondaryString[0] = BHSaveLoad.GameData.Difficulty.ToString();
                        SecondaryString[1] = BHSaveLoad.GameData.RoundTimer.ToString();
                        SecondaryString[3] = BHSaveLoad.GameData.BGMVol.ToString();
                        SecondaryString[4] = BHSaveLoad.GameData.SFXVol.ToString();                                                                        
                    }
                    break;
                // Case order does not matter here, since each row number is matched exactly.
                case 9:
                    if (input.CheckGamePadPress(Buttons.A) || input.CheckGamePadPress(Buttons.Start))
                    {
                        ReturnToMenu();
                    }
                    break;
                case 8:
                    if (input.CheckGamePadPress(Buttons.A) || input.CheckGamePadPress(Buttons.Start))
                    {
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, BHSaveLoad.GameData.SFXVol / 100f, -0.15f,0);
                        // The credits screen receives this menu. justLeft makes the next Update
                        // ignore the press state.
                        BHCredits credits = new BHCredits(Game, this);
                        Game.Components.Add(credits);
                        justLeft = true;
                    }
                    break;
            }

            // B or Back leaves from any row. It is checked after the row handling in the same
            // Update.
            if (input.CheckGamePadPress(Buttons.B) || input.CheckGamePadPress(Buttons.Back))
            {
                ReturnToMenu();
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the control hints along the bottom. The Select hint appears for rows that act on A
        /// or Start, and the Adjust hint for rows changed with left and right. The Exit hint is
        /// always drawn.
        /// </summary>
        private void DrawInstruction(ref SpriteBatch sb)
        {
                switch (this.menuList.CurrentChoice)
                {
                    case 2:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                        sb.DrawString(BHRoot.fontMedium, "Select:  ", new Vector2(125, 610), Color.White);
                        // The button glyph is drawn in ButtonFont at half scale. Its x position is
                        // the measured width of the label plus an extra space, so it sits just
                        // after the text. It starts at y 580 instead of 610 to line up with the
                        // label.
                        sb.DrawString(BHRoot.ButtonFont, "hof", new Vector2(125 + BHRoot.fontMedium.MeasureString("Select:   ").X, 580), Color.White, 0, Vector2.Zero,0.5f, SpriteEffects.None,0);
                        break;

                    case 0:
                    case 1:
                    case 3:
                    case 4:
                        sb.DrawString(BHRoot.fontMedium, "Adjust:  Left, Right", new Vector2(125, 610), Color.White);
                        break;
                } 
            
            sb.DrawString(BHRoot.fontMedium, "Exit:  ", new Vector2(425, 610), Color.White);
            sb.DrawString(BHRoot.ButtonFont, "jod", new Vector2(425 + BHRoot.fontMedium.MeasureString("Exit:   ").X, 580), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
        }

        /// <summary>
        /// True only on a new D-pad left press or a thumbstick press past -0.5. A held direction is
        /// handled by the holdDown logic in Update.
        /// </summary>
        public static bool checkLeftPress(BHInput input)
        {
            return input.CheckGamePadPress(Buttons.DPadLeft) || input.CheckThumbStickPress(true, false, true, -.5f);
        }

        /// <summary>
        /// True only on a new D-pad right press or a thumbstick press past 0.5. It mirrors
        /// checkLeftPress.
        /// </summary>
        public static bool checkRightPress(BHInput input)
        {
            return input.CheckGamePadPress(Buttons.DPadRight) || input.CheckThumbStickPress(true, false, false, .5f);
        }

        /// <summary>
        /// The main menu is added before this screen is removed and disposed, so one menu component
        /// stays in Game.Components.
        /// </summary>
        private void ReturnToMenu()
        {
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, BHSaveLoad.GameData.SFXVol / 100f, - 0.25f, 0);
            BHMainMenu menu = new BHMainMenu(this.Game);
            Game.Components.Add(menu);
            Game.Components.Remove(this);
            this.Dispose();
        }

        /// <summary>
        /// Removes and disposes the button overlay only if it was ever created. It then disposes
        /// the input this screen owns and cleans the shared sound instance list before base
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (buttonConfig != null)
            {
                if (Game.Components.Contains(buttonConfig)) Game.Components.Remove(buttonConfig);
                buttonConfig.Dispose();
            }

            input.Dispose();
            BHSFXList.CleanSFXInstanceList(ref BHRoot.GlobalSFXList.SFXIntList);
            base.Dispose(disposing);
        }
	
        /// <summary>
        /// Rewrites the value text for rows 0, 1, 3 and 4 from GameData. It also sets
        /// RoundTimeIndex to the entry equal to RoundTimer; if no entry matches, the previous index
        /// is kept. It serves both as the constructor step and as the load callback.
        /// </summary>
        public void UpdateFromGameData() {
            SecondaryString[0] = BHSaveLoad.GameData.Difficulty.ToString();
            SecondaryString[1] = BHSaveLoad.GameData.RoundTimer.ToString();
            SecondaryString[3] = BHSaveLoad.GameData.BGMVol.ToString();
            SecondaryString[4] = BHSaveLoad.GameData.SFXVol.ToString();

            for(int i = 0; i < RoundTimeValues.Length; i++)
                if (BHSaveLoad.GameData.RoundTimer == RoundTimeValues[i]) RoundTimeIndex = i;

        }

        public override void Draw(GameTime gameTime)
        {
            // The SpriteBatch comes from the game's services rather than being owned by this
            // component.
            SpriteBatch sb = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;

            // The screen is cleared, then the main menu's background and ink textures are drawn
            // tinted dark gray under the title and rows.
            Game.GraphicsDevice.Clear(Color.DarkRed);
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            
            sb.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW, Color.DarkGray);
            sb.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, Color.DarkGray);

            //draw title
            sb.Draw(BHMainMenu.selections, new Vector2(640, 50), BHMainMenu.ModesRects[5], Color.White, 0f, new Vector2(BHMainMenu.selections.Width * .5f, 0), 1, SpriteEffects.None, 0f);

            Color on = Color.White;
            for (int i = 0; i < OptionsStrings.Length; i++)
            {
                // Only the selected row is drawn in white; the others are drawn in gray.
                on = (menuList.CurrentChoice == i) ? Color.White : Color.Gray;
                // Rows are 42 pixels apart starting at y 170, so row 9 is drawn at 170 + 42 * 9 =
                // 548. Values are drawn in a second column at x 460.
                sb.DrawString(BHRoot.fontMedium, OptionsStrings[i], new Vector2(130, 170 + 42 * i), on);
                sb.DrawString(BHRoot.fontMedium, SecondaryString[i], new Vector2(460, 170 + 42 * i), on);
            }

            // The hints are drawn inside the same Begin and End pair as the rows.
            DrawInstruction(ref sb);

            sb.End();
            base.Draw(gameTime);
        }
    }
}
