/*
 * Declares the same three online statuses on one line, implicitly numbered 0, 1 and 2.
 */
namespace Albeno.Pos.UI.Forms
{
    internal enum VoucherSevenOnLineStatusType
    {
        OnLineOK, OnLineServerError, OnLineOkWithError
    }
}
