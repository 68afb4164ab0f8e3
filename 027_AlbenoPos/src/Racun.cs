/*
 * Declares InsertRacunZaglavljePodatakType with explicit numeric codes and a parameter-setting
 * contract. IRacunZaglavljePodatak pairs an Int64 Ptr and one of those codes with a buffer string.
 */
using System;

using Albeno.Pos.Hosts;
using System.Data.SqlClient;

namespace Albeno.Pos
{
    [Flags]
    internal enum InsertRacunZaglavljePodatakType
    {
        TransactionCodeSuperCard = 5835,
        BacksOnReceiptNotAllowedViaPos = 7381,
        BacksOnLineErrorFlag = 7382,
        ScanMode = 7612,
        BuyerIdOnReceiptFlag = 7674,
        DocumentGuidOnImportBacks = 7808,
        BuyerIdOnDocumentReceiptFlag = 7877,
        FreeGiftFlag = 8433
    }

    internal interface IRacunStavkaDodatnoSetParameters
    {
        void SetParameters();
    }

    internal interface IRacunZaglavljePodatak
    {
        Int64 Ptr { get; }
        InsertRacunZaglavljePodatakType FlagType { get; }
        String Buffer { get; }
    }
}
