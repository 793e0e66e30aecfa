/*
 * Checks the anticipation and hype results that a spin reports. Each test builds a small workbook
 * with Anticipation and Hype sheets, or with neither, and spins it once at set stops. SpinAt
 * writes one sheet per sheet name, each under its matching header, then loads the book and spins
 * it. The tests then read AnticipationResults and HypeResults from the spin result, or check that
 * a malformed row throws with a given message.
 */
using System;
using System.Linq;
using Engine;
using Xunit;
using static Game.Tests.Workbook;
using static Game.Tests.Engine.TestMachines;

namespace Game.Tests.Engine
{
    public class AnticipationHypeTests
    {
        /// <summary>
        /// Header for every sheet SpinAt writes that is not named "Hype"; it ends with the Start
        /// column that the super-symbol test fills.
        /// </summary>
        private static readonly object[] AnticipationHeader = Row("Symbols", "Type", "Count", "Sound", "Start");
        /// <summary>
        /// The eleven Hype columns, in the order the Hype rows below fill them; for example, the
        /// line-hype row puts 1.5 under Seconds and "hype" under Sound, which come back as
        /// HypeSeconds and HitSound.
        /// </summary>
        private static readonly object[] HypeHeader = Row("Symbols", "Type", "Count", "Hype", "Landed", "Weight", "OnWin", "OnLoss", "Wilds", "Seconds", "Sound");

        /// <summary>
        /// Rows that share a sheet name are grouped, so each sheet is written once: one header,
        /// then all its rows. Null rows are filtered out, and with no tuples at all the book has
        /// neither sheet.
        /// </summary>
        private static Spin SpinAt(string stops, object[][] strips, params (string Sheet, object[] Row)[] sheets)
        {
            // The symbol table declares S so that the scatter rows can name it.
            Workbook book = Basic(strips, symbols: Symbols(Sym("S")));
            foreach (var group in sheets.GroupBy(s => s.Sheet))
            {
                // Any other sheet name, such as "Anticipation", takes the Anticipation header.
                object[] header = group.Key == "Hype" ? HypeHeader : AnticipationHeader;
                book.Sheet(group.Key, new[] { header }.Concat(group.Select(s => s.Row).Where(r => r != null)).ToArray());
            }
            // One spin with a bet of 10; the stop string gives one comma-separated stop per reel.
            return Forced(Load(book), Stops(stops)).Spin(10, RichUser(), Managed());
        }

        /// <summary>
        /// Three ways to land two of three: a Line of A on the first two reels, an OrderedLine that
        /// wants A then B, and a Scatter of S. In every case the last strip at stop 0 shows B in
        /// the middle, so the third symbol has not landed.
        /// </summary>
        [Theory]
        [InlineData("A", "Line", "A", "A")]
        [InlineData("A:B:A", "OrderedLine", "A", "B")]
        [InlineData("S", "Scatter", "A S A", "A S A")]
        public void TwoOfThreeLandedAnticipateTheLastReel(string symbols, string type, string reel1, string reel2)
        {
            // The last reel can still show A or S, but stops on B.
            Spin spin = SpinAt("0,0,0", Strips(reel1, reel2, "B B B A S"), ("Anticipation", Row(symbols, type, 3, "tick")));

            AnticipationResults result = spin.Result.AnticipationResults;
            // Reel indexes are zero-based, so 2 is the third and last reel.
            Assert.Equal(new[] { 2 }, result.Reels);
            // Landed cells are (reel, row) pairs: row 1 of reel 0 and row 1 of reel 1.
            Assert.Equal(new[] { (0f, 1f), (1f, 1f) }, result.Symbols.Select(p => (p.x, p.y)));
            Assert.Equal("tick", result.HitSound);
        }

        [Fact]
        public void LandedSymbolsBeforeTheStartReelAreNotHighlighted()
        {
            // Only reel 0 shows A and reel 1 shows B, so the line breaks after one symbol. Both
            // lists are empty rather than null because the sheet exists.
            Spin spin = SpinAt("0,0,0", Strips("A", "B", "B"), ("Anticipation", Row("A", "Line", 3, "tick")));
            Assert.Empty(spin.Result.AnticipationResults.Reels);
            Assert.Empty(spin.Result.AnticipationResults.Symbols);
        }

        [Fact]
        public void AMachineWithoutAnAnticipationSheetHasNoAnticipationResults()
        {
            // With no sheet tuples there is no Anticipation sheet, and the result is null rather
            // than an empty object.
            Assert.Null(SpinAt("0,0,0", Strips("A", "A", "B")).Result.AnticipationResults);
        }

        [Fact]
        public void AnOrderedLineAnticipationNeedsOneSymbolPerCount()
        {
            // "A:A" lists two symbols for a count of 3, and the message quotes both numbers.
            var e = Assert.ThrowsAny<Exception>(() => SpinAt("0,0,0", Strips("A", "A", "B"), ("Anticipation", Row("A:A", "OrderedLine", 3, "tick"))));
            Assert.Contains("has 2 symbols but count set as 3", e.Message);
        }

        /// <summary>
        /// The Count column is left null; Start is the last column. Start 0 anticipates the super
        /// symbol on reel 0, while Start 2 anticipates nothing.
        /// </summary>
        [Theory]
        [InlineData(0, 1)]
        [InlineData(2, 0)]
        public void ASuperSymbolFromItsStartReelOnIsAnticipated(int start, int anticipated)
        {
            var book = SuperSymbols("2", 1, 0, 1).Sheet("Anticipation", AnticipationHeader, Row("A", "SuperSymbol", null, "boom", start));
            // Spins without Forced, using default SpinOptions.
            Spin spin = new SlotMachine(Load(book)).Spin(10, RichUser(), new SpinOptions());

            Assert.Equal(anticipated, spin.Result.AnticipationResults.SuperSymbols.Count);
            if (anticipated > 0)
            {
                var result = spin.Result.AnticipationResults.SuperSymbols[0];
                // The expected values are symbol A, reel 0, size 2, and the row's "boom" as the
                // hit sound.
                Assert.Equal(("A", 0, 2, "boom"), (result.Symbol.Name, result.ReelIndex, result.Size, spin.Result.AnticipationResults.HitSound));
            }
        }

        /// <summary>
        /// Single line, OnLoss 1: the middle line is a near-miss loss, so the hype plays. Single
        /// line, OnWin 1 and OnLoss 0: the same loss does not play it. All lines, OnWin 1: the
        /// bottom-row win plays it.
        /// </summary>
        [Theory]
        [InlineData(false, 0, 1, true)]
        [InlineData(false, 1, 0, false)]
        [InlineData(true, 1, 0, true)]
        public void ALineHypePlaysByItsChanceOnAWinOrALoss(bool allLines, double onWin, double onLoss, bool played)
        {
            // A A on the first reels, and A on the last reel's strip but not on its middle row: the
            // middle line is a near miss. With every line, A A A on the bottom row is also a win.
            var book = Basic(Strips("A", "A", "B B A"), machine: allLines ? new[] { Row("PaylineLayout", "All") } : null)
                .Sheet("Anticipation", AnticipationHeader)
                .Sheet("Hype", HypeHeader, Row("A", "Line", 3, "Drums", 2, 1, onWin, onLoss, false, 1.5, "hype"));
            Spin spin = Forced(Load(book), Stops("0,0,0")).Spin(10, RichUser(), Managed());

            HypeResults hype = spin.Result.HypeResults;
            // When no hype plays, HypeResults is null instead of empty.
            Assert.Equal(played, hype != null);
            if (played)
            {
                Assert.Equal(("A", "Drums", 1.5f, "hype"), (Assert.Single(hype.Symbols).Name, hype.HypeType, hype.HypeSeconds, hype.HitSound));
                // One flag per reel; only the last reel is hyped.
                Assert.Equal(new[] { false, false, true }, hype.ReelHypes);
            }
        }

        [Fact]
        public void AScatterHypeHypesTheReelsAfterEnoughScattersLanded()
        {
            // Stops 0 show S on the top row of reels 0 and 1. The last strip's S sits fourth,
            // below the three rows shown, so two scatters have landed.
            Spin spin = SpinAt("0,0,0", Strips("S A A", "S A A", "A A A S"), ("Hype", Row("S", "Scatter", 3, "Glow", 2, 1, 1, 1, false, 2, "sh")));
            Assert.Equal(new[] { false, false, true }, spin.Result.HypeResults.ReelHypes);
            Assert.Equal("Glow", spin.Result.HypeResults.HypeType);
        }

        [Fact]
        public void AnUnknownHypeTypeFails()
        {
            // "Diagonal" in the Type column is rejected, and the message names it a line type.
            var e = Assert.ThrowsAny<Exception>(() => SpinAt("0,0,0", Strips("A", "A", "B"), ("Hype", Row("A", "Diagonal", 3, "Drums", 2, 1, 1, 1, false, 1, "h"))));
            Assert.Contains("Line type is not recognized", e.Message);
        }
    }
}
