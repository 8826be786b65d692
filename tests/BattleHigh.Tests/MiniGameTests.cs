/*
 * Plays the three Extracurricular mini-games through the menus, from game select and character
 * select into a live match, then pushes each match to its end. Helpers open the select screen on a
 * chosen game and carry one or two pads through character and stage select to the running match.
 * Tests speed play up by writing match fields directly: zeroing the timer, fixing the barrel's
 * swing, wearing the barrel down. Each test then checks the scores, the win screen and the best
 * scores kept in BHSaveLoad.GameData.
 */
using System;
using BattleHighSB;
using BattleHighSB.Characters;
using BattleHighSB.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BattleHigh.Tests
{
    public class MiniGameTests
    {
        /// <summary>
        /// Opens Extracurriculars and turns to the given game (0 Shop Smash, 1 Tether-Barrel,
        /// 2 Bash Ball).
        /// </summary>
        private static BHMiniGameSelect OpenMiniGames(GameRun run, int game)
        {
            Fight.ChooseMode(run, 2);
            BHMiniGameSelect select = run.Find<BHMiniGameSelect>();
            Assert.NotNull(select);
            // Each step right turns the list by one game from the first, Shop Smash.
            run.Repeat(Buttons.DPadRight, game);
            return select;
        }

        /// <summary>
        /// On character select: pad Two joins if asked, each pad locks the fighter under its
        /// cursor, then the first stage.
        /// </summary>
        private static BHMatch PickAndPlay(GameRun run, bool twoPlayers)
        {
            // Character select can appear a few frames after the mode is chosen, so the helper
            // waits for it.
            run.StepUntil(() => run.Find<BHCharSelect>() != null);
            if (twoPlayers)
            {
                // Pad Two's Start joins it and its A locks its fighter. Pad One's A follows.
                run.Press(PlayerIndex.Two, Buttons.Start);
                run.Press(PlayerIndex.Two, Buttons.A);
            }
            run.Press(Buttons.A);
            run.StepUntil(() => run.Find<BHStageSelect>() != null);
            run.Press(Buttons.A);
            return Fight.WaitForMatch(run);
        }

        [Fact]
        public void TheSelectScreenListsTheGamesAndTheBashBallLevels()
        {
            using (GameRun run = Fight.ToMainMenu(trial: false))
            {
                BHMiniGameSelect select = OpenMiniGames(run, 0);
                BHMenuList games = (BHMenuList)GameRun.Field(select, "_menuList");
                // The game list is indexed by mode value, so its choices line up with BHModeType.
                Assert.Equal((int)BHModeType.ExCar, games.CurrentChoice);
                run.Press(Buttons.DPadRight);
                Assert.Equal((int)BHModeType.ExVolley, games.CurrentChoice);
                run.Press(Buttons.DPadRight);
                Assert.Equal((int)BHModeType.ExBall, games.CurrentChoice);

                run.Press(Buttons.A);
                // A on Bash Ball opens the level list and doesn't start a match. The static level
                // stays at -1 until a level is chosen.
                Assert.True((bool)GameRun.Field(select, "_showBallLevels"));
                Assert.Equal(-1, BHMatchBalls.level);
                run.Press(Buttons.DPadDown);
                Assert.Equal(1, ((BHMenuList)GameRun.Field(select, "_ballList")).CurrentChoice);
                // There is a best-score slot for every level name.
                Assert.True(BHSaveLoad.GameData.BallGameScores.Length >= BHMatchBalls.BALL_LEVEL_NAMES.Length);

                // B from the game list goes straight back to the main menu.
                run.Press(Buttons.B);
                Assert.Null(run.Find<BHMiniGameSelect>());
                Assert.NotNull(run.Find<BHMainMenu>());
            }
        }

        [Fact]
        public void ShopSmashAlonePaysForHitsAndKeepsTheBestScore()
        {
            using (GameRun run = Fight.ToMainMenu(trial: false))
            {
                OpenMiniGames(run, 0);
                run.Press(Buttons.A);
                BHMatch match = PickAndPlay(run, false);
                Assert.IsType<BHMatchCar>(match);
                BHFighterBase fighter = Fight.Fighters(match)[0];
                // carHealth holds two values. Hitting stops once either drops below 750.
                float[] car = (float[])GameRun.Field(match, "carHealth");

                Fight.HitUntil(run, PlayerIndex.One, fighter, () => car[0] < 750 || car[1] < 750);
                Assert.True(fighter.Score > 0);

                // The clock runs out before the car is wrecked; the score is kept as the best.
                BHSaveLoad.GameData.CarGameScores[fighter.ExtraParameters.CharIndex] = 0;
                // A zero timer ends the match on its next update.
                GameRun.SetField(match, "timer", 0f);
                run.StepUntil(() => run.Find<BHCharSelect>() != null, 3000);
                // With one player there is no winner to show, so the match returns to character
                // select and records the score.
                Assert.Null(run.Find<BHWinScreen>());
                Assert.Equal(fighter.Score, BHSaveLoad.GameData.CarGameScores[fighter.ExtraParameters.CharIndex]);
            }
        }

        [Fact]
        public void ShopSmashForTwoEndsOnTheWinScreen()
        {
            using (GameRun run = Fight.ToMainMenu(trial: false))
            {
                OpenMiniGames(run, 0);
                run.Press(Buttons.A);
                BHMatch match = PickAndPlay(run, true);
                // playerNumber is static and holds the number of players who joined.
                Assert.Equal(2, BHMatchCar.playerNumber);
                BHFighterBase one = Fight.Fighters(match)[0];
                // Player one hits until it leads, so the win screen has a single winner to name.
                Fight.HitUntil(run, PlayerIndex.One, one, () => one.Score > Fight.Fighters(match)[1].Score);

                GameRun.SetField(match, "timer", 0f);
                run.StepUntil(() => run.Find<BHWinScreen>() != null, 3000);
                Assert.Equal(one.Parameters.Name, GameRun.Field(run.Find<BHWinScreen>(), "charName"));
            }
        }

        [Fact]
        public void TetherBarrelSwingsScoresHurtsAndBreaks()
        {
            using (GameRun run = Fight.ToMainMenu(trial: false))
            {
                OpenMiniGames(run, 1);
                run.Press(Buttons.A);
                BHMatch match = PickAndPlay(run, true);
                Assert.IsType<BHMatchVolley>(match);
                BHFighterBase one = Fight.Fighters(match)[0];
                BHFighterBase two = Fight.Fighters(match)[1];
                // The swing's start and speed are drawn at random: here the barrel starts toward
                // player one at the fastest speed the draw gives.
                GameRun.SetField(match, "_barrelTime", MathHelper.Pi);
                GameRun.SetField(match, "_barrelSpeedRate", 1f);

                // After 30 frames the barrel must have moved from where it started.
                Vector2 swing = (Vector2)GameRun.Field(match, "_barrelPosition");
                run.Step(30);
                Assert.NotEqual(swing, (Vector2)GameRun.Field(match, "_barrelPosition"));

                // Standing in the barrel's path hurts, and the opponent earns the hit.
                Pad.Hold(PlayerIndex.One, Buttons.DPadRight);
                // Player one walks right into the swing. The wait ends when its health drops below
                // the maximum, up to 1800 frames.
                run.StepUntil(() => one.Health < BHFighterBase.Max_Health, 1800);
                Pad.Release(PlayerIndex.One);
                // The barrel's hit on player one is credited to player two, worth at least 1000.
                Assert.True(two.Score >= 1000);

                // The lambdas read this array, so the check relies on the match updating the same
                // array in place.
                int[] hits = (int[])GameRun.Field(match, "_numOfBarrelHits");
                for (int round = 1; round <= 2; round++)
                {
                    // Each round waits for play to resume after the last hit or break.
                    run.StepUntil(() => match.IsInGamePlay, 1200);
                    if (round == 1)
                    {
                        HitBarrel(run, () => hits[0] > 0);
                        // Player one's hit on the barrel gives it at least 2000.
                        Assert.True(one.Score >= 2000);
                    }
                    // A barrel worn down to its last point breaks on the next hit.
                    GameRun.SetField(match, "_barrelHealth", 1f);
                    // The loop stops once _breakerInt reads 0. That break gives player one the
                    // round, and two round wins lead to the win screen.
                    HitBarrel(run, () => (int)GameRun.Field(match, "_breakerInt") == 0);
                    run.StepUntil(() => one.Wins == round, 2400);
                }
                run.StepUntil(() => run.Find<BHWinScreen>() != null, 2400);
            }
        }

        /// <summary>
        /// Makes up to 60 tries. Each try walks right for 8 frames, then presses X and waits 8
        /// frames. It stops as soon as done() is true and asserts it at the end.
        /// </summary>
        private static void HitBarrel(GameRun run, Func<bool> done)
        {
            for (int tries = 0; tries < 60 && !done(); tries++)
            {
                Pad.Hold(PlayerIndex.One, Buttons.DPadRight);
                run.Step(8);
                Pad.Release(PlayerIndex.One);
                run.Press(Buttons.X);
                run.Step(8);
            }
            Assert.True(done(), "the barrel was not hit");
        }

        [Fact]
        public void BashBallPlaysALevelAndKeepsItsBestScore()
        {
            using (GameRun run = Fight.ToMainMenu(trial: false))
            {
                OpenMiniGames(run, 2);
                run.Press(Buttons.A);
                // The first A opens the level list and the second picks its first level, 0.
                run.Press(Buttons.A);
                Assert.Equal(0, BHMatchBalls.level);
                BHMatch match = PickAndPlay(run, false);
                Assert.IsType<BHMatchBalls>(match);
                BHFighterBase fighter = Fight.Fighters(match)[0];
                BattleHighLibrary.Stages.BHBallParameters[] balls =
                    (BattleHighLibrary.Stages.BHBallParameters[])GameRun.Field(match, "balls");

                // Each ball that comes near in front of the player is met with a crouching light
                // kick; only a ball the kick meets scores.
                run.StepUntil(() => Array.Exists(balls, b => b.activityState == 1), 600);
                long before = fighter.Score;
                // The loop runs for at most 3000 frames and stops once this match is no longer
                // current or leaves play.
                for (int i = 0; i < 3000 && run.Find<BHMatch>() == match && match.IsInGamePlay; i++)
                {
                    // Multiplying by Side puts "in front" on the positive side. For a fighter at X
                    // 100, a ball at 150 gives 50 when Side is 1, so it is kicked; when Side is -1
                    // it gives -50, so it is not.
                    if (Array.Exists(balls, b => b.activityState == 1 && (b.position.X - fighter.Position.X) * fighter.Side is > 0 and < 90))
                    {
                        run.Press(Buttons.DPadDown, Buttons.A);
                    }
                    run.Step(1);
                }
                // The failure message also shows ballsHit, to tell a missed kick from a ball that
                // never arrived.
                Assert.True(fighter.Score > before, "score " + fighter.Score + ", ballsHit " + GameRun.Field(match, "ballsHit"));
                // Zeroing the level's best score means the end of the level must write this run's
                // score.
                BHSaveLoad.GameData.BallGameScores[0] = 0;
                run.StepUntil(() => run.Find<BHCharSelect>() != null, 3000);
                Assert.Equal(fighter.Score, BHSaveLoad.GameData.BallGameScores[0]);
            }
        }
    }
}
