/*
 * Checks how extra resources reach the user during a spin: weighted resource grants, conditional
 * grants that fire when a won resource reaches a count, and trades that swap one resource for
 * another. KeyMachine gives a spin that wins one Key each time, and Forced with stops 0,0,0
 * repeats that spin. It also covers weighted picking and the exact and partial-name resource sums.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Xunit;
using static Game.Tests.Workbook;
using static Game.Tests.Engine.TestMachines;

namespace Game.Tests.Engine
{
    public class ResourceGrantTests
    {
        [Theory]
        [InlineData(2)]
        [InlineData(0)]
        public void EachResourceGrantPaysItsLootUnscaledWithAGrantedCopy(int times)
        {
            // The row for 7 grants and the Keys loot both have weight 0, so every spin makes
            // exactly `times` grants and each grant is 5 Gems.
            var book = Basic()
                .Sheet("ChanceOfResourceGrant", Row("Times", "Weight"), Row(times, 1), Row(7, 0))
                .Sheet("ResourceGrantLootTable", Row("Name", "Count", "Weight"), Row("Gems", 5, 1), Row("Keys", 1, 0));
            User user = RichUser();

            Spin spin = new SlotMachine(Load(book)).Spin(20, user, new SpinOptions());

            Assert.Equal(times, spin.Result.Winnings.OfType<ResourceGrant>().Count(w => w.Payout is ResourceGrantPayout));
            // The bet is 20, but Gems rise by only 5 per grant, so grants are not scaled by the
            // bet. GemsGranted keeps a matching tally.
            Assert.Equal((5.0 * times, 5.0 * times), (user.GetResource("Gems").Count, user.GetResource("GemsGranted").Count));
        }

        [Fact]
        public void PickRandomPicksByWeightAndFallsBackToTheFirst()
        {
            var random = new Random(1);
            var weighted = new List<WeightedResource> { new WeightedResource { Name = "a", Weight = 0 }, new WeightedResource { Name = "b", Weight = 2 } };
            // A weight of 0 is never picked across 20 seeded draws.
            Assert.All(Enumerable.Range(0, 20), i => Assert.Equal("b", weighted.PickRandom(random).Name));

            weighted[1].Weight = 0;
            // With every weight at 0, the pick falls back to the first entry.
            Assert.Equal("a", weighted.PickRandom(random).Name);
        }

        // Each spin wins one fixed Key from the wild in the middle of A W A.
        private static Workbook KeyMachine()
        {
            return Basic(Strips("A", "A W A", "A"), Rewards(Row("A", "Line", 3, "Credits", 5), Row("W", "IndependantScatter", 1, "Keys", 1, true)));
        }

        [Fact]
        public void AConditionalGrantFiresOnTheSpinThatBringsItsSourceToItsCount()
        {
            var book = KeyMachine().Sheet("ConditionalResourceGrants", Row("Source", "Count", "Result", "Count", "Scaling"),
                Row("Keys", 1, "Gems", 3, true), Row("Keys", 2, "Credits", 100, false));
            // Forced stops every managed spin at 0,0,0, so each spin wins one Key and the A line.
            SlotMachine machine = Forced(Load(book), Stops("0,0,0"));
            User user = RichUser();
            // BetAmount 10 is the factor applied to the scaled grant.
            user.BetAmount = 10;

            // Keys 1: the scaled grant of 3 Gems x BetAmount.
            Spin first = machine.Spin(10, user, Managed());
            Assert.Equal("Keys", Assert.Single(first.Result.Winnings.OfType<ConditionalGrantResult>()).GrantSource);
            Assert.Equal(30, user.GetResource("Gems").Count);

            // Keys 2: the unscaled grant of 100 Credits; Keys 3 matches neither.
            machine.Spin(10, user, Managed());
            Assert.Empty(machine.Spin(10, user, Managed()).Result.Winnings.OfType<ConditionalGrantResult>());
            // Three spins cost 30. Each A W A line pays 5 x 10 x 2 (wild multiplier) = 100, so 300
            // for the three, plus the 100-credit grant at Keys 2.
            Assert.Equal(1000 - 30 + 3 * 100 + 100, user.Credits);
        }

        [Fact]
        public void AConditionalGrantNeedsTheSourceWonThisSpin()
        {
            // The user already holds 2 Keys, but this spin wins none, so no grant fires.
            var book = Basic().Sheet("ConditionalResourceGrants", Row("Source"), Row("Keys", 2, "Credits", 100, false));
            User user = RichUser();
            user.UpdateResource(new Resource { Name = "Keys", Count = 2 });

            new SlotMachine(Load(book)).Spin(10, user, new SpinOptions());
            // Only the bet of 10 and the plain A line of 5 x 10 change the credits.
            Assert.Equal(1000 - 10 + 50, user.Credits);
        }

        [Fact]
        public void AResourceTradeSwapsOnceTheSourceCoversIt()
        {
            var book = KeyMachine().Sheet("ResourceTrades", Row("Source", "Count", "Result", "Count"), Row("Keys", 2, "Credits", 50));
            SlotMachine machine = Forced(Load(book), Stops("0,0,0"));
            User user = RichUser();
            user.UpdateResource(new Resource { Name = "Keys", Count = 4 });

            // 5 Keys cover the trade of 2 only once a spin.
            Spin spin = machine.Spin(10, user, Managed());
            // The 4 Keys held plus the 1 won make 5. One trade of 2 runs, shown as a -2 source
            // entry and a +50 result entry.
            Assert.Equal(-2, Assert.Single(spin.Result.Winnings.OfType<TradeSource>()).Payout.Amount);
            Payout result = Assert.Single(spin.Result.Winnings.OfType<TradeResult>()).Payout;
            Assert.Equal(("Credits", 50.0), (result.RewardType, result.Amount));
            // 5 - 2 leaves 3 Keys. Credits are 1000 - 10 bet + 100 line + 50 trade.
            Assert.Equal((3, 1000 - 10 + 100 + 50), (user.GetResource("Keys").Count, user.Credits));

            user.GetResource("Keys").Count = 0;
            // With 0 Keys, the 1 won this spin is under the 2 the trade needs.
            Assert.Empty(machine.Spin(10, user, Managed()).Result.Winnings.OfType<TradeSource>());
        }

        [Fact]
        public void ResourceSumsTotalByExactOrPartialName()
        {
            var trade = new ResourceTrade { SourceResource = new Resource { Name = "Keys", Count = 2 }, ResultResource = new Resource { Name = "MiniJackpot", Count = 50 } };
            // The list holds Keys at -2 and MiniJackpot at +50.
            List<Resource> list = trade.GenerateTradeList();
            list.Add(new Resource { Name = "GrandJackpot", Count = 7 });

            Assert.Equal(-2, ResourceEx.SumResource(list, "Keys"));
            Assert.Equal(0, ResourceEx.SumResource(list, "Jackpot"));
            // The exact name "Jackpot" matches nothing, while the partial match sums MiniJackpot
            // 50 and GrandJackpot 7 to 57.
            Assert.Equal(57, ResourceEx.FuzzySumResource(list, "Jackpot"));
        }
    }
}
