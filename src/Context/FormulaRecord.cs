/*
 * Describes one formula: its code text, an optional debug flag, the properties it binds to and an
 * optional pair of valid and invalid rule flag ids.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Renlerio.CalcEngine.Context
{
    [DebuggerDisplay("{BoundPropertiesText}")]
    public class FormulaRecord
    {
        public string Code { get; set; }
        public bool? IsDebug { get; set; }
        public List<PropertyBinding> BoundProperties { get; set; }
        public (string valid, string invalid)? RuleFlagIds { get; set; }

        /// <summary>
        /// Joins each binding's PropRef text with commas for the debugger view.
        /// </summary>
        string BoundPropertiesText => string.Join(", ", BoundProperties.Select(p => p.PropRef.ToString()));
    }
}
