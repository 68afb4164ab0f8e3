/*
 * Maps SessionCloseType to and from the stored codes "1" and "2".
 */
namespace Albeno.Pos.Configuration
{
    class SessionCloseConverter : IPosConfigurationValueConverter<SessionCloseType>
    {
        public SessionCloseType From(string value)
        {
            // Any other text, null and "0" included, reads as None, so a mistyped code silently
            // falls back to None.
            switch (value)
            {
                case "1":
                    return SessionCloseType.OpenDrawer;
                case "2":
                    return SessionCloseType.OpenDrawerAndPrintDocument;
                default:
                    return SessionCloseType.None;
            }
        }

        /// <summary>
        /// None and any other value write "0", which From reads back as None, so a round trip keeps
        /// the value.
        /// </summary>
        public string To(SessionCloseType value)
        {
            switch (value)
            {
                case SessionCloseType.OpenDrawer:
                    return "1";
                case SessionCloseType.OpenDrawerAndPrintDocument:
                    return "2";
                default:
                    return "0";
            }
        }
    }
}
