/*
 * Drives a fiscal printer through files: each request is written as a numbered .inp file in a
 * folder under the application startup path, and the reply is polled from Response.txt in that
 * folder, with error text read from FLink.err. Single commands follow Writer(id, buffer), Wait,
 * Reader and a check of the status in field 4 of the reply. Multi-line jobs (display, finish,
 * receipt) use the FlinkCollection overloads, which count Ok, Er and Sd results per line and call
 * WaitSD while any line reports Sd. Receipt items and payments are only queued in _Receipt by
 * OpenFiscalReceipt, RegisterReceiptItem and RegisterPayment, and are sent together by
 * CloseFiscalReceipt. _Tag and _Write are shared by every request so each reply can be matched to
 * the request it answers.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using static Albeno.Pos.Devices.Serials;
using Albeno.Pos.Formats;


using Albeno.Pos.Configuration;

namespace Albeno.Pos.Devices
{
	internal class FpFLINKbhrs : FiscalBase, IFiscal
	{
        /// <summary>
        /// Only CalculateItemAmount and CalculateItemPrice use this; they delegate to it.
        /// </summary>
        private readonly IItemAmountCalculator amountCalculator = new AppliedPriceItemAmountCalculator();
        /// <summary>
        /// Created unsignaled and never set in this class, so each WaitOne(PAUSE, false) simply
        /// sleeps for PAUSE.
        /// </summary>
        private ManualResetEvent _Event = new ManualResetEvent(false);
        /// <summary>
        /// Six status characters copied by Status from the reply right after "Ok;"; Fiscalized and
        /// HasReceipt test bits in them.
        /// </summary>
        private byte[] _Flags = new byte[6];
        /// <summary>
        /// Lines queued for the current fiscal receipt; emptied by OpenFiscalReceipt and sent in
        /// one file by CloseFiscalReceipt.
        /// </summary>
        private FlinkCollection _Receipt = new FlinkCollection();
        /// <summary>
        /// Comma-separated fields of the last single-line reply, filled by Reader() and read by the
        /// command that sent the request.
        /// </summary>
        private string[] _Parser;
        private int _Tag = 0; // F-Link header ID
        /// <summary>
        /// Sequence number for request file names, formatted to eight digits, so successive
        /// requests never reuse a name.
        /// </summary>
        private int _Write = 0; // F-Link file ID
        private User _User  = new User(1, String.Empty, "0000");
        private bool useDiscount = false;
		FiscalItemDiscountDisplay fiscalItemDiscountDisplay = FiscalItemDiscountDisplay.Default;

        private IList<string> additionalInfoNonFiscalTextList = new List<string>();

        /// <summary>
        /// Ends with a backslash, so file names are appended directly.
        /// </summary>
        private static string ROOT = Application.StartupPath + "\\F-Link\\";
        private static string ERROR = ROOT + "FLink.err";
        private static string RESPONSE = ROOT + "Response.txt";
        /// <summary>
        /// Seconds Wait polls before asking LoopEvent; receipt closing and Finish wait twice as
        /// long.
        /// </summary>
        private static double WAIT = 30;
        /// <summary>
        /// Ten-millisecond poll interval shared by all waiting and retry loops.
        /// </summary>
        private static TimeSpan PAUSE = new TimeSpan(0, 0, 0, 0, 10);

		/// <summary>
		/// The result argument is not filled; this only sends the same Z report request as
		/// PrintZReport.
		/// </summary>
		public Errors PrintZReportLogged(Albeno.Pos.UI.Forms.ReportZResultFiscal result)
		{

			return PrintZReport();
		}

		public Errors RemainingZReport(Albeno.Pos.UI.Forms.ReportZResultFiscal result)
		{
			return null;
		}
#region F-Link
		/// <summary>
		/// One request line: Id and Buffer are written; Tag and Parser are filled when the file is
		/// written and when its reply line is read.
		/// </summary>
		private class Flink
		{
			public string Buffer;
			public string Id;
			public string[] Parser;
			public int Tag;
			public Flink(string id, string buffer)
			{
				Buffer = buffer;
				Id = id;
			}
		}
		/// <summary>
		/// Ok, Error and Sd are reset and then counted by Reader(FlinkCollection), one per reply
		/// line whose status starts with "Ok;", "Er;" or "Sd;".
		/// </summary>
		private class FlinkCollection : CollectionBase
		{
			public int Error = 0;
			public int Ok = 0;
			public int Sd = 0;
			public void Add(Flink item){ if(item != null) List.Add(item); }
			public Flink this[int index]
			{
				get
				{
					// Returns null instead of throwing for an index outside the list.
					return index > -1 && index < List.Count?(Flink)List[index]:null;
				}
			}
		}
		/// <summary>
		/// Removes any earlier reply and error file before a new request is written, so Wait cannot
		/// pick up a stale Response.txt.
		/// </summary>
		private void Clear()
		{
			if(!Directory.Exists(ROOT)) Directory.CreateDirectory(ROOT); 
			Clear(ERROR);
			Clear(RESPONSE);
		}
		private void Clear(string path)
		{
			try
			{
				if(File.Exists(path)) File.Delete(path);
			}
			catch{}
		}
		/// <summary>
		/// Deletes .inp files in the Printed subfolder whose last access is older than period;
		/// errors on a single file or the folder are ignored.
		/// </summary>
		private void Clear(TimeSpan period)
		{
			string printed = ROOT+"\\Printed\\"; if(Directory.Exists(printed))
			{
				try
				{
					string[] files = Directory.GetFiles(printed, "*.inp");
					if(files.Length > 0)
					{
						DateTime now = DateTime.Now;
						foreach(string file in files)
						{
							try
							{
								if(now-File.GetLastAccessTime(file) > period)
								{
									// Attributes are reset first so read-only files can also be
									// deleted.
									File.SetAttributes(file, FileAttributes.Normal); File.Delete(file);
								}
							}
							catch{}
						}
					}
				}
				catch{}
			}
		}
		/// <summary>
		/// Returns an Errors built from the last non-empty line of the error file, or code 334 when
		/// the file is missing, empty or unreadable.
		/// </summary>
		private Errors Error()
		{
			StreamReader reader = null; string buffer = string.Empty;
			try
			{
				if(File.Exists(ERROR))
				{
					while(true)
					{
						try
						{
							reader = new StreamReader(ERROR, Encoding.ASCII);
							while(reader.Peek () >= 0)
							{
								// Each non-empty line overwrites buffer, so only the last one is
								// kept.
								string line = reader.ReadLine(); if(line.Length > 0) buffer = line;
							}
							if(buffer.Length > 0)
							{
								reader.Close(); return new Errors(buffer);
							}
							break;
						}
						catch(IOException)
						{
							// An IOException (for example while the file is still being written)
							// leads to a 10 ms pause and a fresh attempt, with no retry limit.
							reader = null; _Event.WaitOne(PAUSE, false);
						}
					}
				}
			}
			catch{}
			if(reader != null) reader.Close(); return new Errors(334);
		}
		/// <summary>
		/// Turns reply text into characters: printable codes 32–126 pass through, codes 192–216 and
		/// 224–248 are shifted up by 0x350 (192 becomes 0x410), the listed codes map one by one,
		/// and anything else becomes '?'.
		/// </summary>
		private string Maps(string buffer)
		{
			string value = string.Empty;
			if(buffer != null && buffer.Length > 0)
			foreach(char c in buffer)
			{
				int i = (int)c;
				if(i >= 32 && i < 127)
					value += c;
				else
				if((i >= 192 && i < 217) || (i >= 224 && i < 249))
					value += (char)(i+0x350);
				else
				{
					switch(i)
					{
						case 220: value += (char)0x106; break;
						case 252: value += (char)0x107; break;
						case 218: value += (char)0x110; break;
						case 250: value += (char)0x111; break;
						case 221: value += (char)0x10C; break;
						case 253: value += (char)0x10D; break;
						case 222: value += (char)0x160; break;
						case 254: value += (char)0x161; break;
						case 219: value += (char)0x17D; break;
						case 251: value += (char)0x17E; break;
						case 128: value += (char)0x402; break;
						case 163: value += (char)0x408; break;
						case 138: value += (char)0x409; break;
						case 140: value += (char)0x40A; break;
						case 142: value += (char)0x40B; break;
						case 143: value += (char)0x40F; break;
						case 144: value += (char)0x452; break;
						case 188: value += (char)0x458; break;
						case 154: value += (char)0x459; break;
						case 156: value += (char)0x45A; break;
						case 158: value += (char)0x45B; break;
						case 159: value += (char)0x45F; break;
						default:
							value += (char)0x3F; break;
					}
				}
			}
			return value;
		}
        /// <summary>
        /// Inverse of Maps(string) for outgoing text: 0x410 becomes 0x410 - 0x350 = 192, the listed
        /// characters map back to their single-byte codes, and anything else becomes '?'. A null
        /// buffer gives an empty string.
        /// </summary>
        private string Maps(string buffer, int length, bool point)
        {
            string value = string.Empty;

            if (buffer != null)
            {
                // With point set, every comma becomes a dot before mapping.
                if (point) buffer = buffer.Replace(",", ".");

                if (buffer.Length > 0)
                    foreach (char c in buffer)
                    {
                        int i = (int)c;

                        if (i >= 32 && i < 127)
                            value += c;
                        else
                            if ((i >= 0x410 && i < 0x429) || (i >= 0x430 && i < 0x449))
                                value += (char)(i - 0x350);
                            else
                            {
                                switch (i)
                                {
                                    case 0x0106:
                                        value += (char)0xDC;
                                        break;
                                    case 0x0107:
                                        value += (char)0xFC;
                                        break;
                                    case 0x0110:
                                        value += (char)0xDA;
                                        break;
                                    case 0x0111:
                                        value += (char)0xFA;
                                        break;
                                    case 0x010C:
                                        value += (char)0xDD;
                                        break;
                                    case 0x010D:
                                        value += (char)0xFD;
                                        break;
                                    case 0x0160:
                                        value += (char)0xDE;
                                        break;
                                    case 0x0161:
                                        value += (char)0xFE;
                                        break;
                                    case 0x017D:
                                        value += (char)0xDB;
                                        break;
                                    case 0x017E:
                                        value += (char)0xFB;
                                        break;
                                    case 0x0402:
                                        value += (char)0x80;
                                        break;
                                    case 0x0408:
                                        value += (char)0xA3;
                                        break;
                                    case 0x0409:
                                        value += (char)0x8A;
                                        break;
                                    case 0x040A:
                                        value += (char)0x8C;
                                        break;
                                    case 0x040B:
                                        value += (char)0x8E;
                                        break;
                                    case 0x040F:
                                        value += (char)0x8F;
                                        break;
                                    case 0x0452:
                                        value += (char)0x90;
                                        break;
                                    case 0x0458:
                                        value += (char)0xBC;
                                        break;
                                    case 0x0459:
                                        value += (char)0x9A;
                                        break;
                                    case 0x045A:
                                        value += (char)0x9C;
                                        break;
                                    case 0x045B:
                                        value += (char)0x9E;
                                        break;
                                    case 0x045F:
                                        value += (char)0x9F;
                                        break;
                                    default:
                                        value += (char)0x3F;
                                        break;
                                }
                            }
                    }
                // The limit applies to the mapped text; a length of 0 or less means no limit.
                if (length > 0 && value.Length > length) value = value.Substring(0, length);
            }
            return value;
        }
        /// <summary>
        /// Same mapping as Maps(buffer, length, point) except the first ten listed characters
        /// become the plain ASCII letters shown, and commas are kept. Used for display text.
        /// </summary>
        private string Maps2(string buffer, int length)
        {
            string value = string.Empty;
            if (buffer != null && buffer.Length > 0)
                foreach (char c in buffer)
                {
                    int i = (int)c;
                    if (i >= 32 && i < 127)
                        value += c;
                    else 
                        if ((i >= 0x410 && i < 0x429) || (i >= 0x430 && i < 0x449))
                            value += (char)(i - 0x350);
                        else
                        {
                            switch (i)
                            {
                                case 0x0106:
                                    value += 'C';
                                    break;
                                case 0x0107:
                                    value += 'c';
                                    break;
                                case 0x0110:
                                    value += 'D';
                                    break;
                                case 0x0111:
                                    value += 'd';
                                    break;
                                case 0x010C:
                                    value += 'C';
                                    break;
                                case 0x010D:
                                    value += 'c';
                                    break;
                                case 0x0160:
                                    value += 'S';
                                    break;
                                case 0x0161:
                                    value += 's';
                                    break;
                                case 0x017D:
                                    value += 'Z';
                                    break;
                                case 0x017E:
                                    value += 'z';
                                    break;
                                case 0x0402:
                                    value += (char)0x80;
                                    break;
                                case 0x0408:
                                    value += (char)0xA3;
                                    break;
                                case 0x0409:
                                    value += (char)0x8A;
                                    break;
                                case 0x040A:
                                    value += (char)0x8C;
                                    break;
                                case 0x040B:
                                    value += (char)0x8E;
                                    break;
                                case 0x040F:
                                    value += (char)0x8F;
                                    break;
                                case 0x0452:
                                    value += (char)0x90;
                                    break;
                                case 0x0458:
                                    value += (char)0xBC;
                                    break;
                                case 0x0459:
                                    value += (char)0x9A;
                                    break;
                                case 0x045A:
                                    value += (char)0x9C;
                                    break;
                                case 0x045B:
                                    value += (char)0x9E;
                                    break;
                                case 0x045F:
                                    value += (char)0x9F;
                                    break;
                                default:
                                    value += (char)0x3F;
                                    break;
                            }
                        }
                }
            if (length > 0 && value.Length > length) value = value.Substring(0, length);
            return value;
        }
        /// <summary>
        /// Reads the first reply line into _Parser and returns true only if it has at least five
        /// fields and field 1 equals the current _Tag; a missing line, short reply or other tag
        /// throws into the outer catch and gives false.
        /// </summary>
        private bool Reader()
        {
            StreamReader reader = null;
            try
            {
                while(true)
                {
                    try
                    {
                        reader = new StreamReader(RESPONSE, Encoding.ASCII);
                        string buffer = reader.ReadLine();
                        _Parser = buffer.Split(new char[]{','});
                        // Field 1 carries the tag echoed from the request, so a reply left over
                        // from an earlier request is rejected.
                        if(_Parser.Length < 5 || !_Parser[1].Equals(_Tag.ToString())) throw new Exception(); reader.Close(); return true;
                    }
                    catch(IOException) {reader = null; _Event.WaitOne(PAUSE, false);}
                }
            }
            catch{}
            if(reader != null) reader.Close(); return false;
        }
		/// <summary>
		/// Reads one reply line per queued request, in order, storing each line's fields in the
		/// matching Flink and counting its status. A reply with more lines than requests yields a
		/// null Flink, the access throws, and the result is false.
		/// </summary>
		private bool Reader(FlinkCollection flinks)
		{
			StreamReader reader = null; flinks.Ok = flinks.Error = flinks.Sd = 0; 
			try
			{
				while(true)
				{
					try
					{
						reader = new StreamReader(RESPONSE, Encoding.ASCII); int index = 0;
						while(reader.Peek () >= 0)
						{
							Flink flink = flinks[index]; string buffer = reader.ReadLine();
							flink.Parser = buffer.Split(new char[]{','});
							if(flink.Parser.Length < 5 || !flink.Parser[1].Equals(flink.Tag.ToString())) throw new Exception();
							if(flink.Parser[4].StartsWith("Ok;")) flinks.Ok++; else
							if(flink.Parser[4].StartsWith("Er;")) flinks.Error++; else
							if(flink.Parser[4].StartsWith("Sd;")) flinks.Sd++; index++;
						}
						reader.Close(); return true;
					}
					catch(IOException) {reader = null; _Event.WaitOne(PAUSE, false);}
				}
			}
			catch{}
			if(reader != null) reader.Close(); return false;
		}
		/// <summary>
		/// Polls every 10 ms for the reply file for the given seconds; on timeout it raises
		/// LoopEvent and keeps waiting only if a handler set Cancel to false. Returns false once
		/// the wait is left cancelled.
		/// </summary>
		private bool Wait(double seconds)
		{
			CancelEventArgs e;
			do
			{
                DateTime time = DateTime.Now;
				while((DateTime.Now-time).TotalSeconds < seconds)
				{
					_Event.WaitOne(PAUSE, false);
					if(File.Exists(RESPONSE)) return true;
				}
				// Cancel starts true, so with no handler the wait ends after one period.
				e = new CancelEventArgs(true); OnLoopEvent(e);
			}
			while(!e.Cancel);
			return false;
		}
		/// <summary>
		/// Used after some lines reported Sd: it repeatedly deletes the reply file, pauses, and
		/// rereads any new reply until no line reports Sd. It then returns null if every line is
		/// Ok, the error file's text if any is Er, and 31 otherwise; 27 if a reply cannot be read.
		/// </summary>
		private Errors WaitSD(FlinkCollection flinks)
		{
			while(true)
			{
				if(File.Exists(RESPONSE)) File.Delete(RESPONSE); _Event.WaitOne(PAUSE, false);
				if(File.Exists(RESPONSE))
				{
					if(!Reader(flinks)) return new Errors(27);
					if(flinks.Sd == 0) break;
				}
			}
			if(flinks.Ok == flinks.Count) return null;
			if(flinks.Error > 0) return Error(); return new Errors(31);
		}
		/// <summary>
		/// Writes one request line. With _Tag at 5, Writer("V", "j") writes "V,6,______,_,__;j" to
		/// Request-&lt;next _Write&gt;.inp. On failure the partial file is deleted and false is
		/// returned.
		/// </summary>
		private bool Writer(string id, string buffer)
		{
			StreamWriter writer = null; string path = null;
			try
			{
				// _Write wraps from 99999999 back to 1 and _Tag from 99 back to 1, so both stay
				// within their formatted widths.
				if(++_Write > 99999999) _Write = 1; Clear(); writer = new StreamWriter(path = ROOT+"Request-"+_Write.ToString("00000000")+".inp", false, Encoding.ASCII);
				if(++_Tag > 99) _Tag = 1; writer.WriteLine(id+","+_Tag.ToString()+",______,_,__;"+buffer); writer.Flush(); writer.Close();
				return true;
			}
			catch{}
			if(writer != null) writer.Close(); if(path != null) Clear(path); 
			return false;
		}
		/// <summary>
		/// All lines in one file share a single tag, and each Flink records it so
		/// Reader(FlinkCollection) can check its reply line.
		/// </summary>
		private bool Writer(FlinkCollection flinks)
		{
			StreamWriter writer = null; string path = null;
			try
			{
				if(++_Write > 99999999) _Write = 1; if(++_Tag > 99) _Tag = 1; Clear(); 
				writer = new StreamWriter(path = ROOT+"Request-"+_Write.ToString("00000000")+".inp", false, Encoding.ASCII);
				for(int i=0; i<flinks.Count; i++)
				{
					Flink flink = flinks[i]; writer.WriteLine(flink.Id+","+_Tag.ToString()+",______,_,__;"+flink.Buffer); writer.Flush(); flink.Tag = _Tag;
				}
				writer.Close(); return true;
			}
			catch{}
			if(writer != null) writer.Close(); if(path != null) Clear(path); return false;
		}
#endregion

		public string ReceiptNoLabeler()
		{
			return string.Empty;
		}
        
        public Errors Cancel()
		{
			return new Errors(222);
		}
		public Errors Detects(Albeno.Pos.Devices.Detects detects)
		{
			return null;
		}
		/// <summary>
		/// Sends "F" plus the amount, then reads fields 5–7 of an Ok reply as hundredths: "12500"
		/// becomes 125.00. A parse failure falls through to the status checks and ends in 31.
		/// </summary>
		public Errors Deposit(Albeno.Pos.Devices.Deposit deposit, decimal amount)
		{
			if(Writer("V", "F"+amount.ToString(Digits.Neutral)))
			{
				if(Wait(WAIT))
				{
					if(Reader())
					{
						if(_Parser[4].StartsWith("Ok;"))
						{
							try
							{
								deposit.Status = decimal.Parse(_Parser[5], Digits.Neutral)/100;
								deposit.In = decimal.Parse(_Parser[6], Digits.Neutral)/100;
								deposit.Out = decimal.Parse(_Parser[7], Digits.Neutral)/100; return null;
							}
							catch{}
						}
						if(_Parser[4].StartsWith("Er;")) return Error(); return new Errors(31);
					}
					return new Errors(27);
				}
				return new Errors(333);
			}
			return new Errors(25);
		}
		/// <summary>
		/// Sends two lines in one file: "!" and then "d" with the text mapped by Maps2 and cut to
		/// 40 characters.
		/// </summary>
		public Errors Display(string buffer)
		{
			FlinkCollection flinks = new FlinkCollection();
			flinks.Add(new Flink("V", "!"));
			flinks.Add(new Flink("V", "d"+Maps2(buffer, 40)));
			if(Writer(flinks))
			{
				if(Wait(WAIT))
				{
					if(Reader(flinks))
					{
						if(flinks.Ok == flinks.Count) return null;
						if(flinks.Sd > 0) {Errors error = WaitSD(flinks); return error;}
						if(flinks.Error > 0) return Error(); return new Errors(31);
					}
					return new Errors(27);
				}
				return new Errors(333);
			}
			return new Errors(25);
		}
		public Errors CutPaper()
		{
			return null;
		}
        public Errors CloseNonFiscalReceipt()
        {
            return null;
        }

        public Errors PrintNonFiscalText(string buffer)
        {
            return null;
        }

        public Errors OpenNonFiscalReceipt(ReceiptsStatistics opens)
        {
            return null;
        }

        public Errors PrintNonFiscalReceipt(ReceiptsStatistics opens, StringCollection buffer)
        {
            return null;
        }

		/// <summary>
		/// Same single-request pattern as the other commands: 25 if the request cannot be written,
		/// 333 if Wait gives up, 27 if the reply is unreadable or has another tag, null on Ok, the
		/// error file's text on Er, and 31 for any other status.
		/// </summary>
		public Errors Drawer()
		{
			if(Writer("V", "j"))
			{
				if(Wait(WAIT))
				{
					if(Reader())
					{
						if(_Parser[4].StartsWith("Ok;")) return null;
						if(_Parser[4].StartsWith("Er;")) return Error(); return new Errors(31);
					}
					return new Errors(27);
				}
				return new Errors(333);
			}
			return new Errors(25);
		}
		public Errors Duplicate()
		{
			return null;
		}
		/// <summary>
		/// Each element's ToString() becomes one "O" line; all are sent in one file with a
		/// 60-second first wait.
		/// </summary>
		public Errors Finish(ArrayList finish)
		{
			FlinkCollection flinks = new FlinkCollection();
			for(int i=0; i<finish.Count; i++) flinks.Add(new Flink("O", finish[i].ToString()));
			if(Writer(flinks))
			{
				if(Wait((double)2*WAIT))
				{
					if(Reader(flinks))
					{
						if(flinks.Ok == flinks.Count) return null;
						if(flinks.Sd > 0) {Errors error = WaitSD(flinks); return error;}
						if(flinks.Error > 0) return Error(); return new Errors(31);
					}
					return new Errors(27);
				}
				return new Errors(333);
			}
			return new Errors(25);
		}
		/// <summary>
		/// Sends "+" with the header number followed by up to 36 mapped characters; a null buffer
		/// sends the number alone.
		/// </summary>
		public Errors Header(uint header, string buffer)
		{
			if(Writer("V", "+"+header.ToString()+(buffer == null?string.Empty:Maps(buffer, 36, false))))
			{
				if(Wait(WAIT))
				{
					if(Reader())
					{
						if(_Parser[4].StartsWith("Ok;")) return null;
						if(_Parser[4].StartsWith("Er;")) return Error(); return new Errors(31);
					}
					return new Errors(27);
				}
				return new Errors(333);
			}
			return new Errors(25);
		}
		/// <summary>
		/// Only queues an empty "T" line; nothing is sent until CloseFiscalReceipt.
		/// </summary>
		public Errors RegisterCashPaymentTotal()
		{
			_Receipt.Add(new Flink("T", string.Empty));
			return null;
		}
		public Errors DeleteReceiptItem(bool last)
		{
			return null;
		}
		/// <summary>
		/// Appends a closing "T" line, sends the whole queued receipt and waits up to 60 seconds.
		/// Returns null only if every line is Ok; if any line reports Sd it runs the recovery
		/// below. Every other outcome returns 348.
		/// </summary>
		public Errors CloseFiscalReceipt(ReceiptsStatistics opens)
		{
			_Receipt.Add(new Flink("T", string.Empty));
			if(Writer(_Receipt))
			{
				// Kept because the recovery requests below advance _Write, and this request file
				// must still be deleted afterwards.
				int write = _Write;
				if(Wait((double)2*WAIT))
				{
					if(Reader(_Receipt))
					{
						if(_Receipt.Ok == _Receipt.Count) return null;
						if(_Receipt.Sd > 0)
						{
							// Recovery: the original request file is deleted, WaitChanged is
							// raised with true, one "4VL" line per receipt line is sent, and then
							// "5P0.00" and "8" are sent together.
							Clear(ROOT+"Request-"+write.ToString("00000000")+".inp"); OnWaitChanged(new CancelEventArgs(true));
							FlinkCollection flinks = new FlinkCollection();
							for(int i=0; i<_Receipt.Count; i++)
							{
								flinks.Add(new Flink("V", "4"+"VL"));
							}
							if(Writer(flinks))
							{
								WaitSD(flinks);
								flinks.Clear();
								flinks.Add(new Flink("V", "5"+"P"+"0.00"));
								flinks.Add(new Flink("V", "8"));
								if(Writer(flinks))
								{
									Errors error = WaitSD(flinks);
									if(error == null)
									{
										// Recovery finished without error; 349 is returned rather
										// than null so the caller can tell this path apart.
										OnWaitChanged(new CancelEventArgs(false)); return new Errors(349);
									}
								}
							}
							OnWaitChanged(new CancelEventArgs(false));
						}
					}
				}
				Clear(ROOT+"Request-"+write.ToString("00000000")+".inp");
			}
			return new Errors(348);
		}
		/// <summary>
		/// Must precede item and payment registration, because it is the only place the queued
		/// receipt is emptied.
		/// </summary>
		public Errors OpenFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
		{
			_Receipt.Clear(); 
			return null;
		}
        /// <summary>
        /// Queues a "T" line with payment code 0 for cash, 1 for card, 2 for cheque or 3 for
        /// partner; other payment types queue nothing and still return null.
        /// </summary>
        public Errors RegisterPayment(Payment payment, decimal amount)
		{
			switch(payment.Fiscal)
			{
				case PaymentType.Card: _Receipt.Add(new Flink("T", "1;"+amount.ToString(Digits.Neutral)+";;;;")); break;

				case PaymentType.Cash: _Receipt.Add(new Flink("T", "0;"+amount.ToString(Digits.Neutral)+";;;;")); break;

				case PaymentType.Cheque: _Receipt.Add(new Flink("T", "2;"+amount.ToString(Digits.Neutral)+";;;;")); break;

				case PaymentType.Partner: _Receipt.Add(new Flink("T", "3;"+amount.ToString(Digits.Neutral)+";;;;")); break;
			}
            return null;
		}
		public Errors RegisterReceiptItem(TradeItem tradeItem, decimal price, decimal off)
		{
			return RegisterReceiptItem(tradeItem, 1, price, off);
		}
		/// <summary>
		/// Queues an "S" line: Ptr 12 and name "Bread" give "00012 Bread" (commas turned to dots,
		/// cut to 32), then tradeItem.Price, quantity, "1;1", tariff, "-0" and Ptr, each followed
		/// by ';'.
		/// </summary>
		public Errors RegisterReceiptItem(TradeItem tradeItem, decimal quantity, decimal price, decimal off)
		{
			_Receipt.Add(new Flink("S", Maps(tradeItem.Ptr.ToString("00000 ")+tradeItem.Name, 32, true)+";"+tradeItem.Price.ToString(Digits.Neutral)+";"+quantity.ToString(Digits.Neutral)+";1;1;"+tradeItem.Tariff.ToString()+";-0;"+tradeItem.Ptr.ToString()+";"));
			return null;
		}
		public Errors GetFiscalTransactionState(FiscalTransactionState state)
		{
			return null;
		}
		public Errors DeleteTradeItem(int ptr)
		{
			return null;
		}
		public Errors DeleteTradeItemAll()
		{
			return null;
		}
		public Errors GetTradeItem(TradeItem tradeItem, int ptr)
		{
			return null;
		}
		public Errors SetTradeItem(TradeItem tradeItem, bool names)
		{
			return null;
		}
		public Errors SetTradeItem(TradeItem tradeItem)
		{
			return null;
		}
		public Errors SetTradeItem(ref List<object> records, byte id, string content)
		{
			return null;
		}
		public Errors CheckTradeItem(TradeItem tradeItem, bool names, ref int tariff)
		{
			return null;
		}
		public Errors UpdateTradeItem(TradeItem tradeItem, decimal price)
		{
			return null;
		}
		public Errors GetTradeItemsStatistics(TradeItemsStatistics tradeItems)
		{
			return null;
		}
		public Errors PrintDiagnosticReport()
		{
			if(Writer("V", "G"))
			{
				if(Wait(WAIT))
				{
					if(Reader())
					{
						if(_Parser[4].StartsWith("Ok;")) return null;
						if(_Parser[4].StartsWith("Er;")) return Error(); return new Errors(31);
					}
					return new Errors(27);
				}
				return new Errors(333);
			}
			return new Errors(25);
		}
		public Errors PrintTradeItemsReport(bool all)
		{
			if(Writer("V", "o"+(all?"1":"0")))
			{
				if(Wait(WAIT))
				{
					if(Reader())
					{
						if(_Parser[4].StartsWith("Ok;")) return null;
						if(_Parser[4].StartsWith("Er;")) return Error(); return new Errors(31);
					}
					return new Errors(27);
				}
				return new Errors(333);
			}
			return new Errors(25);
		}
		/// <summary>
		/// Returns 40 without sending anything when start is after stop; otherwise both dates are
		/// sent as ddMMyy separated by a comma.
		/// </summary>
		public Errors PrintPeriodicReport(DateTime start, DateTime stop)
		{
			if(start > stop) return new Errors(40); if(Writer("V", "O"+start.ToString("ddMMyy")+","+stop.ToString("ddMMyy")))
			{
				if(Wait(WAIT))
				{
					if(Reader())
					{
						if(_Parser[4].StartsWith("Ok;")) return null;
						if(_Parser[4].StartsWith("Er;")) return Error(); return new Errors(31);
					}
					return new Errors(27);
				}
				return new Errors(333);
			}
			return new Errors(25);
		}
		public Errors PrintXReport(bool partial)
		{
			if(Writer("X", string.Empty)) 
			{
				if(Wait(WAIT))
				{
					if(Reader())
					{
						if(_Parser[4].StartsWith("Ok;")) return null;
						if(_Parser[4].StartsWith("Er;")) return Error(); return new Errors(31);
					}
					return new Errors(27);
				}
				return new Errors(333);
			}
			return new Errors(25);
		}
		public Errors PrintZReport()
		{
			if(Writer("Z", String.Empty)) 
			{
				if(Wait(WAIT)) 
				{
					if(Reader())
					{
						if(_Parser[4].StartsWith("Ok;")) return null;
						if(_Parser[4].StartsWith("Er;")) return Error(); return new Errors(31);
					} 
					return new Errors(27);
				}
				return new Errors(333);
			}
			return new Errors(25);
		}
		/// <summary>
		/// Returns 337 if unprocessed .inp files remain in the folder, 335 if no process named
		/// "flink" is running, and 336 on any exception; otherwise deletes printed requests older
		/// than one day and returns null.
		/// </summary>
		public Errors Start(Port port)
		{
			try
			{
				if(!Directory.Exists(ROOT)) Directory.CreateDirectory(ROOT);
				if(Directory.GetFiles(ROOT, "*.inp").Length > 0) return new Errors(337);
				if(Process.GetProcessesByName("flink").Length == 0) return new Errors(335);
				Clear(new TimeSpan(1, 0, 0, 0));
				return null;
			}
			catch{}
			return new Errors(336);
		}
		public Errors Status()
		{
			if(Writer("V", "J")) 
			{
				if(Wait(WAIT))
				{
					if(Reader())
					{
						if(_Parser[4].StartsWith("Ok;"))
						{
							// Field 4 needs at least nine characters: the six after "Ok;" are
							// copied into _Flags.
							for(int i=0; i<6; i++) _Flags[i] = (byte)_Parser[4][3+i]; return null;
						}
						if(_Parser[4].StartsWith("Er;")) return Error(); return new Errors(31);
					}
					return new Errors(27);
				}
				return new Errors(333);
			}
			return new Errors(25);
		}
		public void Stop()
		{
		}
        public TradeItem SetTradeItemNonProgrammableItems(TradeItem record, TradeItem tradeItemFiscal)
        {
            return record;
        }


        /// <summary>
        /// On Ok, field 5 holds one character per tariff ('1' means used) and fields 6 to 9 hold
        /// the TariffLimit (4) rates. A parse failure falls through to the status checks and ends
        /// in 31.
        /// </summary>
        public Errors Tariffs(Tariffs tariffs)
		{
			if(Writer("V", "S")) 
			{
				if(Wait(WAIT))
				{
					if(Reader())
					{
						if(_Parser[4].StartsWith("Ok;"))
						{
							try
							{
								for(int i=0; i<TariffLimit; i++)
								{
									tariffs.Used[i] = _Parser[5][i] == '1'; tariffs.Tariff[i] = decimal.Parse(_Parser[i+6], Digits.Neutral);
								}
								return null;
							}
							catch{}
						}
						if(_Parser[4].StartsWith("Er;")) return Error(); return new Errors(31);
					}
					return new Errors(27);
				}
				return new Errors(333);
			}
			return new Errors(25);
		}
		public Errors SetTime()
        {
            return null;
        }
		/// <summary>
		/// Time queries and changes are refused with the fixed code 222 without sending a request.
		/// </summary>
		public Errors Time(bool back)
		{
			return new Errors(222);
		}
		public Errors Time(ref string date)
		{
			return new Errors(222);
		}
		public Errors Time(ref DateTime date)
		{
			return new Errors(222);
		}
		public Errors CheckServer(string parameter)
		{
			return null;
		}
		public Errors SetOperatorName(string name)
		{
			return null;
		}

        public decimal CalculateItemAmount(SaleItem item)
        {
            return amountCalculator.CalculateAmount(item);
        }

        public decimal CalculateItemPrice(SaleItem item)
        {
            return amountCalculator.CalculatePrice(item);
        }

        public void EnablePercentualDiscount(bool enable)
        {
        }
		#region IFiscal Members

		public event CancelEventHandler LoopEvent;
        /// <summary>
        /// Raised by Wait after each timeout; handlers keep the wait going by setting Cancel to
        /// false.
        /// </summary>
        private void OnLoopEvent(CancelEventArgs e)
        {
            if (LoopEvent != null)
                LoopEvent(this, e);
        }

		#endregion

        #region IFiscal Members

        public event CancelEventHandler WaitChanged;
        /// <summary>
        /// Raised by CloseFiscalReceipt with true when Sd recovery starts and with false when it
        /// ends.
        /// </summary>
        private void OnWaitChanged(CancelEventArgs e)
        {
            if (WaitChanged != null)
                WaitChanged(this, e);
        }

        #endregion


		#region IFiscal Members

		public int Capacity
		{
			get { return 65023; }
		}

		public decimal FaultLimit
		{
			get { return 5; }
		}

		public bool FlagBacks
		{
			get { return false; }
		}

		public bool FinishAll
		{
			get { return true; }
		}

		public bool FlagCancel
		{
			get { return false; }
		}

		public bool FlagDetect
		{
			get { return false; }
		}

		public bool FlagDuplicate
		{
			get { return false; }
		}

		public bool FlagPaidFault
		{
			get { return false; }
		}

		public int FlagPaidReprintDisplay
		{
			get { return 0; }
		}

		public bool FlagSkipOff
		{
			get { return true; }
		}

		public bool FlagTimeAdjust
		{
			get { return false; }
		}

		public bool FlagTimeAdjustOne
		{
			get { return true; }
		}

		public bool FlagZeroPrint
		{
			get { return false; }
		}

		/// <summary>
		/// Refreshes _Flags by calling Status and ignores its result, so on failure the previous
		/// flags are read (all zero before the first success, giving false).
		/// </summary>
		public bool Fiscalized
		{
			get 
			{
				Status();
				return (_Flags[5] & 0x08) != 0;
			}
		}

		public bool HasDocument
		{
			get { return false; }
		}

		/// <summary>
		/// Same refresh as Fiscalized, but tests bit 0x08 of the third status character.
		/// </summary>
		public bool HasReceipt
		{
			get 
			{
				Status();
				return (_Flags[2] & 0x08) != 0;
			}
		}

		public uint Line1
		{
			get { return 8; }
		}

		public uint Line2
		{
			get { return 9; }
		}

		public uint LinePtr
		{
			get { return 6; }
		}

		public uint LineUser
		{
			get { return 7; }
		}

		public bool PaidBorder
		{
			get { return true; }
		}

		public int PaidHeader
		{
			get { return 8; }
		}

		public bool PaidPartner
		{
			get { return true; }
		}

		public bool RaiseLoop
		{
			get { return true; }
		}

		public bool RaiseWait
		{
			get { return true; }
		}

		public bool Started
		{
			get { return true; }
		}

		public bool StatusOnRecord
		{
			get { return false; }
		}

		/// <summary>
		/// Also bounds the loop in Tariffs, which reads this many rates from the reply.
		/// </summary>
		public int TariffLimit
		{
			get { return 4; }
		}

		public User User
		{
			get { return _User; }
		}

		public Errors OpenVoidFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
		{
			return null;
		}

		public Errors RegisterVoidReceiptItem(Back tradeItem)
		{
			return null;
		}

		public bool ChangeablePrice
		{
			get { return false; }
		}

        public bool UseDiscount
        {
           get
           {
              return useDiscount;
           }
           set
           {
			   useDiscount = value;
           }
        }

        public FiscalItemDiscountDisplay FiscalItemDiscountDisplay
        {
            get
            {
                return fiscalItemDiscountDisplay;
            }
            set
            {
                fiscalItemDiscountDisplay = value;
            }
        }

        public bool IsCashbackEnabled(PaymentType type)
        {
            return true;
        }

        public bool RoundTotalOnPayment
        {
            get { return false; }
        }

        public bool NotCloseBillInstitutionOnFiscal
        {
            get { return false; }
        }

        public bool NoVoidItemOnFiscal
        {
            get { return false; }
        }

		public bool SetTimeSynchronizeWithPOS
		{
			get { return false; }
		}

        public bool FlagNonFiscalReceiptAllowed 
        {
            get { return true; }
        }

        public Errors PrintFiscalWriter(IList<FiscalWriterHelper> fiscalWriters)
        {
            return null;
        }

        public IList<string> AdditionalInfoNonFiscalTextList
        {
            get { return additionalInfoNonFiscalTextList; }
            set { additionalInfoNonFiscalTextList = value; }
        }

        public bool OnLineFiscalization
        {
            get { return false; }
        }

        #endregion


        public event OnMessageReceivedHandler OnMessageReceived;
    }
}
