/*
 * Tests that a UserMod read from a workbook stream exposes its Data and Experiments tabs and
 * applies its Changes tab to a user once per version. The first test checks that absolute rows set
 * a resource before delta rows add to it, and that a second run for the same version changes
 * nothing. The second test checks that a mod with only a Data tab still succeeds and records its
 * version.
 */
using System.Linq;
using Engine;
using Xunit;
using static Game.Tests.Workbook;

namespace Game.Tests.Engine
{
    public class UserModTests
    {
        [Fact]
        public void UserMod_AppliesAbsolutesThenDeltasOncePerUser()
        {
            var mod = new UserMod(new Workbook()
                .Sheet("Data", Row("Version", "2024-1"), Row("Message", "Welcome back"), Row("Unknown", 1))
                .Sheet("Changes", Row("Resource", "Amount", "Type"),
                    Row("Credits", 5, "delta"), Row("Credits", 100, "absolute"), Row("Gems", 3, "delta"), Row("Gems", 50, "Absolute"))
                .Sheet("Experiments", Row("Experiment", "Value"), Row("Sale", 2))
                .ToStream());
            Assert.Equal(("2024-1", "Welcome back"), (mod.Version, mod.Message));
            Assert.Equal("Sale:2", string.Join(",", mod.Experiments.Select(e => e.Name + ":" + e.Value)));
            var user = new User();
            user.Credits = 7;
            user.GetResource("Gems").Count = 1;

            // The delta row comes first in the sheet, yet it lands on top of the absolute;
            // "Absolute" is not "absolute", so that row is dropped.
            Assert.True(mod.TryExecuteMod(user));
            // Credits become 100 from the absolute row, then 105 from the delta, and the earlier 7
            // is lost; Gems keep their 1 and add 3 to reach 4.
            Assert.Equal(new double[] { 105, 4 }, new[] { user.Credits, user.GetResource("Gems").Count });
            Assert.Equal(new[] { "2024-1" }, user.UserModHistory);

            user.Credits = 1;
            // The history already holds "2024-1", so this run returns false and Credits stay at 1.
            Assert.False(mod.TryExecuteMod(user));
            Assert.Equal(1, user.Credits);
            Assert.Single(user.UserModHistory);
        }

        [Fact]
        public void UserMod_WithoutAChangesTabStillRecordsItsVersion()
        {
            var mod = new UserMod(new Workbook().Sheet("Data", Row("Version", "2024-2")).ToStream());
            var user = new User();
            Assert.True(mod.TryExecuteMod(user));
            Assert.Equal(new[] { "2024-2" }, user.UserModHistory);
        }
    }
}
