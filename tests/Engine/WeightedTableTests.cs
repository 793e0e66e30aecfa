/*
 * Tests WeightedTable, which weighs each item with a selector, through offset selection, removal,
 * copying and odds. A helper builds tables of key/weight pairs named "a", "b" and so on in order,
 * and another helper maps an offset to the picked key.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using Xunit;

namespace Game.Tests.Engine
{
    public class WeightedTableTests
    {
        private static WeightedTable<KeyValuePair<string, int>> Table(params int[] weights)
        {
            var items = new List<KeyValuePair<string, int>>();
            for (int i = 0; i < weights.Length; i++)
                items.Add(new KeyValuePair<string, int>("abcdef"[i].ToString(), weights[i]));
            return new WeightedTable<KeyValuePair<string, int>>(p => p.Value, items);
        }

        private static string Pick(WeightedTable<KeyValuePair<string, int>> table, int offset)
        {
            return table.Select(offset).Key;
        }

        [Fact]
        public void WeightedTable_SelectMapsOffsetsToItemsByWeight_NeverAZeroWeight()
        {
            var table = Table(2, 0, 3);

            Assert.Equal(5, table.Sum);
            // With weights 2, 0 and 3, offsets 0 to 1 pick a and offsets 2 to 4 pick c, so b is
            // never picked. Offset 5 equals Sum and yields a pair whose Key is null, and any
            // offset on an empty table does the same.
            Assert.Equal(new[] { "a", "a", "c", "c", "c", null }, new[] { 0, 1, 2, 3, 4, 5 }.Select(o => Pick(table, o)));
            Assert.Null(Pick(Table(), 0));
        }

        [Fact]
        public void WeightedTable_RemoveTakesAnItemOut_OnlyFromThatTable()
        {
            var items = new List<KeyValuePair<string, int>> { new KeyValuePair<string, int>("a", 2), new KeyValuePair<string, int>("b", 3) };
            var table = new WeightedTable<KeyValuePair<string, int>>(p => p.Value, items);
            // The copy is taken before the removal, so it keeps both items and a Sum of 5.
            var copy = table.Copy();

            Assert.True(table.Remove(items[0]));
            Assert.False(table.Remove(items[0]));
            Assert.Equal(3, table.Sum);
            Assert.Equal("b", Pick(table, 0));
            Assert.Equal(2, items.Count);
            Assert.Equal(5, copy.Sum);
            Assert.Equal("a", Pick(copy, 0));
        }

        [Fact]
        public void WeightedTable_CalculateOddsIsTheMatchingShareOfTheWeight()
        {
            // Weights 1, 0 and 3 sum to 4, and the items not weighing 1 carry 0 + 3, so the test
            // expects 3/4. An empty table gives 0/0, which is NaN.
            Assert.Equal(0.75, Table(1, 0, 3).CalculateOdds(p => p.Value != 1));
            Assert.True(double.IsNaN(Table().CalculateOdds(p => true)));
        }
    }
}
