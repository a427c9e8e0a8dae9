// Replaces the Renlerio.Core package for this library: only the members that Renlerio.CalcEngine calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renlerio.Core.Trees
{
    public static class TreeEx
    {
        private const string Indent = "   ";

        /// <summary>
        /// Prints a tree one node per line, each level indented three spaces more than its parent,
        /// with lines joined by CRLF. A node prints as its ToString unless a text selector is given;
        /// null children mean a leaf.
        /// </summary>
        public static string Print<T>(this T root, Func<T, IEnumerable<T>> childrenSelector, Func<T, string> textSelector = null)
        {
            return string.Join("\r\n", GetLines(root, childrenSelector, textSelector ?? (node => node.ToString()), string.Empty));
        }

        private static IEnumerable<string> GetLines<T>(T node, Func<T, IEnumerable<T>> childrenSelector, Func<T, string> textSelector, string indent)
        {
            return new[] { indent + textSelector(node) }
                .Concat((childrenSelector(node) ?? Enumerable.Empty<T>())
                    .SelectMany(child => GetLines(child, childrenSelector, textSelector, indent + Indent)));
        }
    }
}
