namespace Renlerio.CalcEngine.Options
{
    /// <summary>
    /// Configuration of the engine
    /// </summary>
    public class CalculationEngineOptions
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CalculationEngineOptions()
        {
            // The default is a limit of 1000 recalculations. A value of 0 or below is not checked
            // here.
            MaxRecalculations = 1000;
        }

        /// <summary>
        /// Engine will stop after maximum number of re-calculations of the same formula if not finished, to prevent infinite calculation bouncing
        /// </summary>
        public int MaxRecalculations { get; set; }
    }
}
