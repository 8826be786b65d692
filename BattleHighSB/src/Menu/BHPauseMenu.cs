/*
 * Runs the in-match pause overlay as one reused component. The static Activate or Initialize
 * builds it once and afterward only swaps the controlling player, the input and the menu rows, and
 * GetInstance returns that single object. InitList picks the rows from the observer's mode, and
 * Update reads this frame's gamepad presses and acts on the selected row. Draw dims the screen and
 * lists each row with its current value. Volume rows write straight into the saved game data,
 * toggle rows flip two static flags, and navigation rows tear down the match and add a new screen
 * component. Exit is the way back into play: it disposes open overlays, removes this component and
 * clears BHMatch.pause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BattleHighSB.Menu
{
    public class BHPauseMenu : DrawableGameComponent
    {
        private const string YES = "Yes";
        private const string NO = "No";
        private const string INSTRUCTIONS = "PRESS 'A' TO CHANGE.  PRESS 'B' OR 'START' TO RETURN";
        /// <summary>
        /// These are static, so the toggles keep their values across pauses; within this class
        /// Update only flips them and Draw only reads them.
        /// </summary>
        public static bool ViewInputData = false, ViewCollisions =false;

        private const int CHOICE_SFX_ADJUST = 0, CHOICE_BGM_ADJUST = 1, CHOICE_COMMAND = 2, CHOICE_BUTTON = 3, CHOICE_CHAR = 4, CHOICE_MAIN = 5,
            CHOICE_DISP_INPUT = 6, CHOICE_DISP_COLL = 7, CHOICE_NXT_CHAL = 8, CHOICE_PRE_CHAL = 9;

        private static BHPauseMenu pauseMenu;
        /// <summary>
        /// Signed count of Update calls during which a volume direction has been held: negative for
        /// left, positive for right, zero once released.
        /// </summary>
        private float holdDown;
        private BHButtonConfigLayover buttonConfig;
        private BHCommandListViewer cmdViewer;
        public static Texture2D PauseBoxTex;
        public static Rectangle PauseBoxRect;
        private Rectangle DRAW_RECT;
        private BattleHighSB.Characters.BHInput myInput;
        private BHMenuList list;
        private int _controllingChar;

        /// <summary>
        /// Indexed by the choice IDs above. Draw looks up each label by the ID stored in the menu
        /// list, so the order of the IDs and the order of these labels must stay aligned.
        /// </summary>
        protected string[] CHOICES = { "SFX Volume", "BGM Volume", "Command Lists", "Button Configuration", "Character Select", "Main Menu", 
                                       "Display Input Data", "Display Collision Boxes", "Next Challenge", "Previous Challenge" };

        /// <summary>
        /// The constructor is private, so instances come only from Initialize, which keeps a single
        /// pause menu.
        /// </summary>
        private BHPauseMenu(Game game, int controllingChar, Characters.BHInput input) : base(game)
        {
            _controllingChar = controllingChar;
            myInput = input;
            DRAW_RECT = new Rectangle((int)(BHRoot.RECT_GAME_WINDOW.Width * .03), (int)(BHRoot.RECT_GAME_WINDOW.Height * .03),
                                      (int)(BHRoot.RECT_GAME_WINDOW.Width * .94), (int)(BHRoot.RECT_GAME_WINDOW.Height * .94));
            InitList();
        }
        public static void Activate(Game game, int controllingChar, Characters.BHInput input)
        {
            Initialize(game, controllingChar, input);
        }
        /// <summary>
        /// Later calls reuse the existing object and rebuild its rows so they match the current
        /// mode; neither branch adds the menu to Game.Components.
        /// </summary>
        public static void Initialize(Game game, int controllingChar, Characters.BHInput input)
        {
            if (pauseMenu == null)
                pauseMenu = new BHPauseMenu(game, controllingChar, input);
            else
            {
                pauseMenu._controllingChar = controllingChar;
                pauseMenu.myInput = input;
                pauseMenu.InitList();
            }
        }
        public static BHPauseMenu GetInstance()
        {
            return pauseMenu;
        }

        protected virtual void InitList()
        {
            // Each row is a one-element array, so the list has a single column whose cell value is
            // the choice ID.
            int[][] nums = new int[0][];

            // Without an observer the training-style rows are shown. The challenge rows appear
            // only in Challenge mode, which is why the challenge cases in Update can use the
            // observer without a null check.
            if (BHMatch.observer != null)
            {
                BHModeType modeType = BHMatch.observer.ModeType;
                switch (modeType)
                {
                    case BHModeType.Challenge:
                        nums = new int[][]{
                        new int[]{CHOICE_SFX_ADJUST}, new int[]{CHOICE_BGM_ADJUST}, new int[]{CHOICE_COMMAND}, new int[]{CHOICE_BUTTON}, new int[]{CHOICE_PRE_CHAL}, new int[]{CHOICE_NXT_CHAL}, new int[]{CHOICE_CHAR}, new int[]{CHOICE_MAIN} };
                        break;
                    case BHModeType.Training:
                        nums = new int[][]{
                        new int[]{CHOICE_SFX_ADJUST}, new int[]{CHOICE_BGM_ADJUST}, new int[]{CHOICE_COMMAND}, new int[]{CHOICE_BUTTON}, new int[]{CHOICE_DISP_INPUT}, new int[]{CHOICE_DISP_COLL}, new int[]{CHOICE_CHAR}, new int[]{CHOICE_MAIN} };
                        break;
                    default:
                        nums = new int[][]{
                        new int[]{CHOICE_SFX_ADJUST}, new int[]{CHOICE_BGM_ADJUST}, new int[]{CHOICE_COMMAND}, new int[]{CHOICE_BUTTON}, new int[]{CHOICE_CHAR}, new int[]{CHOICE_MAIN} };
                        break;
                }
            }
            else
                nums = new int[][]{
                    new int[]{CHOICE_SFX_ADJUST}, new int[]{CHOICE_BGM_ADJUST}, new int[]{CHOICE_COMMAND}, new int[]{CHOICE_BUTTON}, new int[]{CHOICE_DISP_INPUT}, new int[]{CHOICE_DISP_COLL}, new int[]{CHOICE_CHAR}, new int[]{CHOICE_MAIN} };

            list = new BHMenuList(nums, true);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            // While the system guide is showing, all menu input is skipped, but the base update
            // still runs.
            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }

            // Input is refreshed before any button check, so every check below sees this frame's
            // state.
            myInput.Update(gameTime);
            if (myInput.CheckGamePadPress(Buttons.DPadDown) || myInput.CheckGamePadPress(Buttons.LeftThumbstickDown))
                list.moveDown();
            else if (myInput.CheckGamePadPress(Buttons.DPadUp) || myInput.CheckGamePadPress(Buttons.LeftThumbstickUp))
                list.moveUp();
            // The left and right press flags give single steps, while isLeft and isRight, read as
            // held state, drive the auto-repeat count.
            bool accept = myInput.CheckGamePadPress(Buttons.A);
            bool left = myInput.CheckGamePadPress(Buttons.DPadLeft) || myInput.CheckGamePadPress(Buttons.LeftThumbstickLeft);
            bool right = myInput.CheckGamePadPress(Buttons.DPadRight) || myInput.CheckGamePadPress(Buttons.LeftThumbstickRight);
            bool isLeft = myInput.IsGamePadButtonDown(Buttons.DPadLeft) || myInput.IsGamePadButtonDown(Buttons.LeftThumbstickLeft);
            bool isRight = myInput.IsGamePadButtonDown(Buttons.DPadRight) || myInput.IsGamePadButtonDown(Buttons.LeftThumbstickRight);
            switch (list.CurrentChoice)
            {
                case CHOICE_DISP_COLL: // toggle collision boxes
                    if (accept)
                        ViewCollisions = !ViewCollisions;
                    break;
                case CHOICE_DISP_INPUT: // toggle input
                    if (accept)
                        ViewInputData = !ViewInputData;
                    break;
                case CHOICE_BGM_ADJUST:
                case CHOICE_SFX_ADJUST:
                    // Each press moves the volume one step, clamped to 0 through 100. BGM also
                    // sets MediaPlayer.Volume on a 0 to 1 scale, and the click plays at the new
                    // level as feedback.
                    if (left)
                    {
                        holdDown = -1;
                        if (list.CurrentChoice == CHOICE_BGM_ADJUST)
                        {
                            BHSaveLoad.GameData.BGMVol = Math.Max(BHSaveLoad.GameData.BGMVol - 1, 0);
                            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)BHSaveLoad.GameData.BGMVol/100);
                            MediaPlayer.Volume = (float)BHSaveLoad.GameData.BGMVol / 100;
                        }
                        else
                        {
                            BHSaveLoad.GameData.SFXVol = Math.Max(BHSaveLoad.GameData.SFXVol - 1, 0);
                            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)BHSaveLoad.GameData.SFXVol / 100);
                        }
                    }
                    if (right)
                    {
                        holdDown = 1;
                        if (list.CurrentChoice == CHOICE_BGM_ADJUST)
                        {
                            BHSaveLoad.GameData.BGMVol = Math.Min(BHSaveLoad.GameData.BGMVol + 1, 100);
                            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)BHSaveLoad.GameData.BGMVol / 100);
                            MediaPlayer.Volume = (float)BHSaveLoad.GameData.BGMVol / 100;
                        }
                        else
                        {
                            BHSaveLoad.GameData.SFXVol = Math.Min(BHSaveLoad.GameData.SFXVol + 1, 100);
                            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)BHSaveLoad.GameData.SFXVol / 100);
                        }
                    }
                    // A press sets holdDown to ±1, and the hold check runs in the same update,
                    // making it ±2. Each later held update adds one in that direction, so after 29
                    // more updates it passes 30. From then on the volume steps once per update
                    // until release resets it to 0. The count is in updates, not seconds.
                    if (holdDown < 0)
                    {
                        if (isLeft)
                        {
                            holdDown--;
                            if (holdDown < -30)
                            {
                                if (list.CurrentChoice == CHOICE_BGM_ADJUST)
                                {
                                    BHSaveLoad.GameData.BGMVol = Math.Max(BHSaveLoad.GameData.BGMVol - 1, 0);
                                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)BHSaveLoad.GameData.BGMVol / 100);
                                    MediaPlayer.Volume = (float)BHSaveLoad.GameData.BGMVol / 100;
                                }
                                else
                                {
                                    BHSaveLoad.GameData.SFXVol = Math.Max(BHSaveLoad.GameData.SFXVol - 1, 0);
                                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)BHSaveLoad.GameData.SFXVol / 100);
                                }
                            }
                        }
                        else
                            holdDown = 0;
                    }
                    else if (holdDown > 0)
                    {
                        if (isRight)
                        {
                            holdDown++;
                            if (holdDown > 30)
                            {
                                if (list.CurrentChoice == CHOICE_BGM_ADJUST)
                                {
                                    BHSaveLoad.GameData.BGMVol = Math.Min(BHSaveLoad.GameData.BGMVol + 1, 100);
                                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)BHSaveLoad.GameData.BGMVol / 100);
                                    MediaPlayer.Volume = (float)BHSaveLoad.GameData.BGMVol / 100;
                                }
                                else
                                {
                                    BHSaveLoad.GameData.SFXVol = Math.Min(BHSaveLoad.GameData.SFXVol + 1, 100);
                                    BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)BHSaveLoad.GameData.SFXVol / 100);
                                }
                            }
                        }
                        else
                            holdDown = 0;
                    }
                    break;
                case CHOICE_CHAR:
                    if (accept)
                    {
                        // Exit runs first, so the pause is cleared and the overlays are disposed
                        // before the match is torn down. The new character select reads
                        // Match.modeType before Match.Dispose.
                        Exit();
                        if (BHMatch.observer != null)
                            BHMatch.observer.controllingCharExtras = null;
                        if (BHMatch.observer != null)
                            BHMatch.observer.continuesUsed = 0;
                        Game.Components.Remove(Characters.BHFighterBase.Match);
                        Game.Components.Add(new BHCharSelect(Game, Characters.BHFighterBase.Match.modeType, false));
                        Characters.BHFighterBase.Match.Dispose();
                    }
                    break;
                case CHOICE_BUTTON:
                    if (accept)
                    {
                        // Disabling this menu stops its Update while the overlay handles input; it
                        // keeps drawing because only Enabled changes. The overlay is created once,
                        // is given this menu, and is reused until Exit disposes it.
                        Enabled = false;
                        if (buttonConfig == null)
                            buttonConfig = new BHButtonConfigLayover(Game, this, myInput);
                        buttonConfig.Enabled = true;
                        if (!Game.Components.Contains(buttonConfig))
                            Game.Components.Add(buttonConfig);
                    }
                    break;
                case CHOICE_COMMAND:
                    if (accept)
                    {
                        Enabled = false;
                        if (cmdViewer == null)
                            cmdViewer = new BHCommandListViewer(Game, this, myInput, _controllingChar);
                        cmdViewer.Enabled = true;
                        if (!Game.Components.Contains(cmdViewer))
                            Game.Components.Add(cmdViewer);
                    }
                    break;
                case CHOICE_MAIN:
                    if (accept)
                    {
                        // Unlike Character Select, this disposes the observer and clears the
                        // static reference, so the main menu starts with no observer.
                        Exit();
                        if (BHMatch.observer != null)
                            BHMatch.observer.Dispose();
                        if (BHMatch.observer != null)
                            BHMatch.observer.continuesUsed = 0;
                        Game.Components.Remove(Characters.BHFighterBase.Match);
                        Game.Components.Add(new BHMainMenu(Game));
                        Characters.BHFighterBase.Match.Dispose();
                        BHMatch.observer = null;
                    }
                    break;
                case CHOICE_NXT_CHAL:
                    // These rows exist only in Challenge mode, where InitList has already required
                    // an observer.
                    if (accept)
                        BHMatch.observer.skipChallenge(true);
                    break;
                case CHOICE_PRE_CHAL:
                    if (accept)
                        BHMatch.observer.skipChallenge(false);
                    break;
            }

            // This check runs after the row action, so B or Start closes the menu whatever row is
            // selected; Exit's Contains guard makes the call a no-op if a row already exited this
            // frame.
            if (myInput.CheckGamePadPress(Buttons.B) || myInput.CheckGamePadPress(Buttons.Start))
                Exit();

            base.Update(gameTime);
        }

        /// <summary>
        /// The Contains guard makes repeated calls no-ops. Overlays are disposed and nulled so the
        /// next pause creates fresh ones, and the SFX instance list call is made with false before
        /// this component is removed.
        /// </summary>
        public virtual void Exit()
        {
            if (Game.Components.Contains(this))
            {
                BHSFXList.PauseResumeSFXInstanceList(ref BHRoot.GlobalSFXList.SFXIntList, false);
                if (buttonConfig != null)
                {
                    buttonConfig.Dispose();
                    buttonConfig = null;
                }
                if (cmdViewer != null)
                {
                    cmdViewer.Dispose();
                    cmdViewer = null;
                }
                Game.Components.Remove(this);
                BHMatch.pause = false;
            }
        }
        public override void Draw(GameTime gameTime)
        {
            // The SpriteBatch is fetched from game services on each draw. Immediate mode renders
            // each call in order, so the dimming rectangle, box, title and text layer in the order
            // written.
            SpriteBatch sb = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            sb.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);

            // Black at alpha 192 of 255, with non-premultiplied blending, leaves the match
            // underneath at about a quarter of its brightness.
            sb.Draw(BHRoot.pixel, BHRoot.RECT_GAME_WINDOW, new Color(0, 0, 0, 192));
            sb.Draw(PauseBoxTex, PauseBoxRect, Color.White);
            sb.Draw(BHMainMenu.selections, new Vector2(640, 75), BHMainMenu.ModesRects[8],
                Color.White, 0, new Vector2(BHMainMenu.selections.Width*.5f, 0), 1, SpriteEffects.None, 0);

            Vector2 pos = new Vector2(PauseBoxRect.X + 25, PauseBoxRect.Y + 75);
            // Rows start 75 pixels below the box top and are 35 pixels apart. Labels sit 25 pixels
            // in and values 425 pixels in; the selected row is white and the others gray.
            for (byte i = 0; i < list.Rows; i++, pos.Y += 35)
            {
                // The cell value is the choice ID, which picks the label and decides which value,
                // if any, is shown.
                int index = list.GetColRow(i, 0);
                Color color = list.CurrentRow == i ? Color.White : Color.Gray;

                pos.X = PauseBoxRect.X + 25;
                sb.DrawString(BHRoot.fontMedium, CHOICES[index], pos, color);
                pos.X = PauseBoxRect.X + 425;
                // Only the volume and toggle rows have a value column; every other row draws just
                // its label.
                switch (index)
                {
                    case CHOICE_SFX_ADJUST:
                        sb.DrawString(BHRoot.fontMedium, BHSaveLoad.GameData.SFXVol.ToString(), pos, color);
                        break;
                    case CHOICE_BGM_ADJUST:
                        sb.DrawString(BHRoot.fontMedium, BHSaveLoad.GameData.BGMVol.ToString(), pos, color);
                        break;
                    case CHOICE_DISP_COLL:
                        sb.DrawString(BHRoot.fontMedium, (ViewCollisions ? YES : NO), pos, color);
                        break;
                    case CHOICE_DISP_INPUT:
                        sb.DrawString(BHRoot.fontMedium, (ViewInputData ? YES : NO), pos, color);
                        break;
                }
            }

            DrawInstruction(ref sb);

            sb.End();
            base.Draw(gameTime);
        }
        /// <summary>
        /// The left-hand hint depends on the kind of row selected, and the exit hint is always
        /// drawn. Button glyph strings use ButtonFont at half scale, placed after the measured
        /// width of their label and 30 pixels above the text line.
        /// </summary>
        private void DrawInstruction(ref SpriteBatch sb)
        {
            switch (list.CurrentChoice)
            {
                case CHOICE_COMMAND:
                case CHOICE_BUTTON:
                case CHOICE_CHAR:
                case CHOICE_MAIN:
                case CHOICE_NXT_CHAL:
                case CHOICE_PRE_CHAL:
                    sb.DrawString(BHRoot.fontMedium, "Select:  ", new Vector2(125, 610), Color.White);
                    sb.DrawString(BHRoot.ButtonFont, "h", new Vector2(125 + BHRoot.fontMedium.MeasureString("Select:  ").X, 580),
                        Color.White, 0, Vector2.Zero, .5f, SpriteEffects.None, 0);
                    break;
                case CHOICE_DISP_INPUT:
                case CHOICE_DISP_COLL:
                    sb.DrawString(BHRoot.fontMedium, "Toggle:  ", new Vector2(125, 610), Color.White);
                    sb.DrawString(BHRoot.ButtonFont, "h", new Vector2(125 + BHRoot.fontMedium.MeasureString("Toggle:  ").X, 580),
                        Color.White, 0, Vector2.Zero, .5f, SpriteEffects.None, 0);
                    break;
                case CHOICE_SFX_ADJUST:
                case CHOICE_BGM_ADJUST:
                    sb.DrawString(BHRoot.fontMedium, "Adjust:  Left, Right", new Vector2(125, 610), Color.White);
                    break;
            }
            sb.DrawString(BHRoot.fontMedium, "Exit:  ", new Vector2(425, 610), Color.White);
            sb.DrawString(BHRoot.ButtonFont, "jod", new Vector2(425 + BHRoot.fontMedium.MeasureString("Exit:   ").X, 580),
                Color.White, 0, Vector2.Zero, .5f, SpriteEffects.None, 0);
        }
    }
}
