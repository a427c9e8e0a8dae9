// Replaces the Renlerio.Core package for this library: only the members that Renlerio.CalcEngine calls.
using System.Linq;

namespace Renlerio.Core.Extensions
{
    public static class StringEx
    {
        /// <summary>
        /// Joins the parts that are not null or white space, so ("Doors", null, "Width") gives
        /// "Doors/Width" with '/' as the separator.
        /// </summary>
        public static string JoinNotNullOrWhiteSpace(char separator, string[] parts)
        {
            return string.Join(separator, parts.Where(part => !string.IsNullOrWhiteSpace(part)));
        }
    }
}
