/*
 * Checks how CategoryData numbers its selections: automatic ids follow the highest key, removal
 * shifts every later key down by one, and keys below 1 are refused.
 */
using System;
using System.Linq;
using Renlerio.CalcEngine.Data;
using Xunit;

namespace Renlerio.CalcEngine.Abstractions.Tests
{
    public class CategoryDataTests
    {
        [Fact]
        public void AddGivesNextIdAfterHighestKey()
        {
            var category = new CategoryData();

            // An empty category hands out 1 as its first automatic id.
            Assert.Equal(1, category.Add(new SelectionData()));
            category.Add(5, new SelectionData());
            // Key 5 is the highest, so the next automatic id is 6; the gap at 2–4 is not filled.
            Assert.Equal(6, category.Add(new SelectionData()));
        }

        [Fact]
        public void RemoveRenumbersLaterSelections()
        {
            var category = new CategoryData();
            var selections = Enumerable.Range(0, 4).Select(i => new SelectionData()).ToArray();
            foreach (var selection in selections)
                category.Add(selection);

            Assert.True(category.Remove(2));
            // A missing key returns false and leaves the keys as they were.
            Assert.False(category.Remove(7));

            Assert.Equal(new[] { 1, 2, 3 }, category.Keys);
            Assert.Equal(new[] { selections[0], selections[2], selections[3] }, category.Values);

            var gapSelection = new SelectionData();
            category.Add(7, gapSelection);
            Assert.True(category.Remove(1));
            // Keys 1,2,3,7 lose 1, and each later key drops by one (2→1, 3→2, 7→6), so the gap
            // between 2 and 6 survives the renumbering.
            Assert.Equal(new[] { 1, 2, 6 }, category.Keys);
            Assert.Equal(new[] { selections[2], selections[3], gapSelection }, category.Values);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(-1)]
        public void IndexerRefusesKeysBelowOne(int key)
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new CategoryData()[key] = new SelectionData());
        }
    }
}
