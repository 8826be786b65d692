/*
 * These tests drive the game frame by frame with simulated pad input to the main menu, then open
 * the journal as mode 4 and check how it navigates. Each test owns a GameRun, which is disposed
 * when the test ends. Menu state is read from private fields by name through GameRun.Field, so
 * renaming any of those fields breaks these tests. The tests expect the starting save data to hold
 * a welcome entry first and a "--__--" row second.
 */
using System;
using BattleHighSB;
using BattleHighSB.Menu;
using BattleHighLibraryTwo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BattleHigh.Tests
{
    public class JournalTests
    {
        /// <summary>
        /// Choosing mode 4 must push a BHJournal. The assertion here makes every test stop early
        /// with a clear failure if it does not.
        /// </summary>
        private static BHJournal OpenJournal(GameRun run)
        {
            Fight.ChooseMode(run, 4);
            BHJournal journal = run.Find<BHJournal>();
            Assert.NotNull(journal);
            return journal;
        }

        [Fact]
        public void TheJournalListsItsEntriesScrollsAndGoesBack()
        {
            using (GameRun run = Fight.ToMainMenu(trial: false))
            {
                BHJournal journal = OpenJournal(run);
                BHMenuList list = (BHMenuList)GameRun.Field(journal, "journalList");
                Assert.StartsWith("1:  Welcomed", BHSaveLoad.GameData.Journal[0][0]);
                Assert.Equal("--__--", BHSaveLoad.GameData.Journal[1][0]);
                Assert.Equal("Backstory Entry!", GameRun.Field(journal, "caption"));

                // Nine presses move the choice from 0 to 9. A topChoice of 2 shows the visible
                // window has scrolled by two rows. An ordinary entry gets an empty caption.
                run.Repeat(Buttons.DPadDown, 9);
                Assert.Equal(9, list.CurrentChoice);
                Assert.Equal(2, GameRun.Field(journal, "topChoice"));
                Assert.Equal(string.Empty, GameRun.Field(journal, "caption"));

                // B closes the journal and leaves the main menu as the screen that is found.
                run.Press(Buttons.B);
                Assert.Null(run.Find<BHJournal>());
                Assert.NotNull(run.Find<BHMainMenu>());
            }
        }

        [Fact]
        public void ABackstoryOpensScrollsAndClosesBackToTheJournal()
        {
            using (GameRun run = Fight.ToMainMenu(trial: false))
            {
                BHJournal journal = OpenJournal(run);
                run.Press(Buttons.A);
                BHBackstory backstory = run.Find<BHBackstory>();
                Assert.NotNull(backstory);

                Vector2 top = (Vector2)GameRun.Field(backstory, "position");
                // Holding up for 60 frames and then releasing should leave the text at a smaller Y
                // than where it started.
                Pad.Hold(PlayerIndex.One, Buttons.DPadUp);
                run.Step(60);
                Pad.Release(PlayerIndex.One);
                Assert.True(((Vector2)GameRun.Field(backstory, "position")).Y < top.Y);

                run.Press(Buttons.A);
                Assert.Null(run.Find<BHBackstory>());
                // Two more frames let the journal react to the closed screen before its ending
                // field is checked.
                run.Step(2);
                Assert.Null(GameRun.Field(journal, "ending"));
                Assert.NotNull(run.Find<BHJournal>());
            }
        }

        [Fact]
        public void AMovieEntryReplaysTheEndingAndReturnsToTheJournal()
        {
            using (GameRun run = Fight.ToMainMenu(trial: false))
            {
                // The line that clearing Arcade with Mai writes.
                GameObserver.UpdateJournal(": " + " Completed Arcade Mode with Mai", "Mai");
                BHJournal journal = OpenJournal(run);
                // One press down reaches the entry added above, whose caption marks it as a movie.
                run.Press(Buttons.DPadDown);
                Assert.Equal("Movie Entry!", GameRun.Field(journal, "caption"));
                run.Press(Buttons.A);
                BHEnding ending = run.Find<BHEnding>();
                Assert.NotNull(ending);

                // The ending plays through on its own and leaves to the journal, not the credits.
                run.StepUntil(() => run.Find<BHEnding>() == null, 3600);
                Assert.Null(run.Find<BHCredits>());
                run.Step(2);
                Assert.Null(GameRun.Field(journal, "ending"));
                // Moving up and back down shows the journal still takes input after the ending. It
                // also leaves the movie entry selected for the second replay.
                run.Press(Buttons.DPadUp);
                Assert.Equal("Backstory Entry!", GameRun.Field(journal, "caption"));
                run.Press(Buttons.DPadDown);

                // An ending with no animation file plays its dialogue through as well.
                run.Root.contentImage.Load<BHFighterEndingData>("Characters\\Mai\\Ending\\MaiEnding").FlashDataFiles = new[] { "" };
                run.Press(Buttons.A);
                Assert.NotNull(run.Find<BHEnding>());
                // As before, at most 3600 frames are stepped while waiting for the ending screen
                // to go away.
                run.StepUntil(() => run.Find<BHEnding>() == null, 3600);
                run.Step(2);
                Assert.Null(GameRun.Field(journal, "ending"));
            }
        }
    }
}
