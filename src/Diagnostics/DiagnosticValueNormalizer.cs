/*
 * Rounds numeric values before diagnostic formula nodes print them.
 */
using System;

namespace Renlerio.CalcEngine.Diagnostics
{
    public static class DiagnosticValueNormalizer
    {
        const int NumberPrecision = 3;

        public static object Normalize(object value)
        {
            // Decimal and double values are rounded to three places, so 2.71828 prints as 2.718;
            // any other type, including null, passes through unchanged.
            return
                value switch
                {
                    decimal decimalValue => Math.Round(decimalValue, NumberPrecision),
                    double doubleValue => Math.Round(doubleValue, NumberPrecision),
                    _ => value
                };
        }
    }
}
