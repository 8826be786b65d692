/*
 * Drives the running game through the title screen, the mode wheel and the options menu with
 * simulated pad presses, checking the effects in the static game state. That state includes
 * BHSaveLoad.GameData, BHRoot's controlling players and the global sound list. Non-public menu
 * fields are read by name through GameRun.Field. The helpers below start each test from the same
 * place: StartToMainMenu reaches the wheel, OpenOptions moves from there to Options, and Shown
 * reads the text of an options row. Profile tests use a non-trial run, set up under run.SaveRoot,
 * and wait for the save file or the save/load thread before they assert.
 */
using System;
using System.IO;
using BattleHighSB;
using BattleHighSB.Characters;
using BattleHighSB.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BattleHigh.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Trial defaults to true, so only the tests that pass false see the full game.
        /// </summary>
        private static GameRun StartToMainMenu(bool trial = true)
        {
            return Fight.ToMainMenu(trial);
        }

        /// <summary>
        /// From the Versus choice the wheel starts on, two steps up go one past Arcade to Options.
        /// The menu may appear a few frames after A, so the helper waits for it.
        /// </summary>
        private static BHOptionsMenu OpenOptions(GameRun run)
        {
            run.Press(Buttons.DPadUp);
            run.Press(Buttons.DPadUp);
            run.Press(Buttons.A);
            run.StepUntil(() => run.Find<BHOptionsMenu>() != null);
            return run.Find<BHOptionsMenu>();
        }

        /// <summary>
        /// Row 0 holds the difficulty, so Shown(options, 0) is the text the player sees for it.
        /// </summary>
        private static string Shown(BHOptionsMenu options, int row)
        {
            return ((string[])GameRun.Field(options, "SecondaryString"))[row];
        }

        [Fact]
        public void TitleStartOpensTheModeWheelAndLoadsTheDemoArt()
        {
            using (GameRun run = new GameRun())
            {
                // The game opens on the splash screen. Start replaces it with the main menu and
                // loads the demo art and the default profile.
                Assert.NotNull(run.Find<BHSplashScreen>());
                run.Press(Buttons.Start);
                run.StepUntil(() => run.Find<BHMainMenu>() != null);

                Assert.Null(run.Find<BHSplashScreen>());
                Assert.NotNull(BHDemoReminder.DemoTexture);
                Assert.NotNull(BHCharSelect.CharIcons[1]);
                Assert.Equal(50, BHSaveLoad.GameData.SFXVol);
            }
        }

        [Fact]
        public void PadFourCanStartTheGameFromTheTitle()
        {
            using (GameRun run = new GameRun())
            {
                // Only pad Four presses Start, and that pad becomes the controlling player.
                run.Press(PlayerIndex.Four, Buttons.Start);
                run.StepUntil(() => run.Find<BHMainMenu>() != null, 10);
                Assert.Equal(PlayerIndex.Four, BHRoot.ControllingPlayer);
                // ControllingPlayer and SubPlayer are static, so they are set back to pad One to
                // keep later tests from running under pad Four.
                BHRoot.ControllingPlayer = BHRoot.SubPlayer = PlayerIndex.One;
            }
        }

        [Fact]
        public void TheWheelTurnsWithAClickAndBackQuits()
        {
            using (GameRun run = StartToMainMenu())
            {
                BHMainMenu menu = run.Find<BHMainMenu>();
                BHMenuList modes = (BHMenuList)GameRun.Field(menu, "modeList");
                Assert.Equal((int)BHModeType.Versus, modes.CurrentChoice);
                // Each turn of the wheel adds at least one entry to the sound list, so three
                // presses must add three or more.
                int sounds = BHRoot.GlobalSFXList.SFXIntList.Count;

                run.Press(Buttons.DPadDown);
                Assert.Equal((int)BHModeType.Challenge, modes.CurrentChoice);
                run.Press(Buttons.DPadUp);
                run.Press(Buttons.DPadUp);
                Assert.Equal((int)BHModeType.Arcade, modes.CurrentChoice);
                Assert.True(BHRoot.GlobalSFXList.SFXIntList.Count >= sounds + 3);

                // Back on the wheel quits outright: it sets exiting and empties the root's
                // components.
                run.Press(Buttons.Back);
                Assert.True(BHMainMenu.exiting);
                Assert.Empty(run.Root.Components);
            }
        }

        [Fact]
        public void TrialBuyButtonShowsTheSignInMessage()
        {
            using (GameRun run = StartToMainMenu())
            {
                // The sign-in message only goes to the console here, so Console.Out is captured.
                // The finally block restores it even when Press throws, so later tests don't write
                // into the StringWriter.
                TextWriter console = Console.Out;
                StringWriter written = new StringWriter();
                Console.SetOut(written);
                try
                {
                    run.Press(Buttons.Y);
                }
                finally
                {
                    Console.SetOut(console);
                }
                Assert.Contains("Sign-In Required", written.ToString());
                // The message leaves the main menu in place.
                Assert.NotNull(run.Find<BHMainMenu>());
            }
        }

        [Fact]
        public void LockedModesBuzzAndShowTheDemoReminderInTrial()
        {
            using (GameRun run = StartToMainMenu())
            {
                // Each count is how many steps down from Versus reach a mode locked in trial; 1 is
                // Challenge. Moving back up by the same count returns to Versus for the next pass.
                foreach (int downs in new[] { 1, 4, 5, 2 })
                {
                    run.Repeat(Buttons.DPadDown, downs);
                    run.Press(Buttons.A);
                    Assert.NotNull(run.Find<BHDemoReminder>());
                    Assert.NotNull(run.Find<BHMainMenu>());
                    Assert.Null(run.Find<BHCharSelect>());
                    Assert.Null(run.Find<BHJournal>());
                    Assert.Null(run.Find<BHHonorRoll>());
                    Assert.Null(run.Find<BHMiniGameSelect>());
                    // The reminder stays up for a while. Waiting for it to close keeps it from
                    // eating the next pass's input.
                    run.StepUntil(() => run.Find<BHDemoReminder>() == null, 2000);
                    run.Repeat(Buttons.DPadUp, downs);
                }
            }
        }

        [Fact]
        public void OptionsClampDifficultyStepRoundTimeAndVolumesAndReset()
        {
            using (GameRun run = StartToMainMenu())
            {
                BHOptionsMenu options = OpenOptions(run);
                // Difficulty starts at its default of 4. Six steps right would reach 10 but stop
                // at 8, and nine steps left would reach -1 but stop at 1.
                run.Repeat(Buttons.DPadRight, 6);
                Assert.Equal(8, BHSaveLoad.GameData.Difficulty);
                run.Repeat(Buttons.DPadLeft, 9);
                Assert.Equal(1, BHSaveLoad.GameData.Difficulty);
                Assert.Equal("1", Shown(options, 0));

                // Row 1 is the round timer. One step right from 99 gives infinite time, and five
                // steps left from there end at 30.
                run.Press(Buttons.DPadDown);
                run.Press(Buttons.DPadRight);
                Assert.True(float.IsPositiveInfinity(BHSaveLoad.GameData.RoundTimer));
                run.Repeat(Buttons.DPadLeft, 5);
                Assert.Equal(30, BHSaveLoad.GameData.RoundTimer);

                // Two steps down skip row 2, the button configuration, and land on the music
                // volume. Volumes move by one per press: 50 to 51, then the sound volume 50 to 49.
                run.Press(Buttons.DPadDown);
                run.Press(Buttons.DPadDown);
                int sounds = BHRoot.GlobalSFXList.SFXIntList.Count;
                run.Press(Buttons.DPadRight);
                Assert.Equal(51, BHSaveLoad.GameData.BGMVol);
                run.Press(Buttons.DPadDown);
                run.Press(Buttons.DPadLeft);
                Assert.Equal(49, BHSaveLoad.GameData.SFXVol);
                // Each volume change plays at least one sound, so the two presses add at least two
                // entries.
                Assert.True(BHRoot.GlobalSFXList.SFXIntList.Count >= sounds + 2);

                // Three more steps down from the sound row reach the reset row. It restores every
                // default: difficulty 4, timer 99, both volumes 50.
                run.Press(Buttons.DPadDown);
                run.Press(Buttons.DPadDown);
                run.Press(Buttons.DPadDown);
                run.Press(Buttons.A);
                Assert.Equal(4, BHSaveLoad.GameData.Difficulty);
                Assert.Equal(99, BHSaveLoad.GameData.RoundTimer);
                Assert.Equal(50, BHSaveLoad.GameData.BGMVol);
                Assert.Equal(50, BHSaveLoad.GameData.SFXVol);
            }
        }

        [Fact]
        public void ButtonConfigurationRebindsResetsAndExits()
        {
            using (GameRun run = StartToMainMenu())
            {
                BHOptionsMenu options = OpenOptions(run);
                // Row 2 opens the button layover. The options menu is disabled while the layover
                // is open, so presses reach only the layover.
                run.Press(Buttons.DPadDown);
                run.Press(Buttons.DPadDown);
                run.Press(Buttons.A);
                Assert.NotNull(run.Find<BHButtonConfigLayover>());
                Assert.False(options.Enabled);

                // Pressing B leaves pad B bound to LPunch. Six rows down and A then bind it to
                // HKick in the live input table.
                run.Press(Buttons.B);
                Assert.Equal(BHInputButtons.LPunch, BHInput.InputDictionaries[0][Buttons.B]);
                run.Repeat(Buttons.DPadDown, 6);
                run.Press(Buttons.A);
                Assert.Equal(BHInputButtons.HKick, BHInput.InputDictionaries[0][Buttons.B]);
                // The row below exits. Exiting removes the layover, re-enables the options, and
                // copies the new binding into the profile's BInput.
                run.Press(Buttons.DPadDown);
                run.Press(Buttons.A);

                Assert.Null(run.Find<BHButtonConfigLayover>());
                Assert.True(options.Enabled);
                Assert.Equal(BHInputButtons.HKick, BHSaveLoad.GameData.BInput[0]);
            }
        }

        [Fact]
        public void CreditsScrollAndGoBackToOptions()
        {
            using (GameRun run = StartToMainMenu())
            {
                BHOptionsMenu options = OpenOptions(run);
                // Two steps up from the top row reach Credits. Credits replaces the options menu
                // on screen.
                run.Repeat(Buttons.DPadUp, 2);
                run.Press(Buttons.A);
                BHCredits credits = run.Find<BHCredits>();
                Assert.NotNull(credits);
                Assert.Null(run.Find<BHOptionsMenu>());

                Vector2 start = (Vector2)GameRun.Field(credits, "position");
                // Over 30 frames the credits position moves to a smaller Y, so the text scrolls up
                // the screen.
                run.Step(30);
                Assert.True(((Vector2)GameRun.Field(credits, "position")).Y < start.Y);

                run.Press(Buttons.B);
                Assert.Null(run.Find<BHCredits>());
                // Back from Credits brings back the same options instance, not a new one.
                Assert.Same(options, run.Find<BHOptionsMenu>());
            }
        }

        [Fact]
        public void SaveWritesTheProfileAndLoadBringsItBack()
        {
            using (GameRun run = StartToMainMenu(trial: false))
            {
                BHOptionsMenu options = OpenOptions(run);
                // Difficulty goes from 4 to 5, then five steps down reach the Save row.
                run.Press(Buttons.DPadRight);
                run.Repeat(Buttons.DPadDown, 5);
                run.Press(Buttons.A);
                string file = Path.Combine(run.SaveRoot, "BattleHigh", "SaveData.xml");
                // The wait ends only once the file exists and has content, so a partly written
                // file doesn't end it.
                run.StepUntil(() => File.Exists(file) && new FileInfo(file).Length > 0);
                run.Step(10);

                // Back on row 0, two steps left lower the difficulty from 5 to 3 in memory only.
                // The saved file still holds 5.
                run.Repeat(Buttons.DPadUp, 5);
                run.Press(Buttons.DPadLeft);
                run.Press(Buttons.DPadLeft);
                Assert.Equal(3, BHSaveLoad.GameData.Difficulty);

                // Six steps down from row 0 reach Load. Loading brings back the saved 5, and the
                // difficulty row's text catches up a few frames later.
                run.Repeat(Buttons.DPadDown, 6);
                run.Press(Buttons.A);
                run.StepUntil(() => BHSaveLoad.GameData.Difficulty == 5);
                run.StepUntil(() => Shown(options, 0) == "5");
            }
        }

        [Fact]
        public void AfterACorruptSaveLoadsAsDefaultsTheNextSaveKeepsWhatWasPlayed()
        {
            // The game is built without pressing Start. This lets a broken file, an XML root that
            // is never closed, be in place before the first load runs.
            using (GameRun run = new GameRun(trial: false))
            {
                string file = Path.Combine(run.SaveRoot, "BattleHigh", "SaveData.xml");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, "<BHGameData>");
                run.Press(Buttons.Start);
                run.StepUntil(() => run.Find<BHMainMenu>() != null);
                OpenOptions(run);
                // The load runs on the save/load thread. Waiting until that thread ends makes sure
                // the failed load has finished before the defaults are checked.
                run.StepUntil(() => !((System.Threading.Thread)GameRun.Field(BHRoot.GlobalSaveLoad, "_thread")).IsAlive);
                Assert.Equal(4, BHSaveLoad.GameData.Difficulty);

                // Saving after the failed load must write the value chosen in play over the broken
                // file.
                run.Press(Buttons.DPadRight);
                run.Repeat(Buttons.DPadDown, 5);
                run.Press(Buttons.A);
                run.StepUntil(() => File.ReadAllText(file).Contains("<Difficulty>5</Difficulty>"));
            }
        }

        [Fact]
        public void TrialThrowsALoadedSaveAwayForDefaults()
        {
            // The trial run still writes the save. What trial changes is the load: loading gives
            // back the defaults, not the saved 5.
            using (GameRun run = StartToMainMenu())
            {
                BHOptionsMenu options = OpenOptions(run);
                run.Press(Buttons.DPadRight);
                run.Repeat(Buttons.DPadDown, 5);
                run.Press(Buttons.A);
                string file = Path.Combine(run.SaveRoot, "BattleHigh", "SaveData.xml");
                run.StepUntil(() => File.Exists(file) && File.ReadAllText(file).Contains("<Difficulty>5</Difficulty>"));

                run.Press(Buttons.DPadDown);
                run.Press(Buttons.A);
                run.StepUntil(() => BHSaveLoad.GameData.Difficulty == 4 && Shown(options, 0) == "4");
            }
        }
    }
}
