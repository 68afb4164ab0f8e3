/*
 * Defines data holders for a ticket, a unit's settings and a user with groups, rights, a session
 * and EFT settings, plus Wpos, which exchanges basket documents with a database through stored
 * procedures. Wpos builds its connection string once from a server name. It then either loads a
 * document header and lines into a BasketWpos or closes a document by pointer with optional
 * receipt and fiscal data. Both Basket overloads return null on success and an Errors carrying the
 * exception message on failure.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using Albeno.Pos.Hosts;

namespace Albeno.Pos
{
	internal class Ticket
	{
		public DateTime Date;
		public Int32 Ptr;
		public Int32 Sector;
		public Int16 Shift;
		public Guid Session;
		public DateTime Time;
		public Int32 User;
	}

    /// <summary>
    /// Mutable unit settings. The item name prefix defaults to an asterisk and a space, and the
    /// discount-block flag defaults to false.
    /// </summary>
    internal class Unit
    {
        private int lang;
        public int Lang
        {
            get
            {
                return this.lang;
            }
            set
            {
                this.lang = value;
            }
        }

        private string name;
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        private long ptr;
        public long Ptr
        {
            get
            {
                return this.ptr;
            }
            set
            {
                this.ptr = value;
            }
        }

        private int year;
        public int Year
        {
            get
            {
                return this.year;
            }
            set
            {
                this.year = value;
            }
        }

        private string additionalTradeItemNamePrefix = "* ";
        public string AdditionalTradeItemNamePrefix
        {
            get { return additionalTradeItemNamePrefix; }
            set { additionalTradeItemNamePrefix = value; }
        }

        private bool useDiscountBlockType = false;
        public bool UseDiscountBlockType
        {
            get { return useDiscountBlockType; }
            set { useDiscountBlockType = value; }
        }

        private string currencyDisplayShortName;
        public string CurrencyDisplayShortName
        {
            get { return currencyDisplayShortName; }
            set { currencyDisplayShortName = value; }
        }
    }

	internal class User
	{
        /// <summary>
        /// Flags is a plain int, so callers apply these values themselves; nothing here enforces
        /// them.
        /// </summary>
        public const Int32 FlagReset = 0;

        public const Int32 FlagGratisRequested = 1;

		public Int32 Flags
		{
			get
			{
				return this.flags;
			}
			set
			{
				this.flags = value;
			}
		}

		public GroupCollection Groups
		{
			get
			{
				return this.groups;
			}
			set
			{
				this.groups = value;
			}
		}

		public string Name
		{
			get
			{
                // Trims on every read, so reading before Name is set throws, because the field
                // starts null.
                return this.name.Trim();
			}
			set
			{
				this.name = value;
			}
		}

		public Point Point
		{
			get
			{
				return this.point;
			}
			set
			{
				this.point = value;
			}
		}

		public Int32 Ptr
		{
			get
			{
				return this.ptr;
			}
			set
			{
				this.ptr = value;
			}
		}
        
        public string PuOperatorCode { get; set; }

        /// <summary>
        /// Rights, Session, EftConfiguration, Groups and Point start as new instances, while
        /// EftCashier, Name, Id and PuOperatorCode start null.
        /// </summary>
        System.Collections.SortedList rights = new System.Collections.SortedList();
		public System.Collections.SortedList Rights
		{
			get
			{
				return this.rights;
			}
			set
			{
				this.rights = value;
			}
		}

		Session session = new Session();
		public Session Session
		{
			get
			{
				return this.session;
			}
			set
			{
				this.session = value;
			}
		}

		EftCashier eftCashier;
		public EftCashier EftCashier
		{
			get
			{
				return this.eftCashier;
			}
			set
			{
				this.eftCashier = value;
			}
		}

        EftConfiguration eftConfiguration = new EftConfiguration();
        public EftConfiguration EftConfiguration
        {
            get
            {
                return this.eftConfiguration;
            }
            set
            {
                this.eftConfiguration = value;
            }
        }

        public string Id { get; set; }

		// private data members
		private Int32 flags;
		private string name;
		private Int32 ptr;
        private GroupCollection groups = new GroupCollection();
		private Point point = new Point();
	}

	internal class Wpos
	{
		/// <summary>
		/// Holds a full connection string, not a point name; it is built in the constructor and
		/// read back through Point.
		/// </summary>
		private string _Point;

		public Boolean AllowCoupons { get; set; }

		public Int32 Sector;

		/// <summary>
		/// Closes the document with pointer basket.Ptr through sp_wposKrajDokumentMpUVp. The filled
		/// DataSet is not read, so only success or failure is reported.
		/// </summary>
		public Errors Basket(BasketWpos basket)
		{
			try
			{
				SqlConnection connection = new SqlConnection(_Point);
				SqlCommand command = new SqlCommand("sp_wposKrajDokumentMpUVp", connection);

				command.CommandType = CommandType.StoredProcedure;
				command.CommandTimeout = 60;
				command.Parameters.Add("@fk_Dokument", SqlDbType.Int).Value = basket.Ptr;

                // The link and kor_id parameters are added only when a link object exists and
                // GetLink is not empty; otherwise neither is sent.
                if (basket.Document2ReceiptLink != null && 
                    basket.Document2ReceiptLink.GetLink.Length > 0)
                {
                    command.Parameters.Add("@DokumentPodatakRacun", SqlDbType.NVarChar, 50).Value = basket.Document2ReceiptLink.GetLink;
                    command.Parameters.Add("@kor_id", SqlDbType.Int).Value = basket.Document2ReceiptLink.KorId;
                }

                // Checked separately from the link text: the fiscal parameters are added only when
                // FiskalniRedniBroj is above zero, so 0 sends neither.
                if (basket.Document2ReceiptLink != null && 
                    basket.Document2ReceiptLink.FiskalniRedniBroj > 0)
                {
                    command.Parameters.Add("@FiskalniBrojRacuna", SqlDbType.NVarChar, 100).Value = basket.Document2ReceiptLink.FiskalniBrojRacuna;
                    command.Parameters.Add("@FiskalniRedniBroj", SqlDbType.Int).Value = basket.Document2ReceiptLink.FiskalniRedniBroj;
                }

				SqlDataAdapter adapter = new SqlDataAdapter(command);

				DataSet dataset = new DataSet();
				adapter.Fill(dataset);

				return null;
			}
			catch (Exception e)
			{
				return new Errors(e.Message);
			}
		}

		/// <summary>
		/// Loads a document by unit, sector and document number, plus DocumentId when one is set.
		/// The first two result tables then replace the basket's header and items.
		/// </summary>
		public Errors Basket(BasketWpos basket, Int32 unit, Int32 sector)
		{
			Errors errors = new Errors(149);
			try
			{
				SqlConnection connection = new SqlConnection(_Point);
				SqlCommand command = new SqlCommand("sp_wposGetDokumentMpUVp", connection);

				command.CommandType = CommandType.StoredProcedure;
				command.CommandTimeout = 300;

				command.Parameters.Add("@sifra_preduzeca", SqlDbType.Int).Value = unit;
				command.Parameters.Add("@sifraOrgJed", SqlDbType.Int).Value = sector;

                command.Parameters.Add("@brojDokumenta", SqlDbType.BigInt).Value = basket.Number;
                
                if (!string.IsNullOrEmpty(basket.DocumentId))
                {
                    // NVarChar is given without a size, so the parameter length is inferred from
                    // the value.
                    command.Parameters.Add("@Sifra_Alfa", SqlDbType.NVarChar).Value = basket.DocumentId;
                }
               
                SqlDataAdapter adapter = new SqlDataAdapter(command);

				DataSet dataset = new DataSet();
				adapter.Fill(dataset);

				// Items are cleared only after Fill succeeds, so a failed query keeps the old
				// items. A parse error below leaves the basket partly filled.
				basket.Items.Clear();

				// Header fields are read by position from row 0 of table 0. The column order must
				// be total, date, partner pointer, partner, card pointer, card id, card name,
				// document pointer, then buffer. An empty table 0 throws and is returned as
				// Errors.
				basket.Total = Devices.Fiscals.CountSafe(Decimal.Parse(dataset.Tables[0].Rows[0][0].ToString()));
				// This is a direct cast, so a DBNull date throws InvalidCastException, which ends
				// up in the returned Errors.
				basket.Date = (System.DateTime)dataset.Tables[0].Rows[0][1];
				basket.PartnerPtr = Int32.Parse(dataset.Tables[0].Rows[0][2].ToString());
				basket.Partner = dataset.Tables[0].Rows[0][3].ToString().Trim();
				basket.CardPtr = Int32.Parse(dataset.Tables[0].Rows[0][4].ToString());
				basket.CardId = dataset.Tables[0].Rows[0][5].ToString().Trim();
				basket.Card = dataset.Tables[0].Rows[0][6].ToString().Trim();
				basket.Ptr = Int64.Parse(dataset.Tables[0].Rows[0][7].ToString());
                basket.Buffer = dataset.Tables[0].Rows[0][8].ToString().Trim();

				foreach (DataRow row in dataset.Tables[1].Rows)
				{
					// Each row of table 1 is one line. Column 0 is the first int and column 1 is
					// the count. Columns 2 to 4 are rounded to two decimals, so 10.456 becomes
					// 10.46. Columns 5 and 6 are ints, and columns 7 and 8 are the two tag
					// inserts.
					Decimal count = Devices.Fiscals.CountSafe(Decimal.Parse(row[1].ToString()));

					BasketWpos.Item item = new BasketWpos.Item(Int32.Parse(row[0].ToString()),
						count,
						decimal.Round(Decimal.Parse(row[2].ToString()), 2),
						decimal.Round(Decimal.Parse(row[3].ToString()), 2),
						decimal.Round(Decimal.Parse(row[4].ToString()), 2),
						Int32.Parse(row[5].ToString()),
						Int32.Parse(row[6].ToString()));

					item.TagInsert1 = decimal.Parse(row[7].ToString());
					item.TagInsert2 = decimal.Parse(row[8].ToString());
					
					basket.Items.Add(item);
				}
			}
			catch (Exception exception)
			{
				errors = new Errors(exception.Message);
				return errors;
			}
			return null;
		}

		public string Point
		{
			get
			{
				return this._Point;
			}
		}

		/// <summary>
		/// Wraps the server name into a full connection string with a fixed catalog and login; no
		/// connection is opened here.
		/// </summary>
		public Wpos(string point)
		{
			this._Point = "data source=" + point + ";initial catalog=hubie;user id=posnet;password=YOUR_PASSWORD";
		}
	}
}
