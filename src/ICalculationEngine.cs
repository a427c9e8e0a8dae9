/*
 * Declares the calculation engine and the ConfigLevel scale used to check property references.
 * Initialize takes a context and an optional function that loads formulas later, and
 * InitializeFormulas reports through CompilationFailures. ApplyChanges and RecalculateAll return
 * ConfigData and can be traced by an instrumenter, while the ConvertType members turn values into
 * a property's type.
 */
using System;
using System.Collections.Generic;
using Renlerio.CalcEngine.Data;
using Renlerio.CalcEngine.Diagnostics;
using Renlerio.CalcEngine.Context;

namespace Renlerio.CalcEngine
{
    /// <summary>
    /// Numbering starts at 1, so a zero default(ConfigLevel) is not a named level.
    /// </summary>
    public enum ConfigLevel
    {
        Category = 1,
        CategorySelectionless,
        Selection,
        SelectionProperty
    }

    public interface ICalculationEngine
    {
        /// <summary>
        /// Gets the context previously supplied in Initialize().
        /// Do not muck with this after initialization.
        /// </summary>
        ConfigContext Context { get; }

        IEnumerable<string> CompilationFailures { get; }

        bool Initialize(ConfigContext context, Func<FormulaRecordLookup> lazyLoadFormulas = null);
        bool InitializeFormulas();

        IEnumerable<string> GetFormulasReferencingProperties(IEnumerable<PropertyReference> propertyReferences);

        IEnumerable<PropertyBinding> GetPropertiesSourcedByFormulas(IEnumerable<string> formulaIds);

        ConfigData ApplyChanges(ConfigData data, ConfigData changes, ICalculationInstrumenter instrumenter = null);

        ConfigData RecalculateAll(ConfigData data, ICalculationInstrumenter instrumenter = null);
        void ConvertTypes(ConfigData data);
        object ConvertType(string propertyKey, object value);
        object ConvertType(PropertyContext propertyContext, object value);
    }
}
