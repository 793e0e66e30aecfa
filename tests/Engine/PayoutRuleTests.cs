/*
 * Tests how SlotMachine scores spins under each reward payout type and machine option. Most cases
 * build reels that each show one symbol, spin once at bet 10 and read the change in credits, so a
 * reward amount of n shows as n times 10 unless wild multipliers or a fixed payout change it.
 * Other cases call GetWinningsForStop to inspect the winnings themselves, or use Forced with set
 * stops to place symbols on exact rows. Config errors are checked by loading workbooks with an
 * unknown wild behavior or payout type.
 */
using System;
using System.Linq;
using Engine;
using Xunit;
using static Game.Tests.Workbook;
using static Game.Tests.Engine.TestMachines;

namespace Game.Tests.Engine
{
    public class PayoutRuleTests
    {
        /// <summary>Credits won by one spin at bet 10 on reels that each show one symbol.</summary>
        private static double Won(object[][] rewards, object[][] machine, params string[] reels)
        {
            User user = RichUser();
            // S is declared as a plain symbol and X as a Wild with value 3, which the wild tests
            // treat as a x3 multiplier.
            var config = Load(Basic(Strips(reels), Rewards(rewards), machine, Symbols(Sym("S"), Sym("X", "Wild", 3))));
            new SlotMachine(config).Spin(10, user, new SpinOptions());
            // Subtracting 990 leaves only the credits won, as the tests here expect a balance of
            // 990 after the bet of 10.
            return user.Credits - 990;
        }

        /// <summary>
        /// Amounts are 4 times bet 10. A:B as a SetLine pays on A B B; A:B:A as an OrderedLine pays
        /// on A B A, but the same reels pay nothing when the OrderedLine lists its symbols as
        /// B:A:A.
        /// </summary>
        [Theory]
        [InlineData("A:B", "SetLine", "B", 40)]
        [InlineData("A:B:A", "OrderedLine", "A", 40)]
        [InlineData("B:A:A", "OrderedLine", "A", 0)]
        public void SetAndOrderedLinesPayTheirSymbolsInTheirOrder(string symbols, string type, string last, double won)
        {
            Assert.Equal(won, Won(new[] { Row(symbols, type, 3, "Credits", 4) }, null, "A", "B", last));
        }

        /// <summary>
        /// On A S S with amount 3, so 30 at bet 10: two S pay as an UnorderedLine but not as a
        /// Line. S:A pays because both symbols are on the line; S:B does not, since no B shows.
        /// </summary>
        [Theory]
        [InlineData("S", "UnorderedLine", 2, 30)]
        [InlineData("S", "Line", 2, 0)]
        [InlineData("S:A", "UnorderedLine", 3, 30)]
        [InlineData("S:B", "UnorderedLine", 3, 0)]
        public void AnUnorderedLinePaysItsSymbolsAnywhereOnTheLine(string symbol, string type, int count, double won)
        {
            Assert.Equal(won, Won(new[] { Row(symbol, type, count, "Credits", 3) }, null, "A", "S", "S"));
        }

        [Fact]
        public void AnUnorderedLineWinHoldsOnlyTheCellsOfItsSymbols()
        {
            var config = Load(Basic(Strips("A", "S", "S"), Rewards(Row("S", "UnorderedLine", 2, "Credits", 3)), symbols: Symbols(Sym("S"))));
            var line = (WinningLine)Assert.Single(new SlotMachine(config).GetWinningsForStop(new[] { 0, 0, 0 }.ToList()));
            // Reel 1 shows A, so only the cells at x 1 and 2 belong to the win.
            Assert.Equal(new[] { 1, 2 }, line.Symbols.Select(s => s.x));
        }

        /// <summary>
        /// Without a PayoutType both lines pay; under Longest only the line with three A is kept.
        /// </summary>
        [Theory]
        [InlineData(null, 2)]
        [InlineData("Longest", 1)]
        public void UnderLongestOnlyTheLongestOfOverlappingLinesPays(string payoutType, int wins)
        {
            // Line 1 is the middle row (A A B pays 2 of A); line 2 turns up to the top of reel 3 (A A A).
            var lines = new[] { Row(1, 0, 0, 0), Row(null, 1, 1, 1), Row(null, 0, 0, 0), Row(), Row(2, 0, 0, 1), Row(null, 1, 1, 0), Row(null, 0, 0, 0) };
            // Each PayLines1 entry gives the line number and then a 0 or 1 mark per reel for the
            // top, middle and bottom rows, with an empty row between lines.
            var book = Basic(Strips("A", "A", "A B B"), Rewards(Row("A", "Line", 3, "Credits", 5), Row("A", "Line", 2, "Credits", 1)),
                machine: new[] { Row("PayoutType", payoutType) }).Sheet("PayLines1", lines);
            SlotConfig config = Load(book);
            // Variant 1 is chosen after loading so the lines defined in PayLines1 are the ones
            // scored.
            config.PaylineVariants.SetVariant(1);

            var winnings = new SlotMachine(config).GetWinningsForStop(new[] { 0, 0, 0 }.ToList());
            Assert.Equal(wins, winnings.Length);
            Assert.Contains(winnings, w => w.Payout.Count == 3);
        }

        [Fact]
        public void AnIndependentScatterPaysEveryCellItLandsOn()
        {
            User user = RichUser();
            var config = Load(Basic(Strips("S", "A", "S"), Rewards(Row("S", "IndependantScatter", 1, "Credits", 2)), symbols: Symbols(Sym("S"))));
            Spin spin = new SlotMachine(config).Spin(10, user, new SpinOptions());

            // Reels 1 and 3 show S on all three rows, six cells, and each pays 2 times bet 10, so
            // 120 is added to 990.
            Assert.Equal(6, spin.Result.Winnings.OfType<WinningIndependantScatter>().Select(w => (w.Pos.x, w.Pos.y)).Distinct().Count());
            Assert.Equal(990 + 6 * 20, user.Credits);
        }

        /// <summary>
        /// Reel 1 shows three S, meeting the count of 3, and the base pay is 2 times bet 10 = 20.
        /// With no state, or a state for another symbol, the multiplier is 1; a state for S with
        /// value 5 makes it 5 and the win 100.
        /// </summary>
        [Theory]
        [InlineData(null, 0, 20)]
        [InlineData("S", 5, 100)]
        [InlineData("Bonus", 5, 20)]
        public void ADynamicScatterPaysAndReportsTheValueCollectedForItsSymbol(string symbol, double value, double won)
        {
            User user = RichUser();
            var config = Load(Basic(Strips("S", "A", "B"), Rewards(Row("S", "DynamicScatter", 3, "Credits", 2)), symbols: Symbols(Sym("S"))));
            var options = new SpinOptions();
            if (symbol != null)
            {
                options.CFStateContainer.AddState(new DynamicScatterCFState { Symbol = symbol, ScatterValue = value });
            }

            Spin spin = new SlotMachine(config).Spin(10, user, options);
            // DynamicMultiplier is the amount won divided by the base 20.
            Assert.Equal(won / 20, Assert.IsType<WinningDynamicScatter>(Assert.Single(spin.Result.Winnings)).DynamicMultiplier);
            Assert.Equal(990 + won, user.Credits);
        }

        /// <summary>
        /// With count 2 and amount 10 the two middle-row S pay 100, beating the 40 of the S:A set
        /// line. With amount 3 they would pay 30, so 40 is paid. With count 3 the two S do not
        /// qualify and only the 40 is paid.
        /// </summary>
        [Theory]
        [InlineData(2, 10, 100)]
        [InlineData(2, 3, 40)]
        [InlineData(3, 10, 40)]
        public void ACreditScatterOfExactlyItsCountAndTheLinesItCrossesPayWhicheverIsLarger(int count, double scatter, double won)
        {
            // S A S on the middle row: the set line S:A pays 4, the two scatters pay their amount.
            var stops = Stops("0,0,0");
            var config = Load(Basic(Strips("A S A", "A", "A S A"), Rewards(Row("S:A", "SetLine", 3, "Credits", 4), Row("S", "Scatter", count, "Credits", scatter)),
                symbols: Symbols(Sym("S"))));
            User user = RichUser();
            Forced(config, stops).Spin(10, user, Managed());
            Assert.Equal(990 + won, user.Credits);
        }

        [Fact]
        public void OnlyTheLargestScatterOfAGroupPays()
        {
            // Both credit scatters are in group g, so only the 7 pays, 70 credits; the Gems
            // scatter is alone in group h and pays 1 times bet 10 = 10 Gems.
            var rewards = Rewards(Row("S", "Scatter", 3, "Credits", 2, false, "g"), Row("S", "Scatter", 3, "Credits", 7, false, "g"), Row("S", "Scatter", 3, "Gems", 1, false, "h"));
            var config = Load(Basic(Strips("S", "A", "B"), rewards, symbols: Symbols(Sym("S"))));
            User user = RichUser();
            Spin spin = new SlotMachine(config).Spin(10, user, new SpinOptions());

            // Winnings come back with the group g winner first.
            Assert.Equal(new[] { 7.0, 1.0 }, spin.Result.Winnings.Select(w => w.Payout.Amount));
            Assert.Equal((1060, 10), (user.Credits, user.GetResource("Gems").Count));
        }

        /// <summary>
        /// The base line pays 5 x 10 = 50. Multiply gives 50 x 2 x 3 = 300, Add gives 50 x (2 + 3)
        /// = 250 and Largest gives 50 x 3 = 150. StackableMultipliers true matches Add and false
        /// matches Multiply.
        /// </summary>
        [Theory]
        [InlineData("WildBehavior", "Multiply", 300)]
        [InlineData("WildBehavior", "Add", 250)]
        [InlineData("WildBehavior", "Largest", 150)]
        [InlineData("StackableMultipliers", true, 250)]
        [InlineData("StackableMultipliers", false, 300)]
        public void WildMultipliersOnALineCombineAsTheWildBehaviorSays(string key, object value, double won)
        {
            // W (x2) and X (x3) on an A line of 5.
            Assert.Equal(won, Won(new[] { Row("A", "Line", 3, "Credits", 5) }, new[] { Row(key, value) }, "W", "X", "A"));
        }

        [Fact]
        public void AnUnknownWildBehaviorFails()
        {
            // The error is raised while the workbook loads, before any spin.
            Assert.ThrowsAny<Exception>(() => Load(Basic(machine: new[] { Row("WildBehavior", "Sum") })));
        }

        /// <summary>
        /// Three W count as an A line at 50 x 2 x 2 x 2 = 400 unless DisableWildOnlyPayouts is set.
        /// </summary>
        [Theory]
        [InlineData(false, 400)]
        [InlineData(true, 0)]
        public void DisableWildOnlyPayoutsStopsALineOfWildsFromPaying(bool disable, double won)
        {
            Assert.Equal(won, Won(new[] { Row("A", "Line", 3, "Credits", 5) }, new[] { Row("DisableWildOnlyPayouts", disable) }, "W", "W", "W"));
        }

        [Fact]
        public void AFixedPayoutIgnoresTheBetAndTheMultipliers()
        {
            // The sixth reward column set to true makes the payout fixed: W A A pays the plain 5,
            // not 5 x 10 x 2.
            Assert.Equal(5, Won(new[] { Row("A", "Line", 3, "Credits", 5, true) }, null, "W", "A", "A"));
        }

        [Fact]
        public void AnUnknownPayoutTypeFails()
        {
            var e = Assert.ThrowsAny<Exception>(() => Load(Basic(rewards: Rewards(Row("A", "Diagonal", 3, "Credits", 5)))));
            // The message quotes the unknown type name.
            Assert.Contains("Unknown reward payout Type \"Diagonal\"", e.Message);
        }
    }
}
