/*
 * Shows the 49 journal entries from the save data in a scrolling list, eight rows at a time. The
 * selected entry's second string sets the caption and the button hint. Each Update reads input,
 * then waits while a backstory or ending screen it opened is still among the components. Otherwise
 * it handles exit, moves the selection by press or hold-to-repeat, and opens the selected entry.
 * BHBackstory shows one character's text loaded from content and scrolls it. It never calls Update
 * on the input it is given, so its presses come from the journal's own input.Update each frame.
 */
using BattleHighLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BattleHighSB.Characters;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;

namespace BattleHighSB.Menu
{
    public class BHJournal: DrawableGameComponent
    {
        public static int chosenIndex = -1; //If a color group is chosen, it will appear here
        public static bool newEntry = false; //if an entry has been updated

        public const int ENTRIES = 49; //If this is changed, Game Save format is changed.  Methods calling .Concat will have to be re-written.


        Color c = Color.White;
        BattleHighSB.Characters.BHInput input;
        BHMenuList journalList;
        string caption = "";
        /// <summary>
        /// Index of the first row on screen; Update keeps the selection between topChoice and
        /// topChoice + 7.
        /// </summary>
        int topChoice = 0;
        const int ENTRIES_ON_DISPLAY = 8;
        /// <summary>
        /// Counts consecutive frames that up or down is held; reset to 0 on release.
        /// </summary>
        byte upHold = 0, downHold = 0;
        SpriteBatch sb;

        bool onEnding = false, onBackstory = false;
        DrawableGameComponent ending = null;

        public BHJournal(Game game)
            : base(game)
        {
            sb = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            input = new BattleHighSB.Characters.BHInput(game, BHRoot.ControllingPlayer);
            // Each entry becomes a one-element index array, giving the list one choice per journal
            // slot, 0 to 48.
            int[][] indices = new int[ENTRIES][];
            for (int i = 0; i < indices.Length; i++)
                indices[i] = new int[] { i };
            journalList = new BHMenuList(indices, false);
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        public override void Update(GameTime gameTime)
        {
            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }
            input.Update(gameTime);
            // While a backstory or ending is open, that component takes the input and the list
            // stays still. MonoGame's Dispose raises no Disposed event, so a screen that has
            // removed itself is noticed here.
            if (ending != null && !Game.Components.Contains(ending))
                endingDisposed(ending, System.EventArgs.Empty);
            if (ending != null)
                return;
            if (input.CheckGamePadPress(Buttons.B) || input.CheckGamePadPress(Buttons.Back))
            {
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect);
                // Removed and replaced by the main menu before Dispose, which clears newEntry and
                // releases the input.
                Game.Components.Remove(this);
                BHMainMenu mainMenu = new BHMainMenu(Game);
                Game.Components.Add(mainMenu);
                Dispose(true);
                return;
            }
            // Holding up or down for more than 32 frames moves the selection once every frame
            // after that. The counters are bytes, so after 255 frames they wrap to 0 and the
            // repeat pauses until they pass 32 again.
            if (input.IsGamePadButtonDown(Buttons.DPadUp) || input.IsGamePadButtonDown(Buttons.LeftThumbstickUp))
                upHold++;
            else
                upHold = 0;
            if (input.IsGamePadButtonDown(Buttons.DPadDown) || input.IsGamePadButtonDown(Buttons.LeftThumbstickDown))
                downHold++;
            else
                downHold = 0;

            if (input.CheckGamePadPress(Buttons.DPadUp) || input.CheckGamePadPress(Buttons.LeftThumbstickUp) || upHold > 32)
            {
                journalList.moveUp();
                // The window scrolls only when the selection leaves it: with topChoice 3 and the
                // selection moving from 3 to 2, topChoice becomes 2.
                if (journalList.CurrentChoice < topChoice)
                    topChoice--;
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol / 100f, -.1f, 0);
            }
            if (input.CheckGamePadPress(Buttons.DPadDown) || input.CheckGamePadPress(Buttons.LeftThumbstickDown) || downHold > 32)
            {
                journalList.moveDown();
                // With topChoice 3, moving the selection from 10 to 11 reaches 3 + 8, so topChoice
                // becomes 4.
                if (journalList.CurrentChoice >= topChoice + ENTRIES_ON_DISPLAY)
                    topChoice++;
                BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, BHSaveLoad.GameData.SFXVol / 100f, -.1f, 0);
            }
            // The entry's second string picks its kind. An empty string shows no caption, '*'
            // marks a backstory, and a string with no '_' marks a movie. Any other string with '_'
            // is a color entry, which only shows its caption.
            string jVal = BHSaveLoad.GameData.Journal[journalList.CurrentChoice][1];
            // Flags and caption are reset every frame so the caption and hint always match the
            // current selection.
            onBackstory = false; onEnding = false;
            caption = string.Empty;
            if (jVal != string.Empty)
            {
                if (jVal.Contains('*'))
                {
                    onBackstory = true;
                    caption = "Backstory Entry!";
                    if (input.CheckGamePadPress(Buttons.Start) || input.CheckGamePadPress(Buttons.A))
                    {
                        // The star and dots are stripped to leave the name that BHBackstory
                        // appends to its content path.
                        string _jVal = jVal.Replace("*", "");
                        // Once ending is set, later Updates return early until this screen removes
                        // itself.
                        ending = new BHBackstory(sb, Game, input, (_jVal.Replace(".", "")));
                        Game.Components.Add(ending);
                    }
                }
                else if (!jVal.Contains('_'))
                {
                    onEnding = true;
                    caption = "Movie Entry!";
                    if (input.CheckGamePadPress(Buttons.Start) || input.CheckGamePadPress(Buttons.A))
                    {
                        ending = new BHEnding(Game, jVal.Replace(".", ""), true);
                        Game.Components.Add(ending);
                    }
                }
                else
                {
                    caption = "Color Entry!  To use, press a trigger or bumper when selecting a student!";
                }
            }
            base.Update(gameTime);
        }

        void endingDisposed(object sender, System.EventArgs e)
        {
            ending = null;
        }
        protected override void Dispose(bool disposing)
        {
            // Closing the journal clears the new-entry flag; the input disposed next is the same
            // object any BHBackstory was given.
            newEntry = false;
            if (input != null) input.Dispose();
            BHSFXList.CleanSFXInstanceList(ref BHRoot.GlobalSFXList.SFXIntList);
            base.Dispose(disposing);
        }
        /// <summary>
        /// Each button glyph is drawn at half scale, 30 pixels above the label line, after the
        /// measured label width. The second hint appears only on movie or backstory entries.
        /// </summary>
        private void DrawInstruction(ref SpriteBatch sb)
        {
            sb.DrawString(BHRoot.fontMedium, "Exit:  ", new Vector2(425, 610), Color.White);
            sb.DrawString(BHRoot.ButtonFont, "jod", new Vector2(425 + BHRoot.fontMedium.MeasureString("Exit:   ").X, 580), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
            if (onEnding)
            {
                sb.DrawString(BHRoot.fontMedium, "Watch Ending:  ", new Vector2(700, 610), Color.White);
                sb.DrawString(BHRoot.ButtonFont, "hof", new Vector2(700 + BHRoot.fontMedium.MeasureString("Watch Ending:  ").X, 580), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
            }
            else if (onBackstory)
            {
                sb.DrawString(BHRoot.fontMedium, "View Backstory:  ", new Vector2(700, 610), Color.White);
                sb.DrawString(BHRoot.ButtonFont, "hof", new Vector2(700 + BHRoot.fontMedium.MeasureString("View Backstory:  ").X, 580), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
            }
        }
        public override void Draw(GameTime gameTime)
        {
            Game.GraphicsDevice.Clear(Color.DarkRed);
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            sb.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW, Color.Gray);
            sb.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, Color.Gray);
            sb.Draw(BHMainMenu.selections, new Vector2(640, 50), BHMainMenu.ModesRects[4], Color.White, 0, new Vector2(BHMainMenu.selections.Width * .5f, 0), 1.0f, SpriteEffects.None, 0);
            // Draws eight rows 50 pixels apart from y = 100, with the selected row in white.
            for (int i = topChoice; i < topChoice + ENTRIES_ON_DISPLAY; i++)
            {
                Color c = journalList.CurrentChoice == i ? Color.White : Color.Gray;
                sb.DrawString(BHRoot.fontMedium, BHSaveLoad.GameData.Journal[i][0], new Vector2(75, 100 + ((i - topChoice) * 50)), c);
            }
            sb.DrawString(BHRoot.fontMedium, caption, new Vector2(75, 575 - 42.5f), Color.White);
            DrawInstruction(ref sb);
            sb.End();
            base.Draw(gameTime);
        }
    }

    public class BHBackstory : DrawableGameComponent
    {
        string bio;
        /// <summary>
        /// Starts 30 and 10 pixels inside the title-safe corner; the downward scroll limit in
        /// Update returns the text to this Y.
        /// </summary>
        Vector2 position = new Vector2(BHRoot.RECT_TITLE_SAFE.X + 30, BHRoot.RECT_TITLE_SAFE.Y + 10);
        Vector2 bioSize;
        /// <summary>
        /// Black at alpha 224 of 255, so the journal behind stays faintly visible.
        /// </summary>
        private readonly Color bgColor = new Color(0,0,0,224);
        BattleHighSB.Characters.BHInput input;
        
        private const string PATH = @"Characters\_Backstories\";
        SpriteBatch sb;

        public BHBackstory(SpriteBatch sb, Game game, BattleHighSB.Characters.BHInput input, string charName)
            : base(game)
        {
            this.sb = sb;
            this.input = input;
            charName = charName.Replace(".", "");
            // The whole text is loaded once as a string asset, and its measured size sets the
            // scroll limits.
            bio = (((BHRoot)game).contentImage.Load<string>(PATH + charName));
            bioSize = GameObserver.ChallengeFont.MeasureString(bio);
        }
        
        public override void Update(GameTime gameTime)
        {
            // Confirming removes this screen; on its next Update the journal sees it has gone and
            // clears ending.
            if (input.CheckGamePadPress(Buttons.Start) || input.CheckGamePadPress(Buttons.A))
            {
                Game.Components.Remove(this);
                Dispose(true);
            }
            if (input.IsGamePadButtonDown(Buttons.DPadUp) || input.IsGamePadButtonDown(Buttons.LeftThumbstickUp))
            {
                // Scrolls 1 pixel per frame. Upward scrolling stops once position.Y reaches 610 -
                // bioSize.Y; for example, 1000-pixel-tall text stops near y = -390.
                if (position.Y > -bioSize.Y + 610)
                    position.Y -= 1;
            }
            if (input.IsGamePadButtonDown(Buttons.DPadDown) || input.IsGamePadButtonDown(Buttons.LeftThumbstickDown))
            {
                if (position.Y < BHRoot.RECT_TITLE_SAFE.Y + 10)
                    position.Y += 1;
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            sb.Draw(BHRoot.pixel, BHRoot.RECT_GAME_WINDOW, bgColor);
            sb.DrawString(GameObserver.ChallengeFont, bio, position, Color.White);
            // This black bar is drawn after the text, so scrolled text never shows behind the
            // return hint.
            sb.Draw(BHRoot.pixel, new Rectangle(0, 590, 1280, 220), Color.Black);
            sb.DrawString(BHRoot.fontMedium, "Return:  ", new Vector2(425, 610), Color.White);
            sb.DrawString(BHRoot.ButtonFont, "jod", new Vector2(425 + BHRoot.fontMedium.MeasureString("Return:   ").X, 580), Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
            sb.End();
            
            base.Draw(gameTime);
        }
    }
}
