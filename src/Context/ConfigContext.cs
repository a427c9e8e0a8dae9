/*
 * Holds what a calculation runs against: an id, a publish date, property and formula lookups, an
 * optional parse modifier and an external function executor. When read from JSON, the executor is
 * set through ExternalFunctionsConverter.
 */
using System;
using Renlerio.CalcEngine.Diagnostics;
using Renlerio.CalcEngine.Formulas.Parsing;
using Newtonsoft.Json;

namespace Renlerio.CalcEngine.Context
{
    public class ConfigContext
    {
        public string Id { get; set; }
        public DateTime PublishDate { get; set; }
        public PropertyContextLookup Properties { get; set; }
        public FormulaRecordLookup Formulas { get; set; }
        public IFormulaParseModifier FormulaParseModifier { get; set; }
        [JsonConverter(typeof(ExternalFunctionsConverter))]
        public IExternalFunctionExecutor ExternalFunctions { get; set; }

        public bool TryGetProperty(PropertyReference propertyReference, out PropertyContext propertyContext)
        {
            propertyContext = null;

            // Only references valid at the SelectionProperty level are looked up. Any other
            // reference returns false with propertyContext left null.
            if (!propertyReference.IsValidFor(ConfigLevel.SelectionProperty))
            {
                return false;
            }

            // The key match ignores case because PropertyContextLookup uses an ordinal ignore-case
            // comparer.
            return Properties.TryGetValue(propertyReference.PropertyKey, out propertyContext);
        }
    }
}
