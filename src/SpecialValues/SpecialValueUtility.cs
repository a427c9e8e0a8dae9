using System;
using System.Collections.Generic;

namespace Renlerio.CalcEngine.SpecialValues
{
    /// <summary>
    /// Utility routines related to special valeus
    /// </summary>
    public static class SpecialValueUtility
    {
        private const char SpecialPrefix = '#';

        /// <summary>
        /// String lookup ignores case, so "#n/a" matches. The two tables must be kept as exact
        /// inverses of each other.
        /// </summary>
        private static readonly Dictionary<string, SpecialValue> StringToSpecialValue = new Dictionary<string, SpecialValue>(StringComparer.OrdinalIgnoreCase)
        {
            {SpecialValueStrings.DivideByZeroError, SpecialValue.DivideByZeroError},
            {SpecialValueStrings.GeneralError, SpecialValue.GeneralError},
            {SpecialValueStrings.NullError, SpecialValue.NullError},
            {SpecialValueStrings.NumberError, SpecialValue.NumberError},
            {SpecialValueStrings.ReferenceError, SpecialValue.ReferenceError},
            {SpecialValueStrings.ValueError, SpecialValue.ValueError},
            {SpecialValueStrings.PendingDelete, SpecialValue.PendingDelete},
            {SpecialValueStrings.NeedsRecalculation, SpecialValue.NeedsRecalculation},
            {SpecialValueStrings.UndefinedName, SpecialValue.UndefinedName},
            {SpecialValueStrings.NotAvailableError, SpecialValue.NotAvailableError}
        };

        private static readonly Dictionary<SpecialValue, string> SpecialValueToString = new Dictionary<SpecialValue, string>
        {
            { SpecialValue.DivideByZeroError, SpecialValueStrings.DivideByZeroError },
            { SpecialValue.GeneralError, SpecialValueStrings.GeneralError },
            { SpecialValue.NullError, SpecialValueStrings.NullError },
            { SpecialValue.NumberError, SpecialValueStrings.NumberError},
            { SpecialValue.ReferenceError, SpecialValueStrings.ReferenceError},
            { SpecialValue.ValueError, SpecialValueStrings.ValueError},
            { SpecialValue.PendingDelete, SpecialValueStrings.PendingDelete },
            { SpecialValue.NeedsRecalculation, SpecialValueStrings.NeedsRecalculation},
            { SpecialValue.UndefinedName, SpecialValueStrings.UndefinedName},
            { SpecialValue.NotAvailableError, SpecialValueStrings.NotAvailableError}
        };

        /// <summary>
        /// Determins if a value matches a given special value; false if not matching or not special
        /// </summary>
        /// <param name="value"></param>
        /// <param name="compareValue"></param>
        /// <returns></returns>
        public static bool Is(object value, SpecialValue compareValue) => TryGetSpecial(value, out var specialValue) && specialValue == compareValue;

        /// <summary>
        /// Attempt to determine if an object represents a special value
        /// </summary>
        /// <param name="value"></param>
        /// <returns>If tru, special value was found; otherwise false</returns>
        public static bool IsSpecial(object value) => TryGetSpecial(value, out _);

        /// <summary>
        /// Attempt to get a special value from a raw object
        /// </summary>
        /// <param name="value"></param>
        /// <param name="specialValue"></param>
        /// <returns>If true, specialValue was found and set; otherwise false, specialValue has SpecialValue.None set</returns>
        public static bool TryGetSpecial(object value, out SpecialValue specialValue)
        {
            // A SpecialValue passed directly is returned as it is, including SpecialValue.None,
            // which still reports false.
            if (value is SpecialValue directSpecialValue)
            {
                specialValue = directSpecialValue;
            }
            else if (value is string name && !string.IsNullOrEmpty(name) && name[0] == SpecialPrefix)
            {
                StringToSpecialValue.TryGetValue(name, out specialValue);
            }
            else
            {
                specialValue = SpecialValue.None;
            }

            // return default is none
            return specialValue != SpecialValue.None;
        }

        /// <summary>
        /// Get the string representing a spevial value; default null if not defined
        /// </summary>
        /// <param name="specialValue"></param>
        /// <returns></returns>
        public static string GetString(SpecialValue specialValue)
        {
            // Values missing from the table, such as None, return null.
            SpecialValueToString.TryGetValue(specialValue, out var specialValueAsString);

            return specialValueAsString;
        }
    }
}
