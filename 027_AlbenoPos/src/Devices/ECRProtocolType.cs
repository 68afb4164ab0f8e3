namespace Albeno.Pos.Devices
{
    /// <summary>
    /// Card terminal protocol; None is the default value (zero).
    /// </summary>
    public enum ECRProtocolType
    {
        None,
        Bull,
        Asseco,
        BankSoft,
        Dratetia
    }
}
