/*
 * Runs BHScoreTallier by hand inside a bare Game, calling Update directly with fixed time steps
 * instead of running a game loop. Start takes three bonus amounts, the input for pad One and
 * optional labels. The tallier counts the bonuses up over time, or at once when A is pressed. When
 * it is done it sets finished, makes TotalScore the sum, calls finishAction and removes itself
 * from the game's components.
 */
using System;
using BattleHighSB;
using BattleHighSB.Characters;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BattleHigh.Tests
{
    public class ScoreTallierTests
    {
        /// <summary>
        /// Each Update with this value advances the count by half a second.
        /// </summary>
        private static readonly GameTime HalfSecond = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.5));

        [Fact]
        public void TallyCountsTheBonusesReportsTheirTotalAndLeaves()
        {
            using (Game game = new Game())
            {
                Pad.Release(PlayerIndex.One);
                BHScoreTallier tallier = new BHScoreTallier(game);
                // A new tallier reports finished until Start is called.
                Assert.True(tallier.finished);

                long paid = -1;
                game.Components.Add(tallier);
                tallier.finishAction = () => paid = tallier.TotalScore;
                // 100 + 20 + 3 gives the expected total of 123. The labels are left null.
                tallier.Start(100, 20, 3, new BHInput(game, PlayerIndex.One), null);
                Assert.False(tallier.finished);

                // After one half-second the count is not done, so finishAction has not run yet.
                tallier.Update(HalfSecond);
                Assert.Equal(-1, paid);
                // Twenty updates cap the test at ten seconds of counting.
                for (int i = 0; i < 20 && !tallier.finished; i++)
                {
                    tallier.Update(HalfSecond);
                }

                Assert.True(tallier.finished);
                Assert.Equal(123, paid);
                Assert.DoesNotContain(tallier, game.Components);
            }
        }

        [Fact]
        public void APressSkipsTheCount()
        {
            using (Game game = new Game())
            {
                Pad.Release(PlayerIndex.One);
                BHScoreTallier tallier = new BHScoreTallier(game);
                game.Components.Add(tallier);
                int calls = 0;
                tallier.finishAction = () => calls++;
                // 5 + 6 + 7 gives the expected total of 18.
                tallier.Start(5, 6, 7, new BHInput(game, PlayerIndex.One), new[] { "A ", "B ", "C ", "D " });

                // One short update with A held ends the count at once. finishAction runs exactly
                // once, with the full total.
                Pad.Hold(PlayerIndex.One, Buttons.A);
                tallier.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.01)));
                Pad.Release(PlayerIndex.One);

                Assert.True(tallier.finished);
                Assert.Equal(1, calls);
                Assert.Equal(18, tallier.TotalScore);
            }
        }
    }
}
