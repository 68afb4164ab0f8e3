/*
 * One-letter string codes, one per card source: magnetic stripe, smart card, manual PAN entry,
 * contactless.
 */
namespace ECR
{
    class CardSourceData
    {
        public static readonly string MAGNETIC_STRIPE = "M";
        public static readonly string SMART_CARD = "S";
        public static readonly string MANUAL_PAN_ENTRY = "K";
        public static readonly string CONTACTLESS = "C";
    }
}
