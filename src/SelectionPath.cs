using Renlerio.CalcEngine.Converters;
using Newtonsoft.Json;
using System;
using Renlerio.Core.Extensions;

namespace Renlerio.CalcEngine
{
    /// <summary>
    /// Represents a formatted path for selections with optional property references.  Handled in code as a structured class for code
    /// readability; however, it is implemented as a string for ease of use and portability, such as:
    /// "category/selection"
    /// "category/selection/property"
    /// "category/property" (where category is assume to be selectionless)
    /// Selection path incorporates the given selections and child selections along with child collections in terms of "category"
    /// Additionally, selections are referred to as "selections" rather than "values" at this level to differentiate referencing from the values concept of data
    /// </summary>
    [JsonConverter(typeof(SelectionPathConverter))]
    public class SelectionPath
    {
        /// <summary>
        /// Well-known key for System category
        /// </summary>
        public const string SystemCategoryKey = "System";

        /// <summary>
        /// Legacy key for System category
        /// </summary>
        public const string LegacySystemCategoryKey = "MPC";

        /// <summary>
        /// A special category key used solely for evaluating rule formulas
        /// </summary>
        public const string RuleFormulaCategoryKey = "__RuleFormula__";

        /// <summary>
        /// A special category key used to wrap access to flags from rules
        /// </summary>
        public const string RuleFlagCategoryKey = "__RuleFlag__";

        /// <summary>
        /// Separator for paths
        /// </summary>
        public const char Separator = '/';

        /// <summary>
        /// Selection key 0 means no selection. Keys above 0 are real selections and negative keys
        /// make a path invalid.
        /// </summary>
        internal const int SelectionlessSelectionKey = 0;

        private const int CategoryPosition = 0;
        private const int SelectionPosition = 1;
        private const int PropertyPosition = 2;
        private const int SelectionlessPropertyPosition = 1;

        /// <summary>
        /// Constructor for deserialization
        /// </summary>
        internal SelectionPath()
        { }

        /// <summary>
        /// Constructor based on string path
        /// </summary>
        /// <param name="path"></param>
        public SelectionPath(string path)
        {
            // TryParse throws on a null path before the FormatException can be raised.
            if (!TryParse(path, out var tempSelectionPath))
            {
                throw new FormatException(string.Format(CalcEngineAbstrationsStrings.SelectionPathInvalidFormat, path));
            }

            this.CategoryKey = tempSelectionPath.CategoryKey;
            this.SelectionKey = tempSelectionPath.SelectionKey;
            this.PropertyKey = tempSelectionPath.PropertyKey;
            this.ConfigLevel = tempSelectionPath.ConfigLevel;
            this.IsValid = tempSelectionPath.IsValid;
            this.IsSelectionless = tempSelectionPath.IsSelectionless;
        }

        /// <summary>
        /// Constructor for built path from discrete items
        /// </summary>
        /// <param name="categoryKey"></param>
        /// <param name="selectionKey"></param>
        /// <param name="propertyKey"></param>
        public SelectionPath(string categoryKey, int selectionKey, string propertyKey)
        {
            this.CategoryKey = categoryKey;

            // selection key 0 special case for mpc category when no selection provided but property reference present
            this.SelectionKey = IsSystemCategory(categoryKey)
                ? AdjustForSystemPath(selectionKey, propertyKey)
                : selectionKey;

            this.PropertyKey = propertyKey;

            // The level uses the adjusted selection key, not the raw argument.
            this.ConfigLevel = GetConfigLevel(categoryKey, this.SelectionKey, propertyKey);
            this.IsSelectionless = this.ConfigLevel == ConfigLevel.CategorySelectionless;
            // A negative selection key always makes the path invalid, whatever its level.
            this.IsValid = this.SelectionKey >= 0 && IsValidFor(this.ConfigLevel);
        }

        internal SelectionPath(SelectionPath other)
            : this(other.CategoryKey, other.SelectionKey, other.PropertyKey)
        { }

        /// <summary>
        /// Key portion of category, first part of a path
        /// </summary>
        public string CategoryKey { get; }

        /// <summary>
        /// Key portion of selection, second part of a path
        /// </summary>
        public int SelectionKey { get; }

        /// <summary>
        /// Key portion of property, last part of a path
        /// </summary>
        public string PropertyKey { get; }

        /// <summary>
        /// Get the level of configuration that this selection path is intended to operate.
        /// </summary>
        public ConfigLevel ConfigLevel { get; }

        /// <summary>
        /// Indicates if a path is properly constructed with category, selection, and if applicable properties
        /// </summary>
        public bool IsValid { get; }

        /// <summary>
        /// Indicates that the category portion of the path has no valid selection defined; however, a property may be defined.
        /// </summary>
        public bool IsSelectionless { get; }

        /// <summary>
        /// Factory to make a category path by supplying the name of a category, e.g. "Color"
        /// </summary>
        public static SelectionPath MakeForCategory(string categoryKey) => new SelectionPath(categoryKey, SelectionlessSelectionKey, null);

        /// <summary>
        /// Factory to make a category path with a selectionless and property path by supplying the name of a category and property in that category, e.g. "Color/Base_Color"
        /// </summary>
        /// <param name="categoryKey"></param>
        /// <param name="propertyKey"></param>
        /// <returns></returns>
        public static SelectionPath MakeForSelectionlessProperty(string categoryKey, string propertyKey) => new SelectionPath(categoryKey, SelectionlessSelectionKey, propertyKey);

        /// <summary>
        /// Factory to make a category path with a particular selection, e.g. "Color/Red"
        /// </summary>
        /// <param name="categoryKey"></param>
        /// <param name="selectionKey"></param>
        /// <returns></returns>
        public static SelectionPath MakeForSelection(string categoryKey, int selectionKey) => new SelectionPath(categoryKey, selectionKey, null);

        /// <summary>
        /// Rule-flag and rule-formula paths use the fixed selection 1, so they resolve as
        /// SelectionProperty paths.
        /// </summary>
        public static SelectionPath MakeForRuleFlagPropertyValue(string optionId, string propertyId) => new SelectionPath(RuleFlagCategoryKey, 1, GetPropertyKeyForRuleFlag(optionId, propertyId));

        public static SelectionPath FromRuleFormula(string formulaId) => new SelectionPath(RuleFormulaCategoryKey, 1, formulaId);

        /// <summary>
        /// Example: optionId "Opt1" and propertyId "Price" give "Opt1::Price".
        /// </summary>
        public static string GetPropertyKeyForRuleFlag(string optionId, string propertyId) => $"{optionId}::{propertyId}";

        /// <summary>
        /// Attempt to parse a selection path from a raw path as a string
        /// </summary>
        /// <param name="path"></param>
        /// <param name="selectionPath"></param>
        /// <returns>true if valid; otherwise false</returns>
        public static bool TryParse(string path, out SelectionPath selectionPath)
        {
            selectionPath = null;

            // Example parses: "Color" gives a Category path, "Color/3" a Selection path,
            // "Color/Base" a selectionless property path, and "Color/3/Base" a SelectionProperty
            // path. Four or more parts fail.
            var parts = path.Split(Separator);
            switch (parts.Length)
            {
                case 1:
                    selectionPath = MakeForCategory(NormalizeString(parts[CategoryPosition]));
                    break;
                case 2:
                    var normalizedPositionString = NormalizeString(parts[SelectionPosition]);

                    // With two parts, a number in the second position is taken as a selection key.
                    // Anything else is taken as a property key on the selectionless category.
                    var validSelectionPosition = int.TryParse(normalizedPositionString, out var selectionKey);

                    selectionPath = validSelectionPosition
                        ? MakeForSelection(NormalizeString(parts[CategoryPosition]), selectionKey)
                        : MakeForSelectionlessProperty(NormalizeString(parts[CategoryPosition]), normalizedPositionString);

                    break;
                case 3:
                    // With three parts, a selection that is not a number becomes 0, so
                    // "Color/x/Base" becomes a selectionless property path.
                    selectionPath = new SelectionPath(NormalizeString(parts[CategoryPosition]), NormalizeSelection(parts[SelectionPosition]), NormalizeString(parts[PropertyPosition]));
                    break;
                default:
                    break;
            }

            // An empty category leaves the level at 0, so a path such as "/3" is invalid.
            return selectionPath != null && selectionPath.IsValid;
        }

        /// <summary>
        /// Get the level of configuration based on attribute parts of selection path
        /// </summary>
        /// <param name="categoryKey"></param>
        /// <param name="selectionKey"></param>
        /// <param name="propertyKey"></param>
        /// <returns></returns>
        public static ConfigLevel GetConfigLevel(string categoryKey, int selectionKey, string propertyKey)
        {
            // Level 0 is returned when the category is blank. It is also returned when a property
            // is given with a negative selection key.
            var level = (ConfigLevel)0;

            if (!string.IsNullOrWhiteSpace(categoryKey))
            {
                var hasSelection = HasSelection(selectionKey);

                if (!string.IsNullOrWhiteSpace(propertyKey))
                {
                    if (hasSelection)
                    {
                        level = ConfigLevel.SelectionProperty;
                    }
                    else if (selectionKey == SelectionlessSelectionKey)
                    {
                        level = ConfigLevel.CategorySelectionless;
                    }
                }
                else if (hasSelection)
                {
                    level = ConfigLevel.Selection;
                }
                else
                {
                    level = ConfigLevel.Category;
                }
            }

            return level;
        }

        /// <summary>
        /// Normalize a selection representation from string to default 0 selection string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int NormalizeSelection(string value) => string.IsNullOrWhiteSpace(value)
                ? SelectionlessSelectionKey
                : int.TryParse(value, out var selectionKey) ? selectionKey : SelectionlessSelectionKey;

        /// <summary>
        /// Normalize a string representation from null or whitespace to null
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string NormalizeString(string value) => string.IsNullOrWhiteSpace(value) ? null : value.Trim();

        /// <summary>
        /// Utility to check is a category key is considered the system category
        /// </summary>
        /// <param name="categoryKey"></param>
        /// <returns></returns>
        public static bool IsSystemCategory(string categoryKey) => 
            string.Equals(SystemCategoryKey, categoryKey, StringComparison.OrdinalIgnoreCase) || 
            string.Equals(LegacySystemCategoryKey, categoryKey, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Indicates if category is the rule formula category
        /// </summary>
        /// <param name="categoryKey"></param>
        /// <returns></returns>
        public static bool IsRuleFormulaCategory(string categoryKey) => string.Equals(RuleFormulaCategoryKey, categoryKey, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Clone a path from another
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public static SelectionPath Clone(SelectionPath other) => new SelectionPath(other);

        /// <summary>
        /// Get a parent path that is the parent to the current path, e.g. HW/CPU/Clock => HW/CPU; HW/CPU => HW; HW => null
        /// </summary>
        /// <returns></returns>
        public SelectionPath GetParent()
        {
            if (!string.IsNullOrWhiteSpace(this.PropertyKey))
            {
                return MakeForSelection(this.CategoryKey, this.SelectionKey);
            }

            if (HasSelection(this.SelectionKey))
            {
                return MakeForCategory(this.CategoryKey);
            }

            return null;
        }

        /// <summary>
        /// Calculate the level of configuration for which this path is valid in a given level context
        /// </summary>
        /// <param name="configLevel"></param>
        /// <returns></returns>
        public bool IsValidFor(ConfigLevel configLevel)
        {
            // Category accepts any level except none. The Selection and SelectionProperty checks
            // also need a real selection key above 0.
            return configLevel switch
            {
                ConfigLevel.Category => ConfigLevel != 0,
                ConfigLevel.Selection => ConfigLevel >= ConfigLevel.Selection && HasSelection(this.SelectionKey),
                ConfigLevel.SelectionProperty => this.ConfigLevel == ConfigLevel.SelectionProperty && HasSelection(this.SelectionKey),
                ConfigLevel.CategorySelectionless => this.ConfigLevel >= ConfigLevel.CategorySelectionless,
                _ => false,
            };
        }

        public bool IsRuleFormula() => IsRuleFormulaCategory(CategoryKey);

        /// <summary>
        /// Make a path based on this selection path for a given property reference
        /// </summary>
        /// <param name="propertyReference"></param>
        /// <returns></returns>
        public SelectionPath For(string propertyReference, bool isInAggregateContext = false) => For(new PropertyReference(propertyReference, isInAggregateContext));

        /// <summary>
        /// Make a path based on this selection path for a given property reference instance
        /// </summary>
        /// <param name="propertyReference"></param>
        /// <returns></returns>
        public SelectionPath For(PropertyReference propertyReference) =>
            For(propertyReference.CategoryKey, propertyReference.PropertyKey, propertyReference.IsInAggregateContext);

        /// <summary>
        /// Make a path based on this selection path for a supplied category key and property key
        /// </summary>
        /// <param name="categoryKey"></param>
        /// <param name="propertyKey"></param>
        /// <returns></returns>
        public SelectionPath For(string categoryKey, string propertyKey, bool isInAggregateContext = false)
        {
            // A blank category, or the same category ignoring case, keeps the current selection.
            // An aggregate context always falls back to the selectionless form so it can range
            // over the whole category.
            var isRelative = string.IsNullOrWhiteSpace(categoryKey) || string.Equals(categoryKey, CategoryKey, System.StringComparison.OrdinalIgnoreCase);

            var result = (isRelative && !isInAggregateContext)
                ? new SelectionPath(this.CategoryKey, this.SelectionKey, propertyKey)
                : MakeForSelectionlessProperty(categoryKey ?? CategoryKey, propertyKey);

            Diagnostics.Spew.WriteLine(() => $"++ SelectionPath.For(categoryKey:{categoryKey}, propertyKey:{propertyKey}, isInAggregateContext:{isInAggregateContext}) -- from {ToString()} -- ==> {result.ToString()}");

            return result;
        }

        /// <summary>
        /// Constructs a property reference from the property key associated with the selection path; however, it is
        /// guarnateed to have a property key
        /// </summary>
        /// <returns></returns>
        public PropertyReference GetPropertyReference() => new PropertyReference(CategoryKey, PropertyKey, false);

        /// <summary>
        /// Constructs a relative property reference from the property key associated with the selection path
        /// </summary>
        /// <returns></returns>
        public PropertyReference GetRelativePropertyReference() => new PropertyReference(null, PropertyKey);

        public bool IsRelatedTo(PropertyReference propertyReference) => propertyReference.IsRelatedTo(CategoryKey);

        public SelectionPath Clone() => new SelectionPath(this);

        public SelectionPath ChangePropertyKey(string newPropertyKey) => new SelectionPath(CategoryKey, SelectionKey, newPropertyKey);

        public override string ToString()
        {
            // Selection 0 is left out of the text, so selectionless paths format as
            // "category/property". That is the form TryParse reads back.
            var selectionKey = HasSelection(SelectionKey) ? SelectionKey.ToString() : null;

            return StringEx.JoinNotNullOrWhiteSpace(Separator, new string[] { CategoryKey, selectionKey, PropertyKey });
        }

        private static bool HasSelection(int selectionKey) => selectionKey > SelectionlessSelectionKey;

        private int AdjustForSystemPath(int selectionKey, string propertyKey)
        {
            var adjustedSelectionKey = selectionKey;

            if (selectionKey == SelectionlessSelectionKey && !string.IsNullOrWhiteSpace(propertyKey))
            {
                // This always gives selection 1, the first real selection key.
                adjustedSelectionKey = SelectionlessSelectionKey + 1;
            }

            return adjustedSelectionKey;
        }
    }
}
