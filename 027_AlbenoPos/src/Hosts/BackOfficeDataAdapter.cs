/*
 * Turns the data sets read from the back office for a receipt being refunded into a BackCollection
 * of per-line Back entries plus receipt-level values. Both Back overloads read the header from the
 * first row of ds.Tables[1] and the lines from ds.Tables[0]. The three-argument overload also
 * rebuilds the receipt's payments from ds.Tables[2]. Header values are read into locals first;
 * then backs is cleared and refilled line by line, and the header values are copied onto backs
 * last. Optional columns fall back to defaults when missing or of the wrong type, while the fixed
 * positional line columns must be present and typed as the casts expect.
 */
using Albeno.Pos.Devices;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.SCO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;

namespace Albeno.Pos.Hosts
{
    /// <summary>
    /// Back Office Data Adapter implementation
    /// </summary>
    class BackOfficeDataAdapter : IBackOfficeDataAdapter
    {
        /// <summary>
        /// Fills backs - which receipt positions was refunded
        /// </summary>
        /// <param name="ds">Data set</param>
        /// <param name="backs">Backs collection</param>
        public void Back(DataSet ds, BackCollection backs)
        {
            // Loyalty points, fiscal tag, item id and cashier are declared here but reassigned
            // inside the loop for every row, so each line gets its own value or its own default.
            string brojKartice;
            int pointLoyalty;
            string itemTagFiscal = string.Empty;
            string IdItem;
            int kasirProdavacFk;
            string kasirProdavac;
            string codeInteVelsaRenCard;

            // Each header field is read from row 0 of ds.Tables[1] inside its own try. A missing
            // table, an empty table, a missing column or a value that fails the cast yields only
            // that field's default, and reading continues with the next field. String fields use
            // ToString, so a DBNull there becomes an empty string without reaching the catch.
            try
            {
                brojKartice = ds.Tables[1].Rows[0]["BrojKartice"].ToString();
            }
            catch (Exception)
            {
                brojKartice = string.Empty;
            }

            try
            {
                codeInteVelsaRenCard = ds.Tables[1].Rows[0]["TransactionCodeSuperCard"].ToString();
            }
            catch (Exception)
            {
                codeInteVelsaRenCard = string.Empty;
            }

            bool imamKaucijuNaRacunu;
            try
            {
                // This is an unboxing cast, so the column must hold a boolean; DBNull or any other
                // stored type throws and the value becomes false.
                imamKaucijuNaRacunu = (bool)ds.Tables[1].Rows[0]["imamKaucijuNaRacunu"];
            }
            catch (Exception)
            {
                imamKaucijuNaRacunu = false;
            }

            decimal placenoBodovima;
            try
            {
                // Unboxing to decimal needs a decimal column; a double or int value throws
                // InvalidCastException and the paid points fall back to 0.
                placenoBodovima = (decimal)ds.Tables[1].Rows[0]["placenoBodovima"];
            }
            catch (Exception)
            {
                placenoBodovima = 0.0m;
            }

            Guid GuidReceiptHeader;
            try
            {
                // Guid.Empty stands for a header key that could not be read, and it is copied to
                // backs.GuidReceiptHeader unchanged.
                GuidReceiptHeader = (Guid)ds.Tables[1].Rows[0]["Pk_GUID_Racun"];
            }
            catch (Exception)
            {
                GuidReceiptHeader = Guid.Empty;
            }

            bool AgentForced;
            try
            {
                AgentForced = (bool)ds.Tables[1].Rows[0]["AgentForced"];
            }
            catch (Exception)
            {
                AgentForced = false;
            }

            string IKOF;
            try
            {
                IKOF = ds.Tables[1].Rows[0]["IKOF"].ToString();
            }
            catch (Exception)
            {
                IKOF = string.Empty;
            }

            string JIKR;
            try
            {
                JIKR = ds.Tables[1].Rows[0]["JIKR"].ToString();
            }
            catch (Exception)
            {
                JIKR = string.Empty;
            }

            string PIB;
            try
            {
                // This overload takes the tax number from the Poreski_Broj column, while the
                // three-argument overload reads PIB_Kupca for the same backs.PIB.
                PIB = ds.Tables[1].Rows[0]["Poreski_Broj"].ToString();
            }
            catch (Exception)
            {
                PIB = string.Empty;
            }

            DateTime datumVremeRef;
            try
            {
                // Both date fields fall back to DateTime.Now at the moment of reading rather than
                // to a fixed value, so downstream a missing date looks like a current one.
                datumVremeRef = (DateTime)ds.Tables[1].Rows[0]["DatumVremeRef"];
            }
            catch (Exception)
            {
                datumVremeRef = DateTime.Now;
            }

            DateTime datumZatvaranjaRacuna;
            try
            {
                datumZatvaranjaRacuna = (DateTime)ds.Tables[1].Rows[0]["Datum_ZatvaranjaRacuna"];
            }
            catch (Exception)
            {
                datumZatvaranjaRacuna = DateTime.Now;
            }

            string bufferCodeStartLife;
            try
            {
                bufferCodeStartLife = ds.Tables[1].Rows[0]["bufferCodeStartLife"].ToString();
            }
            catch (Exception)
            {
                bufferCodeStartLife = string.Empty;
            }

            int isPOV;
            try
            {
                // Must be a boxed int; a short, long or DBNull value throws and becomes 0. The
                // result is passed on as backs.BacksNotAllowedOnReceipt.
                isPOV = (int)ds.Tables[1].Rows[0]["NeMozePovratRacunaSaKase"];
            }
            catch (Exception)
            {
                isPOV = 0;
            }

            int sifraVrstePovrata;
            try
            {
                // Unlike the unboxing casts above, Converter.Convert2Int is used here, so the
                // stored type need not be int; any exception still yields 0. The value ends up in
                // backs.PaymentBacksSpecial.
                sifraVrstePovrata = Converter.Convert2Int(ds.Tables[1].Rows[0]["sifraPlacanjePovratWolt"]);
            }
            catch (Exception)
            {
                sifraVrstePovrata = 0;
            }

            // The collection is cleared only after all header values are read, so earlier entries
            // are discarded on every call. If a line below throws, backs keeps the lines added
            // before it and the header properties are not updated.
            backs.Clear();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                try
                {
                    // Loyalty points default to 0 per line when the column is absent or not
                    // convertible.
                    pointLoyalty = Converter.Convert2Int(row["PointLoyalty"]);
                }
                catch (Exception)
                {
                    pointLoyalty = 0;
                }

                try
                {
                    itemTagFiscal = row["ItemTagFiscal"].ToString();
                }
                catch (Exception)
                {
                    itemTagFiscal = string.Empty;
                }

                try
                {
                    IdItem = row["IdItem"].ToString();
                }
                catch (Exception)
                {
                    IdItem = string.Empty;
                }

                try
                {
                    kasirProdavacFk = Converter.Convert2Int(row["Fk_KasirProdavac"]);
                }
                catch (Exception)
                {
                    // When the cashier key cannot be converted it defaults to -1 here; the
                    // three-argument overload always passes 0 instead.
                    kasirProdavacFk = -1;
                }

                try
                {
                    kasirProdavac = row["KasirProdavac"].ToString();
                }
                catch (Exception)
                {
                    kasirProdavac = string.Empty;
                }

                decimal bonusPoints = 0.0m;
                try
                {
                    // This reads the header row again for every line, so every Back in the
                    // collection gets the same bonus points value taken from ds.Tables[1].
                    bonusPoints = (decimal)ds.Tables[1].Rows[0]["placenobonusBodovima"];
                }
                catch (Exception)
                {
                    bonusPoints = 0.0m;
                }

                bool Flag_Neaktivan_7893 = false;
                try
                {
                    // Any non-zero short sets the flag: 1 or -1 give true, 0 gives false, and a
                    // failed conversion also gives false.
                    Flag_Neaktivan_7893 = Converter.Convert2Short(row["Flag_Neaktivan_7893"]) != 0;
                }
                catch (Exception)
                {
                    Flag_Neaktivan_7893 = false;
                }

                // Flags are built per line from the whole row by DraftItemFlagsFactory.
                IDraftItemFlags flags = new DraftItemFlagsFactory().Create(row);

				bool DaLiStartLife;
				try
				{
					// A missing or unconvertible value defaults to false, so every line still
					// receives a property object.
					DaLiStartLife = Converter.Convert2Bool(row["DaLiStartLife"]);
				}
				catch (Exception)
				{
					DaLiStartLife = false;
				}
				DraftPropertyItem property = new DraftPropertyItem(DraftPropertyType.StartLifeDiscountItem,DaLiStartLife);

				// The first ten columns are read by position with unboxing casts and no guard, so
				// ds.Tables[0] must keep that column order and those types: int at 0, 2, 3 and 8,
				// decimal at 4 to 7, bool at 9. Any mismatch or DBNull throws out of the method.
				// Columns 7 and 6 are passed to the Back constructor in that swapped order. Tax
				// rate and fiscal tariff go through Converter, and the receipt date is parsed from
				// its string form.
				backs.Add(
                    new Back((int)row[0],
                        row[1].ToString(),
                        (decimal)row[4],
                        (decimal)row[5],
                        (decimal)row[7],
                        (decimal)row[6],
                        (int)row[8],
                        (int)row[2],
                        (int)row[3],
                        (bool)row[9],
                        Converter.Convert2Decimal(row["Poreska_Stopa"]),
                        Converter.Convert2Int(row["Tarifa_Fiskalna"]),
                        row["BarKod"].ToString(),
                        row["JME"].ToString(),
                        Converter.Convert2Datum(row["datumRacuna"].ToString()),
                        brojKartice,
                        pointLoyalty,
                        codeInteVelsaRenCard,
                        imamKaucijuNaRacunu,
                        placenoBodovima,
                        itemTagFiscal,
                        IdItem,
                        kasirProdavacFk,
                        kasirProdavac,
                        bonusPoints,
                        Flag_Neaktivan_7893,
                        flags,
						property));
            }

            // ProfitAppResponseOnBacksManager.Manage builds this from the same data set; the
            // three-argument overload assigns an empty ProfitAppResponseOnBacks instead.
            backs.ProfitAppOnBacks = ProfitAppResponseOnBacksManager.Manage(ds);

            // Header values read before the loop are copied onto the collection only after all
            // lines were added.
            backs.GuidReceiptHeader = GuidReceiptHeader;
            backs.AgentForced = AgentForced;
            backs.IKOF = IKOF;
            backs.Datum_ZatvaranjaRacuna = datumZatvaranjaRacuna;
            backs.BacksNotAllowedOnReceipt = isPOV;
            backs.JIKR = JIKR;
            backs.DatumVremeRef = datumVremeRef;
            backs.PIB = PIB;
            backs.BufferCodeStartLife = bufferCodeStartLife;
            backs.PaymentBacksSpecial = sifraVrstePovrata;
        }


        /// <summary>
        /// Fills backs - which receipt positions was refunded
        /// </summary>
        /// <param name="ds">Data set.</param>
        /// <param name="backs">Backs collection.</param>
        /// <param name="payments">Receipt payments.</param>
        public void Back(DataSet ds, BackCollection backs, IList<PaymentInfo> payments)
        {
            // Several values here are fixed defaults that are never read from the data set:
            // deposit flag, paid points, bonus points and cashier. Every Back built below
            // therefore carries these same constants, together with the card number read from the
            // header.
            string itemTagFiscal = string.Empty;
            string IdItem;
            string brojKartice = string.Empty;
            Guid GuidReceiptHeader = System.Guid.Empty;
            bool AgentForced = false;
            string IKOF = string.Empty;
            string JIKR = string.Empty;
            string PIB_Kupca = string.Empty;
            int kasirProdavacFk = 0;
            string kasirProdavac = string.Empty;
            string codeInteVelsaRenCard = string.Empty;
            bool imamKaucijuNaRacunu = false;
            Decimal placenoBodovima = 0.0m;
            Decimal placenobonusBodovima = 0.0m;

            // Broj kartice
            try
            {
                brojKartice = ds.Tables[1].Rows[0]["BrojKartice"].ToString();
            }
            catch (Exception)
            {
                brojKartice = string.Empty;
            }

            // Pk_guid
            try
            {
                GuidReceiptHeader = (System.Guid)ds.Tables[1].Rows[0]["Pk_GUID_Racun"];
            }
            catch (Exception)
            {
                GuidReceiptHeader = System.Guid.Empty;
            }

            // AgentForced
            try
            {
                // AgentForced is assigned false with no data read, so backs.AgentForced is always
                // false after this overload.
                AgentForced = false;
            }
            catch (Exception)
            {
                AgentForced = false;
            }

            // IKOF
            try
            {
                IKOF = ds.Tables[1].Rows[0]["IKOF"].ToString();
            }
            catch (Exception)
            {
                IKOF = string.Empty;
            }

            // JIKR
            try
            {
                JIKR = ds.Tables[1].Rows[0]["JIKR"].ToString();
            }
            catch (Exception)
            {
                JIKR = string.Empty;
            }

            // PIB_Kupca
            try
            {
                // The tax number here comes from PIB_Kupca and is later stored in backs.PIB.
                PIB_Kupca = ds.Tables[1].Rows[0]["PIB_Kupca"].ToString();
            }
            catch (Exception)
            {
                PIB_Kupca = string.Empty;
            }

            // datumVremeRef
            DateTime datumVremeRef;
            try
            {
                datumVremeRef = (System.DateTime)ds.Tables[1].Rows[0]["DatumVremeRef"];
            }
            catch (Exception)
            {
                datumVremeRef = System.DateTime.Now;
            }

            // datumZatvaranjaRacuna
            DateTime datumZatvaranjaRacuna;
            try
            {
                datumZatvaranjaRacuna = (System.DateTime)ds.Tables[1].Rows[0]["Datum_ZatvaranjaRacuna"];
            }
            catch (Exception)
            {
                datumZatvaranjaRacuna = System.DateTime.Now;
            }

            int isPOV = 0;
            try
            {
                isPOV = (int)ds.Tables[1].Rows[0]["NeMozePovratRacunaSaKase"];
            }
            catch (Exception)
            {
                isPOV = 0;
            }

            // guid dokumenta povrata
            Guid guidDocument;
            try
            {
                // This is the guid of the refund document, copied to backs.GuidDocumentReference;
                // it is Guid.Empty when the value is unavailable.
                guidDocument = (Guid)ds.Tables[1].Rows[0]["Pk_Guid_Dokumenta"];
            }
            catch (Exception)
            {
                guidDocument = Guid.Empty;
            }

            // Broj povrantog racuna
            long refundedReceiptNumber;
            try
            {
                // The unboxing cast needs the column to hold a long; an int value throws
                // InvalidCastException, and the receipt number then becomes 0.
                refundedReceiptNumber = (long)ds.Tables[1].Rows[0]["BrojRacuna"];
            }
            catch (Exception)
            {
                refundedReceiptNumber = 0L;
            }

            short pointOfSaleNumber;
            try
            {
                // Convert2Short accepts other numeric types; on failure the point of sale number
                // is 0.
                pointOfSaleNumber = Converter.Convert2Short(ds.Tables[1].Rows[0]["Broj_kase"]);
            }
            catch (Exception)
            {
                pointOfSaleNumber = 0;
            }

            string pointOfSaleName;
            try
            {
                pointOfSaleName = ds.Tables[1].Rows[0]["Naziv_Kase"].ToString();
            }
            catch (Exception)
            {
                pointOfSaleName = string.Empty;
            }

            // Agent POV - Ambasade - podaci
            bool existatAmbasadePodatak1 = ds.Tables[1].Columns.Contains("AmbasadePodatak1");
            bool existatAmbasadePodatak2 = ds.Tables[1].Columns.Contains("AmbasadePodatak2");
            bool existatAmbasadePodatak3 = ds.Tables[1].Columns.Contains("AmbasadePodatak3");
            bool existatAmbasadePodatak4 = ds.Tables[1].Columns.Contains("AmbasadePodatak4");
            bool existatNazivPartnerAmbasada = ds.Tables[1].Columns.Contains("Naziv_PartnerAmbasada");

            string ambasadePodatak1;

            // These optional columns are tested with Columns.Contains and a DBNull check rather
            // than try/catch, so a missing column or a null value gives an empty string. However,
            // ds.Tables[1] itself must exist, and it must have a row whenever the column is
            // present, or the indexer throws out of the method.
            if (existatAmbasadePodatak1 && ds.Tables[1].Rows[0]["AmbasadePodatak1"] != System.DBNull.Value)
            {
                ambasadePodatak1 = ds.Tables[1].Rows[0]["AmbasadePodatak1"].ToString();
            }
            else
            {
                ambasadePodatak1 = string.Empty;
            }

            string ambasadePodatak2;

            if (existatAmbasadePodatak2 && ds.Tables[1].Rows[0]["AmbasadePodatak2"] != System.DBNull.Value)
            {
                ambasadePodatak2 = ds.Tables[1].Rows[0]["AmbasadePodatak2"].ToString();
            }
            else
            {
                ambasadePodatak2 = string.Empty;
            }

            string ambasadePodatak3;

            if (existatAmbasadePodatak3 && ds.Tables[1].Rows[0]["AmbasadePodatak3"] != System.DBNull.Value)
            {
                ambasadePodatak3 = ds.Tables[1].Rows[0]["AmbasadePodatak3"].ToString();
            }
            else
            {
                ambasadePodatak3 = string.Empty;
            }

            string ambasadePodatak4;

            if (existatAmbasadePodatak4 && ds.Tables[1].Rows[0]["AmbasadePodatak4"] != System.DBNull.Value)
            {
                ambasadePodatak4 = ds.Tables[1].Rows[0]["AmbasadePodatak4"].ToString();
            }
            else
            {
                ambasadePodatak4 = string.Empty;
            }

            string nazivPatnerAmbasada;

            if (existatNazivPartnerAmbasada && ds.Tables[1].Rows[0]["Naziv_PartnerAmbasada"] != System.DBNull.Value)
            {
                nazivPatnerAmbasada = ds.Tables[1].Rows[0]["Naziv_PartnerAmbasada"].ToString();
            }
            else
            {
                nazivPatnerAmbasada = string.Empty;
            }

            bool Flag_Neaktivan_7893 = false;

            // As in the first overload, the lines are rebuilt from ds.Tables[0] after clearing. A
            // throw in a line's positional casts leaves backs partly filled and payments not yet
            // touched.
            backs.Clear();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                try
                {
                    itemTagFiscal = row["ItemTagFiscal"].ToString();
                }
                catch (Exception)
                {
                    itemTagFiscal = string.Empty;
                }

                try
                {
                    IdItem = row["IdItem"].ToString();
                }
                catch (Exception)
                {
                    IdItem = string.Empty;
                }

                // The flag is reset before each row so that a failed read never carries over the
                // previous line's value.
                Flag_Neaktivan_7893 = false;
                try
                {
                    Flag_Neaktivan_7893 = Converter.Convert2Short(row["Flag_Neaktivan_7893"]) != 0;
                }
                catch (Exception)
                {
                    Flag_Neaktivan_7893 = false;
                }

                // The positional column contract is the same as in the first overload. Every line
                // gets loyalty points 0, an empty card transaction code, DraftItemNullFlags and a
                // default DraftPropertyItem instead of values from the row.
                backs.Add(
                    new Back((int)row[0],
                        row[1].ToString(),
                        (decimal)row[4],
                        (decimal)row[5],
                        (decimal)row[7],
                        (decimal)row[6],
                        (int)row[8],
                        (int)row[2],
                        (int)row[3],
                        (bool)row[9],
                        Converter.Convert2Decimal(row["Poreska_Stopa"]),
                        Converter.Convert2Int(row["Tarifa_Fiskalna"]),
                        row["BarKod"].ToString(),
                        row["JME"].ToString(),
                        Converter.Convert2Datum(row["datumRacuna"].ToString()),
                        brojKartice,
                        0,
                        String.Empty,
                        imamKaucijuNaRacunu,
                        placenoBodovima,
                        itemTagFiscal,
                        IdItem,
                        kasirProdavacFk,
                        kasirProdavac,
                        placenobonusBodovima,
                        Flag_Neaktivan_7893,
                        new DraftItemNullFlags(),
						new DraftPropertyItem()
							)
                        );
            }


            

            // Payments are cleared only after the lines were built and are then refilled from
            // ds.Tables[2]. That table must exist, because Columns.Contains below is called on it
            // directly.
            payments.Clear();

            Int32 ZbirnaSifra;
            Int32 paymentId;
            string paymentName;
            PaymentType type;

            // The four card-related columns are optional, and their presence is checked once per
            // table. A missing column or a DBNull value gives an empty string or 0 on the payment.
            bool existsTransactionId = ds.Tables[2].Columns.Contains("ID_Transakcije_IK");
            bool existsCardsId = ds.Tables[2].Columns.Contains("Fk_InternaKartica");
            bool existsCardsNumber = ds.Tables[2].Columns.Contains("BrojInterneKartice");
            bool existsCardsName = ds.Tables[2].Columns.Contains("Naziv_ID_IK");

            foreach (DataRow row in ds.Tables[2].Rows)
            {
                PaymentInfo item = null;

                // ZbirnaSifra must be a boxed Int32 and Sifra_VrstaPlacanja must parse as an
                // integer. Either failure throws out of the method and leaves payments partly
                // filled.
                ZbirnaSifra = (Int32)row["ZbirnaSifra"];
                paymentId = Int32.Parse(row["Sifra_VrstaPlacanja"].ToString());
                paymentName = row["Naziv_VrstaPlacanja"].ToString();

                // Only codes 1 and 2 map to Cash and Cheque; any other code, for example 0 or 5,
                // becomes Card.
                switch (ZbirnaSifra)
                {
                    case 1: type = PaymentType.Cash; break;
                    case 2: type = PaymentType.Cheque; break;
                    default: type = PaymentType.Card; break;
                }

                // The amount is read by position from column 4 and must be stored as a decimal.
                item = new PaymentInfo(new Payment(paymentId, (Decimal)row[4], type), paymentName);

                if (existsTransactionId && row["ID_Transakcije_IK"] != System.DBNull.Value)
                {
                    item.Transaction_ID = row["ID_Transakcije_IK"].ToString();
                }
                else
                {
                    item.Transaction_ID = string.Empty;
                }

                if (existsCardsId && row["Fk_InternaKartica"] != System.DBNull.Value)
                {
                    item.CardsId = Converter.Convert2Int(row["Fk_InternaKartica"]);
                }
                else
                {
                    item.CardsId = 0;
                }

                if (existsCardsNumber && row["BrojInterneKartice"] != System.DBNull.Value)
                {
                    item.CardsNumber = row["BrojInterneKartice"].ToString();
                }
                else
                {
                    item.CardsNumber = string.Empty;
                }

                if (existsCardsName && row["Naziv_ID_IK"] != System.DBNull.Value)
                {
                    item.CardsName = row["Naziv_ID_IK"].ToString();
                }
                else
                {
                    item.CardsName = string.Empty;
                }

                payments.Add(item);

            }
            // No profit app response is built in this overload: the collection gets an empty one,
            // and the buffer code is set to an empty string rather than read.
            backs.ProfitAppOnBacks = new ProfitAppResponseOnBacks();
            backs.GuidReceiptHeader = GuidReceiptHeader;
            backs.AgentForced = AgentForced;
            backs.IKOF = IKOF;
            backs.Datum_ZatvaranjaRacuna = datumZatvaranjaRacuna;
            backs.BacksNotAllowedOnReceipt = isPOV;
            backs.JIKR = JIKR;
            backs.DatumVremeRef = datumVremeRef;
            backs.PIB = PIB_Kupca;
            backs.BufferCodeStartLife = string.Empty;
            // The refund document values and the optional text columns are set only by this
            // overload.
            backs.GuidDocumentReference = guidDocument;
            backs.ReceiptNumberDocumentRefund = refundedReceiptNumber;
            backs.PointOfSaleNumberDocumentRefund = pointOfSaleNumber;
            backs.PointOfSaleNameDocumentRefund = pointOfSaleName;
            backs.AmbasadePodatak1 = ambasadePodatak1;
            backs.AmbasadePodatak2 = ambasadePodatak2;
            backs.AmbasadePodatak3 = ambasadePodatak3;
            backs.AmbasadePodatak4 = ambasadePodatak4;
            backs.NazivPartnerAmbasada = nazivPatnerAmbasada;
        }
    }
}
