/*
 * Lists special value states; None is zero, and each other name has a matching text in
 * SpecialValueStrings.
 */
namespace Renlerio.CalcEngine.SpecialValues
{
    public enum SpecialValue
    {
        None,
        PendingDelete,

        ValueError,
        ReferenceError,
        NullError,
        NumberError,
        DivideByZeroError,
        GeneralError,
        NeedsRecalculation,
        UndefinedName,
        NotAvailableError,
    }
}
