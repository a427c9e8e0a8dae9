/*
 * Gives the display text for each SpecialValue except None, written in spreadsheet-style notation
 * such as "#DIV/0!" for DivideByZeroError.
 */
namespace Renlerio.CalcEngine.SpecialValues
{
    public static class SpecialValueStrings
    {
        public const string PendingDelete = "#DELETE!";

        public const string ValueError = "#VALUE!";
        public const string ReferenceError = "#REF!";
        public const string NullError = "#NULL!";
        public const string NumberError = "#NUM!";
        public const string DivideByZeroError = "#DIV/0!";
        public const string GeneralError = "#ERROR!";
        public const string NeedsRecalculation = "#RECALC!";
        /// <summary>
        /// "#NAME?" and "#N/A" do not end in "!", so matching must compare whole strings rather
        /// than the suffix.
        /// </summary>
        public const string UndefinedName = "#NAME?";
        public const string NotAvailableError = "#N/A";
    }
}
