/*
 * Three message text fonts, separate from the ticket helper's point-size codes.
 */
namespace Dratetia.ePay.Messages
{
    public enum TextFont
    {
        Normal = 1,
        Bold = 2,
        Small = 3
    }
}
