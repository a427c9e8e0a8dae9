/*
 * Checks the two-way mapping between spreadsheet-style error strings and SpecialValue members, and
 * confirms that other values are not treated as special. It also shows how Optional separates
 * having no value from holding null.
 */
using System;
using Renlerio.CalcEngine.SpecialValues;
using Xunit;

namespace Renlerio.CalcEngine.Abstractions.Tests
{
    public class SpecialValueAndOptionalTests
    {
        [Theory]
        [InlineData("#DIV/0!", SpecialValue.DivideByZeroError)]
        [InlineData("#DELETE!", SpecialValue.PendingDelete)]
        [InlineData("#RECALC!", SpecialValue.NeedsRecalculation)]
        [InlineData("#NAME?", SpecialValue.UndefinedName)]
        [InlineData("#N/A", SpecialValue.NotAvailableError)]
        [InlineData("#VALUE!", SpecialValue.ValueError)]
        [InlineData("#REF!", SpecialValue.ReferenceError)]
        [InlineData("#NULL!", SpecialValue.NullError)]
        [InlineData("#NUM!", SpecialValue.NumberError)]
        [InlineData("#ERROR!", SpecialValue.GeneralError)]
        public void StringsAndValuesMapBothWaysIgnoringCase(string text, SpecialValue value)
        {
            // Lower-casing the input shows that parsing ignores case, while GetString must return
            // the upper-case form given in the test data.
            Assert.True(SpecialValueUtility.TryGetSpecial(text.ToLowerInvariant(), out var parsed));
            Assert.Equal(value, parsed);
            Assert.Equal(text, SpecialValueUtility.GetString(value));
            Assert.True(SpecialValueUtility.Is(value, value));
        }

        [Theory]
        [InlineData("#UNKNOWN!")]
        [InlineData("DIV/0!")]
        [InlineData("")]
        [InlineData(null)]
        [InlineData(SpecialValue.None)]
        [InlineData(5)]
        public void OtherValuesAreNotSpecial(object value)
        {
            // Unknown codes, a code without its leading #, empty text, null, None itself and a
            // plain number are all rejected, and a failed parse leaves the out value at None.
            Assert.False(SpecialValueUtility.IsSpecial(value));
            Assert.False(SpecialValueUtility.TryGetSpecial(value, out var parsed));
            Assert.Equal(SpecialValue.None, parsed);
        }

        [Fact]
        public void EmptyOptionalHasNoValueAndThrowsOnRead()
        {
            Assert.False(Optional.Empty.HasValue);
            // Reading an empty Optional throws instead of returning a default, and ToString names
            // the wrapped type followed by a NoValue marker.
            Assert.Throws<InvalidOperationException>(() => Optional.Empty.Value);
            Assert.Throws<InvalidOperationException>(() => Optional<int>.Empty.ValueAsObject);
            Assert.Equal("Optional<Int32>/NoValue", Optional<int>.Empty.ToString());
        }

        [Fact]
        public void NullValueStillHasValue()
        {
            // Wrapping null counts as having a value, so HasValue tells an explicit null apart
            // from Empty.
            var optional = new Optional(null);

            Assert.True(optional.HasValue);
            Assert.Null(optional.Value);
        }

        [Fact]
        public void IsOptionalRecognizesGenericAndNonGenericOptionals()
        {
            // Both the non-generic and the generic Optional are recognised, while a raw value or
            // null is not.
            Assert.True(Optional.IsOptional(Optional.Empty));
            Assert.True(Optional.IsOptional(Optional<int>.ToOptional(5)));
            Assert.False(Optional.IsOptional(5));
            Assert.False(Optional.IsOptional(null));
        }
    }
}
