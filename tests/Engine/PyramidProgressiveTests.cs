/*
 * Tests PyramidProgressiveMachine.BuildWinnings, which climbs the levels picking positions until a
 * jackpot or EndBonus ends the run and multiplies scaled Credits by the bet it is given. Positions
 * on levels it never reached come back through the out queue. Jackpot session resources, named
 * after the machine and the jackpot, together with the firstJackpotPlayed and firstJackpotClaimed
 * flags, decide when a jackpot is forced or a first play must win its minimum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Xunit;
using static Game.Tests.Workbook;

namespace Game.Tests.Engine
{
    public class PyramidProgressiveTests
    {
        /// <summary>Each level is a flat list of name, count, scale flag, weight; bumpers are 5.</summary>
        private static PyramidProgressiveMachine Pyramid(int minimumPicks, params object[][] levels)
        {
            var rows = new List<object[]> { Row("Level 1"), Row("Name", "Count", "Scale", "Weight") };
            // The loop ends once no level has an r-th position.
            for (int r = 0; levels.Any(l => l.Length > r * 4); r++)
            {
                var row = new object[24];
                for (int l = 0; l < levels.Length; l++)
                {
                    if (levels[l].Length > r * 4)
                        Array.Copy(levels[l], r * 4, row, l * 4, 4);
                }
                rows.Add(row);
            }
            return new PyramidProgressiveMachine(new PyramidProgressiveConfig(new Workbook()
                .Sheet("Machine", Row("Name", "Pyr"), Row("BetResource", "PyrPicks"), Row("MinimumPicks", minimumPicks),
                    Row("MiniJackpotBumper", 5), Row("MajorJackpotBumper", 5), Row("GrandJackpotBumper", 5))
                .Sheet("Positions", rows.ToArray())
                .ToStream()));
        }

        private static string[] Names(IEnumerable<Resource> picks)
        {
            return picks.Select(r => r.Name).ToArray();
        }

        [Fact]
        public void Pyramid_ClimbsUntilAJackpotAndShowsTheRowsNotReached()
        {
            var machine = Pyramid(1,
                new object[] { "Credits", 10, true, 1, "MoveUp", 0, false, 1000 },
                new object[] { "MajorJackpot", 1, false, 1 },
                new object[] { "Credits", 20, true, 1, "EndBonus", 0, false, 1 });
            // The three given levels hold 2, 1 and 2 positions; the other three of the six are
            // empty.
            Assert.Equal(new[] { 2, 1, 2, 0, 0, 0 }, machine.Config.PossibleResults.Select(l => l.Count));
            var user = new User();

            Queue<Resource> nonWinnings;
            // 123 is the bet the scaled credit prizes are multiplied by.
            List<Resource> picks = machine.BuildWinnings(user, 123, out nonWinnings).ToList();

            // MinimumPicks makes the prize come before MoveUp; a won 1230 rounds down to 1000,
            // a shown one is not rounded.
            Assert.Equal(new[] { "Credits", "MoveUp", "MajorJackpot" }, Names(picks));
            Assert.Equal(new double[] { 1000, 0, 1 }, picks.Select(r => r.Count));
            // The level 3 positions never reached come back unpicked, Credits scaled to 20 x 123 =
            // 2460; they are sorted so the queue's order does not matter.
            Assert.Equal(new[] { "Credits:2460", "EndBonus:0" }, nonWinnings.Select(r => r.Name + ":" + r.Count).OrderBy(s => s));
            Assert.True(user.HasFlag("firstJackpotPlayed"));
            Assert.True(user.HasFlag("firstJackpotClaimed"));
        }

        [Fact]
        public void Pyramid_AScaledWinPastTheIntRangeIsPaidInFull()
        {
            var machine = Pyramid(1, new object[] { "Credits", 1000, true, 1, "EndBonus", 0, false, 1 });
            Queue<Resource> nonWinnings;
            // 1000 x 3e6 = 3e9, above int.MaxValue, and the full double comes back.
            Assert.Equal(3e9, machine.BuildWinnings(new User(), 3e6, out nonWinnings).First().Count);
        }

        [Fact]
        public void Pyramid_FirstPlayWinsTheFtueMinimumBeforeItMayEnd()
        {
            var machine = Pyramid(0, new object[] { "Credits", 2, true, 1, "Credits", 4, true, 1, "EndBonus", 0, false, 100 });

            Queue<Resource> nonWinnings;
            // Although EndBonus weighs 100 against 1, a user with no flags gets both credit
            // positions before EndBonus, leaving nothing on the level to return.
            Assert.Equal(new[] { "Credits", "Credits", "EndBonus" }, Names(machine.BuildWinnings(new User(), 1, out nonWinnings)));
            Assert.Empty(nonWinnings);
        }

        [Fact]
        public void Pyramid_SessionsForceAJackpot_TheFtueMiniBeforeTheBumpers()
        {
            var machine = Pyramid(0,
                new object[] { "Credits", 1, true, 1, "MoveUp", 0, false, 1, "EndBonus", 0, false, 100 },
                new object[] { "MiniJackpot", 1, false, 1, "MoveUp", 0, false, 1, "EndBonus", 0, false, 100 },
                new object[] { "GrandJackpot", 1, false, 1, "MajorJackpot", 1, false, 1, "EndBonus", 0, false, 100 });
            var user = new User();
            user.SetFlag("firstJackpotPlayed");
            // Mini sessions are set to the FtueJackpotBumper and Grand sessions to its bumper of
            // 5, so both jackpots are due.
            user.GetResource("JackpotSessions_Pyr_MiniJackpot").Count = PyramidProgressiveConfig.FtueJackpotBumper;
            user.GetResource("JackpotSessions_Pyr_GrandJackpot").Count = 5;
            Queue<Resource> nonWinnings;

            // No jackpot claimed yet, so three Mini sessions win over the Grand bumper.
            string[] first = Names(machine.BuildWinnings(user, 1, out nonWinnings));
            Assert.Equal("MiniJackpot", first.Last());
            // Exactly one ending pick: the run stops at the forced jackpot.
            Assert.Equal(1, first.Count(n => n.Contains("Jackpot") || n == "EndBonus"));
            Assert.True(user.HasFlag("firstJackpotClaimed"));

            // Then the Grand bumper applies: other jackpots and EndBonus are rerolled on the way up.
            string[] second = Names(machine.BuildWinnings(user, 1, out nonWinnings));
            Assert.Equal("GrandJackpot", second.Last());
            // Two MoveUp picks climb from level 1 to level 3, where GrandJackpot is the pick that
            // ends the run.
            Assert.Equal(2, second.Count(n => n == "MoveUp"));
            Assert.Equal(1, second.Count(n => n.Contains("Jackpot") || n == "EndBonus"));
        }
    }
}
