/*
 * Checks how FindPairBonusMachine.BuildWinnings deals picks for a config loaded from Machine and
 * Results sheets, over seeds 1 to 30. Every run ends when a graphic shows a second time, on the
 * last pick, and the unpicked fillers never repeat the winner.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using Xunit;
using static Game.Tests.Workbook;

namespace Game.Tests.Engine
{
    public class FindPairBonusTests
    {
        [Fact]
        public void FindPair_PicksEndOnTheWinningPairAndShowNoOtherPair()
        {
            // The zero-weight "bar" row is dropped on load, leaving four results.
            var config = new FindPairConfig(new Workbook()
                .Sheet("Machine", Row("Name", "Pairs"), Row("BetResource", "PairPicks"), Row("MinimumPicks", 2))
                .Sheet("Results", Row("Name", "Amount", "Graphic", "Weight"),
                    Row("Credits", 1, "cherry", 1), Row("Credits", 2, "bell", 1), Row("Credits", 0, "bar", 0),
                    Row("Credits", 5, "seven", 1), Row("Gems", 1, "gem", 2))
                .ToStream());
            // Four results remain, in sheet order.
            Assert.Equal(new[] { "cherry", "bell", "seven", "gem" }, config.PossibleResults.Select(r => r.Graphic));
            var machine = new FindPairBonusMachine(config);
            var amounts = new Dictionary<string, double> { { "cherry", 10 }, { "bell", 20 }, { "seven", 50 }, { "gem", 10 } };
            var picksSeen = new HashSet<int>();

            for (ulong seed = 1; seed <= 30; seed++)
            {
                Queue<GraphicAndResource> nonWinnings;
                // Each seed gives its own deterministic run.
                List<GraphicAndResource> picks = machine.BuildWinnings(10, out nonWinnings, new LCG(seed)).ToList();

                // Two to three picks; the winner shows twice, the last time on the last pick.
                picksSeen.Add(picks.Count);
                string winner = picks.Last().Graphic;
                Assert.Equal(2, picks.Count(p => p.Graphic == winner));
                // One fewer distinct graphic than picks means exactly one graphic repeats.
                Assert.Equal(picks.Count - 1, picks.Select(p => p.Graphic).Distinct().Count());
                Assert.DoesNotContain(nonWinnings, p => p.Graphic == winner);
                // Fillers once, the results never picked twice each.
                Assert.Equal(2 * 3 - (picks.Count - 2), nonWinnings.Count);
                // Each amount is the sheet amount times the bet of 10: cherry 1 to 10, bell 2 to
                // 20, seven 5 to 50, gem 1 to 10.
                Assert.All(picks.Concat(nonWinnings), p => Assert.Equal((p.Graphic == "gem" ? "Gems" : "Credits", amounts[p.Graphic]), (p.Name, p.Count)));
            }
            // Across the seeds, runs of both two and three picks occur.
            Assert.Equal(new[] { 2, 3 }, picksSeen.OrderBy(n => n));
        }
    }
}
