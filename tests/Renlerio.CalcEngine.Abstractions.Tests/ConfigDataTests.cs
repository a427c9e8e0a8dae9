/*
 * Covers ConfigData's single-value reads and writes and its delete, recalc-marking and merge
 * operations. Reads can convert types and turn special-value strings into exceptions. A handler
 * can also supply values for null and missing properties. The tests check which writes count as
 * changes and raise DataChanged, how deletes cascade or leave pending-delete markers under change
 * tracking, and how Merge reports what it touched.
 */
using System;
using System.Collections.Generic;
using Renlerio.CalcEngine.Data;
using Renlerio.CalcEngine.Exceptions;
using Renlerio.CalcEngine.SpecialValues;
using Renlerio.Core.Exceptions;
using Xunit;

namespace Renlerio.CalcEngine.Abstractions.Tests
{
    public class ConfigDataTests
    {
        private static SelectionPath P(string path) => new SelectionPath(path);

        /// <summary>
        /// Selection 1 has Width and Color, but selection 2 has only Width; the Color and cascade
        /// tests rely on that gap.
        /// </summary>
        private static ConfigData Doors(bool trackChanges = false)
        {
            var data = new ConfigData(trackChanges);
            data.SetProperties(new Dictionary<string, object>
            {
                ["Doors/1/Width"] = 80.0,
                ["Doors/1/Color"] = "Oak",
                ["Doors/2/Width"] = 90.0,
            });
            return data;
        }

        [Fact]
        public void IndexerPropertiesAndSetPropertiesReadBackWhatWasWritten()
        {
            var data = Doors();
            // The indexer and the string-keyed Properties view write to the same store, as the
            // cross reads below show.
            data[P("Doors/2/Glazed")] = true;
            data.Properties["Windows/1/Height"] = 120.0;

            Assert.Equal(80.0, data[P("Doors/1/Width")]);
            Assert.Equal(true, data.Properties["Doors/2/Glazed"]);
            Assert.Equal(120.0, data.GetProperty<double>(P("Windows/1/Height")));
        }

        [Fact]
        public void SetPropertyRefusesPathWithoutProperty()
        {
            // "Doors" names only a category and has no property key, so a write to it throws.
            Assert.Throws<FormatException>(() => new ConfigData()[P("Doors")] = 1.0);
        }

        [Fact]
        public void GetPropertyReadsBoolAsDouble()
        {
            var data = new ConfigData();
            data[P("Doors/1/Glazed")] = true;
            data[P("Doors/1/Painted")] = false;

            // A bool read as double becomes 1.0 for true and 0.0 for false.
            Assert.Equal(1.0, data.GetProperty<double>(P("Doors/1/Glazed")));
            Assert.Equal(0.0, data.GetProperty<double>(P("Doors/1/Painted")));
            Assert.True(data.GetProperty<bool>(P("Doors/1/Glazed")));
        }

        [Fact]
        public void GetPropertyOfMissingPropertyThrowsNotFoundUnlessDefaultWanted()
        {
            var data = Doors();

            // A missing property throws NotFoundException whose message names the path; with
            // useDefaultIfMissing it gives default(double), 0.0.
            var ex = Assert.Throws<NotFoundException>(() => data.GetProperty<double>(P("Doors/1/Height")));
            Assert.Contains("Doors/1/Height", ex.Message);
            Assert.Equal(0.0, data.GetProperty<double>(P("Doors/1/Height"), useDefaultIfMissing: true));
        }

        [Fact]
        public void GetPropertyOfSpecialValueThrowsUnlessReadAsString()
        {
            var data = new ConfigData();
            data[P("Doors/1/Width")] = "#DIV/0!";
            data[P("Doors/1/Height")] = "#RECALC!";

            // "#DIV/0!" read as a double becomes SpecialValue.DivideByZeroError inside the
            // exception; read as a string, it comes back as its text. "#RECALC!" throws
            // RecalcNeededException even when read as a string.
            var ex = Assert.Throws<SpecialValueException>(() => data.GetProperty<double>(P("Doors/1/Width")));
            Assert.Equal(SpecialValue.DivideByZeroError, ex.SpecialValue);
            Assert.Equal("#DIV/0!", data.GetProperty<string>(P("Doors/1/Width")));
            Assert.Throws<RecalcNeededException>(() => data.GetProperty<string>(P("Doors/1/Height")));
        }

        private class WidthDefaultHandler : ISpecialDataHandler
        {
            /// <summary>
            /// The handler claims every property keyed Width and supplies 42.0; the cast goes
            /// through object because T is generic.
            /// </summary>
            public bool PropertyHasSpecialNullHandler<T>(SelectionPath selectionPath, out Func<SelectionPath, T> replacementValueFunc)
            {
                replacementValueFunc = path => (T)(object)42.0;
                return selectionPath.PropertyKey == "Width";
            }
        }

        [Fact]
        public void SpecialNullHandlerReplacesNullAndMissingValues()
        {
            var data = new ConfigData(new WidthDefaultHandler());
            data[P("Doors/1/Width")] = null;
            data[P("Doors/1/Height")] = null;

            // The handler covers both a stored null and a missing property read with
            // useDefaultIfMissing. Height has no handler, so its null reads as 0.0.
            Assert.Equal(42.0, data.GetProperty<double>(P("Doors/1/Width")));
            Assert.Equal(42.0, data.GetProperty<double?>(P("Doors/2/Width"), useDefaultIfMissing: true));
            Assert.Equal(0.0, data.GetProperty<double>(P("Doors/1/Height")));
        }

        [Fact]
        public void SelectionlessReadTakesFirstNonNullValueAndNeverThrows()
        {
            var data = new ConfigData();
            data[P("Doors/1/Width")] = null;
            data[P("Doors/2/Width")] = 90.0;
            data[P("Doors/3/Width")] = 100.0;

            // The selectionless read skips selection 1's null and returns selection 2's 90.
            Assert.Equal(90.0, data.GetProperty<double>(P("Doors/Width")));
            // When no selection has the property, the read returns null instead of throwing
            // NotFoundException.
            Assert.Null(data.GetProperty<object>(P("Doors/Height")));
        }

        [Fact]
        public void GetPropertySetReturnsOneValuePerSelection()
        {
            var data = Doors();

            // One value comes back per selection, in selection order. Color missing from selection
            // 2 throws unless defaults are wanted, and then fills that slot with null. A category
            // with no selections gives an empty result.
            Assert.Equal(new[] { 80.0, 90.0 }, data.GetPropertySet<double>(P("Doors/Width")));
            Assert.Throws<NotFoundException>(() => data.GetPropertySet<string>(P("Doors/Color")));
            Assert.Equal(new[] { "Oak", null }, data.GetPropertySet<string>(P("Doors/Color"), useDefaultIfMissing: true));
            Assert.Empty(data.GetPropertySet<double>(P("Windows/Width")));
        }

        [Fact]
        public void DataChangedIsRaisedOnlyOnRealChange()
        {
            var data = new ConfigData();
            var changed = new List<string>();
            data.DataChanged += (sender, e) => changed.Add(e.SelectionPath.ToString());

            // SetProperty returns whether the value changed: 1.0 after int 1 counts as equal, so
            // it raises no event. Two events are raised in all.
            Assert.True(data.SetProperty(P("Doors/1/Count"), 1));
            Assert.False(data.SetProperty(P("Doors/1/Count"), 1.0));
            Assert.True(data.SetProperty(P("Doors/1/Count"), 2));

            Assert.Equal(new[] { "Doors/1/Count", "Doors/1/Count" }, changed);
        }

        [Fact]
        public void DeletePropertyCascadesToSelectionAndCategory()
        {
            var data = Doors();

            // Deleting selection 2's only property removes that selection too.
            Assert.True(data.DeleteProperty(P("Doors/2/Width")));
            Assert.False(data.HasSelection(P("Doors/2")));
            Assert.True(data.HasSelection(P("Doors/1")));

            // Removing Doors/1's last two properties empties the category, so the category is
            // removed as well; a second delete of the same property finds nothing and returns
            // false.
            data.DeleteProperties("Doors/1/Width", "Doors/1/Color");
            Assert.False(data.HasCategory("Doors"));
            Assert.False(data.DeleteProperties("Doors/1/Width"));
        }

        [Fact]
        public void DeleteSelectionRenumbersLaterSelections()
        {
            var data = Doors();

            // Deleting selection 1 renumbers selection 2 to 1, so its Width reads 90.0; a
            // category-level path throws FormatException.
            Assert.True(data.DeleteSelection(P("Doors/1")));

            Assert.Equal(90.0, data.GetProperty<double>(P("Doors/1/Width")));
            Assert.False(data.HasSelection(P("Doors/2")));
            Assert.Throws<FormatException>(() => data.DeleteSelection(P("Doors")));
        }

        [Fact]
        public void TrackedDeleteWritesPendingDeleteMarker()
        {
            var data = Doors(trackChanges: true);

            // The second delete returns false because the marker is already there; deleting a
            // property that never existed still returns true and leaves a marker.
            Assert.True(data.DeleteProperty(P("Doors/2/Width")));
            Assert.False(data.DeleteProperty(P("Doors/2/Width")));
            Assert.True(data.DeleteProperty(P("Windows/1/Height")));

            // The marked property no longer counts as present, yet reading it as a string returns
            // the PendingDelete marker text.
            Assert.False(data.HasProperty(P("Doors/2/Width")));
            Assert.True(data.PropertyIsDeleted(P("Doors/2/Width")));
            Assert.True(data.PropertyIsDeleted(P("Windows/1/Height")));
            Assert.False(data.PropertyIsDeleted(P("Doors/1/Width")));
            Assert.Equal(SpecialValueStrings.PendingDelete, data.GetProperty<string>(P("Doors/2/Width")));
        }

        [Fact]
        public void MarkForRecalculateMarksOnceAndReadsThrowRecalcNeeded()
        {
            var data = Doors();
            var changed = new List<SelectionPath>();
            data.DataChanged += (sender, e) => changed.Add(e.SelectionPath);

            // A second mark on the same property returns false; marking a missing property creates
            // it in the recalc state.
            Assert.True(data.MarkForRecalculate(P("Doors/1/Width")));
            Assert.False(data.MarkForRecalculate(P("Doors/1/Width")));
            Assert.True(data.MarkForRecalculate(P("Doors/1/Height")));

            Assert.True(data.PropertyIsRecalc(P("Doors/1/Width")));
            Assert.True(data.PropertyIsRecalc(P("Doors/1/Height")));
            Assert.False(data.PropertyIsRecalc(P("Doors/2/Width")));
            Assert.Throws<RecalcNeededException>(() => data.GetProperty<double>(P("Doors/1/Width")));
            // Marking an existing property raised no DataChanged event here; only the newly
            // created Doors/1/Height did.
            Assert.Equal("Doors/1/Height", Assert.Single(changed).ToString());

            // Writing a real value clears the recalc mark, so the next read succeeds.
            Assert.True(data.SetProperty(P("Doors/1/Width"), 85.0));
            Assert.Equal(85.0, data.GetProperty<double>(P("Doors/1/Width")));
        }

        [Fact]
        public void MergeAppliesDeleteAndNewValueToDataAndSyncCopy()
        {
            var data = Doors();
            var sync = Doors();
            var changes = new ConfigData(trackChanges: true);
            changes.DeleteProperty(P("Doors/2/Width"));
            changes.SetProperty(P("Doors/1/Width"), 95.0);
            changes.SetProperty(P("Doors/1/Color"), "Oak");

            // Doors/1/Width changes from 80 to 95 and Doors/2/Width is deleted. Color "Oak" equals
            // the existing value, so it is not listed. Doors/2 ends up in deletedSelections
            // because its only property went, and sync receives the same changes.
            var affected = data.Merge(changes, out var deletedSelections, sync);

            Assert.Equal(new[] { "Doors/1/Width", "Doors/2/Width" }, affected.ConvertAll(p => p.ToString()));
            Assert.Equal("Doors/2", Assert.Single(deletedSelections).ToString());
            Assert.False(data.HasProperty(P("Doors/2/Width")));
            Assert.Equal(95.0, data[P("Doors/1/Width")]);
            Assert.False(sync.HasSelection(P("Doors/2")));
            Assert.Equal(95.0, sync[P("Doors/1/Width")]);
        }

        [Fact]
        public void ToDebugStringPrintsIndentedTree()
        {
            var data = Doors();
            data[P("Doors/2/Glazed")] = null;

            // Properties print sorted by key (Color before Width, Glazed before Width) rather than
            // in insertion order; a null prints as "(null)" without a type.
            Assert.Equal(
                "\"Doors\" ->\r\n" +
                "   \"1\" ->\r\n" +
                "      \"Color\" -> (System.String) Oak\r\n" +
                "      \"Width\" -> (System.Double) 80\r\n" +
                "   \"2\" ->\r\n" +
                "      \"Glazed\" -> (null)\r\n" +
                "      \"Width\" -> (System.Double) 90",
                data.ToDebugString());
        }
    }
}
