/*
 * Checks FlushVFX results: a reel whose enabled cells all show a flush symbol gets a spawn over
 * those cells, and a FlushVFX row naming an unknown symbol fails to load.
 */
using System;
using System.Linq;
using Engine;
using Xunit;
using static Game.Tests.Workbook;
using static Game.Tests.Engine.TestMachines;

namespace Game.Tests.Engine
{
    public class FlushVfxTests
    {
        [Theory]
        [InlineData(0, "0:0:3,2:0:3")]
        [InlineData(-1, "0:0:3,1:1:2,2:0:3")]
        public void AReelWhoseEnabledCellsAllShowTheFlushSymbolGetsASpawnOverThem(int topOfReel2, string spawns)
        {
            // Reel 2 shows B A A; a disabled top cell leaves it a flush of A.
            var lines = new[] { Row(1, 0, topOfReel2, 0), Row(null, 1, 1, 1), Row(null, 0, 0, 0), Row() };
            var book = Basic(Strips("A", "B A A", "A")).Sheet("PayLines1", lines)
                .Sheet("FlushVFX", Row("Symbol", "Background", "Up"), Row("A", "bg", "up"), Row("W", "bg", "up"));
            SlotConfig config = Load(book);
            // Variant 1 selects the PayLines1 sheet written above.
            config.PaylineVariants.SetVariant(1);

            Spin spin = Forced(config, Stops("0,0,0")).Spin(10, RichUser(), Managed());

            var flush = Assert.Single(spin.Result.FlushVFXResults);
            // With every cell enabled, the reel at X 1 shows B A A and gets no spawn; reels 0 and
            // 2 get three-high spawns. With its top cell disabled, that reel gets a spawn at y 1,
            // two cells high.
            Assert.Equal(spawns, string.Join(",", flush.FlushSpawnData.Select(d => d.X + ":" + d.Y + ":" + d.Height)));
            // Every spawn is A, one cell wide.
            Assert.All(flush.FlushSpawnData, d => Assert.Equal(("A", 1), (d.Symbol.Name, d.Width)));
        }

        [Fact]
        public void AFlushOfAnUnknownSymbolFails()
        {
            var e = Assert.ThrowsAny<Exception>(() => Load(Basic().Sheet("FlushVFX", Row("Symbol"), Row("Z", "bg", "up"))));
            Assert.Contains("Couldnt find symbol Z", e.Message);
        }
    }
}
