using System.Drawing;

namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// Measures the drawn width of a string in a font, and maps Sifra to a card club string.
    /// </summary>
    internal interface ISuperCardInfoPaintHelper
    {
        float GetWidthMeasurestring(string text, Font font);
        string GetCardClub(string Sifra);
    }
}
