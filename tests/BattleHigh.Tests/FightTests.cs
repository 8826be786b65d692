/*
 * Drives the whole game through simulated pad input in xUnit tests. Each fact opens a GameRun at
 * the title through Fight.ToMainMenu and disposes it when done. Fight presses through the menus
 * into a match, Rounds plays a match out, and the facts then check match, menu and save state.
 * Private fields are read by name through GameRun.Field. Tests often set health or energy directly
 * so that a round or a special move needs only a hit or two. Many checks read static state
 * (BHMatch.observer, BHSaveLoad.GameData, the BHPauseMenu flags) rather than the objects a test
 * holds.
 */
using System;
using System.IO;
using System.Linq;
using BattleHighSB;
using BattleHighSB.Characters;
using BattleHighSB.Characters.Individual;
using BattleHighSB.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BattleHigh.Tests
{
    /// <summary>
    /// Drives the game from the title into matches: character select, stage select, the loader
    /// and the fight itself.
    /// </summary>
    public static class Fight
    {
        // Roster indices as the character-select grid shows them; pad One starts on H.W. (row 1,
        // column 1) and a second cursor on Arvid (row 1, column 2).
        private static readonly int[][] Grid = { new[] { 8, 0, 1, 5 }, new[] { 7, 9, 6, 4 } };

        /// <summary>
        /// Start on the title leads to the main menu; the trial flag is only handed to GameRun.
        /// </summary>
        public static GameRun ToMainMenu(bool trial)
        {
            GameRun run = new GameRun(trial);
            run.Press(Buttons.Start);
            run.StepUntil(() => run.Find<BHMainMenu>() != null);
            return run;
        }

        /// <summary>
        /// Turns the wheel from Versus by the given rows (negative is up) and chooses.
        /// </summary>
        public static void ChooseMode(GameRun run, int rowsDown)
        {
            // Rows used by the tests, as their assertions show: 0 is Versus, -1 Arcade, 1
            // Challenge, 3 Training and 5 the honor roll.
            for (int i = 0; i < Math.Abs(rowsDown); i++)
            {
                run.Press(rowsDown > 0 ? Buttons.DPadDown : Buttons.DPadUp);
            }
            run.Press(Buttons.A);
        }

        /// <summary>
        /// Presses up or down to the roster's row first, then left or right to its column, starting
        /// from the given row and column. A roster not found in row 0 is taken to be in row 1.
        /// Example: from (1, 1) to roster 5, which is Grid[0][3], it presses Up once and Right
        /// twice.
        /// </summary>
        public static void MoveCursor(GameRun run, PlayerIndex pad, int row, int col, int roster)
        {
            int toRow = Grid[0].Contains(roster) ? 0 : 1;
            int toCol = Array.IndexOf(Grid[toRow], roster);
            for (; row < toRow; row++) run.Press(pad, Buttons.DPadDown);
            for (; row > toRow; row--) run.Press(pad, Buttons.DPadUp);
            for (; col < toCol; col++) run.Press(pad, Buttons.DPadRight);
            for (; col > toCol; col--) run.Press(pad, Buttons.DPadLeft);
        }

        /// <summary>
        /// Waits for a match to exist (limit 3000), then until it is in gameplay or has a pre-fight
        /// dialogue up (limit 900). Callers therefore get the match either fighting or at its
        /// dialogue.
        /// </summary>
        public static BHMatch WaitForMatch(GameRun run)
        {
            run.StepUntil(() => run.Find<BHMatch>() != null, 3000);
            BHMatch match = run.Find<BHMatch>();
            run.StepUntil(() => match.IsInGamePlay || BHMatch.dialogue != null, 900);
            return match;
        }

        /// <summary>
        /// Versus from the main menu: pad Two joins, each pad locks its fighter, the first stage.
        /// </summary>
        public static BHMatch Versus(GameRun run, int one, int two)
        {
            // Start on pad Two joins it, so it can move its cursor from (1, 2) while pad One moves
            // from (1, 1).
            ChooseMode(run, 0);
            run.StepUntil(() => run.Find<BHCharSelect>() != null);
            run.Press(PlayerIndex.Two, Buttons.Start);
            MoveCursor(run, PlayerIndex.One, 1, 1, one);
            MoveCursor(run, PlayerIndex.Two, 1, 2, two);
            run.Press(PlayerIndex.One, Buttons.A);
            run.Press(PlayerIndex.Two, Buttons.A);
            run.StepUntil(() => run.Find<BHStageSelect>() != null);
            // Confirms whichever stage the list starts on.
            run.Press(Buttons.A);
            return WaitForMatch(run);
        }

        /// <summary>
        /// Training or Challenge: pad One locks its fighter, then the dummy on the same pad.
        /// </summary>
        public static BHMatch Practice(GameRun run, int rowsDown, int fighter)
        {
            ChooseMode(run, rowsDown);
            run.StepUntil(() => run.Find<BHCharSelect>() != null);
            MoveCursor(run, PlayerIndex.One, 1, 1, fighter);
            // The first A locks pad One's fighter; the second locks the dummy from the same
            // cursor.
            run.Press(Buttons.A);
            run.Press(Buttons.A);
            run.StepUntil(() => run.Find<BHStageSelect>() != null);
            run.Press(Buttons.A);
            return WaitForMatch(run);
        }

        public static BHMatch Arcade(GameRun run, int fighter)
        {
            // Arcade has no stage select, so the match follows the lock.
            ChooseMode(run, -1);
            run.StepUntil(() => run.Find<BHCharSelect>() != null);
            MoveCursor(run, PlayerIndex.One, 1, 1, fighter);
            run.Press(Buttons.A);
            return WaitForMatch(run);
        }

        public static BHFighterBase[] Fighters(BHMatch match)
        {
            // Read by reflection from the match's private fighters field.
            return (BHFighterBase[])GameRun.Field(match, "fighters");
        }

        /// <summary>
        /// Walks the pad's fighter up to its opponent.
        /// </summary>
        public static void Approach(GameRun run, PlayerIndex pad, BHFighterBase fighter, float distance = 70)
        {
            // Makes up to 400 one-step moves while the X gap is greater than distance (70 by
            // default): Side 1 walks right, any other value walks left. Releasing the pad and
            // stepping twice more lets the walk stop before the caller acts.
            for (int i = 0; i < 400 && Math.Abs(fighter.Position.X - fighter.opponent.Position.X) > distance; i++)
            {
                Pad.Hold(pad, fighter.Side == 1 ? Buttons.DPadRight : Buttons.DPadLeft);
                run.Step(1);
            }
            Pad.Release(pad);
            run.Step(2);
        }

        /// <summary>
        /// Holds each step of a motion on the pad for three frames, then lets go.
        /// </summary>
        public static void Motion(GameRun run, PlayerIndex pad, params Buttons[][] steps)
        {
            // Each step is a set of buttons held together, such as down with left for a diagonal.
            // The buttons are screen directions, so callers choose left or right from the
            // fighter's facing.
            foreach (Buttons[] step in steps)
            {
                Pad.Hold(pad, step);
                run.Step(3);
            }
            Pad.Release(pad);
        }

        /// <summary>
        /// Counts the pixels of the given colour on the last frame drawn.
        /// </summary>
        public static int PixelsOf(GameRun run, Color color)
        {
            // Assumes a 1280 by 720 back buffer and counts exact colour matches only.
            Color[] screen = new Color[1280 * 720];
            run.Root.GraphicsDevice.GetBackBufferData(screen);
            return screen.Count(c => c == color);
        }

        /// <summary>
        /// Lands light punches until the opponent's health drops below the given value.
        /// </summary>
        public static void HitUntil(GameRun run, PlayerIndex pad, BHFighterBase fighter, Func<bool> done, int tries = 40)
        {
            // Each try walks in, taps X and waits 20 steps. done is tested before every try and
            // once more by the assertion, so a predicate with side effects runs that often. The
            // test fails if done is still false after tries (40) attempts.
            for (int i = 0; i < tries && !done(); i++)
            {
                Approach(run, pad, fighter);
                run.Press(pad, Buttons.X);
                run.Step(20);
            }
            Assert.True(done(), "the attacks did not land");
        }
    }

    public static class Rounds
    {
        /// <summary>
        /// Wins the two rounds for the pad's fighter by knocking out a weakened opponent, then
        /// waits for the win screen.
        /// </summary>
        public static void Win(GameRun run, BHMatch match, int index)
        {
            // Fighter 0 plays on pad One, fighter 1 on pad Two.
            BHFighterBase fighter = Fight.Fighters(match)[index];
            PlayerIndex pad = index == 0 ? PlayerIndex.One : PlayerIndex.Two;
            // Plays until the fighter has two wins, starting after any round already won, so it
            // also finishes a match that stands at one win.
            for (int round = fighter.Wins + 1; round <= 2; round++)
            {
                run.StepUntil(() => match.IsInGamePlay, 1200);
                // The opponent's health is set to 30 so that a landed punch or two ends the round.
                fighter.opponent.Health = 30;
                Fight.HitUntil(run, pad, fighter, () => fighter.opponent.Health <= 0);
                run.StepUntil(() => fighter.Wins == round, 900);
            }
            // After the last round it waits for the win screen.
            run.StepUntil(() => run.Find<BHWinScreen>() != null, 2400);
        }

        /// <summary>
        /// Loses both rounds to the CPU, which knocks out the player's weakened fighter.
        /// </summary>
        public static void LoseToCpu(GameRun run, BHMatch match)
        {
            BHFighterBase player = Fight.Fighters(match)[0];
            BHFighterBase cpu = player.opponent;
            for (int round = cpu.Wins + 1; round <= 2; round++)
            {
                run.StepUntil(() => match.IsInGamePlay, 1200);
                // The player's health is set to 1 each round so that any CPU hit ends it; the long
                // limit leaves the CPU time to come in and land one.
                player.Health = 1;
                run.StepUntil(() => cpu.Wins == round, 3600);
            }
            run.StepUntil(() => run.Find<BHWinScreen>() != null, 2400);
        }
    }

    public class FightTests
    {
        [Fact]
        public void CharacterSelectLocksCancelsAndLetsASecondPadJoin()
        {
            using (GameRun run = Fight.ToMainMenu(trial: false))
            {
                Fight.ChooseMode(run, 0);
                BHCharSelect select = run.Find<BHCharSelect>();
                int[] choices = (int[])GameRun.Field(select, "playerChoices");
                int[] palettes = (int[])GameRun.Field(select, "playerPalettes");

                // Pad One starts on H.W. Right moves it to Arvid, and X locks him with palette 2,
                // as the assertions expect; B then clears the choice back to -1.
                run.Press(Buttons.DPadRight);
                run.Press(Buttons.X);
                Assert.Equal(BHCharSelect.ARVID_INDEX, choices[0]);
                Assert.Equal(2, palettes[0]);
                run.Press(Buttons.B);
                Assert.Equal(-1, choices[0]);

                // The second input slot stays empty until pad Two presses Start, which also makes
                // pad Two BHRoot.SubPlayer.
                Assert.Null(((BHInput[])GameRun.Field(select, "inputs"))[1]);
                run.Press(PlayerIndex.Two, Buttons.Start);
                Assert.NotNull(((BHInput[])GameRun.Field(select, "inputs"))[1]);
                Assert.Equal(PlayerIndex.Two, BHRoot.SubPlayer);

                // A locks Arvid again for pad One, whose cursor stayed on him. Pad Two starts on
                // Arvid, moves left onto H.W. and locks.
                run.Press(Buttons.A);
                run.Press(PlayerIndex.Two, Buttons.DPadLeft);
                run.Press(PlayerIndex.Two, Buttons.A);
                BHStageSelect stages = run.Find<BHStageSelect>();
                Assert.NotNull(stages);
                BHMenuList list = (BHMenuList)GameRun.Field(stages, "stageList");
                int first = list.CurrentChoice;
                // Right must change the stage choice, and A must store it in chosenIndex.
                run.Press(Buttons.DPadRight);
                Assert.NotEqual(first, list.CurrentChoice);
                run.Press(Buttons.A);
                Assert.Equal(list.CurrentChoice, BHStageSelect.chosenIndex);

                BHMatch match = Fight.WaitForMatch(run);
                BHFighterBase[] fighters = Fight.Fighters(match);
                // Fighters follow the pads, so pad One's Arvid is fighters[0].
                Assert.Equal(BHCharSelect.ARVID_INDEX, fighters[0].ExtraParameters.CharIndex);
                Assert.Equal(BHCharSelect.HW_INDEX, fighters[1].ExtraParameters.CharIndex);
            }
        }

        [Fact]
        public void VersusIsFoughtOverRoundsToTheWinScreenAndBack()
        {
            using (GameRun run = Fight.ToMainMenu(trial: false))
            {
                BHMatch match = Fight.Versus(run, BHCharSelect.JIRO_INDEX, BHCharSelect.RYKEN_INDEX);
                BHFighterBase jiro = Fight.Fighters(match)[0];
                BHFighterBase ryken = Fight.Fighters(match)[1];
                Assert.Equal("Jiro", jiro.Parameters.Name);
                Assert.Equal("Ryken", ryken.Parameters.Name);
                // The round timer starts from the saved setting.
                Assert.Equal(BHSaveLoad.GameData.RoundTimer, (float)GameRun.Field(match, "timer"), 0);

                // A hit lands; the same hit against a guard does a tenth of the damage.
                Fight.HitUntil(run, PlayerIndex.One, jiro, () => ryken.Health < 1000);
                // The test takes 1000 as Ryken's starting health, so the clean hit dealt 1000 -
                // afterHit.
                float afterHit = ryken.Health;
                // 60 steps let Ryken recover before the guarded attempt.
                run.Step(60);
                Fight.Approach(run, PlayerIndex.One, jiro);
                // Ryken is on the right, so holding Right holds back; it is held 3 steps before
                // the punch.
                Pad.Hold(PlayerIndex.Two, Buttons.DPadRight);
                run.Step(3);
                Pad.Hold(PlayerIndex.One, Buttons.X);
                bool guarded = false;
                for (int i = 0; i < 30; i++)
                {
                    run.Step(1);
                    // X is held for one step only, and the loop watches 30 steps for state 112,
                    // which the test counts as guarding.
                    Pad.Release(PlayerIndex.One);
                    guarded |= ryken.CurrentState == 112;
                }
                Pad.Release(PlayerIndex.Two);
                Assert.True(guarded);
                // The assertion only requires the guarded hit to take less than the clean one.
                Assert.True(afterHit - ryken.Health < 1000 - afterHit);

                // Two rounds, each ended by Jiro knocking out a Ryken set to 30 health.
                for (int round = 1; round <= 2; round++)
                {
                    run.StepUntil(() => match.IsInGamePlay, 900);
                    ryken.Health = 30;
                    Fight.HitUntil(run, PlayerIndex.One, jiro, () => ryken.Health <= 0);
                    run.StepUntil(() => jiro.Wins == round, 900);
                }
                // The score is taken before the win screen so the test can check that the match
                // end adds to it.
                long before = jiro.Score;
                run.StepUntil(() => run.Find<BHWinScreen>() != null, 2400);
                Assert.True(jiro.Score > before);
                Assert.Null(run.Find<BHMatch>());

                // After 120 steps, A returns to character select.
                run.Step(120);
                run.Press(Buttons.A);
                run.StepUntil(() => run.Find<BHCharSelect>() != null);
                Assert.Null(run.Find<BHWinScreen>());
            }
        }
    
        [Fact]
        public void TrainingRefillsTheDummyResetsOnBackAndTogglesTheDebugViews()
        {
            using (GameRun run = Fight.ToMainMenu(trial: true))
            {
                BHMatch match = Fight.Practice(run, 3, BHCharSelect.JIRO_INDEX);
                BHFighterBase jiro = Fight.Fighters(match)[0];
                BHFighterBase dummy = Fight.Fighters(match)[1];
                Assert.Equal(BHModeType.Training, match.modeType);
                // Training has no time limit: the timer is positive infinity.
                Assert.True(float.IsPositiveInfinity((float)GameRun.Field(match, "timer")));
                Assert.IsType<BHFakeInput>(dummy.Input.Super);

                // With the dummy at 10, the hit loop stops once its health rises above 10, and a
                // refill must take it above 900.
                dummy.Health = 10;
                Fight.HitUntil(run, PlayerIndex.One, jiro, () => dummy.Health > 10);
                Assert.True(dummy.Health > 900);

                jiro.Health = 400;
                // Back in mid-match restores Jiro's health and energy to their maximums.
                run.Press(Buttons.Back);
                Assert.Equal(BHFighterBase.Max_Health, jiro.Health);
                Assert.Equal(BHFighterBase.Max_Energy, jiro.Energy);

                run.Press(Buttons.Start);
                Assert.NotNull(run.Find<BHPauseMenu>());
                Assert.True(BHMatch.pause);
                // Four rows down and A turn on the input-data view, and one row more and A turn on
                // the collision view. B then closes the menu and unpauses.
                run.Repeat(Buttons.DPadDown, 4);
                run.Press(Buttons.A);
                run.Press(Buttons.DPadDown);
                run.Press(Buttons.A);
                Assert.True(BHPauseMenu.ViewInputData);
                Assert.True(BHPauseMenu.ViewCollisions);
                run.Step(3);
                run.Press(Buttons.B);
                Assert.Null(run.Find<BHPauseMenu>());
                Assert.False(BHMatch.pause);
                run.Step(10);
            }
        }

        [Fact]
        public void PauseSetsVolumesShowsCommandListsAndLeavesTheMatchWithAnAutosave()
        {
            using (GameRun run = Fight.ToMainMenu(trial: false))
            {
                BHMatch match = Fight.Versus(run, BHCharSelect.MAI_INDEX, BHCharSelect.KHAI_INDEX);
                // Pad Two opens the pause menu and drives it from here on.
                run.Press(PlayerIndex.Two, Buttons.Start);
                Assert.NotNull(run.Find<BHPauseMenu>());

                // Right on the first row must raise the effects volume to 51, and Left on the
                // second row must lower the music volume to 49.
                run.Press(PlayerIndex.Two, Buttons.DPadRight);
                Assert.Equal(51, BHSaveLoad.GameData.SFXVol);
                run.Press(PlayerIndex.Two, Buttons.DPadDown);
                run.Press(PlayerIndex.Two, Buttons.DPadLeft);
                Assert.Equal(49, BHSaveLoad.GameData.BGMVol);

                // The third row opens the command list, which B closes; the fourth opens the
                // button configuration, which Back closes.
                run.Press(PlayerIndex.Two, Buttons.DPadDown);
                run.Press(PlayerIndex.Two, Buttons.A);
                BHCommandListViewer viewer = run.Find<BHCommandListViewer>();
                Assert.NotNull(viewer);
                run.Press(PlayerIndex.Two, Buttons.B);
                Assert.Null(run.Find<BHCommandListViewer>());

                run.Press(PlayerIndex.Two, Buttons.DPadDown);
                run.Press(PlayerIndex.Two, Buttons.A);
                Assert.NotNull(run.Find<BHButtonConfigLayover>());
                run.Press(PlayerIndex.Two, Buttons.Back);
                Assert.Null(run.Find<BHButtonConfigLayover>());

                // The fifth row quits to character select, and the save file under the run's
                // SaveRoot must come to hold the changed effects volume.
                run.Press(PlayerIndex.Two, Buttons.DPadDown);
                run.Press(PlayerIndex.Two, Buttons.A);
                Assert.Null(run.Find<BHMatch>());
                Assert.Null(run.Find<BHPauseMenu>());
                Assert.NotNull(run.Find<BHCharSelect>());
                string file = Path.Combine(run.SaveRoot, "BattleHigh", "SaveData.xml");
                run.StepUntil(() => File.Exists(file) && File.ReadAllText(file).Contains("<SFXVol>51</SFXVol>"));
            }
        }

        [Fact]
        public void ArcadeCpuFightsBackAndAWinAdvancesTheStage()
        {
            using (GameRun run = Fight.ToMainMenu(trial: true))
            {
                BHMatch match = Fight.Arcade(run, BHCharSelect.ARVID_INDEX);
                BHFighterBase player = Fight.Fighters(match)[0];
                BHFighterBase cpu = Fight.Fighters(match)[1];
                // The CPU plays through the AI input, and IsAI is true for its Super but not for
                // the player's.
                Assert.IsType<BHArtificialIntelligence>(cpu.Input);
                Assert.True(cpu.Input.Super.IsAI());
                Assert.False(player.Input.Super.IsAI());
                Assert.Equal(0, BHMatch.observer.arcadeWins);

                // The CPU gets up to 2400 steps to land a hit on its own.
                run.StepUntil(() => player.Health < BHFighterBase.Max_Health, 2400);

                Rounds.Win(run, match, 0);
                // After the win, A leads to the next arcade stage as a new match, with the win
                // counted and the score carried over.
                run.Press(Buttons.A);
                BHMatch second = Fight.WaitForMatch(run);
                Assert.NotSame(match, second);
                Assert.Equal(1, BHMatch.observer.arcadeWins);
                Assert.True(Fight.Fighters(second)[0].Score >= player.Score);
            }
        }

        [Fact]
        public void TrialArcadeStopsAfterThreeWinsWithTheReminder()
        {
            using (GameRun run = Fight.ToMainMenu(trial: true))
            {
                BHMatch match = Fight.Arcade(run, BHCharSelect.JIRO_INDEX);
                // Three stage wins, and after the third, A leads to no new match.
                for (int stage = 1; stage <= 3; stage++)
                {
                    Rounds.Win(run, match, 0);
                    run.Press(Buttons.A);
                    if (stage < 3)
                    {
                        match = Fight.WaitForMatch(run);
                    }
                }
                // The run must end at the main menu with the reminder shown, and the reminder must
                // close within 300 steps.
                run.StepUntil(() => run.Find<BHMainMenu>() != null && run.Find<BHDemoReminder>() != null, 1200);
                Assert.Null(run.Find<BHMatch>());
                run.StepUntil(() => run.Find<BHDemoReminder>() == null, 300);
            }
        }

        [Fact]
        public void ALossOffersAContinueAndNoEndsInGameOver()
        {
            using (GameRun run = Fight.ToMainMenu(trial: true))
            {
                BHMatch match = Fight.Arcade(run, BHCharSelect.SHINJI_INDEX);
                Rounds.LoseToCpu(run, match);
                // After the two lost rounds, 120 steps and A bring up the continue screen.
                run.Step(120);
                run.Press(Buttons.A);
                run.StepUntil(() => run.Find<BHContinue>() != null);

                // A accepts the continue: character select opens flagged as coming from a
                // continue, and A again locks the same fighter.
                run.Press(Buttons.A);
                BHCharSelect select = run.Find<BHCharSelect>();
                Assert.NotNull(select);
                Assert.True((bool)GameRun.Field(select, "_fromContinue"));
                run.Press(Buttons.A);
                match = Fight.WaitForMatch(run);
                Assert.Equal(1, BHMatch.observer.continuesUsed);

                // The continue lowers the difficulty below four; the CPU still waits between its
                // opponent checks.
                BHArtificialIntelligence cpu = (BHArtificialIntelligence)Fight.Fighters(match)[1].Input;
                Assert.True(cpu.Difficulty < 4);
                run.StepUntil(() => match.IsInGamePlay, 1200);
                run.Step(30);
                // 30 steps into gameplay, the CPU's _opponentCheckTime must be above zero.
                Assert.True((float)GameRun.Field(cpu, "_opponentCheckTime") > 0);

                Rounds.LoseToCpu(run, match);
                run.Step(120);
                run.Press(Buttons.A);
                run.StepUntil(() => run.Find<BHContinue>() != null);
                // Down then A declines the continue, giving the game over screen and then the main
                // menu within 900 steps.
                run.Press(Buttons.DPadDown);
                run.Press(Buttons.A);
                Assert.NotNull(run.Find<BHGameOver>());
                run.StepUntil(() => run.Find<BHMainMenu>() != null, 900);
                Assert.Null(run.Find<BHGameOver>());
            }
        }
    
        [Fact]
        public void ChallengeRecordsAClearedComboAndPauseSkipsToTheNext()
        {
            using (GameRun run = Fight.ToMainMenu(trial: false))
            {
                BHMatch match = Fight.Practice(run, 1, BHCharSelect.JIRO_INDEX);
                BHFighterBase jiro = Fight.Fighters(match)[0];
                Assert.Equal(BHModeType.Challenge, match.modeType);
                // In this mode arcadeWins tracks the current challenge: it is 0 before any is
                // cleared.
                Assert.Equal(0, BHMatch.observer.arcadeWins);
                Assert.False(BHSaveLoad.GameData.Challenges[BHCharSelect.JIRO_INDEX][0]);

                // Challenge 1 is a standing light punch.
                Fight.Approach(run, PlayerIndex.One, jiro);
                run.Press(Buttons.X);
                // Clearing challenge 1 both moves the counter on and saves the cleared flag.
                run.StepUntil(() => BHMatch.observer.arcadeWins == 1, 300);
                Assert.True(BHSaveLoad.GameData.Challenges[BHCharSelect.JIRO_INDEX][0]);

                run.Press(Buttons.Start);
                // Five rows down and A skip to the next challenge (counter 2). The row above,
                // chosen with two presses of A, brings the counter back to 0.
                run.Repeat(Buttons.DPadDown, 5);
                run.Press(Buttons.A);
                Assert.Equal(2, BHMatch.observer.arcadeWins);
                run.Press(Buttons.DPadUp);
                run.Press(Buttons.A);
                run.Press(Buttons.A);
                Assert.Equal(0, BHMatch.observer.arcadeWins);
                run.Press(Buttons.B);
                Assert.Null(run.Find<BHPauseMenu>());

                // Inputs recorded after the whole combo leave the challenge cleared.
                int[] combo = BHMatch.observer.controllingCharExtras.ChallengeCombos[0];
                // The combo is fed straight into the recorded inputs, followed by its first input
                // again, and the counter must still come back to 1.
                BHComboCounter.ChallengeComboList.AddRange(combo);
                BHComboCounter.ChallengeComboList.Add(combo[0]);
                run.StepUntil(() => BHMatch.observer.arcadeWins == 1, 300);
            }
        }

        [Fact]
        public void KhaisElbowDropMovesOnceAndMaisArmorCutsTheDamage()
        {
            using (GameRun run = Fight.ToMainMenu(trial: false))
            {
                BHMatch match = Fight.Versus(run, BHCharSelect.KHAI_INDEX, BHCharSelect.MAI_INDEX);
                BHFighterBase khai = Fight.Fighters(match)[0];
                BHMai mai = (BHMai)Fight.Fighters(match)[1];

                // A jump, then quarter circle back and light punch in the air: the drop moves
                // Khai 50 forward once.
                run.Press(Buttons.DPadUp);
                // Khai is pad One on the left, facing right, so Left is back.
                Fight.Motion(run, PlayerIndex.One, new[] { Buttons.DPadDown }, new[] { Buttons.DPadDown, Buttons.DPadLeft },
                    new[] { Buttons.DPadLeft }, new[] { Buttons.DPadLeft, Buttons.X });
                run.StepUntil(() => khai.CurrentState == 2020, 60);
                // X is taken when the drop state 2020 begins and again when it ends. The move must
                // be 50 in Khai's facing, to one decimal place, and no more.
                float start = khai.Position.X;
                run.StepUntil(() => khai.CurrentState != 2020, 300);
                Assert.Equal(start + 50 * khai.Side, khai.Position.X, 1);

                // Under armor a hit takes 35% of the health it takes without.
                Fight.HitUntil(run, PlayerIndex.One, khai, () => mai.Health < BHFighterBase.Max_Health);
                float fullHit = BHFighterBase.Max_Health - mai.Health;
                run.Step(60);
                float before = mai.Health;
                // The predicate runs before each try, so Mai's energy is refilled and armor set
                // before every punch; it returns true once her health drops.
                Fight.HitUntil(run, PlayerIndex.One, khai, () =>
                {
                    mai.Energy = BHFighterBase.Max_Energy;
                    mai.superArmorOn = true;
                    return mai.Health < before;
                });
                // Example: a clean hit of 40 means an armored hit must take 14.
                Assert.Equal(fullHit * .35f, before - mai.Health, 1);
            }
        }

        [Fact]
        public void KhaisSuperHoldsAFighterGrabbedInTheAirThroughTheComboToTheKO()
        {
            using (GameRun run = Fight.ToMainMenu(trial: false))
            {
                BHMatch match = Fight.Versus(run, BHCharSelect.HW_INDEX, BHCharSelect.KHAI_INDEX);
                BHFighterBase hw = Fight.Fighters(match)[0];
                BHFighterBase khai = Fight.Fighters(match)[1];
                // Khai walks in to within 150 and gets full energy for the super.
                Fight.Approach(run, PlayerIndex.Two, khai, 150);
                khai.Energy = BHFighterBase.Max_Energy;

                // Khai faces left: down, back, down, forward and light kick. H.W. jumps as the
                // lunge starts, so the super connects in the air.
                Fight.Motion(run, PlayerIndex.Two, new[] { Buttons.DPadDown }, new[] { Buttons.DPadRight },
                    new[] { Buttons.DPadDown }, new[] { Buttons.DPadLeft, Buttons.A });
                run.StepUntil(() => khai.CurrentState == 2030, 60);
                bool airborne = false;
                for (int i = 0; i < 300 && khai.CurrentState == 2030; i++)
                {
                    // From Khai's fifth animation frame on, H.W. holds up. airborne keeps the last
                    // value read before a step, so it shows whether H.W. was off the ground just
                    // before the lunge state ended.
                    if (khai.animCurrentFrame >= 5) Pad.Hold(PlayerIndex.One, Buttons.DPadUp);
                    airborne = hw.grounded == 0;
                    run.Step(1);
                }
                Pad.Release(PlayerIndex.One);
                Assert.Equal(2031, khai.CurrentState);
                Assert.True(airborne);

                // Seven hits of 48 take the last health: H.W. is held in 170 through all of them,
                // then launched into the KO fall, and the round goes to Khai.
                hw.Health = 7 * 48;
                // Health 336 is 7 * 48. A step counts as a hit when health fell, and H.W. must be
                // in 170 before every step until health reaches 0.
                int hits = 0;
                float health = hw.Health;
                for (int i = 0; i < 600 && health > 0; i++)
                {
                    Assert.Equal(170, hw.CurrentState);
                    run.Step(1);
                    hits += hw.Health < health ? 1 : 0;
                    health = hw.Health;
                }
                Assert.Equal(7, hits);
                // Next come the KO fall state 123 and Khai's first round win.
                run.StepUntil(() => hw.CurrentState == 123, 60);
                run.StepUntil(() => khai.Wins == 1, 900);
            }
        }

        [Fact]
        public void ProjectilesShowNoHitBoxOutsideTheCollisionView()
        {
            using (GameRun run = Fight.ToMainMenu(trial: false))
            {
                BHMatch match = Fight.Versus(run, BHCharSelect.KHAI_INDEX, BHCharSelect.MAI_INDEX);
                BHProjectile whirlwind = (BHProjectile)GameRun.Field(Fight.Fighters(match)[0], "whirlwindProjectile");
                BHProjectile water = Fight.Fighters(match)[1].Projectiles[0];
                // White pixel count before any projectile, as a baseline.
                int white = Fight.PixelsOf(run, Color.White);

                // Khai's whirlwind: forward, down, down-forward, then forward and light punch.
                Fight.Motion(run, PlayerIndex.One, new[] { Buttons.DPadRight }, new[] { Buttons.DPadDown },
                    new[] { Buttons.DPadDown, Buttons.DPadRight }, new[] { Buttons.DPadRight, Buttons.X });
                run.StepUntil(() => whirlwind.Active, 60);
                // One step so the drawn frame includes the active whirlwind. A rise of 1000 white
                // pixels or more counts as a box drawn over it.
                run.Step(1);
                Assert.True(Fight.PixelsOf(run, Color.White) - white < 1000, "a white box covers the whirlwind");

                // Mai's water, facing left: quarter circle back and light punch.
                Fight.Motion(run, PlayerIndex.Two, new[] { Buttons.DPadDown }, new[] { Buttons.DPadDown, Buttons.DPadRight },
                    new[] { Buttons.DPadRight }, new[] { Buttons.DPadRight, Buttons.X });
                run.StepUntil(() => water.Active, 60);
                run.Step(1);
                // Any light-blue pixel at all fails the water check.
                Assert.Equal(0, Fight.PixelsOf(run, Color.LightBlue));
            }
        }

        [Fact]
        public void BryansSphereGrowsOnceEachFrame()
        {
            using (GameRun run = Fight.ToMainMenu(trial: false))
            {
                // Row 3 is Training, played here with Bryan.
                BHMatch match = Fight.Practice(run, 3, BHCharSelect.BRYAN_INDEX);
                BHProjectile sphere = (BHProjectile)GameRun.Field(Fight.Fighters(match)[0], "projAntiAir");

                // Forward, down, down-forward, then forward and light kick.
                Fight.Motion(run, PlayerIndex.One, new[] { Buttons.DPadRight }, new[] { Buttons.DPadDown },
                    new[] { Buttons.DPadDown, Buttons.DPadRight }, new[] { Buttons.DPadRight, Buttons.A });
                run.StepUntil(() => sphere.Active, 60);
                int frame = -1;
                float scale = 1;
                while (sphere.Active)
                {
                    run.Step(1);
                    int nowFrame = (int)GameRun.Field(sphere, "curFrame");
                    float now = (float)GameRun.Field(sphere, "scale");
                    // The scale must not change within one animation frame, only when curFrame
                    // does, and it must end above 1.2.
                    if (nowFrame == frame)
                    {
                        Assert.Equal(scale, now);
                    }
                    frame = nowFrame;
                    scale = now;
                }
                Assert.True(scale > 1.2f);
            }
        }

        [Fact]
        public void AProjectileThatStrikesStopsBeingActive()
        {
            using (GameRun run = Fight.ToMainMenu(trial: true))
            {
                BHMatch match = Fight.Practice(run, 3, BHCharSelect.JIRO_INDEX);
                BHFighterBase jiro = Fight.Fighters(match)[0];
                BHFighterBase dummy = Fight.Fighters(match)[1];
                BHProjectile rock = jiro.Projectiles[0];
                Assert.False(rock.Active);

                // Quarter circle back and light punch throws the rock.
                Fight.Motion(run, PlayerIndex.One, new[] { Buttons.DPadDown }, new[] { Buttons.DPadDown, Buttons.DPadLeft },
                    new[] { Buttons.DPadLeft }, new[] { Buttons.DPadLeft, Buttons.X });
                // The rock must be active within 120 steps and inactive within 600; the dummy's
                // lost health shows it ended by striking.
                run.StepUntil(() => rock.Active, 120);
                run.StepUntil(() => !rock.Active, 600);
                Assert.True(dummy.Health < BHFighterBase.Max_Health);
            }
        }
    
        [Fact]
        public void ClearingArcadeMeetsTheRivalsUnlocksTheEndingAndTheHonorRoll()
        {
            using (GameRun run = Fight.ToMainMenu(trial: false))
            {
                BHMatch match = Fight.Arcade(run, BHCharSelect.JIRO_INDEX);
                GameObserver observer = BHMatch.observer;
                // The observer's private _wins array, whose element 2 the test writes to jump
                // ahead.
                int[] wins = (int[])GameRun.Field(observer, "_wins");
                Assert.Null(BHMatch.dialogue);
                Rounds.Win(run, match, 0);
                Assert.Equal(1, observer.arcadeWins);

                // Stages 2 and 3, and 5 and 6, are skipped; the rival stages 4 and 7 are fought.
                foreach (int skipTo in new[] { 3, 6 })
                {
                    // With 3 and then 6 written, each A leads to a match that opens with a
                    // dialogue. Start dismisses it and the stage is won, for seven arcade wins in
                    // all.
                    wins[2] = skipTo;
                    run.Press(Buttons.A);
                    run.StepUntil(() => run.Find<BHMatchDialogue>() != null, 3000);
                    match = run.Find<BHMatch>();
                    Assert.False(match.IsInGamePlay);
                    run.Press(Buttons.Start);
                    Assert.Null(run.Find<BHMatchDialogue>());
                    Rounds.Win(run, match, 0);
                }
                Assert.Equal(7, observer.arcadeWins);
                long score = observer.ARCADE_score;

                run.Press(Buttons.A);
                // Reaching the ending saves the victory memory, a journal entry for Jiro and the
                // arcade score under the machine's user name.
                run.StepUntil(() => run.Find<BHEnding>() != null, 3000);
                Assert.True(BHSaveLoad.GameData.StoryData[BHCharSelect.JIRO_INDEX][(int)BHSaveLoad.CharMemories.Victory]);
                Assert.Contains(BHSaveLoad.GameData.Journal, entry => entry[1] == "Jiro");
                Assert.Contains(score, BHSaveLoad.GameData.ArcadeScores);
                Assert.Equal(Environment.UserName, BHSaveLoad.GameData.ArcadeNames[Array.IndexOf(BHSaveLoad.GameData.ArcadeScores, score)]);

                // The ending's animation and dialogue advance under its theme; B skips to the
                // credits, which lead back to the main menu.
                BHEnding ending = run.Find<BHEnding>();
                Assert.NotNull(GameRun.Field(ending, "_song"));
                string firstLine = (string)GameRun.Field(ending, "_textCurrent");
                // 240 steps must move the ending's text on.
                run.Step(240);
                Assert.NotEqual(firstLine, (string)GameRun.Field(ending, "_textCurrent"));
                run.Press(Buttons.B);
                Assert.Null(run.Find<BHEnding>());
                Assert.NotNull(run.Find<BHCredits>());
                run.Press(Buttons.A);
                Assert.NotNull(run.Find<BHMainMenu>());

                // Five rows down from Versus opens the honor roll, which must list the user name.
                Fight.ChooseMode(run, 5);
                BHHonorRoll honor = run.Find<BHHonorRoll>();
                Assert.Contains(Environment.UserName, (string[])GameRun.Field(honor, "_nameSets"));
            }
        }
    }
}
