/*
 * Wraps the stored procedures of a point-of-sale database for card lookup, order import, order
 * locking and document posting. The constructor builds a connection string from the given server
 * and keeps a sector number, which Bonus and Import send as @sifra_oj_vp. Card, Catch, Import and
 * Release each open their own connection through SqlDataAdapter.Fill. Bonus, Reflect and Target
 * instead reuse a SqlCommand the caller has already bound, so they run inside whatever connection
 * and transaction the caller set up. Import turns two result sets into a Stick with its Target and
 * Imports, and Reflect posts a ReflectCollection through a header, item and final procedure in
 * that order.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using Albeno.Pos.UI;

namespace Albeno.Pos.Kpos2 
{
	class Host
	{
        /// <summary>
        /// Holds the full connection string after construction, not the server name passed in;
        /// every self-opened call builds a new SqlConnection from it.
        /// </summary>
        public string Point;
        public int Sector;
        public bool Wide = false;
        public decimal Off = 90.00M;
        public ReceiptRecord.DiscountItemCollection Discounts = new ReceiptRecord.DiscountItemCollection();
        public ReceiptRecord.DiscountItemCollection Discounts2 = new ReceiptRecord.DiscountItemCollection();
        public SelectCollection Selects = new SelectCollection();

        /// <summary>
        /// The point argument becomes the data source of the connection string; catalog and login
        /// are fixed.
        /// </summary>
        public Host(string point, int sector)
        {
            Point = "data source=" + point + ";initial catalog=hubie;user id=posnet;"
                  + "password=<db-password>";
            Sector = sector;
        }

        public void Bonus(SqlCommand     command,
                          long           unit, long sector,
                          int            point,
                          long           receipt,
                          decimal        amount, decimal bonus0, decimal bonus1,
                          int            card)
        {
            // The command is shared between calls, so without clearing, Add would append a second
            // set of parameters after those of the previous procedure.
            command.Parameters.Clear();
            command.CommandText = "sp_kposPosInsertPromet";
            command.Parameters.Add("@sifra_preduzeca",
                                    SqlDbType.Int).Value = unit;
            command.Parameters.Add("@kartica_id",
                                    SqlDbType.Int).Value = card;
            command.Parameters.Add("@fk_oj_mp",
                                    SqlDbType.Int).Value = sector;
            command.Parameters.Add("@sifra_oj_vp",
                                    SqlDbType.Int).Value = Sector;
            command.Parameters.Add("@BrojKase",
                                    SqlDbType.Int).Value = point;
            command.Parameters.Add("@BrojRacuna",
                                    SqlDbType.BigInt).Value = receipt;
            command.Parameters.Add("@IznosObrta",
                                    SqlDbType.Decimal).Value = bonus0;
            command.Parameters.Add("@IznosIskoriscenogObrta",
                                    SqlDbType.Decimal).Value = bonus1;
            command.Parameters.Add("@IznosOdobrenogRabata",
                                    SqlDbType.Decimal).Value = amount;

            command.ExecuteNonQuery();
        }

        public Card Card(long unit, string track)
        {

            SqlConnection cn = new SqlConnection(Point);
            SqlCommand cm = new SqlCommand("sp_kposPosCardGet", cn);
            cm.CommandType = CommandType.StoredProcedure;
            // Allows 60 seconds instead of the SqlCommand default of 30.
            cm.CommandTimeout = 60;

            cm.Parameters.Add("@sifra_preduzeca",
                                SqlDbType.Int).Value = unit;
            cm.Parameters.Add("@card_track",
                                SqlDbType.NVarChar,
                                16).Value = track;
            cm.Parameters.Add("@card_id",
                                SqlDbType.Int).Value = DBNull.Value;
            cm.Parameters.Add("@status_get",
                                SqlDbType.Bit).Value = false;

            SqlDataAdapter da = new SqlDataAdapter(cm);
            DataSet ds = new DataSet();
            // Fill opens the closed connection and closes it again, so no explicit Open is needed.
            da.Fill(ds);

            Card card;
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    try
                    {
                        DataRow row = ds.Tables[0].Rows[0];

                        // Columns 0 and 1 must hold boxed int values or the cast fails; the text
                        // columns are trimmed and passed in the order 0, 3, 1, 4, 2, 5.
                        card = new Card((int)row[0],
                                        row[3].ToString().Trim(),
                                        (int)row[1],
                                        row[4].ToString().Trim(),
                                        row[2].ToString().Trim(),
                                        row[5].ToString().Trim());
                    }
                    catch
                    {
                        // Any failure while reading the row, such as a non-int column or a missing
                        // column, is replaced by this message and the original exception is lost.
                        throw new Exception(Strings.List[162]);
                    }
                }
                else
                {
                    throw new Exception(Strings.List[179]);
                }
            }
            else
            {
                throw new Exception(Strings.List[164]);
            }
            return card;
        }

        public Card Card(long unit, string track, int id, ref decimal status)
        {

            SqlConnection cn = new SqlConnection(Point);
            SqlCommand cm = new SqlCommand("sp_kposPosCardGet", cn);
            cm.CommandType = CommandType.StoredProcedure;
            cm.CommandTimeout = 60;


            cm.Parameters.Add("@sifra_preduzeca",
                                SqlDbType.Int).Value = unit;
            cm.Parameters.Add("@card_track",
                                SqlDbType.NVarChar,
                                16).Value = track == null ? DBNull.Value : (object)track;
            cm.Parameters.Add("@card_id",
                                SqlDbType.Int).Value = id == 0 ? DBNull.Value : (object)id;
            cm.Parameters.Add("@status_get",
                                SqlDbType.Bit).Value = true;

            SqlDataAdapter da = new SqlDataAdapter(cm);
            DataSet ds = new DataSet();
            da.Fill(ds);

            // Fewer than two result sets gives [164], no card row gives [179], and an empty status
            // set gives [255].
            if (ds.Tables.Count > 1)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    if (ds.Tables[1].Rows.Count == 0)
                    {
                        throw new Exception(Strings.List[255]);
                    }
                    // A null cell turns into an empty string and makes Parse throw
                    // FormatException.
                    status = decimal.Parse
                    (ds.Tables[1].Rows[0][0].ToString());

                    DataRow row = ds.Tables[0].Rows[0];

                    return new Card((int)row[0], row[3].ToString().Trim(),
                                    (int)row[1], row[4].ToString().Trim(),
                                    row[2].ToString().Trim(), row[5].ToString().Trim());
                }
                else
                {
                    throw new Exception(Strings.List[179]);
                }
            }
            else
            {
                throw new Exception(Strings.List[164]);
            }
        }

        public void Catch(long unit, int user, int lang, long ptr, DateTime stamp,
                                                                       int point)
        {

            SqlConnection cn = new SqlConnection(Point);
            SqlCommand cm = new SqlCommand("sp_RezervisiPorudzbenicu_Datum", cn);
            cm.CommandType = CommandType.StoredProcedure;
            cm.CommandTimeout = 60;

            cm.Parameters.Add("@SIfra_Preduzeca",
                                SqlDbType.Int).Value = unit;
            cm.Parameters.Add("@Fk_DOkument",
                                SqlDbType.BigInt).Value = ptr;
            cm.Parameters.Add("@Jezik_Id",
                                SqlDbType.Int).Value = lang;
            cm.Parameters.Add("@Kor_Id",
                                SqlDbType.Int).Value = user;
            cm.Parameters.Add("@DaliKasa",
                                SqlDbType.Bit).Value = true;
            cm.Parameters.Add("@MaxDatum",
                                SqlDbType.DateTime).Value = stamp;
            cm.Parameters.Add("@BrojKase",
                                SqlDbType.Int).Value = point;

            SqlDataAdapter da = new SqlDataAdapter(cm);
            DataSet ds = new DataSet();
            da.Fill(ds);

        }

        /// <summary>
        /// Loads document buffer for the till through sp_kpos2PosImport. A null card or select is
        /// sent as null. Table 0 must hold one header row and table 1 the item rows.
        /// </summary>
        public Stick Import(long unit, long sector, Card card,
                            string select, long buffer, int point)
        {

            SqlConnection cn = new SqlConnection(Point);
            SqlCommand cm = new SqlCommand("sp_kpos2PosImport", cn);
            cm.CommandType = CommandType.StoredProcedure;
            cm.CommandTimeout = 60;

            cm.Parameters.Add("@sifra_preduzeca",
                                SqlDbType.Int).Value = unit;
            cm.Parameters.Add("@fk_oj_mp",
                                SqlDbType.Int).Value = sector;
            cm.Parameters.Add("@sifra_oj_vp",
                                SqlDbType.Int).Value = Sector;
            cm.Parameters.Add("@kartica_id",
                                SqlDbType.Int).Value = card == null ? DBNull.Value : (object)card.Ptr;
            cm.Parameters.Add("@fk_Dokument",
                                SqlDbType.BigInt).Value = buffer;
            cm.Parameters.Add("@VSL",
                                SqlDbType.NVarChar,
                                5).Value = select == null ? DBNull.Value : (object)select;
            cm.Parameters.Add("@BrojKase",
                                SqlDbType.Int).Value = point;

            SqlDataAdapter da = new SqlDataAdapter(cm);
            DataSet ds = new DataSet();
            da.Fill(ds);

            // Fewer than two result sets gives [164], and an empty item set gives [251]. An empty
            // header set is not checked, and Rows[0] then throws IndexOutOfRangeException.
            if (ds.Tables.Count > 1)
            {
                if (ds.Tables[1].Rows.Count == 0)
                {
                    throw new Exception(Strings.List[251]);
                }
                try
                {
                    Stick stick = new Stick();
                    SortedList buffers = new SortedList();

                    DataRow target = ds.Tables[0].Rows[0];

                    // Header columns 0 to 4 build the Target, with the name trimmed and
                    // upper-cased. Columns 4 and 5 must be DateTime and column 7 bool; a null
                    // there raises InvalidCastException, which becomes [247].
                    stick.Target = new Target(long.Parse(target[0].ToString()),
                                              int.Parse(target[1].ToString()),
                                              target[2].ToString().Trim().ToUpper(),
                                              int.Parse(target[3].ToString()),
                                              (DateTime)target[4]);
                    stick.Stamp = (DateTime)target[5];
                    // Model has to be set before the loop because Model2 reads it for every
                    // record.
                    stick.Model = int.Parse(target[6].ToString());
                    stick.Partner = (bool)target[7];

                    foreach (DataRow row in ds.Tables[1].Rows)
                    {
                        // Item columns are 0 article id, 1 record key, 2 quantity, 3 price and 4
                        // off. A repeated record key stops the whole import with [366]. That
                        // exception is not an InvalidCastException, so it passes the catch below
                        // unchanged.
                        int rec = int.Parse(row[1].ToString());

                        if (buffers.Contains(rec))
                        {
                            throw new Exception(Strings.List[366]);
                        }
                        Import import = new Import(long.Parse(row[0].ToString()),
                                                   decimal.Parse(row[2].ToString()));

                        import.Record.Ptr = rec;
                        import.Record.Price = decimal.Parse(row[3].ToString());
                        import.Record.Off = import.Record.OffKpos =
                                            decimal.Parse(row[4].ToString());
                        import.Record.CountKpos2Locked = stick.Model2;

                        // When column 8 is true, the record gets DiscountBlockType -2; otherwise
                        // it keeps the value the record factory gave it.
                        if ((bool)row[8])
                        {
                            import.Record.DiscountBlockType = -2;
                        }
                        // The import is added before its split is computed; the split fields are
                        // set on the same object afterward, so the list sees them.
                        stick.Imports.Add(import);

                        // The int cast truncates toward zero, so 12.345 gives count1 12 and count2
                        // 0.345. A quantity beyond int range throws OverflowException, which is
                        // not caught here.
                        decimal count1 = (int)import.Count;
                        decimal count2 = import.Count - count1;

                        // A quantity is split only when it is at least 10 and the text
                        // Fiscals.Count returns for its fraction is longer than four characters.
                        // For example, 12.345 can split into Count1 12 and Count2 0.345, adding 2
                        // to Capacity. A value of 9.345, or any negative value, stays on one line
                        // with Count2 0.
                        if (import.Count >= 10M &&
                            Albeno.Pos.Devices.Fiscals.Count(count2).Length > 4)
                        {
                            stick.Imports.Capacity += 2;

                            import.Count1 = count1;
                            import.Count2 = import.Count - count1;
                        }
                        else
                        {
                            stick.Imports.Capacity++;

                            import.Count1 = import.Count;
                            import.Count2 = 0M;
                        }
                        // The key is added after the duplicate check so that the next row with the
                        // same key is caught. The list exists only for this check.
                        buffers.Add(rec, import.Record);
                    }
                    buffers.Clear();
                    return stick;
                }
                catch (InvalidCastException)
                {
                    // Only cast failures become [247]; FormatException from Parse and the messages
                    // thrown above propagate as they are.
                    throw new Exception(Strings.List[247]);
                }
            }
            else
            {
                throw new Exception(Strings.List[164]);
            }
        }

        /// <summary>
        /// Posts a ReflectCollection in three steps on the caller's command. The header procedure
        /// returns ids into Ptr1 and Ptr2, the item procedure runs once per Reflect, and the final
        /// procedure closes the document. The order is required because the item and final calls
        /// send the ids the header step may just have set.
        /// </summary>
        public void Reflect(SqlCommand command, ReflectCollection reflects,
                            long unit, int user)
        {
            command.Parameters.Clear();
            command.CommandText = "sp_InsertPorudzbinaOtpremnicaDokumentMP";
            command.Parameters.Add("@SIfra_preduzeca",
                                    SqlDbType.Int).Value = unit;
            command.Parameters.Add("@Kor_Id",
                                    SqlDbType.Int).Value = user;
            command.Parameters.Add("@Fk_DokumentPorudzbenice",
                                    SqlDbType.BigInt).Value = reflects.Target;
            // @ImaKorekciju is true only when Ptr1 is exactly 0, and @ImaOtpremnicu only when Ptr2
            // is 0; with the collection's default of -1, both go as false.
            command.Parameters.Add("@ImaKorekciju",
                                    SqlDbType.Bit).Value = reflects.Ptr1 == 0;
            command.Parameters.Add("@ImaOtpremnicu",
                                    SqlDbType.Bit).Value = reflects.Ptr2 == 0;

            // The header result is read through an adapter on the caller's command; a connection
            // that is already open stays open. No table or no row raises an Exception with the
            // default message.
            SqlDataAdapter da = new SqlDataAdapter(command);
            DataSet ds = new DataSet();
            da.Fill(ds);

            if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                throw new Exception();
            }
            DataRow row = ds.Tables[0].Rows[0];

            // A null cell leaves the id unchanged; a non-null cell must be a boxed long or the
            // cast throws.
            if (!row.IsNull(0))
            {
                reflects.Ptr1 = (long)row[0];
            }
            if (!row.IsNull(1))
            {
                reflects.Ptr2 = (long)row[1];
            }

            command.Parameters.Clear();
            command.CommandText = "sp_InsertPorudzbinaOtpremnicaDokumentMP_Stavka";
            command.Parameters.Add("@SIfra_preduzeca",
                                    SqlDbType.Int).Value = unit;
            command.Parameters.Add("@Kor_Id",
                                    SqlDbType.Int).Value = user;
            command.Parameters.Add("@Fk_DokumentPorudzbenice",
                                    SqlDbType.BigInt).Value = reflects.Target;
            // Only positive ids are sent; 0 and -1 become null.
            command.Parameters.Add("@Fk_Otpremnica",
                                    SqlDbType.BigInt).Value = reflects.Ptr1 > 0 ? (object)
                                                              reflects.Ptr1 : DBNull.Value;
            command.Parameters.Add("@Fk_Korekcija",
                                    SqlDbType.BigInt).Value = reflects.Ptr2 > 0 ? (object)
                                                              reflects.Ptr2 : DBNull.Value;
            // These four parameters are added once without values, and the loop only replaces
            // their values. An empty collection runs no item call but still runs the final
            // procedure.
            command.Parameters.Add("@KolicinaPoruceno",
                                    SqlDbType.Decimal);
            command.Parameters.Add("@KolicinaIsporuceno",
                                    SqlDbType.Decimal);
            command.Parameters.Add("@Fk_Artikal",
                                    SqlDbType.Int);
            command.Parameters.Add("@Fk_Ean",
                                    SqlDbType.Int);
            foreach (Reflect item in reflects)
            {
                command.Parameters["@KolicinaPoruceno"].Value = item.Count1;
                command.Parameters["@KolicinaIsporuceno"].Value = item.Count2;
                // Ptr goes to @Fk_Artikal and EanPtr to @Fk_Ean; Count1 and Count2 above go to the
                // ordered and delivered quantities.
                command.Parameters["@Fk_Artikal"].Value = item.Ptr;
                command.Parameters["@Fk_Ean"].Value = item.EanPtr;

                command.ExecuteNonQuery();
            }
            command.Parameters.Clear();
            command.CommandText = "sp_InsertPorudzbinaOtpremnicaDokumentMP_Final";
            command.Parameters.Add("@SIfra_preduzeca",
                                    SqlDbType.Int).Value = unit;
            command.Parameters.Add("@Kor_Id",
                                    SqlDbType.Int).Value = user;
            command.Parameters.Add("@Fk_DokumentPorudzbenice",
                                    SqlDbType.BigInt).Value = reflects.Target;
            command.Parameters.Add("@Fk_Otpremnica",
                                    SqlDbType.BigInt).Value = reflects.Ptr1 > 0 ? (object)
                                                              reflects.Ptr1 : DBNull.Value;
            command.Parameters.Add("@Fk_Korekcija",
                                    SqlDbType.BigInt).Value = reflects.Ptr2 > 0 ? (object)
                                                              reflects.Ptr2 : DBNull.Value;
            command.ExecuteNonQuery();
        }

        public void Release(long unit, int user, int lang, long ptr, int point)
        {

            SqlConnection cn = new SqlConnection(Point);
            SqlCommand cm = new SqlCommand("sp_RazRezervisiPorudzbenicu", cn);
            cm.CommandType = CommandType.StoredProcedure;
            cm.CommandTimeout = 60;

            cm.Parameters.Add("@SIfra_Preduzeca",
                                SqlDbType.Int).Value = unit;
            cm.Parameters.Add("@Fk_DOkument",
                                SqlDbType.BigInt).Value = ptr;
            cm.Parameters.Add("@Jezik_Id",
                                SqlDbType.Int).Value = lang;
            cm.Parameters.Add("@Kor_Id",
                                SqlDbType.Int).Value = user;
            cm.Parameters.Add("@DaliKasa",
                                SqlDbType.Bit).Value = true;
            cm.Parameters.Add("@BrojKase",
                                SqlDbType.Int).Value = point;

            SqlDataAdapter da = new SqlDataAdapter(cm);
            DataSet ds = new DataSet();
            da.Fill(ds);
        }

        /// <summary>
        /// Runs sp_KposPosInsertOtpremnica_Porudzbina for document target and sector on the
        /// caller's command; it has the same preconditions as Bonus.
        /// </summary>
        public void Target(SqlCommand command, long unit, long target, long sector)
        {
            command.Parameters.Clear();
            command.CommandText = "sp_kposPosInsertOtpremnica_Porudzbina";
            command.Parameters.Add("@sifra_preduzeca",
                                    SqlDbType.Int).Value = unit;
            command.Parameters.Add("@fk_dokument",
                                    SqlDbType.BigInt).Value = target;
            command.Parameters.Add("@fk_oj_mp",
                                    SqlDbType.Int).Value = sector;

            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Silently skips null items, and its indexer returns null instead of throwing for an
    /// out-of-range index.
    /// </summary>
    class ImportCollection : CollectionBase
    {
        /// <summary>
        /// This field hides CollectionBase.Capacity. Host.Import adds 1 per item row, or 2 when the
        /// quantity is split, so it counts lines, not list storage. Clear does not reset it.
        /// </summary>
        public int Capacity;

        public void Add(Import import)
        {
            if (import != null)
            {
                List.Add(import);
            }
        }

        public Import this[int import]
        {
            get
            {
                if (import > -1 && import < List.Count)
                {
                    return (Import)List[import];
                }
                return null;
            }
        }
    }
    /// <summary>
    /// One item row from Host.Import. Each instance creates its own Record from
    /// ReceiptObjectsFactory, and Host.Import fills Record, Count1 and Count2.
    /// </summary>
    class Import
    {
        public decimal Count;
        public decimal Count1;
        public decimal Count2;
        public long Ptr;

        public ReceiptRecord Record = ReceiptObjectsFactory.Instance.CreateRecord();

        public Import(long ptr, decimal count)
        {
            Count = count;
            Ptr = ptr;
        }
    }

    class SelectCollection : CollectionBase
    {
        public void Add(Select item)
        {
            if (item != null)
            {
                List.Add(item);
            }
        }

        public Select this[int index]
        {
            get
            {
                if (index > -1 && index < List.Count)
                {
                    return (Select)List[index];
                }
                return null;
            }
        }
    }
    class Select
    {
        public string Name;
        public long Ptr;

        public Select(long ptr, string name)
        {
            Name = name;
            Ptr = ptr;
        }
    }

    /// <summary>
    /// Ptr1 and Ptr2 start at -1 and are overwritten by Host.Reflect from the header result. Values
    /// of 0 or below are sent as null.
    /// </summary>
    class ReflectCollection : CollectionBase
    {
        public long Target;
        public long Ptr1 = -1;
        public long Ptr2 = -1;

        public void Add(Reflect item)
        {
            if (item != null)
            {
                List.Add(item);
            }
        }

        public Reflect this[int index]
        {
            get
            {
                if (index > -1 && index < List.Count)
                {
                    return (Reflect)List[index];
                }
                return null;
            }
        }
    }
    /// <summary>
    /// The constructor takes its arguments in the order article, ean, ordered quantity, delivered
    /// quantity.
    /// </summary>
    class Reflect
    {
        public decimal Count1;
        public decimal Count2;
        public int EanPtr;
        public int Ptr;

        public Reflect(int ptr, int eanptr, decimal count1, decimal count2)
        {
            Count1 = count1;
            Count2 = count2;
            EanPtr = eanptr;
            Ptr = ptr;
        }
    }

    /// <summary>
    /// The result of Host.Import. Target stays null and Stamp stays DateTime.MinValue until the
    /// import fills them.
    /// </summary>
    class Stick
    {
        public Target Target = null;
        public ImportCollection Imports = new ImportCollection();
        public DateTime Stamp = DateTime.MinValue;
        public int Model;
        public bool Partner;

        /// <summary>
        /// True only for Model 1; Host.Import copies it into each record's CountKpos2Locked.
        /// </summary>
        public bool Model2
        {
            get
            {
                return Model == 1;
            }
        }
    }
    /// <summary>
    /// The header of an imported document; Host.Import stores Name trimmed and upper-cased.
    /// </summary>
    class Target
    {
        public DateTime Date;
        public int Id;
        public string Name;
        public int Number;
        public long Ptr;

        public Target(long ptr, int id, string name, int number, DateTime date)
        {
            Date = date;
            Id = id;
            Name = name;
            Number = number;
            Ptr = ptr;
        }
    }
}
