using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace Renlerio.CalcEngine
{
    /// <summary>
    /// A property reference is the second part of a selection path, named "PropertyKey", if one is available for the path
    /// </summary>
    [JsonConverter(typeof(PropertyReferenceConverter))]
    public class PropertyReference
    {
        /// <summary>
        /// Separator for category and property keys
        /// </summary>
        public const char Separator = '.';

        /// <summary>
        /// TokenStart character for formatted string value
        /// </summary>
        /// <remarks>
        /// Property references enclosed in normal formula parsing are surrounded in brackets [property.reference], however there has
        /// been case in the past where a property reference may be used its very own context where the enclosing characters are not
        /// provided.  In this case a property reference may use alternative token start and end chartacters of '_' like this _property.reference_
        /// </remarks>
        public const char TokenStart = '[';

        /// <summary>
        /// Alternative token start character specified in <see cref="TokenStart"/> remarks
        /// </summary>
        public const char TokenStartAlt = '_';

        /// <summary>
        /// TokenEnd character for formatted string value
        /// </summary>
        /// <remarks>
        /// Property references enclosed in normal formula parsing are surrounded in brackets [property.reference], however there has
        /// been case in the past where a property reference may be used its very own context where the enclosing characters are not
        /// provided.  In this case a property reference may use alternative token start and end chartacters of '_' like this _property.reference_
        /// </remarks>
        public const char TokenEnd = ']';

        /// <summary>
        /// Alternative token end character specified in <see cref="TokenEnd"/> remarks
        /// </summary>
        public const char TokenEndAlt = '_';

        private const int CategoryPosition = 0;
        private const int PropertyPosition = 1;

        /// <summary>
        /// Constructor for deserialization
        /// </summary>
        public PropertyReference() : this(null, null, false)
        { }

        /// <summary>
        /// Constructor for string reference
        /// </summary>
        /// <param name="reference"></param>
        /// <param name="isInAggregateContext">State flag that this property references is used in an aggregate context, e.g. Count() function</param>
        public PropertyReference(string reference, bool isInAggregateContext = false)
        {
            if (!TryParse(reference, out var tmpReference))
            {
                // The message template takes the raw input string, so a failed parse reports
                // exactly what the caller passed.
                throw new System.FormatException(string.Format(CalcEngineAbstrationsStrings.PropertyReferenceInvalidFormat, reference));
            }

            CategoryKey = tmpReference.CategoryKey;
            PropertyKey = tmpReference.PropertyKey;
            this.IsRelative = tmpReference.IsRelative;
            this.ConfigLevel = tmpReference.ConfigLevel;
            IsValid = tmpReference.IsValid;
            IsInAggregateContext = isInAggregateContext;
        }

        /// <summary>
        /// Constructor for known category and property keys
        /// </summary>
        /// <param name="categoryKey"></param>
        /// <param name="propertyKey"></param>
        /// <param name="isInAggregateContext">State flag that this property references is used in an aggregate context, e.g. Count() function</param>
        public PropertyReference(string categoryKey, string propertyKey, bool isInAggregateContext = false)
        {
            this.CategoryKey = categoryKey;
            this.PropertyKey = propertyKey;
            // A reference with no category is relative, meaning it resolves against the category
            // of the selection path that uses it.
            this.IsRelative = string.IsNullOrWhiteSpace(categoryKey);
            this.ConfigLevel = GetConfigLevel(categoryKey, propertyKey);
            // The reference is checked at its own level, so only a reference that has a property
            // key is valid. A category-only reference like "[Color]" is built but marked invalid.
            this.IsValid = IsValidFor(ConfigLevel);
            IsInAggregateContext = isInAggregateContext;
        }

        /// <summary>
        /// Category key that is the first part of the property reference
        /// </summary>
        public string CategoryKey { get; }

        /// <summary>
        /// Property key that is the second part of the property reference
        /// </summary>
        public string PropertyKey { get; }

        /// <summary>
        /// Indicates that the property reference is in relation (relative) to the selection path context the reference is used in
        /// </summary>
        public bool IsRelative { get; }

        /// <summary>
        /// Indicates if a property path is properly constructed with category and property when not relative or just a property during relative.
        /// </summary>
        public bool IsValid { get; }

        /// <summary>
        /// State flag that this property references is used in an aggregate context, e.g. Count() function
        /// </summary>
        public bool IsInAggregateContext { get; }

        /// <summary>
        /// Get the level of configuration that this property reference is intended to operate.
        /// </summary>
        public ConfigLevel ConfigLevel { get; }

        /// <summary>
        /// Get the level of configuration based on attribute parts of property references
        /// </summary>
        public static ConfigLevel GetConfigLevel(string categoryKey, string propertyKey)
        {
            // Zero means no level: both keys are null or whitespace.
            var configLevel = (ConfigLevel)0;

            // The property key is checked first, so any non-blank property key makes this
            // SelectionProperty, even when there is no category (a relative reference).
            if (!string.IsNullOrWhiteSpace(propertyKey))
            {
                configLevel = ConfigLevel.SelectionProperty;
            }
            else if (!string.IsNullOrWhiteSpace(categoryKey))
            {
                configLevel = ConfigLevel.Category;
            }
            return configLevel;
        }

        /// <summary>
        /// Static convenience factory to make an instance and determine validity from the string representation for the property reference
        /// </summary>
        /// <param name="reference"></param>
        /// <param name="propertyReference"></param>
        /// <returns></returns>
        public static bool TryParse(string reference, out PropertyReference propertyReference)
        {
            var (pathPartCount, categoryKey, propertyKey) = Parse(reference);

            // Both one part and two parts lead to the same constructor; with one part the property
            // key is null. More parts give null, and so does the empty result of splitting an
            // empty string.
            propertyReference = pathPartCount switch
            {
                1 => new PropertyReference(categoryKey, propertyKey, false),
                2 => new PropertyReference(categoryKey, propertyKey, false),
                _ => null,
            };

            // A one-part reference such as "[Color]" parses but is not valid, because it has no
            // property key.
            return propertyReference != null && propertyReference.IsValid;
        }

        /// <summary>
        /// Unlike TryParse, this returns the keys without checking validity. It returns (null,
        /// null) only when the string has more than two parts.
        /// </summary>
        public static (string CategoryKey, string PropertyKey) ParseParts(string reference)
        {
            var (pathPartCount, categoryKey, propertyKey) = Parse(reference);

            return pathPartCount switch
            {
                1 => (categoryKey, propertyKey),
                2 => (categoryKey, propertyKey),
                _ => (null, null),
            };
        }

        private static (int PathPartCount, string CategoryKey, string PropertyKey) Parse(string reference)
        {
            // Alternate underscore delimiters apply only when the first and last characters are
            // both '_'. Otherwise the bracket characters are trimmed. Trim strips every leading
            // and trailing delimiter, not just one pair. First() throws on an empty string and a
            // null reference throws too.
            string[] parts = reference.First() == TokenStartAlt && reference.Last() == TokenEndAlt
                ? reference.Trim(TokenStartAlt, TokenEndAlt).Split(Separator)
                : reference.Trim(TokenStart, TokenEnd).Split(Separator);

            // Example: "[.Width]" gives 2 parts with an empty category, which normalizes to null
            // and makes the reference relative.
            var pathPartCount = parts.Length;

            (string categoryKey, string propertyKey) = (null, null);

            switch (pathPartCount)
            {
                case 1:
                    categoryKey = SelectionPath.NormalizeString(parts[CategoryPosition]);
                    break;
                case 2:
                    categoryKey = SelectionPath.NormalizeString(parts[CategoryPosition]);
                    propertyKey = SelectionPath.NormalizeString(parts[PropertyPosition]);
                    break;
                default:
                    break;
            };

            return (pathPartCount, categoryKey, propertyKey);
        }

        /// <summary>
        /// Calculate the config level for which this property reference is valid in a given level context
        /// </summary>
        /// <param name="configLevel"></param>
        /// <returns></returns>
        public bool IsValidFor(ConfigLevel configLevel)
        {
            // Both accepted levels need this reference to carry a property key. No other context
            // level accepts a property reference.
            return configLevel switch
            {
                ConfigLevel.CategorySelectionless => this.ConfigLevel == ConfigLevel.SelectionProperty,
                ConfigLevel.SelectionProperty => this.ConfigLevel == ConfigLevel.SelectionProperty,
                _ => false,
            };
        }

        /// <summary>
        /// Clone the path with a relative path that removes the category key but retains property key for relative use
        /// </summary>
        /// <returns></returns>
        public PropertyReference GetRelative() => new PropertyReference(null, this.PropertyKey);

        public PropertyReference ChangeCategory(string newCategoryKey) => new PropertyReference(newCategoryKey, this.PropertyKey);

        public PropertyReference ChangeProperty(string newPropertyKey) => new PropertyReference(this.CategoryKey, newPropertyKey);

        public PropertyReference ChangeProperty(System.Func<string, string> changePropertyKeyFunc) => ChangeProperty(changePropertyKeyFunc(this.PropertyKey));

        /// <summary>
        /// This builds a reference in the rule-flag category whose property key is
        /// "optionId::propertyKey". The aggregate flag is carried over, unlike in the other Change
        /// methods.
        /// </summary>
        public PropertyReference ForRuleFlag(string optionId) => new PropertyReference(SelectionPath.RuleFlagCategoryKey, SelectionPath.GetPropertyKeyForRuleFlag(optionId, this.PropertyKey), this.IsInAggregateContext);

        /// <summary>
        /// Readable membership for property within category
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Relative references are written with a leading separator, for example "[.Width]".
            // TryParse reads that form back as relative, so the text round-trips.
            return string.IsNullOrWhiteSpace(this.CategoryKey)
                ? $"{TokenStart}{Separator}{this.PropertyKey}{TokenEnd}"
                : string.IsNullOrWhiteSpace(this.PropertyKey)
                ? $"{TokenStart}{this.CategoryKey}{TokenEnd}"
                : $"{TokenStart}{this.CategoryKey}{Separator}{this.PropertyKey}{TokenEnd}";
        }

        /// <summary>
        /// Specific equality by type for match of string representation for the property reference
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Equality compares the formatted text without regard to case, so IsInAggregateContext
            // and IsValid are ignored. GetHashCode must stay consistent with this.
            return !(obj is null) && (ReferenceEquals(this, obj) ||
                (obj.GetType() == this.GetType() && string.Equals(obj.ToString(), ToString(), System.StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// A relative reference counts as related to every category.
        /// </summary>
        public bool IsRelatedTo(string category) => IsRelative || string.Equals(category, this.CategoryKey, System.StringComparison.OrdinalIgnoreCase);

        public override int GetHashCode() => System.StringComparer.OrdinalIgnoreCase.GetHashCode(ToString());
    }
}
