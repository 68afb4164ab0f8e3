/*
 * Two-character ASCII record numbers. Requests write them at bytes 2–3 after ENQ and STX, and
 * replies are typed by comparing bytes 1–2 after STX against them.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal class RecordNumber
    {
        public const string UnitPrice = "01";
        public const string UnitPriceAndTareValue = "03";
        public const string UnitPriceAndText = "04";
        public const string UnitPriceTareValueAndText = "05";
        public const string StatusInfo = "08";
        public const string StatusInfoResponse = "09";
        public const string ScaleDataResponse = "02";
        public const string ChecksumRequest = "10";
        public const string ChecksumResponse = "11";
        public const string LogicVersionNumberToggle = "20";
    }
}
