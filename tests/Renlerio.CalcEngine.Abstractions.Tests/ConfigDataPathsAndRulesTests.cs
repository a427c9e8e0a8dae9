/*
 * Exercises the ConfigData queries that work on paths rather than on single values. These cover
 * resolving a PropertyReference from a current path, listing and expanding paths across
 * categories, and walking all paths with their values. They also cover storing rule formulas and
 * rule flags, and the rules InitProperty applies to existing and pending-delete properties. Data()
 * gives Doors selections 1 and 2 and Windows selections 3 and 4, so each selection number points
 * to one category only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.CalcEngine.Data;
using Xunit;

namespace Renlerio.CalcEngine.Abstractions.Tests
{
    public class ConfigDataPathsAndRulesTests
    {
        private static SelectionPath P(string path) => new SelectionPath(path);

        private static ConfigData Data() => new ConfigData().SetProperties(new Dictionary<string, object>
        {
            ["Doors/1/Width"] = 80.0,
            ["Doors/2/Width"] = 90.0,
            ["Windows/3/Height"] = 120.0,
            ["Windows/4/Height"] = 130.0,
        });

        private static string[] Texts(IEnumerable<SelectionPath> paths) => paths.Select(p => p.ToString()).ToArray();

        /// <summary>
        /// Resolved from Doors/2/Width: a relative reference or one to the same category stays on
        /// selection 2. Another category resolves to selection 3 here, or to a selectionless path
        /// in aggregate context. A category with no data gives null.
        /// </summary>
        [Theory]
        [InlineData("[.Height]", false, "Doors/2/Height")]
        [InlineData("[Doors.Height]", false, "Doors/2/Height")]
        [InlineData("[Windows.Height]", false, "Windows/3/Height")]
        [InlineData("[Windows.Height]", true, "Windows/Height")]
        [InlineData("[Roof.Height]", false, null)]
        public void ResolvePathFollowsReferenceKind(string reference, bool isInAggregateContext, string expected)
        {
            var resolved = Data().ResolvePath(P("Doors/2/Width"), new PropertyReference(reference, isInAggregateContext));

            Assert.Equal(expected, resolved?.ToString());
        }

        [Fact]
        public void GetSelectionPathsListsEachSelectionOfRelatedCategories()
        {
            var data = Data();
            var categories = new[] { "Doors", "Windows", "Roof" };

            // A named category limits the result to that category. The relative form spans every
            // listed category with selections, and Windows paths are built for Width even though
            // Windows never set Width; Roof adds nothing because it has no selections.
            Assert.Equal(new[] { "Doors/1/Width", "Doors/2/Width" }, Texts(data.GetSelectionPaths(categories, new PropertyReference("[Doors.Width]"))));
            Assert.Equal(new[] { "Doors/1/Width", "Doors/2/Width", "Windows/3/Width", "Windows/4/Width" }, Texts(data.GetSelectionPaths(categories, new PropertyReference("[.Width]"))));
            // Roof has no selections, so this overload finds no paths.
            Assert.Empty(data.GetSelectionPaths("Roof", "Width"));
        }

        [Fact]
        public void ExpandSelectionPathsExpandsSelectionlessAndKeepsExistingFullPaths()
        {
            var data = Data();
            // Tracking must be on before the delete so Doors/1/Width becomes a pending-delete
            // marker instead of disappearing with its selection.
            data.SetTrackChanges(true);
            data.DeleteProperty(P("Doors/1/Width"));

            // A selectionless path expands to one full path per selection that holds the property,
            // in selection order.
            Assert.Equal(new[] { "Windows/3/Height", "Windows/4/Height" }, Texts(data.ExpandSelectionPaths(P("Windows/Height"))));
            Assert.Equal(new[] { "Doors/2/Width" }, Texts(data.ExpandSelectionPaths(P("Doors/2/Width"))));
            // A full path whose property is pending delete expands to nothing, as does a full path
            // to a property never set.
            Assert.Empty(data.ExpandSelectionPaths(P("Doors/1/Width")));
            Assert.Empty(data.ExpandSelectionPaths(P("Doors/2/Height")));
        }

        [Fact]
        public void GetAllSelectionPathsAndValuesWalkEveryProperty()
        {
            var data = Data();

            Assert.Equal(new[] { "Doors/1/Width", "Doors/2/Width", "Windows/3/Height", "Windows/4/Height" }, Texts(data.GetAllSelectionPaths()));
            // The filter receives (path, value) tuples; Doors/1's 80 fails the 85 test, so three
            // of four remain.
            var large = data.GetAllSelectionPathValues(pv => (double)pv.Item2 > 85.0).ToList();
            Assert.Equal(new[] { "Doors/2/Width", "Windows/3/Height", "Windows/4/Height" }, Texts(large.Select(pv => pv.Item1)));
            // The last match is Windows/4/Height, which shows that the results keep path order.
            Assert.Equal(130.0, large.Last().Item2);
        }

        [Fact]
        public void RuleFormulaIsInitializedSetAndReadBack()
        {
            var data = new ConfigData();
            data.InitRuleFormula("F1");

            // InitRuleFormula stores null, yet the lookup still reports the formula as present.
            Assert.True(data.TryGetRuleFormulaValue("F1", out var initial));
            Assert.Null(initial);

            Assert.True(data.SetRuleFormula(SelectionPath.FromRuleFormula("F1"), true));
            Assert.True(data.TryGetRuleFormulaValue("F1", out var value));
            Assert.Equal(true, value);
            // A formula never initialized is not found.
            Assert.False(data.TryGetRuleFormulaValue("F2", out _));
        }

        [Fact]
        public void SetRuleFormulaRefusesNonBoolValueAndNonRulePath()
        {
            var data = new ConfigData();

            // Only a bool or text such as "#N/A" is accepted; an int or null throws
            // ArgumentException, and a path that is not a rule-formula path throws
            // FormatException.
            Assert.Throws<ArgumentException>(() => data.SetRuleFormula(SelectionPath.FromRuleFormula("F1"), 5));
            Assert.Throws<ArgumentException>(() => data.SetRuleFormula(SelectionPath.FromRuleFormula("F1"), null));
            Assert.Throws<FormatException>(() => data.SetRuleFormula(P("Doors/1/F1"), true));
            Assert.True(data.SetRuleFormula(SelectionPath.FromRuleFormula("F1"), "#N/A"));
        }

        [Fact]
        public void RuleFlagFormulaAndPropertyAreInitialized()
        {
            var data = new ConfigData();

            data.InitRuleFlagFormula("Opt1");
            data.InitializeRuleFlagProperty("Opt1", "Price");

            // The flag formula is stored under the flag name with the "_RF_" prefix.
            Assert.True(data.TryGetRuleFormulaValue("_RF_Opt1", out var formulaValue));
            Assert.Null(formulaValue);
            Assert.True(data.HasProperty(SelectionPath.MakeForRuleFlagPropertyValue("Opt1", "Price")));
            // The flag property lives in the __RuleFlag__ category at selection 1, keyed as flag
            // "::" property, starting as null.
            Assert.Null(data[P("__RuleFlag__/1/Opt1::Price")]);
        }

        [Fact]
        public void InitPropertyRefusesExistingPropertyButNotPendingDelete()
        {
            var data = Data();
            data.SetTrackChanges(true);
            data.DeleteProperty(P("Doors/2/Width"));

            // Initializing a property that holds a value throws.
            Assert.Throws<InvalidOperationException>(() => data.InitProperty(P("Doors/1/Width"), 1.0));
            // A pending-delete marker counts as absent, so InitProperty succeeds and replaces it.
            data.InitProperty(P("Doors/2/Width"), 1.0);
            data.InitProperty(P("Roof/1/Pitch"), 30.0);

            Assert.Equal(1.0, data[P("Doors/2/Width")]);
            Assert.Equal(30.0, data[P("Roof/1/Pitch")]);
        }
    }
}
