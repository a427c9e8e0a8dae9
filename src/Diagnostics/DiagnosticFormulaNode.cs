using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Renlerio.CalcEngine.Diagnostics
{
    /// <summary>
    /// A diagnostics of the formula tree where we've decorated
    /// the formula nodes with result and elapsed time.
    /// </summary>
    public class DiagnosticFormulaNode
    {
        /// <summary>
        /// This is one shared instance, so changing its properties changes it for every user.
        /// </summary>
        public static readonly DiagnosticFormulaNode NullNode = new DiagnosticFormulaNode
            {
                Token = "#NULL_NODE"
            };

        public string Token { get; set; }
        public object Result { get; set; }
        public long ElapsedTicks { get; set; }
        public List<DiagnosticFormulaNode> Children { get; set; }

        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// Generates a string representation of this node without
        /// values that might cause files comparison to bust due to
        /// these values always changing.  Instead, this method omits
        /// them.
        /// </summary>
        public string ToString(bool omitChangingValues)
        {
            // Tokens of one character, such as operators, are wrapped in parentheses so they stand
            // out; for example "+" prints as "(+)". A null Token throws here.
            var builder = new StringBuilder(Token.Length > 1 ? Token : $"({Token})");
            builder.Append(": ");
            // Strings are IEnumerable too, but a string result prints as its value; other
            // enumerable results print as a bracketed list.
            if (Result is IEnumerable enumerable && !(Result is string))
            {
                builder.Append('[');
                var isFirst = true;
                foreach (var item in enumerable)
                {
                    if (!isFirst)
                    {
                        builder.Append(", ");
                    }
                    else
                    {
                        isFirst = false;
                    }
                    builder.Append(DiagnosticValueNormalizer.Normalize(item));
                }
                builder.Append(']');
            }
            else
            {
                // Numbers are rounded before printing, so tiny floating-point differences do not
                // change the output.
                builder.Append(DiagnosticValueNormalizer.Normalize(Result));
            }

            // Elapsed ticks change on every run, so they are left out when the output is compared
            // against stored text.
            if (!omitChangingValues)
            {
                builder.Append(" (");
                builder.Append(ElapsedTicks);
                builder.Append(')');
            }

            return builder.ToString();
        }
    }
}
