/*
 * Holds a service result in the POS's own types, together with the card number it refers to. The
 * parameterless constructor sets a no-data error state: empty request id, "no data" texts, zero
 * amounts, an inactive card, the UNHANDLED_EXCEPTION code and Error status. An instance that was
 * never filled from a result therefore reads as a failed call.
 */
namespace Albeno.Pos.StartLife
{
    class LifeStartResponse
    {
        internal LifeStartResponse()
        {
            Description = "Nema podataka";
            Active = false;
            AmountMax = 0m;
            LifeAmount = 0m;
            Message = "Nema podataka";
            Requestid = string.Empty;
            ResponseCodes = LifeStartResponseStatusCodes.UNHANDLED_EXCEPTION;
            WarningaddAmount = 0m;
            WarningLifeAmount = 0m;
            WarningroundAmount = 0m;
            YearsInsurance = 0;
            LifeStartStatus = ApiResponseStatusType.Error;
        }

        /// <summary>
        /// Applies the defaults first and then sets only the card number; the converter returns
        /// this form when it fails.
        /// </summary>
        internal LifeStartResponse(string bufferCodeNo) : this()
        {
            CodeNo = bufferCodeNo;
        }

        internal string Description { get; set; }
        internal bool Active { get; set; }
        internal decimal AmountMax { get; set; }
        internal decimal LifeAmount { get; set; }
        internal string Message { get; set; }
        internal string Requestid { get; set; }
        internal LifeStartResponseStatusCodes ResponseCodes { get; set; }
        internal decimal WarningaddAmount { get; set; }
        internal decimal WarningLifeAmount { get; set; }
        internal decimal WarningroundAmount { get; set; }
        internal int YearsInsurance { get; set; }
        internal ApiResponseStatusType LifeStartStatus { get; set; }
        internal string CodeNo { get; set; }
    }
}
