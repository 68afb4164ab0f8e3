namespace Albeno.Pos.UI.Forms
{
    internal class HUB3AccountReceived
    {
    }
}
