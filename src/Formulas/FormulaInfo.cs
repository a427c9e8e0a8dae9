using System;
using System.Collections.Generic;
using Renlerio.CalcEngine.Data;
using Renlerio.CalcEngine.Diagnostics;

namespace Renlerio.CalcEngine.Formulas
{
    /// <summary>
    /// Represents the compiled version of a single formula
    /// </summary>
    public class FormulaInfo
    {
        /// <summary>
        /// Unique key within the formula map to allow consumers to set a name for a formula
        /// </summary>
        /// <example>Count tabs formula key might be "NUMBER_OF_BROWSER_TABS"</example>
        public string Key { get; set; }

        /// <summary>
        /// Flat collection of all property references used in the formula
        /// </summary>
        public List<PropertyReference> PropertyReferences { get; set; }

        /// <summary>
        /// Indicates if this is a formula used in a rule flag.
        /// If true, then instances of this formula that produce a false value are cached globally. 
        /// This caching enables high-performance use of rule flags - especially for large SKUs.
        /// </summary>
        public bool IsForRuleFlag { get; set; }

        /// <summary>
        /// The flag is only stored on this type; nothing shown reads it.
        /// </summary>
        public bool IsDebug { get; set; }

        /// <summary>
        /// Compiled method of the formula
        /// </summary>
        public Func<ConfigData, SelectionPath, IFormulaInstrumenter, object> Method { get; set; }

        /// <summary>
        /// Indicates if method is compiled (true) or interpreted (false)
        /// </summary>
        public bool IsCompiled { get; set; }

        /// <summary>
        /// Provides default behavior for serialization (which serializes only the <see cref="Key"/>
        /// </summary>
        /// <returns></returns>
        public override string ToString() => Key;
    }
}
