/*
 * Holds the text fields of one scanned record and fills them by one of four routes, all writing
 * the same private fields and the IS_VALID flag. SetValues with a splitter takes a whole delimited
 * record at once. The indexed SetValues takes one field per call and completes on every
 * fourteenth. SetValuesQRAll and SetValuesQR read a pipe-separated string of tagged parts and fill
 * the payer fields from company data. The getters expose the fields trimmed, and ModifyAmount
 * changes only the working amount, so the originally scanned amount stays readable beside it.
 */
using System;

using Albeno.Pos.UI;
using Albeno.Pos.SCO;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Each parse route overwrites fields in place, so one instance can be reused for successive
    /// scans. The getters call Trim on the backing fields, which therefore must not be null; the
    /// constructor and the resets in SetValues and SetValuesQRAll set them to empty strings.
    /// </summary>
    public class HUB3Data
    {
        /// <summary>
        /// The parsers store this already trimmed and at most 8 characters long, which is why its
        /// getter, unlike the others, does not trim.
        /// </summary>
        private string zaglavlje;
        public string ZAGLAVLJE { get { return zaglavlje; } }
     
        private string valuta;
        public string VALUTA { get { return valuta.Trim(); } }

        /// <summary>
        /// Amount as a digit string in hundredths, e.g. "150050" for 1500.50; ModifyAmount may
        /// replace it, while iznosOriginal keeps the scanned value.
        /// </summary>
        private string iznos;
        public string IZNOS { get { return iznos.Trim(); } }

        private string ime_i_prezime_platilac;
        public string IME_i_PREZIME_PLATILAC { get { return ime_i_prezime_platilac.Trim(); } }

        private string ulica_i_broj_platilac;
        public string ULICA_I_BROJ_PLATILAC { get { return ulica_i_broj_platilac.Trim(); } }

        private string ptt_i_mesto_platilac;
        public string PTT_I_MESTO_PLATILAC { get { return ptt_i_mesto_platilac.Trim(); } }

        private string naziv_primalac;
        public string NAZIV_PRIMALAC { get { return naziv_primalac.Trim(); } }

        private string ulica_i_broj_primalac;
        public string ULICA_I_BROJ_PRIMALAC { get { return ulica_i_broj_primalac.Trim(); } }

        private string ptt_i_mesto_primalac;
        public string PTT_I_MESTO_PRIMALAC { get { return ptt_i_mesto_primalac.Trim(); } }

        private string racun_ili_iban_primalac;
        public string RACUN_ILI_IBAN_PRIMALAC { get { return racun_ili_iban_primalac.Trim(); } }

        private string model_primalac;
        public string MODEL_PRIMALAC { get { return model_primalac.Trim(); } }

        private string poziv_na_broj_primalac;
        public string POZIV_NA_BROJ_PRIMALAC { get { return poziv_na_broj_primalac.Trim(); } }

        /// <summary>
        /// Optional helper. When null, SIFRA_NAMJENE_PRIMALAC returns the stored code as read;
        /// otherwise it returns the helper's SifraPlacanjaZamenska result for that code.
        /// </summary>
        private Albeno.Pos.SCO.UbpPayerHelper ubpPayerHelper;

        private string sifra_namene_primalac;
        public string SIFRA_NAMJENE_PRIMALAC 
        { 
            get { 
                if (ubpPayerHelper == null)
                {
                    return sifra_namene_primalac.Trim();  
                }
                // The untrimmed stored code is passed to the helper; only the helper's result is
                // trimmed.
                return ubpPayerHelper.SifraPlacanjaZamenska(sifra_namene_primalac).Trim();  
            } 
        }

        private string opis_placanja_primalac;
        public string OPIS_PLACANJA_PRIMALAC { get { return opis_placanja_primalac.Trim(); } }

        /// <summary>
        /// Cleared at the start of SetValues, SetValuesQRAll and each indexed SetValues call. It is
        /// set true only once a route has finished assigning its fields; SetValuesQR sets it true
        /// without clearing it first.
        /// </summary>
        private bool isValid;
        public bool IS_VALID { get { return isValid; } }

        /// <summary>
        /// Reads iznos as whole hundredths: "150050" parses to 150050 and divides to 1500.50.
        /// int.Parse accepts surrounding whitespace but fails on an empty string, on a decimal
        /// separator or above int.MaxValue (21474836.47 after division). Any failure is swallowed
        /// and yields 0, so a zero result cannot be told apart from a missing or unreadable amount.
        /// </summary>
        public decimal IZNOS_DECIMAL
        {
            get
            {
                string tempIznos = iznos;
                decimal amount = 0;
                try
                {
                    amount = (decimal)(int.Parse(tempIznos)) / (decimal)100;
                }
                catch { }
                return amount;
            }
        }

        private string iznosOriginal;
        public string IZNOS_ORIGINAL { get { return iznosOriginal.Trim(); } }
        /// <summary>
        /// Same conversion as IZNOS_DECIMAL but on iznosOriginal, which ModifyAmount leaves
        /// untouched, so after a change this still reports the scanned amount.
        /// </summary>
        public decimal IZNOS_DECIMAL_ORIGINAL
        {
            get
            {
                string tempIznos = iznosOriginal;
                decimal amount = 0;
                try
                {
                    amount = (decimal)(int.Parse(tempIznos)) / (decimal)100;
                }
                catch { }
                return amount;
            }
        }

        /// <summary>
        /// Replaces only the working amount and does no format check. A value int.Parse cannot read
        /// makes IZNOS_DECIMAL return 0, and a null would make the IZNOS getter throw on Trim.
        /// </summary>
        public void ModifyAmount(string newAmount)
        {
            iznos = newAmount;
        }

        /// <summary>
        /// Starts as a LogOnPosNone instance and is replaced by whatever the constructor receives.
        /// ActionLog is called on it when SetValues or the indexed SetValues completes and for each
        /// RO: part in a QR string.
        /// </summary>
        ILogOnPos logOnPos = new LogOnPosNone();
       
        /// <summary>
        /// Internal, so instances come only from within this assembly. It sets every string field
        /// to empty so the trimming getters work before any parse, and keeps the helper and logger
        /// for later calls.
        /// </summary>
        internal HUB3Data(Albeno.Pos.SCO.UbpPayerHelper ubpPayerHelper, ILogOnPos logOnPos)
        {
            zaglavlje = string.Empty;
            valuta = string.Empty;
            iznos = string.Empty;
            iznosOriginal = string.Empty;
            ime_i_prezime_platilac = string.Empty;
            ulica_i_broj_platilac = string.Empty;
            ptt_i_mesto_platilac = string.Empty;
            naziv_primalac = string.Empty;
            ulica_i_broj_primalac = string.Empty;
            ptt_i_mesto_primalac = string.Empty;
            racun_ili_iban_primalac = string.Empty;
            model_primalac = string.Empty;
            poziv_na_broj_primalac = string.Empty;
            sifra_namene_primalac = string.Empty;
            opis_placanja_primalac = string.Empty;
            isValid = false;
            this.ubpPayerHelper = ubpPayerHelper;
            this.logOnPos = logOnPos;
        }

        /// <summary>
        /// Parses one whole record split on splitter, with three outcomes. It returns false when
        /// the piece count differs from limit, and true with IS_VALID true when all fourteen fields
        /// were read. It returns true with IS_VALID false when limit matched but was under 14, so
        /// an index past the end threw; fields assigned before the throw keep their values. Pieces
        /// past index 13 are ignored.
        /// </summary>
        public bool SetValues(string read, char splitter, int limit)
        {
            bool success = false;
            // All fields are cleared first, so a rejected or failed record never mixes in values
            // from an earlier scan.
            zaglavlje = string.Empty;
            valuta = string.Empty;
            iznos = string.Empty;
            iznosOriginal = string.Empty;
            ime_i_prezime_platilac = string.Empty;
            ulica_i_broj_platilac = string.Empty;
            ptt_i_mesto_platilac = string.Empty;
            naziv_primalac = string.Empty;
            ulica_i_broj_primalac = string.Empty;
            ptt_i_mesto_primalac = string.Empty;
            racun_ili_iban_primalac = string.Empty;
            model_primalac = string.Empty;
            poziv_na_broj_primalac = string.Empty;
            sifra_namene_primalac = string.Empty;
            opis_placanja_primalac = string.Empty;
            isValid = false;

            // Split keeps empty pieces, so two adjacent splitters still count as a field and do
            // not shift the later ones.
            string[] parts = read.Split(splitter);
            try
            {
                if (parts.Length != limit)
                {
                    return false;
                }
                // Keeps the last 8 characters of the trimmed first piece: "  ABCDEFGHIJ " trims to
                // 10 characters and yields "CDEFGHIJ"; shorter values are kept whole.
                zaglavlje = parts[0].Trim().Length > 8 ? parts[0].Trim().Substring(parts[0].Trim().Length - 8, 8) : parts[0].Trim();
                valuta = parts[1];
                iznos = parts[2];
                // Both copies start equal; only iznos can later be changed by ModifyAmount.
                iznosOriginal = parts[2];
                ime_i_prezime_platilac = parts[3];
                ulica_i_broj_platilac = parts[4];
                ptt_i_mesto_platilac = parts[5];
                naziv_primalac = parts[6];
                ulica_i_broj_primalac = parts[7];
                ptt_i_mesto_primalac = parts[8];
                racun_ili_iban_primalac = parts[9];
                model_primalac = parts[10];
                poziv_na_broj_primalac = parts[11];
                sifra_namene_primalac = parts[12];
                opis_placanja_primalac = parts[13];
                success = true;
                isValid = true;
                // Logged only on a complete parse; the catch path below does not log.
                logOnPos.ActionLog("[SKENIRANJE UPLATNICE]", 6050, ILogOnPosType.UBP_KOD_INPUT);
            }
            catch
            {
                success = true;//zbog hostova koji nisu mogli da cekiraju
                isValid = false;//zbog hostova koji nisu mogli da cekiraju
            }

            return success;
        }

        /// <summary>
        /// Parses a pipe-separated string of tagged parts. It clears every field, rejects input
        /// without any '|', and sets the fixed header and currency and the payer from company data
        /// or a fallback. Each recognised tag then overwrites its fields in the order the parts
        /// appear, so a later duplicate tag wins, except RL:, which appends. Unrecognised parts are
        /// ignored, and once past the length check the method sets IS_VALID and returns true.
        /// </summary>
        internal bool SetValuesQRAll(string value, Hosts.CompanyData company, int LEN_SUBSTRING_COMPANY, int LEN_SUBSTRING_SECTOR, string name)
        {
            string[] parts = value.Split('|');
            zaglavlje = string.Empty;
            valuta = string.Empty;
            iznos = string.Empty;
            iznosOriginal = string.Empty;
            ime_i_prezime_platilac = string.Empty;
            ulica_i_broj_platilac = string.Empty;
            ptt_i_mesto_platilac = string.Empty;
            naziv_primalac = string.Empty;
            ulica_i_broj_primalac = string.Empty;
            ptt_i_mesto_primalac = string.Empty;
            racun_ili_iban_primalac = string.Empty;
            model_primalac = string.Empty;
            poziv_na_broj_primalac = string.Empty;
            sifra_namene_primalac = string.Empty;
            opis_placanja_primalac = string.Empty;
            isValid = false;
            // A string with no '|' splits into one part and is rejected with every field left
            // empty.
            if (parts.Length < 2)
            {
                return false;
            }
            zaglavlje = "SRB2D000";
            valuta = "RSD";
            // With company data, the payer name is the diacritic-free company name passed through
            // GetStringPart(0, LEN_SUBSTRING_COMPANY), a comma, then the department name passed
            // through GetStringPart(0, LEN_SUBSTRING_SECTOR). Without company data, a fixed prefix
            // plus the given name is used, and address and city get fixed placeholder text. A P:
            // part later in the loop can replace all three.
            ime_i_prezime_platilac = company != null ? Converter.GetCleanStringNonDiacritics(company.Name).GetStringPart(0, LEN_SUBSTRING_COMPANY) + ", " + Converter.GetCleanStringNonDiacritics(company.DepartmentName).GetStringPart(0, LEN_SUBSTRING_SECTOR)
                : "Torlevik S, " + Converter.GetCleanStringNonDiacritics(name).GetStringPart(0, LEN_SUBSTRING_SECTOR);
            ulica_i_broj_platilac = company != null ? Converter.GetCleanStringNonDiacritics(company.DepartmentAddress) : "adresa nepoznata";
            ptt_i_mesto_platilac = company != null ? Converter.GetCleanStringNonDiacritics(company.DepartmentCity) : "mesto nepoznato";

            foreach (string part in parts)
            {
                // The text after the tag becomes the account value untrimmed; the getter trims it
                // on read.
                if (part.StartsWith("R:"))
                {
                    racun_ili_iban_primalac = part.Replace("R:", "");
                }
                // Payee text is first flattened: carriage returns are dropped and line feeds
                // become ", ". That single line seeds name, street and city alike, cut to 25, 25
                // and 27 characters. The two splits below replace these seeds when the text has
                // separate lines or semicolons.
                if (part.StartsWith("N:"))
                {
                    string payeeText = part.Replace("N:", "");
                    payeeText = payeeText.Replace("\r", "");
                     naziv_primalac = payeeText.Replace("\n", ", ");
                    ulica_i_broj_primalac = naziv_primalac;
                    ptt_i_mesto_primalac = naziv_primalac;
                    if (naziv_primalac.Length > 25)
                    {
                        naziv_primalac = naziv_primalac.Substring(0, 25);
                    }
                    if (ulica_i_broj_primalac.Length > 25)
                    {
                        ulica_i_broj_primalac = ulica_i_broj_primalac.Substring(0, 25);
                    }
                    if (ptt_i_mesto_primalac.Length > 27)
                    {
                        ptt_i_mesto_primalac = ptt_i_mesto_primalac.Substring(0, 27);
                    }
                    // Fires when the text has at least one line break. Non-blank lines are taken
                    // in order: the first is the name, the second sets both street and city, and a
                    // third replaces the city; further lines are ignored. These lines are not cut
                    // to 25 or 27 characters. Example: "Shop\nMain St 1\n11000 Town" gives name
                    // "Shop", street "Main St 1", city "11000 Town".
                    string[] payeeLines = payeeText.Split(new char[] {'\n', '\r'});
                    if (payeeLines.Length >= 2)
                    {
                        int counter = 0;
                        foreach (string line in payeeLines)
                        {
                            try
                            {
                                if (line.Trim() == string.Empty) continue;
                                counter++;
                                if (counter == 1)
                                {
                                    naziv_primalac = line;
                                }
                                if (counter == 2)
                                {
                                    ulica_i_broj_primalac = line; ptt_i_mesto_primalac = line;
                                }
                                if (counter == 3)
                                {
                                    ptt_i_mesto_primalac = line;
                                }
                            }
                            catch
                            { }
                        }
                    }
                    // Runs after the line split, so when the text also contains a semicolon, the
                    // semicolon pieces decide the result. Example: "Shop;Main St 1" gives name
                    // "Shop" and both street and city "Main St 1".
                    payeeLines = payeeText.Split(new char[] { ';' });
                    if (payeeLines.Length >= 2)
                    {
                        int counter = 0;
                        foreach (string line in payeeLines)
                        {
                            try
                            {
                                if (line.Trim() == string.Empty) continue;
                                counter++;
                                if (counter == 1)
                                {
                                    naziv_primalac = line;
                                }
                                if (counter == 2)
                                {
                                    ulica_i_broj_primalac = line; ptt_i_mesto_primalac = line;
                                }
                                if (counter == 3)
                                {
                                    ptt_i_mesto_primalac = line;
                                }
                            }
                            catch
                            { }
                        }
                    }
                }
                // Only RSD amounts are read. A part with another currency code is skipped, leaving
                // the amount empty after the reset and IZNOS_DECIMAL at 0.
                if (part.StartsWith("I:RSD"))
                {
                    // A trailing comma means no decimal digits, so "I:RSD1500," becomes "150000"
                    // minor units. Otherwise the comma is dropped, so "I:RSD1500,50" becomes
                    // "150050". A single decimal digit gets a trailing zero, so "I:RSD1500,5" also
                    // becomes "150050".
                    if (part.EndsWith(","))
                    {
                        iznos = part.Replace("I:RSD", "").Replace(",", "00");
                        iznosOriginal = part.Replace("I:RSD", "").Replace(",", "00");
                    }
                    else if (part[part.Length - 2] == ',')
                    {
                        iznos = part.Replace("I:RSD", "").Replace(",", "") + "0";
                        iznosOriginal = part.Replace("I:RSD", "").Replace(",", "") + "0";
                    }
                    else
                    {
                        iznos = part.Replace("I:RSD", "").Replace(",", "");
                        iznosOriginal = part.Replace("I:RSD", "").Replace(",", "");
                    }
                }
                // The description becomes fixed text whatever follows the tag. An RL: part after
                // it appends, but an RL: part before it is overwritten.
                if (part.StartsWith("S:"))
                {
                    opis_placanja_primalac = "UPLATA USLUGA";
                }
                // Stored raw; the SIFRA_NAMJENE_PRIMALAC getter may map it through the helper on
                // read.
                if (part.StartsWith("SF:"))
                {
                    sifra_namene_primalac = part.Replace("SF:", "");
                }
                // Only this method reads a P: part; SetValuesQR always keeps the payer from
                // company data or the fallback.
                if (part.StartsWith("P:"))
                {
                    string tempWithStrings = part.Replace("P:", "");
                    // Each CRLF becomes LF then CR, so splitting on both characters still leaves
                    // an empty piece between lines. This matters for the count check below:
                    // "A\r\nB" becomes "A\n\rB" and splits into three pieces, passing the
                    // more-than-two test. "A\nB" gives only two pieces and is skipped.
                    tempWithStrings = tempWithStrings.Replace("\r\n", "\n\r");
                    string[] stringArrayTempLocal = tempWithStrings.Split(new char[] { '\n', '\r' });
                    // Requires more than two pieces, stricter than the two-or-more rule for the
                    // payee. Blank pieces are skipped, and the first three non-blank ones fill
                    // name, street and city in order. With fewer non-blank lines, the remaining
                    // payer fields keep their company or fallback value.
                    if (stringArrayTempLocal.Length > 2)
                    {
                        int counterLocal = 0;
                        foreach (string part1 in stringArrayTempLocal)
                        {
                            try
                            {
                                if (part1.Trim() == string.Empty) continue;
                                counterLocal++;
                                if (counterLocal == 1)
                                {
                                    ime_i_prezime_platilac = part1.ToString();
                                }
                                if (counterLocal == 2)
                                {
                                    ulica_i_broj_platilac = part1.ToString();
                                }
                                if (counterLocal == 3)
                                {
                                    ptt_i_mesto_platilac = part1.ToString();
                                }
                            }
                            catch
                            { }
                        }
                    }
                    // Runs second, so semicolon pieces override the line-based result when there
                    // are more than two; e.g. "A;B;C" sets name A, street B, city C.
                    stringArrayTempLocal = tempWithStrings.Split(new char[] { ';' });
                    if (stringArrayTempLocal.Length > 2)
                    {
                        int counterLocal = 0;
                        foreach (string part1 in stringArrayTempLocal)
                        {
                            try
                            {
                                if (part1.Trim() == string.Empty) continue;
                                counterLocal++;
                                if (counterLocal == 1)
                                {
                                    ime_i_prezime_platilac = part1.ToString();
                                }
                                if (counterLocal == 2)
                                {
                                    ulica_i_broj_platilac = part1.ToString();
                                }
                                if (counterLocal == 3)
                                {
                                    ptt_i_mesto_platilac = part1.ToString();
                                }
                            }
                            catch
                            { }
                        }
                    }
                }
                // The first two characters become the model and the rest the reference:
                // "RO:97123456" gives "97" and "123456". A value shorter than two characters makes
                // both Substring calls throw. The catches then leave both fields as they were,
                // which is empty here after the reset.
                if (part.StartsWith("RO:"))
                {
                    string tempModelPlusPoziv = part.Replace("RO:", "");
                    try
                    {
                        model_primalac = tempModelPlusPoziv.Substring(0, 2);
                    }
                    catch
                    { }
                    try
                    {
                        poziv_na_broj_primalac = tempModelPlusPoziv.Substring(2, tempModelPlusPoziv.Length - 2);
                    }
                    catch
                    { }
                    // Logged once per RO: part, not once per parse.
                    logOnPos.ActionLog("[SKENIRANJE UPLATNICE]", 6050, ILogOnPosType.UBP_KOD_INPUT);
                }
                // Appends with a space. Without a prior S: part, the stored value starts with a
                // space that the getter trims; S: followed by RL:abc gives "UPLATA USLUGA abc".
                if (part.StartsWith("RL:"))
                {
                    opis_placanja_primalac = opis_placanja_primalac + " " + part.Replace("RL:", "");
                }
            }

            // Set even when no tag was recognised, so IS_VALID here only means the string
            // contained a '|'.
            isValid = true;

            return true;
        }
        /// <summary>
        /// Fills one field per call, chosen by indexer modulo 14: 1 to 13 map to the fields in
        /// record order and 0 to the description, which completes the record. Indexers 1 to 14, or
        /// 15 to 28, fill one record, with 14 and 28 completing it. Every call clears IS_VALID, and
        /// only the completing call sets it and returns true. Fields are not reset, so a skipped
        /// index keeps its earlier value. A negative indexer gives a negative remainder, matches no
        /// branch and returns false.
        /// </summary>
        public bool SetValues(int indexer, string value, int tester)
        {
            bool success = false;
            isValid = false;
            if (indexer % 14 == 1)
            {
                // Same last-8-characters rule as in the splitter SetValues.
                zaglavlje = value.Trim().Length > 8 ? value.Trim().Substring(value.Trim().Length - 8, 8) : value.Trim();
            }
            else if (indexer % 14 == 2)
            {
                valuta = value;
            }
            else if (indexer % 14 == 3)
            {
                iznos = value;
                iznosOriginal = value;
            }
            else if (indexer % 14 == 4)
            {
                ime_i_prezime_platilac = value;
            }
            else if (indexer % 14 == 5)
            {
                ulica_i_broj_platilac = value;
            }
            else if (indexer % 14 == 6)
            {
                ptt_i_mesto_platilac = value;
            }
            else if (indexer % 14 == 7)
            {
                naziv_primalac = value;
            }
            else if (indexer % 14 == 8)
            {
                ulica_i_broj_primalac = value;
            }
            else if (indexer % 14 == 9)
            {
                ptt_i_mesto_primalac = value;
            }
            else if (indexer % 14 == 10)
            {
                racun_ili_iban_primalac = value;
            }
            else if (indexer % 14 == 11)
            {
                model_primalac = value;
            }
            else if (indexer % 14 == 12)
            {
                poziv_na_broj_primalac = value;
            }
            else if (indexer % 14 == 13)
            {
                sifra_namene_primalac = value;
            }
            else if (indexer % 14 == 0)
            {
                opis_placanja_primalac = value;
                success = true;
                isValid = true;
                logOnPos.ActionLog("[SKENIRANJE UPLATNICE]", 6050, ILogOnPosType.UBP_KOD_INPUT);
            } 
            
            return success;
        }

        /// <summary>
        /// Uses the same tag parsing as SetValuesQRAll, with three differences. Fields are not
        /// cleared and there is no minimum part count, so values from an earlier scan survive for
        /// tags missing here. P: parts are ignored. The flattened payee seeds for street and city
        /// get the prefixes "ad., " and "me., ". It always sets IS_VALID and returns true.
        /// </summary>
        internal bool SetValuesQR(string value, Albeno.Pos.Hosts.CompanyData company, int LEN_SUBSTRING_COMPANY, int LEN_SUBSTRING_SECTOR, string name)
        {
            string[] parts = value.Split('|');
            zaglavlje = "SRB2D000";
            valuta = "RSD";
            ime_i_prezime_platilac = company != null ? Converter.GetCleanStringNonDiacritics(company.Name).GetStringPart(0, LEN_SUBSTRING_COMPANY) + ", " + Converter.GetCleanStringNonDiacritics(company.DepartmentName).GetStringPart(0, LEN_SUBSTRING_SECTOR)
                : "Torlevik S, " + Converter.GetCleanStringNonDiacritics(name).GetStringPart(0, LEN_SUBSTRING_SECTOR);
            ulica_i_broj_platilac = company != null ? Converter.GetCleanStringNonDiacritics(company.DepartmentAddress) : "adresa nepoznata";
            ptt_i_mesto_platilac = company != null ? Converter.GetCleanStringNonDiacritics(company.DepartmentCity) : "mesto nepoznato";
            
            
            foreach (string part in parts)
            {
                if (part.StartsWith("R:"))
                {
                    racun_ili_iban_primalac = part.Replace("R:", "");
                }
                if (part.StartsWith("N:"))
                {
                    string payeeText = part.Replace("N:", "");
                    payeeText = payeeText.Replace("\r", "");
                    naziv_primalac = payeeText.Replace("\n", ", ");
                    // The 5-character prefix is added before the cut, so the street seed keeps at
                    // most 20 characters of payee text and the city seed at most 22.
                    ulica_i_broj_primalac = "ad., " + naziv_primalac;
                    ptt_i_mesto_primalac = "me., " + naziv_primalac;
                    if (naziv_primalac.Length > 25)
                    {
                        naziv_primalac = naziv_primalac.Substring(0, 25);
                    }
                    if (ulica_i_broj_primalac.Length > 25)
                    {
                        ulica_i_broj_primalac = ulica_i_broj_primalac.Substring(0, 25);
                    }
                    if (ptt_i_mesto_primalac.Length > 27)
                    {
                        ptt_i_mesto_primalac = ptt_i_mesto_primalac.Substring(0, 27);
                    }
                    // Same line and semicolon override rules as in SetValuesQRAll; a multi-line
                    // payee replaces the prefixed seeds with plain lines.
                    string[] payeeLines = payeeText.Split(new char[] {'\n', '\r'});
                    if (payeeLines.Length >= 2)
                    {
                        int counter = 0;
                        foreach (string line in payeeLines)
                        {
                            try
                            {
                                if (line.Trim() == string.Empty) continue;
                                counter++;
                                if (counter == 1)
                                {
                                    naziv_primalac = line;
                                }
                                if (counter == 2)
                                {
                                    ulica_i_broj_primalac = line; ptt_i_mesto_primalac = line;
                                }
                                if (counter == 3)
                                {
                                    ptt_i_mesto_primalac = line;
                                }
                            }
                            catch
                            { }
                        }
                    }
                    payeeLines = payeeText.Split(new char[] { ';' });
                    if (payeeLines.Length >= 2)
                    {
                        int counter = 0;
                        foreach (string line in payeeLines)
                        {
                            try
                            {
                                if (line.Trim() == string.Empty) continue;
                                counter++;
                                if (counter == 1)
                                {
                                    naziv_primalac = line;
                                }
                                if (counter == 2)
                                {
                                    ulica_i_broj_primalac = line; ptt_i_mesto_primalac = line;
                                }
                                if (counter == 3)
                                {
                                    ptt_i_mesto_primalac = line;
                                }
                            }
                            catch
                            { }
                        }
                    }
                }
                // Without an I:RSD part, both amounts keep whatever an earlier scan left, since
                // this method does not clear them.
                if (part.StartsWith("I:RSD"))
                {
                    
                    // A part without any comma, such as "I:RSD150050", is taken as already in
                    // hundredths and reads as 1500.50 through IZNOS_DECIMAL.
                    if (part.EndsWith(","))
                    {
                        iznos = part.Replace("I:RSD", "").Replace(",", "00");
                        iznosOriginal = part.Replace("I:RSD", "").Replace(",", "00");
                    }
                    else if (part[part.Length - 2] == ',')
                    {
                        iznos = part.Replace("I:RSD", "").Replace(",", "") + "0";
                        iznosOriginal = part.Replace("I:RSD", "").Replace(",", "") + "0";
                    }
                    else
                    {
                        iznos = part.Replace("I:RSD", "").Replace(",", "");
                        iznosOriginal = part.Replace("I:RSD", "").Replace(",", "");
                    }
                }
                if (part.StartsWith("S:"))
                {
                    opis_placanja_primalac = "UPLATA USLUGA";
                }
                if (part.StartsWith("SF:"))
                {
                    sifra_namene_primalac = part.Replace("SF:", "");
                }
                // A value under two characters leaves model and reference from any earlier scan,
                // because nothing was cleared.
                if (part.StartsWith("RO:"))
                {
                    string tempModelPlusPoziv = part.Replace("RO:", "");
                    try
                    {
                        model_primalac = tempModelPlusPoziv.Substring(0, 2);
                    }
                    catch
                    { }
                    try
                    {
                        poziv_na_broj_primalac = tempModelPlusPoziv.Substring(2, tempModelPlusPoziv.Length - 2);
                    }
                    catch
                    { }
                    logOnPos.ActionLog("[SKENIRANJE UPLATNICE]", 6050, ILogOnPosType.UBP_KOD_INPUT);
                }
                // Appends to whatever description is present. If no S: part reset it, that may be
                // text left from an earlier scan.
                if (part.StartsWith("RL:"))
                {
                    opis_placanja_primalac = opis_placanja_primalac + " " + part.Replace("RL:", "");
                }
            }

            // Marked valid regardless of which tags were found.
            isValid = true;

            return true;

        }
    }
}
