
namespace Albeno.Pos.SCO
{
    /// <summary>
    /// pdab caption for display Self checkout gui
    /// </summary>
    class DisplayInfoCaption
    {
        /// <summary>
        /// generate a caption for self checkout gui a string from ReceiptHandlerType enum
        /// </summary>
        /// <param name="type">ReceiptHandlerType</param>
        /// <returns></returns>
        internal static string GetCaption(ReceiptHandlerType type)
        {
            if (type == ReceiptHandlerType.SelfCheckOut)
            {
                return "[SCO mode]";
            }
            else if (type == ReceiptHandlerType.SelfScan)
            {
                return "[Self-Scan mode]";
            }
            else if (type == ReceiptHandlerType.Mscan)
            {
                return "[Sken za tren mode]";
            }
            return string.Empty;
        }
    }
}
