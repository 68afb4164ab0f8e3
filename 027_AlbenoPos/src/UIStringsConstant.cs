namespace Albeno.Pos
{
    /// <summary>
    /// Named entries of UI.Strings.List: the number after "f" is the entry's index.
    /// </summary>
    internal enum UIStringsConstant
    {
        f185_New_line = 185,
        f783_VOUCHER_IN_USE = 783,
        f784_VOUCHER_CLOSED = 784,
        f785_VOUCHER_NOTISSUED = 785,
        f786_Greska_SN = 786,
        f834_LOYALTY_VOUCHER_CONNECTION_EXCEPTION = 834
    }
}
