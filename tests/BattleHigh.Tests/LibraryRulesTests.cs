/*
 * Checks two library rules: looking up an attack by ID, and the ranges of the seeded HelperRandom
 * draws.
 */
using System;
using System.Collections.Generic;
using BattleHighLibrary.Characters;
using BattleHighLibrary.Helpers;
using Xunit;

namespace BattleHigh.Tests
{
    public class LibraryRulesTests
    {
        [Fact]
        public void GetAttackIndexFindsByIdAndFallsBackToTheFirstAttack()
        {
            BHFighterParameters parameters = new BHFighterParameters();
            BHAttackParameters first = new BHAttackParameters { ID = 124 };
            BHAttackParameters second = new BHAttackParameters { ID = 2 };
            parameters.Attacks = new[] { first, second };

            Assert.Same(second, parameters.GetAttackIndex(2));
            Assert.Same(first, parameters.GetAttackIndex(1));
            Assert.Same(first, parameters.GetAttackIndex(999));

            // With an empty array there is no first attack to fall back to, so the lookup throws
            // IndexOutOfRangeException instead of returning null.
            parameters.Attacks = new BHAttackParameters[0];
            Assert.Throws<IndexOutOfRangeException>(() => parameters.GetAttackIndex(124));
        }

        [Fact]
        public void RandIntIsInclusiveAndTakesItsBoundsInEitherOrder()
        {
            // Seed 7 makes the 400 draws repeat from run to run, so the check that every value
            // appears is stable.
            HelperRandom random = new HelperRandom(7);
            HashSet<int> seen = new HashSet<int>();
            for (int i = 0; i < 400; i++)
            {
                int forward = random.RandInt(1, 4);
                int backward = random.RandInt(4, 1);
                Assert.InRange(forward, 1, 4);
                Assert.InRange(backward, 1, 4);
                seen.Add(forward);
            }
            // All four values 1, 2, 3 and 4 must turn up, which shows the upper bound is included.
            Assert.Equal(4, seen.Count);
            Assert.Equal(3, random.RandInt(3, 3));
        }

        [Fact]
        public void RandFloatStaysBelowTheLargerBoundAndChooseRejectsAnEmptyList()
        {
            HelperRandom random = new HelperRandom(11);
            for (int i = 0; i < 200; i++)
            {
                float value = random.RandFloat(5f, 2f);
                Assert.True(value >= 2f && value < 5f);
            }
            // RollDie(1) must always come out true.
            Assert.True(random.RollDie(1));
            Assert.Equal("only", random.Choose(new List<object> { "only" }));
            // An empty list throws a plain Exception. Assert.Throws needs that exact type, not a
            // subclass.
            Assert.Throws<Exception>(() => random.Choose(new List<object>()));
        }
    }
}
