/*
 * Specifies SelectionPath's expected behaviour: how text maps to a configuration level and back,
 * how blanks, non-numeric selections and the System and mpc categories are rewritten, and which
 * shapes are rejected. It also covers parent lookup, resolution of bracketed property references,
 * and the ordering and equality of SelectionPathComparer. Each test builds paths from plain
 * strings and compares the formatted output.
 */
using System;
using System.Linq;
using Xunit;

namespace Renlerio.CalcEngine.Abstractions.Tests
{
    public class SelectionPathTests
    {
        [Theory]
        [InlineData("Doors", ConfigLevel.Category)]
        [InlineData("Doors/2", ConfigLevel.Selection)]
        [InlineData("Doors/Width", ConfigLevel.CategorySelectionless)]
        [InlineData("Doors/2/Width", ConfigLevel.SelectionProperty)]
        public void ParsesAndFormatsEachLevel(string text, ConfigLevel level)
        {
            // Each level must format back to exactly its input; for example, Doors/2/Width is read
            // as SelectionProperty and prints unchanged.
            var path = new SelectionPath(text);

            Assert.Equal(level, path.ConfigLevel);
            Assert.Equal(text, path.ToString());
        }

        [Theory]
        [InlineData(" Doors / 2 / Width ", "Doors/2/Width")]
        [InlineData("Doors/x/Width", "Doors/Width")]
        public void NormalizesBlanksAndNonNumericSelections(string text, string expected)
        {
            // Spaces around segments are trimmed, and a non-numeric middle segment such as x is
            // dropped, which leaves the selectionless form Doors/Width.
            Assert.Equal(expected, new SelectionPath(text).ToString());
        }

        [Theory]
        [InlineData("Doors/2/Width/Extra")]
        [InlineData("/3")]
        [InlineData("Doors/-1")]
        [InlineData("Doors/-1/Width")]
        public void InvalidPathThrowsFormatException(string text)
        {
            // A fourth segment, an empty category or a negative selection index must all fail; the
            // message must quote the input, and TryParse must return false for the same text.
            var ex = Assert.Throws<FormatException>(() => new SelectionPath(text));

            Assert.Contains(text, ex.Message);
            Assert.False(SelectionPath.TryParse(text, out _));
        }

        [Theory]
        [InlineData("System/Width", "System/1/Width")]
        [InlineData("mpc/Width", "mpc/1/Width")]
        [InlineData("System", "System")]
        public void SystemPathsWithPropertyMoveToSelectionOne(string text, string expected)
        {
            // Only a System or mpc path that names a property gains selection 1; a bare category
            // stays as it is.
            Assert.Equal(expected, new SelectionPath(text).ToString());
        }

        [Theory]
        [InlineData("Doors/2/Width", "Doors/2")]
        [InlineData("Doors/2", "Doors")]
        [InlineData("Doors", null)]
        public void GetParentClimbsOneLevel(string text, string expected)
        {
            // A bare category has no parent, so GetParent returns null and the null-conditional
            // yields null.
            Assert.Equal(expected, new SelectionPath(text).GetParent()?.ToString());
        }

        [Theory]
        [InlineData("[.Height]", false, "Doors/2/Height")]
        [InlineData("[doors.Height]", false, "Doors/2/Height")]
        [InlineData("[Windows.Height]", false, "Windows/Height")]
        [InlineData("[Doors.Height]", true, "Doors/Height")]
        public void ForResolvesPropertyReferenceAgainstPath(string reference, bool isInAggregateContext, string expected)
        {
            var path = new SelectionPath("Doors/2/Width");

            // Starting from Doors/2/Width, an empty category or a case-differing match keeps
            // selection 2, while a different category loses it; in aggregate context the selection
            // is dropped even for the same category.
            Assert.Equal(expected, path.For(reference, isInAggregateContext).ToString());
        }

        [Fact]
        public void ComparerOrdersCategorySelectionThenPropertyCaseSensitively()
        {
            var comparer = new SelectionPathComparer();
            var paths = new[] { "Doors/10/Width", "Doors/2/Width", "Doors/2/Height", "Bays/5/Width" }
                .Select(p => new SelectionPath(p)).ToList();

            // Selections sort numerically, so 2 comes before 10 even though text order would put
            // 10 first, and within a selection Height sorts before Width.
            paths.Sort(comparer);

            Assert.Equal(new[] { "Bays/5/Width", "Doors/2/Height", "Doors/2/Width", "Doors/10/Width" }, paths.Select(p => p?.ToString()));
            Assert.True(comparer.Equals(new SelectionPath("Doors/2/Width"), new SelectionPath("Doors/2/Width")));
            // Property names compare case-sensitively here, unlike the category match that For
            // performs.
            Assert.False(comparer.Equals(new SelectionPath("Doors/2/Width"), new SelectionPath("Doors/2/width")));
        }
    }
}
