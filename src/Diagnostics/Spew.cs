using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Renlerio.CalcEngine.Diagnostics
{
    /// <summary>
    /// A handy static class for outputting diagnostic information
    /// to the console window.  This is important because the code
    /// can run in multiple environments in which case a specific
    /// work environment's output facility may not be accessible
    /// to this library (you can use Trace.Writeline but not all
    /// environment route Trace.Writeline to a particular output
    /// window for tracing)
    ///
    /// This class does nothing when it's disabled.
    /// </summary>
    static class Spew
    {
        /// <summary>
        /// The property has no setter and no initializer, so it keeps its default of false and both
        /// WriteLine methods write nothing.
        /// </summary>
        static bool IsOn { get; }

        /// <summary>
        /// Writes a single line to the console with the specified
        /// message.
        /// </summary>
        public static void WriteLine(Func<string> messageFunc)
        {
            if (IsOn) { Console.WriteLine(messageFunc()); }
        }

        /// <summary>
        /// Writes multiple lines to the console.
        /// </summary>
        public static void WriteLine(IEnumerable<string> messages)
        {
            if (IsOn) { foreach (var message in messages) { Console.WriteLine(message); } }
        }
    }
}
