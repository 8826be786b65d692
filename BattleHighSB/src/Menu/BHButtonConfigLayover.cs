/*
 * Lets a player bind the pad's eight face, shoulder and trigger buttons to the six fighting
 * actions. The menu has eight rows: one per action, then Reset and Exit. The constructor compares
 * the pad's player with the controlling player to pick one of the two shared input dictionaries,
 * and every change is written straight into that dictionary. Update moves the cursor and applies
 * button presses. Leaving through Exit or Back copies both dictionaries into the save data,
 * removes this component and re-enables the parent. Draw rebuilds each action's list of bound
 * buttons from the dictionary every frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using BattleHighSB.Characters;
using Microsoft.Xna.Framework.Graphics;

namespace BattleHighSB.Menu
{
    /// <summary>
    /// This is a game component which will allow the configuration of the input for a particular user's controller.
    /// </summary>
    public class BHButtonConfigLayover : DrawableGameComponent
    {
        BHInput input;
        /// <summary>
        /// The parent is re-enabled whenever this layover closes.
        /// </summary>
        GameComponent parent;

        /// <summary>
        /// This maps each pad button to the action it triggers. It is one of the shared
        /// dictionaries, so edits take effect without a copy.
        /// </summary>
        Dictionary<Buttons, BHInputButtons> inputDict;  
        /// <summary>
        /// Only these eight buttons can be rebound. Back and the directional inputs keep their menu
        /// roles.
        /// </summary>
        Buttons[] buttonList = new Buttons[] { Buttons.A, Buttons.B, Buttons.Y, Buttons.X, Buttons.LeftShoulder, Buttons.LeftTrigger, Buttons.RightShoulder, Buttons.RightTrigger, };
        /// <summary>
        /// This gives each button its glyph character in the button font, used to show current
        /// bindings.
        /// </summary>
        Dictionary<Buttons, char> buttonToChar = new Dictionary<Buttons, char>() {
            {Buttons.A, 'h'},
            {Buttons.B, 'j'},
            {Buttons.Y, 'i'},
            {Buttons.X, 'g'},
            {Buttons.LeftShoulder, 'n'},
            {Buttons.LeftTrigger, 'm'},
            {Buttons.RightShoulder, 'k'},
            {Buttons.RightTrigger, 'l'}
        };

        /// <summary>
        /// Menu rows 0 to 5 index this array, and bhbNames matches it position for position.
        /// </summary>
        BHInputButtons[] bhbList = new BHInputButtons[] { BHInputButtons.LPunch, BHInputButtons.HPunch, BHInputButtons.LKick, BHInputButtons.HKick, BHInputButtons.JAttack, BHInputButtons.Throw };
        String[] bhbNames = new String[]{ "Light Punch", "Heavy Punch", "Light Kick", "Heavy Kick", "Jump Attack", "Throw" }; 

        BHMenuList list;

        public BHButtonConfigLayover(Game game, GameComponent parent, BHInput input) : base(game)
        {
            // The controlling player edits dictionary 0 and any other pad edits dictionary 1.
            if (input.PlayerIndex == BHRoot.ControllingPlayer)
            {
                inputDict = BHInput.InputDictionaries[0];
            }
            else
            {
                inputDict = BHInput.InputDictionaries[1];
            }

            this.input = input;
            this.parent = parent;
            // This builds eight single-column rows: six actions, Reset at 6 and Exit at 7.
            list = new BHMenuList(new int[][] { new int[] { 0 }, new int[] { 1 }, new int[] { 2 }, new int[] { 3 }, new int[] { 4 }, new int[] { 5 }, new int[] { 6 }, new int[] { 7 } }, true);

            // Whenever Enabled changes, the cursor returns to the first row, so reopening the
            // layover never starts on a stale choice.
            base.EnabledChanged += new EventHandler<EventArgs>(Added);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        void Added(object obj, EventArgs args)
        {
            while (list.CurrentChoice != 0) { list.moveUp(); }
        }

        public override void Update(GameTime gameTime)
        {
            // Input is ignored while the system guide overlay is showing.
            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }

            input.Update(gameTime);

            //Moving up and down between choices
            if (input.CheckGamePadPress(Buttons.DPadDown) || input.CheckGamePadPress(Buttons.LeftThumbstickDown))
            {
                list.moveDown();
                // Moving down plays the click at pitch -0.25 and moving up at +0.25, so the two
                // directions sound different.
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol / 100.00f, -0.25f, 0.0f);
            }
            if (input.CheckGamePadPress(Buttons.DPadUp) || input.CheckGamePadPress(Buttons.LeftThumbstickUp))
            {
                list.moveUp();
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol / 100.00f, 0.25f, 0.0f);
            }

            //Actions to perform on choices
            switch (list.CurrentChoice)
            {
                // On Reset, A restores every default binding key by key. Keys missing from the
                // defaults keep their current values.
                case 6: //Reset to Default Layout
                    if (input.CheckGamePadPress(Buttons.A))
                    {
                        foreach (Buttons a in BHInput.DefaultInputDict.Keys) { inputDict[a] = BHInput.DefaultInputDict[a]; }
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, BHSaveLoad.GameData.SFXVol / 100.00f, 0.25f, 0.0f);
                    }
                    break;
                case 7: //Exit
                    if (input.CheckGamePadPress(Buttons.A))
                    {
                        ExitButtonConfig();
                        return;
                    }
                    break;
                // On an action row, each of the eight buttons pressed this update is bound to that
                // action. Several buttons can share one action, and the action a button had before
                // is overwritten.
                default: //Change button layout
                    foreach (Buttons a in buttonList)
                    {
                        if (input.CheckGamePadPress(a))
                        {
                            // For example, with the cursor on row 1, pressing X binds X to HPunch.
                            inputDict[a] = bhbList[list.CurrentChoice];
                            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, BHSaveLoad.GameData.SFXVol / 100.00f, 0.0f, 0.0f);
                        }
                    }
                    break;
            }

            // Back exits from any row, including after an assignment made in the same update.
            if (input.CheckGamePadPress(Buttons.Back))
            {
                ExitButtonConfig();
                return;
            }

            base.Update(gameTime);
        }

        //Resaves the buttons and exits
        private void ExitButtonConfig()
        {
            // Both players' bindings are saved, whichever dictionary was edited.
            BHSaveLoad.GameData.AInput[0] = BHInput.InputDictionaries[0][Buttons.A];
            BHSaveLoad.GameData.BInput[0] = BHInput.InputDictionaries[0][Buttons.B];
            BHSaveLoad.GameData.XInput[0] = BHInput.InputDictionaries[0][Buttons.X];
            BHSaveLoad.GameData.YInput[0] = BHInput.InputDictionaries[0][Buttons.Y];
            BHSaveLoad.GameData.LeftBumTrigInput[0] = BHInput.InputDictionaries[0][Buttons.LeftShoulder];
            BHSaveLoad.GameData.LeftTrigInput[0] = BHInput.InputDictionaries[0][Buttons.LeftTrigger];
            BHSaveLoad.GameData.RightBumTrigInput[0] = BHInput.InputDictionaries[0][Buttons.RightShoulder];
            BHSaveLoad.GameData.RightTrigInput[0] = BHInput.InputDictionaries[0][Buttons.RightTrigger];

            BHSaveLoad.GameData.AInput[1] = BHInput.InputDictionaries[1][Buttons.A];
            BHSaveLoad.GameData.BInput[1] = BHInput.InputDictionaries[1][Buttons.B];
            BHSaveLoad.GameData.XInput[1] = BHInput.InputDictionaries[1][Buttons.X];
            BHSaveLoad.GameData.YInput[1] = BHInput.InputDictionaries[1][Buttons.Y];
            BHSaveLoad.GameData.LeftBumTrigInput[1] = BHInput.InputDictionaries[1][Buttons.LeftShoulder];
            BHSaveLoad.GameData.LeftTrigInput[1] = BHInput.InputDictionaries[1][Buttons.LeftTrigger];
            BHSaveLoad.GameData.RightBumTrigInput[1] = BHInput.InputDictionaries[1][Buttons.RightShoulder];
            BHSaveLoad.GameData.RightTrigInput[1] = BHInput.InputDictionaries[1][Buttons.RightTrigger];

            // Disabling this component fires EnabledChanged, which resets the cursor for the next
            // time the layover opens.
            Game.Components.Remove(this);
            this.Enabled = false; parent.Enabled = true;
            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, BHSaveLoad.GameData.SFXVol / 100.00f, -0.25f, 0.0f);
        }

        /// <summary>
        /// Disposing also detaches the layover and hands control back to the parent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Game.Components.Remove(this);
            parent.Enabled = true;
            base.Dispose(disposing);
        }

        private void DrawInstruction(ref SpriteBatch sb)
        {
            // Reset and Exit show select and exit prompts. Action rows show the assignable buttons
            // instead.
            switch (list.CurrentChoice)
            {
                case 6:
                case 7:
                    sb.DrawString(BHRoot.fontMedium, "Select:  ", new Vector2(125, 610), Color.White);
                    // The glyph is offset by the width of the label measured with one extra space,
                    // which leaves a gap after the text. It is drawn at half scale.
                    sb.DrawString(BHRoot.ButtonFont, "hof", new Vector2(125 + BHRoot.fontMedium.MeasureString("Select:   ").X, 580), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                    sb.DrawString(BHRoot.fontMedium, "Exit:  ", new Vector2(425, 610), Color.White);
                    sb.DrawString(BHRoot.ButtonFont, "d", new Vector2(425 + BHRoot.fontMedium.MeasureString("Exit:   ").X, 580), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                    break;
                default:
                    sb.DrawString(BHRoot.fontMedium, "Assign:  ", new Vector2(125, 610), Color.White);
                    sb.DrawString(BHRoot.ButtonFont, "gohoiojokolomon", new Vector2(125 + BHRoot.fontMedium.MeasureString("Assign:   ").X, 580), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                    sb.DrawString(BHRoot.fontMedium, "Exit:  ", new Vector2(1000, 610), Color.White);
                    sb.DrawString(BHRoot.ButtonFont, "d", new Vector2(1000 + BHRoot.fontMedium.MeasureString("Exit:   ").X, 580), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                    break;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch sb = base.Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            //Making screen wipe
            sb.Draw(BHRoot.pixel, BHRoot.RECT_GAME_WINDOW, new Color(0, 0, 0, 216));
            // The title is centred on x 640 by using half the texture width as the origin.
            sb.Draw(BHMainMenu.selections, new Vector2(640, 50), BHMainMenu.ModesRects[6], Color.White, 0.0f, new Vector2(BHMainMenu.selections.Width * 0.5f, 0), 1.0f, SpriteEffects.None, 0);

            //Layout and control choices
            Color curColor = Color.Gray;
            // Rows sit 60 pixels apart from y 110, so row 5 is at 410, Reset at 470 and Exit at
            // 530.
            for (int i = 0; i < bhbList.Length; i++)
            {
                if (list.CurrentChoice == i) { curColor = Color.White; }
                else { curColor = Color.Gray; }

                sb.DrawString(BHRoot.fontMedium, bhbNames[i], new Vector2(175, 110 + 60 * i), curColor);

                String curButtons = "--";
                // This scans every binding for ones that trigger this action. Later matches are
                // appended after an "o" character.
                foreach (Buttons a in inputDict.Keys)
                {
                    if (inputDict[a] == bhbList[i])
                    {
                        if (curButtons == "--") { curButtons = buttonToChar[a].ToString(); }
                        else { curButtons += "o" + buttonToChar[a]; }
                    }
                }

                // An action with no button bound keeps "--" and is drawn in the text font, because
                // it is not a glyph string.
                if (curButtons == "--")
                {
                    sb.DrawString(BHRoot.fontMedium, curButtons, new Vector2(400, 110 + 60 * i), curColor);
                }
                else
                {
                    // Glyphs are drawn at half scale with their origin at half their measured
                    // height. Placing them at y 130 + 60i lines them up with the action name.
                    sb.DrawString(BHRoot.ButtonFont, curButtons, new Vector2(400, 130 + 60 * i), curColor, 0, new Vector2(0,BHRoot.ButtonFont.MeasureString(curButtons).Y * 0.5f), 0.5f, SpriteEffects.None, 0);
                }
            }

            //Select exit options
            if (list.CurrentChoice == bhbList.Length) { curColor = Color.White; }
            else { curColor = Color.Gray; }
            sb.DrawString(BHRoot.fontMedium, "Reset", new Vector2(175, 110 + 60 * bhbList.Length), curColor);
            if (list.CurrentChoice == bhbList.Length + 1) { curColor = Color.White; }
            else { curColor = Color.Gray; }
            sb.DrawString(BHRoot.fontMedium, "Exit", new Vector2(175, 110 + 60 * (bhbList.Length+1)), curColor);

            //Instructions
            DrawInstruction(ref sb);
            
            sb.End();
            base.Draw(gameTime);
        }
    }
}
