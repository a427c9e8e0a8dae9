/*
 * Checks how PropertyReference parses its text forms, rejects malformed text, compares without
 * regard to case and builds rule-flag references.
 */
using System;
using Xunit;

namespace Renlerio.CalcEngine.Abstractions.Tests
{
    public class PropertyReferenceTests
    {
        /// <summary>
        /// An empty category makes the reference relative with a null CategoryKey. The underscore
        /// form parses like the bracketed one and always prints back bracketed.
        /// </summary>
        [Theory]
        [InlineData("[Doors.Width]", "Doors", false, "[Doors.Width]")]
        [InlineData("[.Width]", null, true, "[.Width]")]
        [InlineData("_Doors.Width_", "Doors", false, "[Doors.Width]")]
        public void ParsesBracketedRelativeAndUnderscoreForms(string text, string categoryKey, bool isRelative, string formatted)
        {
            var reference = new PropertyReference(text);

            Assert.Equal(categoryKey, reference.CategoryKey);
            Assert.Equal("Width", reference.PropertyKey);
            Assert.Equal(isRelative, reference.IsRelative);
            Assert.Equal(formatted, reference.ToString());
        }

        /// <summary>
        /// One part or three parts are refused, and the message repeats the input.
        /// </summary>
        [Theory]
        [InlineData("[Doors]")]
        [InlineData("[Doors.Width.Extra]")]
        public void InvalidTextThrowsFormatException(string text)
        {
            var ex = Assert.Throws<FormatException>(() => new PropertyReference(text));

            Assert.Contains(text, ex.Message);
        }

        [Fact]
        public void EqualityIgnoresCase()
        {
            var reference = new PropertyReference("[Doors.Width]");

            // Equal hash codes for case variants keep the reference usable as a dictionary key.
            Assert.Equal(reference, new PropertyReference("[doors.WIDTH]"));
            Assert.Equal(reference.GetHashCode(), new PropertyReference("[doors.WIDTH]").GetHashCode());
            Assert.NotEqual(reference, new PropertyReference("[Doors.Height]"));
        }

        [Fact]
        public void ForRuleFlagBuildsRuleFlagReferenceKeepingAggregateFlag()
        {
            // ForRuleFlag moves the reference into the rule-flag category, joins flag and property
            // as "Opt1::Price", and keeps the aggregate flag.
            var flag = new PropertyReference("[Doors.Price]", true).ForRuleFlag("Opt1");

            Assert.Equal(SelectionPath.RuleFlagCategoryKey, flag.CategoryKey);
            Assert.Equal("Opt1::Price", flag.PropertyKey);
            Assert.True(flag.IsInAggregateContext);
        }
    }
}
