namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Values of the setting GratisReceiptAsRegularWithGift that Master tests: 2 shows the gift
    /// and leaves the receipt a regular one (the other copy of the same code, Master.CloseBillWposSposAndDraftEvents.Repeat.cs,
    /// compares with 2).
    /// </summary>
    internal enum GratisReceiptType
    {
        Gift = 2
    }
}
