namespace Albeno.Pos.SCO
{
    /// <summary>
    /// Maps a tariff byte to a label string through Tarrif.
    /// </summary>
    internal interface IGetTariffLabel
    {
        string Tarrif(byte tariff);
    }
}
