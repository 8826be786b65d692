/*
 * Runs the character select screen as a game component for one or two players, then hands the
 * chosen fighters to the next screen. Each frame, Update reads each active controller and moves
 * that player's cursor on a shared character grid. A face button locks in the character under the
 * cursor and picks a palette, and B or Back either cancels the lock or leaves the screen. Once
 * both playerChoices slots hold a character, MakeSelection builds fighter data for each through
 * CreateData and adds either the pre-match loader or the stage select. Draw shows each cursor,
 * portrait and name from the same inputs, charLists and playerChoices arrays that Update changes.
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
using BattleHighLibrary;
using BattleHighSB.Characters;
using BattleHighSB.Characters.Individual;
namespace BattleHighSB.Menu
{
    /// <summary>
    /// Slot 0 of each parallel two-element array belongs to the first player and slot 1 to the
    /// second. A null entry in inputs or charLists means that side has no controller or cursor yet.
    /// </summary>
    public class BHCharSelect : DrawableGameComponent
    {
        /// <summary>
        /// Ordered so that each _INDEX constant below is a position in this array. The same index
        /// is used for the save data tables, the large portrait array and the high score table.
        /// </summary>
        public static readonly string[] CharNames = new string[]{ "Jiro", "Shinji", "Kazuo", "Michelle", "Bryan",
                                                              "Ryken", "Arvid", "Mai", "Khai", "H.W."};
        public const int JIRO_INDEX = 0;
        public const int SHINJI_INDEX = 1;
        public const int KAZUO_INDEX = 2;
        public const int MICHELLE_INDEX = 3;
        public const int BRYAN_INDEX = 4;
        public const int RYKEN_INDEX = 5;
        public const int ARVID_INDEX = 6;
        public const int MAI_INDEX = 7;
        public const int KHAI_INDEX = 8;
        public const int HW_INDEX = 9;
        
        /// <summary>
        /// Only entry 0 is drawn, and Draw uses topMessageMeasurements to right-align it.
        /// </summary>
        string[] topMessage = new string[]{"PRESS START TO JOIN", "PLEASE WAIT"};
        public static Texture2D[] CharIcons;
        Vector2 CharIconsPosition;
        public static Texture2D[] PlayerIcons;
        /// <summary>
        /// Per-player frame counters for cursor blinking. Player two starts at 128 so the two
        /// cursors blink out of step, and each byte wraps from 255 back to 0.
        /// </summary>
        byte[] IconBlinks = new byte[2] { 0, 128 };
        Vector2[] topMessageMeasurements;

        Vector2[] CharNameOrigins = new Vector2[10];
        BHInput[] inputs = new BHInput[2];
        BHMenuList[] charLists = new BHMenuList[2];
        /// <summary>
        /// -1 means that player has not locked a character yet. Update ends the screen as soon as
        /// both entries are zero or more.
        /// </summary>
        int[] playerChoices = new int[2] { -1, -1 };
        int[] playerPalettes = new int[2] { -1, -1 };
        Vector2 startPosition;
        /// <summary>
        /// The position of the pressed button in this array is the palette requested: A is 0, Start
        /// 1, X 2, Y 3, and so on up to RightTrigger at 7. Update caps the request at the highest
        /// unlocked palette.
        /// </summary>
        Buttons[] InputButtons = new Buttons[]{Buttons.A, Buttons.Start, Buttons.X, Buttons.Y, Buttons.LeftShoulder,
        Buttons.LeftTrigger, Buttons.RightShoulder, Buttons.RightTrigger};
        BHModeType modeType;
        private bool _fromContinue;
        /// <summary>
        /// The second controller and cursor are created here only in the three Versus-style modes,
        /// and only when a distinct sub player is already known. Otherwise Update can add them
        /// later when another pad presses Start.
        /// </summary>
        public BHCharSelect(Game game, BHModeType modeType, bool fromContinue) : base(game)
        {
            Console.WriteLine(modeType);
            _fromContinue = fromContinue;
            inputs[0] = new BHInput(game, BHRoot.ControllingPlayer);
            this.modeType = modeType;
            // Two rows of four columns holding eight of the ten character indexes. The second
            // player's grid is always cloned from this one.
            charLists[0] = new BHMenuList(new int[][]
            {
                new int[]{KHAI_INDEX, JIRO_INDEX, SHINJI_INDEX, RYKEN_INDEX},
                new int[]{MAI_INDEX, HW_INDEX, ARVID_INDEX, BRYAN_INDEX}
            }, true, 1, 1);
            switch (modeType)
            {
                case BHModeType.Versus:
                case BHModeType.ExCar:
                case BHModeType.ExVolley:
                    if (BHRoot.SubPlayer != BHRoot.ControllingPlayer)
                    {
                        inputs[1] = new BHInput(game, BHRoot.SubPlayer);
                        charLists[1] = charLists[0].Clone(2, 1);
                        // This static tells the car game that two people are playing. Update sets
                        // it back to 1 on every frame that has no second input.
                        BHMatchCar.playerNumber = 2;
                    }
                    break;
                default:
                    break;
            }
            CharIconsPosition = new Vector2(0f, 120f);
            int i = 0;
            foreach(string s in CharNames)
            {
                // Half the measured size of each name, stored in the same order as CharNames.
                CharNameOrigins[i] = BHRoot.fontDebug.MeasureString(s) * .5f;
                i++;
            }
            topMessageMeasurements = new Vector2[topMessage.Length];
            for (int j = 0; j < topMessage.Length; j++)
            {
                topMessageMeasurements[j] = BHRoot.fontDebug.MeasureString(topMessage[j]);
            }
            // The centre of the back buffer.
            startPosition = new Vector2(Game.GraphicsDevice.PresentationParameters.BackBufferWidth,
                Game.GraphicsDevice.PresentationParameters.BackBufferHeight) * .5f;
                
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        public override void Update(GameTime gameTime)
        {
            // While the system guide overlay is open, all menu input is skipped.
            if (Guide.IsVisible)
            {
                base.Update(gameTime);
                return;
            }
            // A second controller can join only in the Versus, ExVolley and ExCar modes. The first
            // pad other than the controlling one that holds Start, scanning from PlayerIndex.One
            // to Four, becomes the sub player and gets a cloned cursor.
            if(inputs[1] == null)
            {
                BHMatchCar.playerNumber = 1;
                if (modeType == BHModeType.Versus || modeType == BHModeType.ExVolley ||
                    modeType == BHModeType.ExCar)
                {
                    for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                    {
                        if (i != BHRoot.ControllingPlayer && GamePad.GetState(i).IsButtonDown(Buttons.Start))
                        {
                            inputs[1] = new BHInput(Game, i);
                            charLists[1] = charLists[0].Clone(2, 1);
                            BHRoot.SubPlayer = i;
                            BHMatchCar.playerNumber = 2;
                            break;
                        }
                    }
                }
            }
            for (int i = 0; i < inputs.Length; i++)
            {
                if (inputs[i] != null)
                {
                    inputs[i].Update(gameTime);
                    // A player who has already locked a character can only cancel the lock. The
                    // continue skips movement and selection so the cursor stays frozen.
                    if (playerChoices[i] > -1)
                    {
                        if (inputs[i].CheckGamePadPress(Buttons.B) || inputs[i].CheckGamePadPress(Buttons.Back))
                        {
                            playerChoices[i] = -1;
                            // In Training and Challenge the other slot was created by this same
                            // controller when it locked in. Cancelling therefore also drops that
                            // slot, so the pad goes back to choosing its own fighter.
                            if(modeType == BHModeType.Training ||
                                modeType == BHModeType.Challenge)
                            {
                                inputs[1 - i].Dispose();
                                inputs[1 - i] = null;
                                charLists[1 - i] = null;
                            }
                        }
                        continue;
                    }
                    // B or Back with no locked character leaves the screen. The mini-game modes
                    // return to the mini-game select with BHMatchBalls.level reset to -1, and
                    // every other mode returns to the main menu.
                    if (inputs[i].CheckGamePadPress(Buttons.Back) || inputs[i].CheckGamePadPress(Buttons.B))
                    {
                        Dispose();
                        Game.Components.Remove(this);
                        if (modeType == BHModeType.ExCar || modeType == BHModeType.ExVolley ||
                            modeType == BHModeType.ExBall || modeType == BHModeType.Extracurriculars)
                        {
                            BHMatchBalls.level = -1;
                            BHMiniGameSelect bhmgs = new BHMiniGameSelect(Game);
                            Game.Components.Add(bhmgs);
                        }
                        else
                        {
                            BHMainMenu bhmm = new BHMainMenu(Game);
                            Game.Components.Add(bhmm);
                        }
                    }
                    // The thumbstick is tested as well as the D-pad. Vertical moves are exclusive
                    // (down wins over up), while left and right are tested on their own so a
                    // diagonal can move on both axes in one frame.
                    if (inputs[i].CheckGamePadPress(Buttons.DPadDown) ||
                        inputs[i].CheckThumbStickPress(true, true, true, -.1f))
                    {
                        charLists[i].moveDown();
                        // The last argument is -1 for player one and 1 for player two.
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick,
                            BHSaveLoad.GameData.SFXVol / 100f, 0f, i * 2 - 1);
                    }
                    else if (inputs[i].CheckGamePadPress(Buttons.DPadUp) ||
                        inputs[i].CheckThumbStickPress(true, true, false, .1f))
                    {
                        charLists[i].moveUp();
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick,
                            BHSaveLoad.GameData.SFXVol / 100f, 0f, i * 2 - 1);
                    }
                    if (inputs[i].CheckGamePadPress(Buttons.DPadLeft) ||
                        inputs[i].CheckThumbStickPress(true, false, true, -.1f))
                    {
                        charLists[i].moveLeft();
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick,
                            BHSaveLoad.GameData.SFXVol / 100f, 0f, i * 2 - 1);
                    }
                    if (inputs[i].CheckGamePadPress(Buttons.DPadRight) ||
                        inputs[i].CheckThumbStickPress(true, false, false, .1f))
                    {
                        charLists[i].moveRight();
                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick,
                            BHSaveLoad.GameData.SFXVol / 100f, 0f, i * 2 - 1);
                    }

                    // Only the first matching button in InputButtons is handled, and the break
                    // after selection stops later buttons from changing the palette in the same
                    // frame.
                    for (int j = 0; j < InputButtons.Length; j++)
                    {
                        if (inputs[i].CheckGamePadPress(InputButtons[j]))
                        {
                            // In trial mode four characters are locked. Choosing one plays a buzz,
                            // shows the demo reminder and returns from Update at once, so nothing
                            // is locked and base.Update is not called that frame.
                            if(Guide.IsTrialMode)
                            {
                                switch(charLists[i].CurrentChoice)
                                {
                                    case BRYAN_INDEX:
                                    case MAI_INDEX:
                                    case RYKEN_INDEX:
                                    case KHAI_INDEX:
                                        BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.Buzz, BHSaveLoad.GameData.SFXVol / 100f, 0f, 0f);
                                        new BHDemoReminder(Game, new Vector2(640 - BHDemoReminder.DemoTexture.Width / 2f, 0), new Vector2(640 - BHDemoReminder.DemoTexture.Width / 2f, 200), 5.25f);
                                        return;
                                }
                            }
                            BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect,
                                BHSaveLoad.GameData.SFXVol / 100f, 0f, i * 2 - 1);
                            playerChoices[i] = charLists[i].CurrentChoice;
                            // Palettes 0 to 3 are always open. One more is added for each of two
                            // story flags, one for seven or more cleared challenges, and one for
                            // clearing all fifteen. For example, with story flag 1 set and 8
                            // challenges cleared, highestPal is 5, so pressing RightTrigger (7)
                            // gives palette 5 and pressing X gives 2.
                            int highestPal = 3;
                            if (BHSaveLoad.GameData.StoryData[playerChoices[i]][1]) { highestPal++; }
                            if (BHSaveLoad.GameData.StoryData[playerChoices[i]][2]) { highestPal++; }
                            int challengeNum = 0;
                            for (int k = 0; k < BHSaveLoad.GameData.Challenges[playerChoices[i]].Length; k++)
                            {
                                if (BHSaveLoad.GameData.Challenges[playerChoices[i]][k] == true)
                                {
                                    challengeNum++;
                                }
                            }
                            if (challengeNum >= 7) { highestPal++; }
                            if (challengeNum == 15) { highestPal++; }
                            if (Guide.IsTrialMode)
                            {
                                // Trial mode ignores unlocks and allows palettes 0 to 2 only.
                                highestPal = 2;
                            }
                            playerPalettes[i] = Math.Min(j, highestPal);
                            // This decides how the other slot gets filled. Versus and ExVolley
                            // wait for the second player to choose. Arcade and ExBall copy this
                            // character into an empty other slot. ExCar copies only when one
                            // person is playing. Training and Challenge give the same controlling
                            // pad a second cursor so it can pick the second fighter itself.
                            switch (modeType)
                            {
                                case BHModeType.Versus: break;
                                case BHModeType.ExVolley: break;
                                case BHModeType.Arcade: 
                                case BHModeType.ExBall: 
                                    if (playerChoices[1 - i] < 0)
                                    {
                                        playerChoices[1 - i] = playerChoices[i];
                                    }
                                    break;
                                case BHModeType.ExCar:
                                    if (BHMatchCar.playerNumber == 1 && playerChoices[1 - i] < 0)
                                    {
                                        playerChoices[1 - i] = playerChoices[i];
                                    }
                                    break;
                                case BHModeType.Challenge:
                                case BHModeType.Training:
                                    if (inputs[1 - i] == null)
                                    {
                                        inputs[1 - i] = new BHInput(Game, BHRoot.ControllingPlayer);

                                        charLists[1 - i] = charLists[i].Clone(2, 1);
                                    }
                                    break;
                            }
                            break;
                        }
                    }
                }
            }
            // Both slots hold a character, so the screen is removed and MakeSelection builds the
            // fighter data and adds the next component.
            if (playerChoices[0] > -1 && playerChoices[1] > -1)
            {
                Game.Components.Remove(this);
                MakeSelection();
                this.Dispose();
            }
            base.Update(gameTime);
        }
        void MakeSelection()
        {
            // If both sides picked the same character and palette, player two moves to the next
            // palette, wrapping past 3 to 0. For example, both on Jiro palette 3 gives player two
            // palette 0, and both on palette 1 gives player two palette 2.
            if(playerPalettes[0] == playerPalettes[1] && playerChoices[0] == playerChoices[1])
            {
                playerPalettes[1]++;
                if (playerPalettes[1] > 3)
                {
                    playerPalettes[1] = 0;
                }
            }
            BHFighterData data1 = new BHFighterData();
            CreateData(ref data1, playerChoices[0], playerPalettes[0]);
            BHFighterData data2 = new BHFighterData();
            CreateData(ref data2, playerChoices[1], playerPalettes[1]);
            // Arcade goes straight to the pre-match loader and records player one's character in
            // the journal. Every other mode goes to stage select with the same two fighter data
            // objects.
            switch (modeType)
            {
                case BHModeType.Arcade:
                    {
                        // The second argument is the character name with an asterisk appended.
                        GameObserver.UpdateJournal(":  Used " + CharNames[playerChoices[0]] + " in Arcade Mode", CharNames[playerChoices[0]] + "*");
                        GameObserver.PlayerColor = playerPalettes[0];
                        BHPreMatchLoader preLoad = new BHPreMatchLoader(Game, modeType, data1, data2, _fromContinue);
                        Game.Components.Add(preLoad);
                        break;
                    }
                default:
                    {
                        BHStageSelect stageSelect = new BHStageSelect(Game, modeType, data1, data2);
                        Game.Components.Add(stageSelect);
                        break;
                    }

            }
            Game.Components.Remove(this);
            this.Dispose();
        }

        /// <summary>
        /// Maps a character index to its sprite sheet, palette, character data and extra data asset
        /// paths and to its fighter class. The palette choice is passed through unchanged. The
        /// default branch builds Jiro, so Jiro's index and any index without a case, including 2
        /// and 3, produce Jiro data.
        /// </summary>
        public static void CreateData(ref BHFighterData data, int choice, int paletteChoice)
        {
            switch (choice)
            {
                case KHAI_INDEX:
                    data = new BHFighterData("Characters\\Khai\\Spritesheet\\KhaiSpriteSheet",
                                        "Characters\\Khai\\Palette\\khaiPalette",
                                        "Characters\\Khai\\PlayerData\\KhaiCharacter",
                                        "Characters\\Khai\\PlayerData\\KhaiExtra",
                                        typeof(BHKhai), paletteChoice, KHAI_INDEX);
                    break;
                case SHINJI_INDEX:
                    data = new BHFighterData("Characters\\Shinji\\Spritesheet\\ShinjiSpriteSheet",
                                        "Characters\\Shinji\\Palette\\Shinjipalette",
                                        "Characters\\Shinji\\PlayerData\\ShinjiCharacter",
                                        "Characters\\Shinji\\PlayerData\\ShinjiExtra",
                                        typeof(BHShinji), paletteChoice, SHINJI_INDEX);
                    break;
                case HW_INDEX:
                    data = new BHFighterData("Characters\\HW\\Spritesheet\\HWSpriteSheet",
                                        "Characters\\HW\\Palette\\HWpalette",
                                        "Characters\\HW\\PlayerData\\HWCharacter",
                                        "Characters\\HW\\PlayerData\\HWExtra",
                                        typeof(BHHW), paletteChoice, HW_INDEX);
                    break;
                case BRYAN_INDEX:
                    data = new BHFighterData("Characters\\Bryan\\Spritesheet\\BryanSpriteSheet",
                                        "Characters\\Bryan\\Palette\\Bryanpalette",
                                        "Characters\\Bryan\\PlayerData\\BryanCharacter",
                                        "Characters\\Bryan\\PlayerData\\BryanExtra",
                                        typeof(BHBryan), paletteChoice, BRYAN_INDEX);
                    break;
                case RYKEN_INDEX:
                    data = new BHFighterData("Characters\\Ryken\\Spritesheet\\RykenSpriteSheet",
                                        "Characters\\Ryken\\Palette\\Rykenpalette",
                                        "Characters\\Ryken\\PlayerData\\RykenCharacter",
                                        "Characters\\Ryken\\PlayerData\\RykenExtra",
                                        typeof(BHRyken), paletteChoice, RYKEN_INDEX);
                    break;
                case ARVID_INDEX:
                    data = new BHFighterData("Characters\\Arvid\\Spritesheet\\ArvidSpriteSheet",
                                        "Characters\\Arvid\\Palette\\Arvidpalette",
                                        "Characters\\Arvid\\PlayerData\\ArvidCharacter",
                                        "Characters\\Arvid\\PlayerData\\ArvidExtra",
                                        typeof(BHArvid), paletteChoice, ARVID_INDEX);
                    break;
                case MAI_INDEX:
                    data = new BHFighterData("Characters\\Mai\\Spritesheet\\MaiSpriteSheet",
                                        "Characters\\Mai\\Palette\\Maipalette",
                                        "Characters\\Mai\\PlayerData\\MaiCharacter",
                                        "Characters\\Mai\\PlayerData\\MaiExtra",
                                        typeof(BHMai), paletteChoice, MAI_INDEX);
                    break;
                default:
                    data = new BHFighterData("Characters\\Jiro\\Spritesheet\\JiroSpriteSheet",
                                        "Characters\\Jiro\\Palette\\JiroPalette",
                                        "Characters\\Jiro\\PlayerData\\JiroCharacter",
                                        "Characters\\Jiro\\PlayerData\\JiroExtra",
                                        typeof(BHJiro), paletteChoice, JIRO_INDEX);
                    break;
            }
        }
        /// <summary>
        /// Releases every controller wrapper this screen created, including any second one made
        /// when a pad joined, before the base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (BHInput input in inputs)
            {
                if (input != null)
                {
                    input.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Draws the exit hint as a text label followed by a button glyph string from ButtonFont at
        /// half scale. The glyph's X offset is measured from the label with one extra trailing
        /// space, giving a small gap.
        /// </summary>
        private void DrawInstruction(ref SpriteBatch sb)
        {
            sb.DrawString(BHRoot.fontMedium, "Exit or Cancel:  ", new Vector2(400, 610), Color.White);
            sb.DrawString(BHRoot.ButtonFont, "jod", new Vector2(400 + BHRoot.fontMedium.MeasureString("Exit or Cancel:   ").X, 580),
                Color.White, 0f, Vector2.Zero, .5f, SpriteEffects.None, 0);
        }
        public override void Draw(GameTime gameTime)
        {
            // The sprite batch is shared through the game services and is not created here.
            SpriteBatch sb = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Game.GraphicsDevice.Clear(Color.DarkRed);
            // BackToFront sorting means a larger layer depth is drawn further back. The background
            // at 1 and the ink at .999 sit behind everything, and the white text at .4 covers its
            // black shadow at .5.
            sb.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied);
            sb.Draw(BHMainMenu.backgroundTexture, BHRoot.RECT_GAME_WINDOW, null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, 1f);
            
                sb.Draw(BHMainMenu.backgroundTextureInk, BHRoot.RECT_GAME_WINDOW, null, Color.White, 0f, Vector2.Zero, SpriteEffects.None, .999f);
            // Trial mode uses the second icon sheet.
            sb.Draw(CharIcons[Guide.IsTrialMode ? 1 : 0], CharIconsPosition, null, Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, .5f);
            int titleIndex = 0;
            // Selects which source rectangle of BHMainMenu.ModesRects is shown as the title.
            // Arcade, Versus, Challenge and Training have their own entries, and every other mode
            // uses entry 11.
            switch (modeType)
            {
                case BHModeType.Versus:
                    titleIndex = 1;
                    break;
                case BHModeType.Challenge:
                    titleIndex = 2;
                    break;
                case BHModeType.Training:
                    titleIndex = 3;
                    break;
                case BHModeType.Arcade:
                    titleIndex = 0;
                    break;
                default:
                    titleIndex = 11;
                    break;
            }
            sb.Draw(BHMainMenu.selections, new Vector2(640f, 50), BHMainMenu.ModesRects[titleIndex], Color.White, 0.0f, new Vector2((float)(BHMainMenu.selections.Width * 0.5), 0.0f), 1f, SpriteEffects.None, 0.0f);
            for (int i = 0; i < charLists.Length; i++)
            {
                if (charLists[i] != null)
                {
                    // The cursor sits over the grid cell of that player's current column and row.
                    // For example, column 2 of row 1 is drawn at x = 386 + 2 × icon width and y =
                    // 120 + 2 × icon height, because one icon height is already added before the
                    // row offset.
                    Vector2 positionIcons = new Vector2(386f, CharIconsPosition.Y + PlayerIcons[i].Height);
                    positionIcons.X += PlayerIcons[i].Width * charLists[i].CurrentCol;
                    positionIcons.Y += PlayerIcons[i].Height * charLists[i].CurrentRow;
                    // Each draw advances the blink counter. The cursor is visible on 4 of every 6
                    // frames (counter mod 6 from 0 to 3), and it stays solid once that player has
                    // locked a character.
                    if ((IconBlinks[i]++ % 6) <= 3 || playerChoices[i] >= 0)
                    {
                        sb.Draw(PlayerIcons[i], positionIcons, null, Color.White, 0f,
                            Vector2.Zero, 1, SpriteEffects.None, .25f);
                    }
                    
                    // For player one, the portrait's bottom-left corner is placed at the window's
                    // bottom-left. For player two, the origin moves to the portrait's right edge
                    // and the position to the window's right edge, so the flipped image sits at
                    // the bottom-right corner.
                    sb.Draw(BHRoot.CharLargePortraits[charLists[i].CurrentChoice], new Vector2(i * BHRoot.RECT_GAME_WINDOW.Width, BHRoot.RECT_GAME_WINDOW.Height), null, Color.White, 0f,
                        new Vector2(i * BHRoot.CharLargePortraits[charLists[i].CurrentChoice].Width, BHRoot.CharLargePortraits[charLists[i].CurrentChoice].Height),
                        1, i == 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally, .8f);
                    if (i == 0)
                    {
                        sb.DrawString(BHRoot.fontLarge, BHCharSelect.CharNames[charLists[i].CurrentChoice],
                            new Vector2(BHRoot.RECT_TITLE_SAFE.X + 55, 80f),
                            Color.Black, 0f, Vector2.Zero, 1, SpriteEffects.None, .5f);
                        sb.DrawString(BHRoot.fontLarge, BHCharSelect.CharNames[charLists[i].CurrentChoice],
                            new Vector2(BHRoot.RECT_TITLE_SAFE.X + 50, 75f),
                            Color.White, 0f, Vector2.Zero, 1, SpriteEffects.None, .4f);
                    }
                    else
                    {
                        // Setting the origin to the full text width right-aligns player two's name
                        // at the title-safe width. The black copy sits 5 pixels lower and to the
                        // right, which gives a drop shadow.
                        sb.DrawString(BHRoot.fontLarge, BHCharSelect.CharNames[charLists[i].CurrentChoice],
                            new Vector2(BHRoot.RECT_TITLE_SAFE.Width - 45, 80f),
                            Color.Black, 0f, BHRoot.fontLarge.MeasureString(BHCharSelect.CharNames[charLists[i].CurrentChoice]) * new Vector2(1, 0), 1, SpriteEffects.None, .5f);
                        sb.DrawString(BHRoot.fontLarge, BHCharSelect.CharNames[charLists[i].CurrentChoice],
                            new Vector2(BHRoot.RECT_TITLE_SAFE.Width - 50, 75f),
                            Color.White, 0f, BHRoot.fontLarge.MeasureString(BHCharSelect.CharNames[charLists[i].CurrentChoice]) * new Vector2(1, 0), 1, SpriteEffects.None, .4f);
                    }
                    if (modeType == BHModeType.ExCar)
                    {
                        // Shows the car game high score for whichever character is under the
                        // cursor.
                        string s = "High Score:  " + BHSaveLoad.GameData.CarGameScores[charLists[i].CurrentChoice];
                        // Multiplying by i gives an origin of zero for player one, which is
                        // left-aligned at x 80. For player two the origin is the text width, so it
                        // is right-aligned at x 1200.
                        Vector2 measurement = BHRoot.fontMedium.MeasureString(s) * i;
                        measurement.Y = 0;
                        sb.DrawString(BHRoot.fontMedium, s, 
                            5f * Vector2.One + new Vector2(80 + i * 1120, 50f), 
                            Color.Black, 0f, measurement, 1, SpriteEffects.None, .5f);
                        sb.DrawString(BHRoot.fontMedium, s, new Vector2(80 + i * 1120, 50f),
                            Color.White, 0f, measurement, 1, SpriteEffects.None, .4f);
                    }
                }
            }
            if (modeType == BHModeType.Versus || modeType == BHModeType.ExCar || modeType == BHModeType.ExVolley)
            {
                // Uses player one's blink counter so the join prompt is visible for 32 frames out
                // of every 64. It appears only while a controller slot is still empty in the
                // two-player modes.
                if (IconBlinks[0] % 64 < 32)
                {
                    if ((inputs[1] == null) || (inputs[0] == null))
                    {
                        sb.DrawString(BHRoot.fontDebug, topMessage[0], new Vector2(1200, 60), Color.White,
                       0f, new Vector2(topMessageMeasurements[0].X, 0), 1, SpriteEffects.None, 0);
                    }
                }
            }
            DrawInstruction(ref sb);
            sb.End();
            base.Draw(gameTime);
        }
    }
}
