/*
 * Holds the six tag texts, of two or four characters each, that the TLV parser searches for and
 * strips.
 */
namespace Albeno.Pos.Devices {

    internal class TLV_Tags {
        internal static string TAG_84 = "84";
        internal static string TAG_95 = "95";
        internal static string TAG_9F12 = "9F12";
        internal static string TAG_9F26 = "9F26";
        internal static string TAG_9F27 = "9F27";
        internal static string TAG_9F34 = "9F34";
    }
}
