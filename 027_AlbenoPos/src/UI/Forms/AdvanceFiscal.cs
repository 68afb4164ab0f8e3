namespace Albeno.Pos.UI.Forms
{
    internal class AdvanceFiscal
    {
    }
}
