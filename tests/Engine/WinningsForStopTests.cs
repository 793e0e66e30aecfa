/*
 * Tests that GetWinningsForStop pays what the grid shown by the given reel stops would pay, on
 * three reels that each carry the strip "A B". Each case expects a single winning symbol or none.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using Xunit;
using static Game.Tests.Workbook;
using static Game.Tests.Engine.TestMachines;

namespace Game.Tests.Engine
{
    public class WinningsForStopTests
    {
        [Theory]
        [InlineData("1,1,1", "A")]
        [InlineData("0,0,0", "B")]
        [InlineData("3,1,5", "A")]
        [InlineData("0,1,0", null)]
        public void TheWinningsForReelStopsAreThoseOfTheGridTheStopsShow(string stops, string symbol)
        {
            // Stop 0 shows A B A, stop 1 B A B; stops past the end wrap.
            var config = Load(Basic(Strips("A B", "A B", "A B"), machine: new[] { Row("StickyPattern", "Wilds") }));
            ISlotMachine machine = new SlotMachine(config);

            Winning[] winnings = machine.GetWinningsForStop(stops.Split(',').Select(int.Parse).ToList());

            // On a two-stop strip, stops 3 and 5 wrap onto stop 1, so "3,1,5" shows the same grid
            // as "1,1,1". Mixed stops such as "0,1,0" win nothing.
            Assert.Equal(symbol, winnings.Select(w => w.Payout.Symbol.Name).SingleOrDefault());
        }
    }
}
