/*
 * Supplies a text buffer through GetBuffer.
 */
namespace Albeno.Pos.Hosts
{
    interface ITextDialogInput
    {
        string GetBuffer();
    }
}
