using Renlerio.CalcEngine.Context;
using Renlerio.CalcEngine.Data;

namespace Renlerio.CalcEngine
{
    /// <summary>
    /// Entry point for calculations with configuration data and context (starting selection reference)
    /// </summary>
    public class CalculationInputs
    {
        /// <summary>
        /// Configuration being calculated
        /// </summary>
        public ConfigData Data { get; set; }

        /// <summary>
        /// Starting selection reference (if applicable) to indicate context for calculation
        /// </summary>
        public ConfigContext Context { get; set; }

        /// <summary>
        /// Starting selection path for calculation
        /// </summary>
        public SelectionPath SelectionPath { get; set; }
    }
}
