namespace Albeno.Pos.Devices
{
  using System;
  using System.Collections.Specialized;
  using System.ComponentModel;
  using System.ServiceProcess;
  using System.Collections.Generic;
  using Albeno.Pos.UI.Forms;
  using System.Threading;

  /// <summary>
  /// Fp550cg class. Klasa za serijsku kommunikaciju sa fiskalnim uređajem marke Furuno model fp550cg Albeno.Pos.IFiscal.
  /// </summary>
  internal class Fp550cg : FiscalBase, IFiscal
  {
    /// <summary>
    /// The parse size.
    /// </summary>
    private uint _Parse = 0;

    /// <summary>
    /// The read size.
    /// </summary>
    private uint _Read = 0;

    /// <summary>
    /// The write size.
    /// </summary>
    private uint _Write = 0;

    /// <summary>
    /// This field is replaced whenever UseDiscount is set. True selects
    /// DiscountItemAmountCalculator, the same as this initial value.
    /// </summary>
    private IItemAmountCalculator amountCalculator = new DiscountItemAmountCalculator();

    /// <summary>
    /// The value of s v_ buffer.
    /// </summary>
    private byte[] _Buffer = new byte[1];

    /// <summary>
    /// The value of s v_ event Read.
    /// </summary>
    private AutoResetEvent _EventRead = new AutoResetEvent(false);

    /// <summary>
    /// The value of s v_ event Write.
    /// </summary>
    private AutoResetEvent _EventWrite = new AutoResetEvent(false);

    /// <summary>
    /// The value of s v_ flags.
    /// </summary>
    private byte[] _Flags = new byte[6];

    /// <summary>
    /// The value of s v_ overlapped read.
    /// </summary>
    private Albeno.Pos.Devices.Serials.OVERLAPPED[] _OverlappedRead = new Albeno.Pos.Devices.Serials.OVERLAPPED[1];

    /// <summary>
    /// The value of s v_ overlapped write.
    /// </summary>
    private Albeno.Pos.Devices.Serials.OVERLAPPED[] _OverlappedWrite = new Albeno.Pos.Devices.Serials.OVERLAPPED[1];

    /// <summary>
    /// The value of s v_ parser.
    /// </summary>
    private char[] _Parser = new char[198];

    /// <summary>
    /// The value of s v_ port.
    /// </summary>
    private IntPtr _Port = IntPtr.Zero;

    /// <summary>
    /// The value of s v_ reader.
    /// </summary>
    private byte[] _Reader = new byte[215];

    /// <summary>
    /// The value of s v_ tag.
    /// </summary>
    private byte _Tag = 127;

    /// <summary>
    /// The value of s v_ user.
    /// </summary>
    private Albeno.Pos.Devices.User _User = new Albeno.Pos.Devices.User(4, String.Empty, "0000");

    /// <summary>
    /// The value of s v_ writer.
    /// </summary>
    public byte[] _Writer = new byte[213];




    private IList<string> additionalInfoNonFiscalTextList = new List<string>();
    private bool useDiscount;
    private FiscalItemDiscountDisplay fiscalItemDiscountDisplay;

    /// <summary>
    /// The constructor Fp550cg class.
    /// </summary>
    public Fp550cg()
    {

      // Each overlapped structure signals its own event, and Read and Write wait on those events.
      // This keeps reads and writes on separate signals.
      this._OverlappedRead[0].hEvent = this._EventRead.Handle;
      this._OverlappedWrite[0].hEvent = this._EventWrite.Handle;
      Serials.Pin(this._Buffer, this._Writer, this._OverlappedRead, this._OverlappedWrite);

    }

    /// <summary>
    /// Print logical Z report data.
    /// </summary>
    /// <param name="result">The list of the end of the day.</param>
    /// <returns>
    ///  Return null if no error occurs.
    ///  Otherwise return Albeno.Pos.Errors object.
    /// </returns>
    public Errors PrintZReportLogged(ReportZResultFiscal result)
    {
      if (this._Port == IntPtr.Zero)
        return new Errors(0);
      int idx;
      for (idx = 0; idx < 6; idx++)
        this._Flags[idx] = 0;
      // Current date/time
      DateTime date = DateTime.Now;
      // The result of the clock read is ignored. If the read fails, the date stays at the local
      // DateTime.Now.
      this.Time(ref date);

      ReportFiscalTaxRatesCollection rates = new ReportFiscalTaxRatesCollection();
      string parameter = String.Empty;

      result.FiscalDateTime = date;

      for (int idy = 0; idy < 6; idy++)
        this._Flags[idy] = 0;
      // Command 0x61 returns the rate list, the same command Tariffs uses. If it is rejected, the
      // rate collection stays empty and the Z report still runs.
      if (!this.Writer(0x61, parameter))
        return new Errors(25);
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);
      if ((this._Flags[0] & 0x20) == 0)
      {
        string[] parser = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
        // The rates are keyed 1 to 6, matching the order of the nett amounts read after the
        // report.
        rates.Add(new ReportFiscalTaxRates((decimal)0, Albeno.Pos.SCO.Converter.Convert2Decimal(parser[0]), 1));
        rates.Add(new ReportFiscalTaxRates((decimal)0, Albeno.Pos.SCO.Converter.Convert2Decimal(parser[1]), 2));
        rates.Add(new ReportFiscalTaxRates((decimal)0, Albeno.Pos.SCO.Converter.Convert2Decimal(parser[2]), 3));
        rates.Add(new ReportFiscalTaxRates((decimal)0, Albeno.Pos.SCO.Converter.Convert2Decimal(parser[3]), 4));
        rates.Add(new ReportFiscalTaxRates((decimal)0, Albeno.Pos.SCO.Converter.Convert2Decimal(parser[4]), 5));
        rates.Add(new ReportFiscalTaxRates((decimal)0, Albeno.Pos.SCO.Converter.Convert2Decimal(parser[5]), 6));
      }
      for (int i = 0; i < 6; i++)
        this._Flags[i] = 0;
      // This is the same command and data as PrintZReport, so it prints the daily report and then
      // takes its totals from the reply.
      if (!this.Writer(0x45, "0a"))
        return new Errors(0x19);
      if (!this.Reader())
        return new Errors(0x1b);
      if (!this.Parser())
        return new Errors(0x19);
      if ((this._Flags[0] & 0x20) != 0)
        return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
      if ((this._Flags[0] & 0x20) == 0)
      {
        string[] parts = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
        result.ReportNumber = Albeno.Pos.SCO.Converter.Convert2Int(parts[0]);
        // Amounts arrive in hundredths, so "123456" gives 1234.56.
        result.Total = (((decimal)Albeno.Pos.SCO.Converter.Convert2Long(parts[1])) / 100M);
        // A failure while filling the rate totals is swallowed. The report number and total are
        // already set, and the method still returns null.
        try
        {
          rates.UpdateValueFromNett(1, (decimal)Albeno.Pos.SCO.Converter.Convert2Long(parts[2]) / 100M);
          rates.UpdateValueFromNett(2, (decimal)Albeno.Pos.SCO.Converter.Convert2Long(parts[3]) / 100M);
          rates.UpdateValueFromNett(3, (decimal)Albeno.Pos.SCO.Converter.Convert2Long(parts[4]) / 100M);
          rates.UpdateValueFromNett(4, (decimal)Albeno.Pos.SCO.Converter.Convert2Long(parts[5]) / 100M);
          rates.UpdateValueFromNett(5, (decimal)Albeno.Pos.SCO.Converter.Convert2Long(parts[6]) / 100M);
          rates.UpdateValueFromNett(6, (decimal)Albeno.Pos.SCO.Converter.Convert2Long(parts[7]) / 100M);

          // set
          result.TotalTaxRate1 = rates.GetReportFiscalTaxRatesByPtr(1);
          result.TotalTaxRate2 = rates.GetReportFiscalTaxRatesByPtr(2);
          result.TotalTaxRate3 = rates.GetReportFiscalTaxRatesByPtr(3);
          result.TotalTaxRate4 = rates.GetReportFiscalTaxRatesByPtr(4);
          result.TotalTaxRate5 = rates.GetReportFiscalTaxRatesByPtr(5);
          result.TotalTaxRate6 = rates.GetReportFiscalTaxRatesByPtr(6);

        }
        catch
        {
        }
        return null;
      }
      return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
    }


    /// <summary>
    /// Reads the remaining of the end of the day.
    /// </summary>
    /// <returns>
    ///  Return null if no error occurs.
    ///  Otherwise return Albeno.Pos.Errors object.
    /// </returns>
    public Errors RemainingZReport(Albeno.Pos.UI.Forms.ReportZResultFiscal result)
    {
      if (this._Port == IntPtr.Zero)
        return new Albeno.Pos.Errors(0);
      int i;
      for (i = 0; i < 6; i++)
        this._Flags[i] = 0;
      if (!this.Writer(0x44, String.Empty))
        return new Albeno.Pos.Errors(25);
      if (!this.Reader())
        return new Albeno.Pos.Errors(27);
      if (!this.Parser())
        return new Albeno.Pos.Errors(25);
      if ((this._Flags[0] & 0x20) == 0)
      {
        string[] parts = new string(this._Parser, 0, (int)this._Parse).Split(new char[] { ',' });
        // The first field is the number of free report slots.
        result.ReportsFreeSpace = Albeno.Pos.SCO.Converter.Convert2Int(parts[0]);
        return null;
      }
      return new Albeno.Pos.Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
    }

    /// <summary>
    /// Return receipt no label.
    /// </summary>
    /// <returns>
    ///  Return receipt no label.
    /// </returns>
    public string ReceiptNoLabeler()
    {
      return Albeno.Pos.UI.Strings.List[722].ToUpper() + ": ";
    }

    /// <summary>
    /// Cancel current fiscal receipt.
    /// </summary>
    /// <returns>
    ///  Return null if no error occurs.
    ///  Otherwise return Albeno.Pos.Errors object.
    /// </returns>
    public Errors Cancel()
    {
      if (this._Port == IntPtr.Zero)
        return new Albeno.Pos.Errors(0);
      // Status flags are cleared before every command. If an exchange fails before Parser runs,
      // Fiscalized, HasDocument and HasReceipt read false until the next accepted reply.
      for (int i = 0; i < 6; i++)
        this._Flags[i] = 0;
      if (!this.Writer(0x39, String.Empty))
        return new Albeno.Pos.Errors(25);
      if (!this.Reader())
        return new Albeno.Pos.Errors(27);
      if (!this.Parser())
        return new Albeno.Pos.Errors(25);
      // Bit 0x20 of the first status byte marks a rejected command. Bit 0 of the third status byte
      // then selects error 30; otherwise the error is 31.
      if ((this._Flags[0] & 0x20) != 0)
        return new Albeno.Pos.Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
      return null;
    }

    /// <summary>
    /// Processes P request or R response message.
    /// </summary>
    /// <param name="deposit">The Deposit reference to retrieve DEPOSIT data.</param>
    /// <param name="amount">The amount of the DEPOSIT.</param>
    /// <returns>
    ///  Return null if no error occurs.
    ///  Otherwise return Albeno.Pos.Errors object.
    /// </returns>
    public Errors Deposit(Albeno.Pos.Devices.Deposit deposit, decimal amount)
    {
      if (this._Port == IntPtr.Zero || deposit == null)
        return new Albeno.Pos.Errors(0);
      for (int i = 0; i < 6; i++)
        this._Flags[i] = 0;
      // A zero amount sends no data, so the device only reports its current state. Amounts are
      // formatted with Formats.Digits.Neutral, the same provider that parses the reply.
      if (!this.Writer(0x46, amount == 0 ? String.Empty : amount.ToString(Albeno.Pos.Formats.Digits.Neutral)))
        return new Albeno.Pos.Errors(25);
      if (!this.Reader())
        return new Albeno.Pos.Errors(27);
      if (!this.Parser())
        return new Albeno.Pos.Errors(25);
      // Only a reply of exactly 43 characters starting with 'P' is accepted. Fields 1 to 3 hold
      // the state, in and out amounts, all in hundredths.
      if ((this._Parse == 43) && (this._Parser[0] == 'P'))
      {
        try
        {
          string parse = new string(this._Parser, 0, (int)this._Parse);
          string[] part = parse.Split(new char[] { ',' });
          deposit.Status = decimal.Parse(part[1], Albeno.Pos.Formats.Digits.Neutral) / 100;
          deposit.In = decimal.Parse(part[2], Albeno.Pos.Formats.Digits.Neutral) / 100;
          deposit.Out = decimal.Parse(part[3], Albeno.Pos.Formats.Digits.Neutral) / 100;
          return null;
        }
        catch
        {
        }
        return new Albeno.Pos.Errors(25);
      }
      return new Albeno.Pos.Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
    }

    /// <summary>
    /// Retrieves the detect data.
    /// </summary>
    /// <param name="detects">The Detects reference to retrieve the detect data.</param>
    /// <returns>
    ///  Return null if no error occurs.
    ///  Otherwise return Albeno.Pos.Errors object.
    /// </returns>
    public Errors Detects(Albeno.Pos.Devices.Detects detects)
    {
      if (this._Port == IntPtr.Zero || detects == null)
        return new Albeno.Pos.Errors(0);
      for (int idx = 0; idx < 6; idx++)
        this._Flags[idx] = 0;
      if (!this.Writer(0x63, String.Empty))
        return new Albeno.Pos.Errors(25);
      if (!this.Reader())
        return new Albeno.Pos.Errors(27);
      if (!this.Parser())
        return new Albeno.Pos.Errors(25);
      if (this._Parse > 0)
      {
        // The first 8 characters of the 0x63 reply are the owner text.
        detects.Owner = this.Maps(new string(this._Parser, 0, 8));
        for (int idx = 0; idx < 6; idx++)
          this._Flags[idx] = 0;
        if (!this.Writer(0x5a, String.Empty))
          return new Albeno.Pos.Errors(25);
        if (!this.Reader())
          return new Albeno.Pos.Errors(27);
        if (!this.Parser())
          return new Albeno.Pos.Errors(25);
        if (this._Parse > 0)
        {
          try
          {
            string parse = new string(this._Parser, 0, (int)this._Parse);
            string[] part = parse.Split(new char[] { ',' });
            // Substring throws when the first field is shorter than 6 characters, and the catch
            // turns that into error 25.
            detects.Version = part[0].Substring(0, 6);
            detects.Serial = this.Maps(part[4]);
            // If Fiscals.Version does not accept the version against 2.1 and "CG", the result is
            // error 28. Version and Serial are already filled in by then.
            if (!Fiscals.Version(detects.Version, 2.1M, "CG"))
              return new Albeno.Pos.Errors(28);
            return null;
          }
          catch
          {
          }
          return new Albeno.Pos.Errors(25);
        }
      }
      return new Albeno.Pos.Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
    }

    /// <summary>
    /// Display a message on the customer display.
    /// </summary>
    /// <param name="buffer">The message to display.</param>
    /// <returns>
    ///  Return null if no error occurs.
    ///  Otherwise return Albeno.Pos.Errors object.
    /// </returns>
    public Albeno.Pos.Errors Display(string buffer)
    {
      if (this._Port == IntPtr.Zero)
        return new Albeno.Pos.Errors(0);
      for (int i = 0; i < 6; i++)
        this._Flags[i] = 0;
      // Command 0x21 goes out before the text, and its status flags are not examined. The text
      // itself is cut to 40 characters.
      if (this.Writer(0x21, String.Empty))
      {
        if (!this.Reader())
          return new Albeno.Pos.Errors(27);
        if (!this.Parser())
          return new Albeno.Pos.Errors(25);
        if (this.Writer(0x64, this.Maps2(buffer, 40)))
        {
          if (!this.Reader())
            return new Albeno.Pos.Errors(27);
          if (!this.Parser())
            return new Albeno.Pos.Errors(25);
          if ((this._Flags[0] & 0x20) != 0)
            return new Albeno.Pos.Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
          return null;
        }
      }
      return new Albeno.Pos.Errors(25);
    }

    /// <summary>
    /// Cut the POS printer paper.
    /// </summary>
    /// <returns>
    ///  Return null if no error occurs.
    ///  Otherwise return Albeno.Pos.Errors object.
    /// </returns>
    public Albeno.Pos.Errors CutPaper()
    {
      if (this._Port == IntPtr.Zero)
        return new Albeno.Pos.Errors(0);
      for (int i = 0; i < 6; i++)
        this._Flags[i] = 0;
      if (!this.Writer(0x2d, String.Empty))
        return new Albeno.Pos.Errors(25);
      if (!this.Reader())
        return new Albeno.Pos.Errors(27);
      // Any well-formed reply counts as success, because the status flags are not examined.
      if (!this.Parser())
        return new Albeno.Pos.Errors(25);
      return null;
    }

    /// <summary>
    /// Closes a NoFiscal receipt.
    /// </summary>
    /// <returns>
    ///  Return null if no error occurs.
    ///  Otherwise return Albeno.Pos.Errors object.
    /// </returns>
    public Errors CloseNonFiscalReceipt()
    {
      if (this._Port == IntPtr.Zero)
        return new Errors(0);
      for (int i = 0; i < 6; i++)
        this._Flags[i] = 0;
      if (!this.Writer(0x27, String.Empty))
        return new Errors(25);
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);
      if ((this._Flags[0] & 0x20) != 0)
        return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
      return null;
    }

    /// <summary>
    /// Prints a Nofiscal receipt line.
    /// </summary>
    /// <param name="buffer">The Nofiscal receipt line to print.</param>
    /// <returns>
    ///  Return null if no error occurs.
    ///  Otherwise return Albeno.Pos.Errors object.
    /// </returns>
    public Errors PrintNonFiscalText(string buffer)
    {
      if (this._Port == IntPtr.Zero)
        return new Errors(0);
      for (int i = 0; i < 6; i++)
        this._Flags[i] = 0;
      // A null line prints as an empty one.
      buffer = buffer ?? String.Empty;

      // Lines are cut to 30 characters, and commas are kept.
      if (!this.Writer(0x2a, this.Maps(buffer, 30, false)))
        return new Errors(25);
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);
      if ((this._Flags[0] & 0x20) != 0)
        return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
      return null;
    }

    /// <summary>
    /// Reads OpenNonFiscal receipt.
    /// </summary>
    /// <param name="opens">The ReceiptsStatistics object to retrieve the receipts statistics.</param>
    /// <returns>
    ///  Return null if no error occurs.
    ///  Otherwise return Albeno.Pos.Errors object.
    /// </returns>
    public Errors OpenNonFiscalReceipt(ReceiptsStatistics opens)
    {
      if (this._Port == IntPtr.Zero)
        return new Errors(0);
      for (int idx = 0; idx < 6; idx++)
        this._Flags[idx] = 0;
      if (!this.Writer(0x26, String.Empty))
        return new Errors(25);
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);
      // The reply must be exactly four digits, e.g. "0123" gives 123. The counter is skipped when
      // opens is null.
      if (this._Parse == 4)
      {
        if (opens != null)
        {
          opens.All =
              (((this._Parser[0] - 48) * 1000) +
              ((this._Parser[1] - 48) * 100) +
              ((this._Parser[2] - 48) * 10) +
              (this._Parser[3] - 48));
        }
        return null;
      }
      // This method reports errors 8 and 10 rather than the 30/31 pair used elsewhere.
      return new Errors((this._Flags[2] & 1) != 0 ? 8 : 10);
    }

    /// <summary>
    /// Prints Nofiscal receipt.
    /// </summary>
    /// <param name="opens">The ReceiptsStatistics object to retrieve the receipts statistics.</param>
    /// <param name="buffer">The StringCollection collection of buffer.</param>
    /// <returns>
    ///  Return null if no error occurs.
    ///  Otherwise return Albeno.Pos.Errors object.
    /// </returns>
    public Errors PrintNonFiscalReceipt(ReceiptsStatistics opens, StringCollection buffer)
    {
      // An empty list returns error 0 without opening a receipt.
      if (buffer == null || buffer.Count == 0)
        return new Errors(0);
      Errors error;
      if ((error = this.OpenNonFiscalReceipt(opens)) != null)
        return error;
      for (int i = 0; i < buffer.Count; i++)
      {
        // A failed line returns at once, and the non-fiscal receipt stays open.
        if ((error = this.PrintNonFiscalText(buffer[i])) != null)
          return error;
      }
      return this.CloseNonFiscalReceipt();
    }

    /// <summary>
    /// Activate cash drawer.
    /// </summary>
    /// <returns>
    ///  Return null if no error occurs.
    ///  Otherwise return Albeno.Pos.Errors object.
    /// </returns>
    public Errors Drawer()
    {
      if (this._Port == IntPtr.Zero)
        return new Errors(0);
      for (int i = 0; i < 6; i++)
        this._Flags[i] = 0;
      if (!this.Writer(0x6a, String.Empty))
        return new Errors(25);
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);
      if ((this._Flags[0] & 0x20) != 0)
        return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
      return null;
    }

    /// <summary>
    /// Duplicate last fiscal receipt.
    /// </summary>
    /// <returns>
    ///  Return null if no error occurs.
    ///  Otherwise return Albeno.Pos.Errors object.
    /// </returns>
    public Errors Duplicate()
    {
      if (this._Port == IntPtr.Zero)
        return new Errors(0);
      for (int i = 0; i < 6; i++)
        this._Flags[i] = 0;
      if (!this.Writer(0x6d, "1"))
        return new Errors(25);
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);
      if ((this._Flags[0] & 0x20) != 0)
        return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
      return null;
    }

    /// <summary>
    /// Ends the end of the day.
    /// </summary>
    /// <param name="finish">The ArrayList object that contains parameters.</param>
    /// <returns>
    ///  Return null if no error occurs.
    ///  Otherwise return Albeno.Pos.Errors object.
    /// </returns>
    /// <remarks>
    ///  The FinishAll property member has to be set to false.
    /// </remarks>
    public Albeno.Pos.Errors Finish(System.Collections.ArrayList finish)
    {
      return null;
    }

    /// <summary>
    /// Prints fiscal receipt header.
    /// </summary>
    /// <param name="header">The number of header line.</param>
    /// <param name="buffer">The header line to print.</param>
    /// <returns>
    ///  Return null if no error occurs.
    ///  Otherwise return Albeno.Pos.Errors object.
    /// </returns>
    public Errors Header(uint header, string buffer)
    {
      if (header > 5)
      {
        if (this._Port == IntPtr.Zero || header > 7)
          return new Errors(0);
        for (int i = 0; i < 6; i++)
          this._Flags[i] = 0;
        if (!this.Writer(0x2B, header.ToString() + (buffer == null ? String.Empty : this.Maps(buffer, 36, false))))
          return new Errors(25);
        if (!this.Reader())
          return new Errors(27);
        if (!this.Parser())
          return new Errors(25);
        if ((this._Flags[0] & 0x20) != 0)
          return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
      }
      return null;
    }

    /// <summary>
    /// ERROR - this method do not exists in FP 550 GC.
    /// Register the cash payment total and calculates to change.
    /// </summary>
    /// <returns></returns>
    public Errors RegisterCashPaymentTotal()
    {
      return new Albeno.Pos.Errors(222);
    }

    /// <summary>
    /// ERROR - this method do not exists in FP 550 GC.
    /// Delete trade item in fiscal receipt.
    /// </summary>
    public Errors DeleteReceiptItem(bool last)
    {
      return new Errors(222);
    }

    /// <summary>
    /// Close the fiscal receipt.
    /// </summary>
    /// <param name="opens">The Albeno.Pos.ReceiptsStatistics reference to retrieve the receipts statistics.</param>
    /// <returns>
    ///  Return null if no error occurs.
    ///  Otherwise return Albeno.Pos.Errors object.
    /// </returns>
    public Errors CloseFiscalReceipt(ReceiptsStatistics opens)
    {
      if (this._Port == IntPtr.Zero || opens == null)
        return new Errors(0);
      for (int i = 0; i < 6; i++)
        this._Flags[i] = 0;
      if (!this.Writer(0x38, String.Empty))
        return new Errors(25);
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);
      if ((this._Flags[0] & 0x20) != 0)
        return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
      // The reply holds two four-digit counters separated by one character. "0125,0042" gives All
      // 125 and Receipt 42.
      opens.All = (((this._Parser[0] - 48) * 1000) + ((this._Parser[1] - 48) * 100) + ((this._Parser[2] - 48) * 10) + (this._Parser[3] - 48));
      opens.Receipt = (((this._Parser[5] - 48) * 1000) + ((this._Parser[6] - 48) * 100) + ((this._Parser[7] - 48) * 10) + (this._Parser[8] - 48));
      return null;
    }

    /// <summary>
    /// Opens fiscal receipt.
    /// </summary>
    /// <param name="statistics">The Albeno.Pos.ReceiptsStatistics reference to retrieve the receipts statistics.</param>
    /// <param name="user">The Albeno.Pos.Devices.User reference to processes user name.</param>
    /// <param name="ptr">The user reference number.</param>
    /// <returns>Return null if no error occurs. Otherwise return Albeno.Pos.Errors object.</returns>
    public Albeno.Pos.Errors OpenFiscalReceipt(Albeno.Pos.ReceiptsStatistics statistics, Albeno.Pos.Devices.User user, int ptr)
    {
      if (this._Port == IntPtr.Zero || statistics == null || user == null || user.Password == null)
        return new Albeno.Pos.Errors(0);
      for (int idx = 0; idx < 6; idx++)
        this._Flags[idx] = 0;
      // The data is the operator number, password and 1, separated by commas. The ptr argument is
      // not sent.
      if (!this.Writer(0x30, String.Format("{0},{1},1", user.Ptr, user.Password)))
        return new Albeno.Pos.Errors(25);
      if (!this.Reader())
        return new Albeno.Pos.Errors(27);
      if (!this.Parser())
        return new Albeno.Pos.Errors(25);
      if ((this._Flags[0] & 0x20) != 0)
        return new Albeno.Pos.Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
      // Same counter layout as in CloseFiscalReceipt.
      statistics.All =
          (((this._Parser[0] - 48) * 1000) +
          ((this._Parser[1] - 48) * 100) +
          ((this._Parser[2] - 48) * 10) +
          (this._Parser[3] - 48));
      statistics.Receipt =
          (((this._Parser[5] - 48) * 1000) +
          ((this._Parser[6] - 48) * 100) +
          ((this._Parser[7] - 48) * 10) +
          (this._Parser[8] - 48));
      return null;
    }

    /// <summary>
    /// Register receipt payment.
    /// </summary>
    /// <param name="payment">The payment to register.</param>
    /// <param name="amount">The amount of the registered payment.</param>
    /// <returns>Return null if no error occurs. Otherwise return Albeno.Pos.Errors object.</returns>
    public Errors RegisterPayment(Payment payment, decimal amount)
    {
      if (this._Port == IntPtr.Zero || amount <= 0)
        return new Errors(0);
      for (int i = 0; i < 6; i++)
        this._Flags[i] = 0;

      // The data is a tab, then the payment's Fiscal code as one character, then the amount. A
      // code of 80 with 12.50 sends "\tP12.50".
      if (!this.Writer(0x35, "\t" + ((Char)payment.Fiscal) + amount.ToString(Albeno.Pos.Formats.Digits.Neutral)))
        return new Errors(25);
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);
      if ((this._Flags[0] & 0x20) != 0)
        // 30-RX RECORD COULD NOT BE CARRIED OUT; 31-RX RECORD EXECUTED;
        return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);

      return null;
    }

    private void EnablePercentualDiscount(bool enable)
    {
        if(enable)
        {
            this.amountCalculator = new DiscountItemAmountCalculator();
        }
        else
        {
            this.amountCalculator = new AppliedPriceItemAmountCalculator();
        }
    }
    /// <summary>
    /// Register receipt trade item.
    /// </summary>
    /// <param name="tradeItem">The item to register.</param>
    /// <param name="price">The price of the registered item.</param>
    /// <param name="off">The discount of the registered item.</param>
    /// <returns>Returns null if no error occurs. Otherwise return Albeno.Pos.Errors object.</returns>
    public Errors RegisterReceiptItem(TradeItem tradeItem, decimal price, decimal off)
    {
      return this.RegisterReceiptItem(tradeItem, 1, price, off);

    }

    /// <summary>
    /// Register receipt trade item.
    /// </summary>
    /// <param name="tradeItem">The item to register.</param>
    /// <param name="quantity">The quantity of the registered item.</param>
    /// <param name="price">The price of the registered item.</param>
    /// <param name="off">The discount of the registered item.</param>
    /// <returns>Returns null if no error occurs. Otherwise return Albeno.Pos.Errors object.</returns>
    public Errors RegisterReceiptItem(TradeItem tradeItem, decimal quantity, decimal price, decimal off)
    {
      // Zero quantity is rejected. Negative quantities are sent below with a leading minus.
      if (this._Port == IntPtr.Zero || tradeItem == null || quantity == 0)
        return new Errors(0);
      int idx;
      for (idx = 0; idx < 6; idx++)
        this._Flags[idx] = 0;

      // SetTradeItem, CalculateItemAmount and CalculateItemPrice use this same condition. Keep it
      // identical in all four places so they pick matching builders and calculators.
      var parametersBuilder = RegisterReceiptItemParametersBuilderFactory.Create(this.useDiscount && !tradeItem.UsePriceAlways && tradeItem.DiscountPercent > 0, this.fiscalItemDiscountDisplay);

      // The builder always gets the absolute quantity, and the minus goes in front of its output.
      // -2 is sent as "-" followed by Build(item, 2).
      if (quantity < 0)
      {
        if (!this.Writer(0x3A, "-" + parametersBuilder.Build(tradeItem, -quantity)))
          return new Errors(25);
      }
      else
      {
        if (!this.Writer(0x3A, parametersBuilder.Build(tradeItem, quantity)))
          return new Errors(25);
      }
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);
      if ((this._Flags[0] & 0x20) != 0)
        return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f); // 30-RX RECORD COULD NOT BE CARRIED OUT; 31-RX RECORD EXECUTED;

      // The discount note follows only a positive-quantity line. The item is already on the
      // receipt when this runs, so an error here does not remove it.
      if (tradeItem.DiscountPercent > 0 && quantity > 0)
      {
        if (this.fiscalItemDiscountDisplay == FiscalItemDiscountDisplay.NoDiscountRedemptionIfAny ||
            this.fiscalItemDiscountDisplay == FiscalItemDiscountDisplay.NoDiscountRedemptionIfAny)
        {
          for (int i = 0; i < 6; i++)
            this._Flags[i] = 0;
          String text = parametersBuilder.SetFreeText(tradeItem, quantity, this);
          // An empty note sends nothing.
          if (text != String.Empty)
          {
            if (!this.Writer(0x36, text))
              return new Errors(25);
            if (!this.Reader())
              return new Errors(27);
            if (!this.Parser())
              return new Errors(25);
            if ((this._Flags[0] & 0x20) != 0)
              return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
          }
        }
      }


      return null;
    }

    /// <summary>
    /// Retrieves the state of the fiscal transaction.
    /// </summary>
    /// <param name="state">The state of the fiscal transaction.</param>
    /// <returns>Return null if no error occurs. Otherwise return Albeno.Pos.Errors object.</returns>
    public Errors GetFiscalTransactionState(Albeno.Pos.FiscalTransactionState state)
    {
      if (this._Port == IntPtr.Zero || state == null)
        return new Errors(0);
      for (int idx = 0; idx < 6; idx++)
        this._Flags[idx] = 0;
      if (!this.Writer(0x4C, "T"))
        return new Errors(25);
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);
      if (this._Parse > 0)
      {
        try
        {
          string parse = new string(this._Parser, 0, (int)this._Parse);
          string[] part = parse.Split(new char[] { ',' });
          // The fields are an open flag ('1' when open), a record count, an amount in hundredths
          // and an optional tender in hundredths. A missing fourth field gives a tender of 0.
          state.Open = part[0][0] == '1';
          state.Records = int.Parse(part[1]);
          state.Amount = decimal.Parse(part[2], Albeno.Pos.Formats.Digits.Neutral) / 100;
          state.Tender = part.Length > 3 ? (decimal.Parse(part[3], Albeno.Pos.Formats.Digits.Neutral) / 100) : 0;
          return null;
        }
        catch
        {
        }
        return new Albeno.Pos.Errors(25);
      }
      return new Albeno.Pos.Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
    }

    /// <summary>
    /// Deletes the trade item from the list.
    /// </summary>
    /// <param name="ptr">The trade item reference number.</param>
    /// <returns>Return null if no error occurs. Otherwise return Albeno.Pos.Errors object.</returns>
    public Errors DeleteTradeItem(int ptr)
    {
      if (this._Port == IntPtr.Zero)
        return new Albeno.Pos.Errors(0);
      for (int idx = 0; idx < 6; idx++)
        this._Flags[idx] = 0;
      if (!this.Writer(0x6b, "D" + ptr.ToString()))
        return new Albeno.Pos.Errors(25);
      if (!this.Reader())
        return new Albeno.Pos.Errors(27);
      if (!this.Parser())
        return new Albeno.Pos.Errors(25);
      if ((this._Flags[0] & 0x20) != 0)
        return new Albeno.Pos.Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
      return null;
    }

    /// <summary>
    /// ERROR - this method do not exists in FP 550 GC.
    /// Deletes all trade items from the list.
    /// </summary>
    /// <returns>
    ///  Return null if no error occurs.
    ///  Otherwise return a Albeno.Pos.Errors object.
    /// </returns>
    public Albeno.Pos.Errors DeleteTradeItemAll()
    {
      return null;
    }

    /// <summary>
    /// Retrieves trade item.
    /// </summary>
    /// <param name="tradeItem">The Albeno.Pos.Devices.TradeItem reference to retrieve trade item.</param>
    /// <param name="ptr">The trade item reference number.</param> 
    /// <returns>Return null if no error occurs. Otherwise return Albeno.Pos.Errors object.</returns>
    public Errors GetTradeItem(Albeno.Pos.Devices.TradeItem tradeItem, int ptr)
    {
      if (this._Port == IntPtr.Zero || tradeItem == null)
        return new Errors(0);
      int i;
      for (i = 0; i < 6; i++)
        this._Flags[i] = 0;

      if (!this.Writer(0x6b, "F"))  // Opening of tariff table and reading of the status of the contents of the table
        return new Errors(25);
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);


      for (i = 0; i < 6; i++)
        this._Flags[i] = 0;
      // "R" followed by the number reads one entry. The status of the preceding "F" step is not
      // examined.
      if (!this.Writer(0x6b, "R" + ptr.ToString()))
        return new Errors(25);
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);
      if (this._Parse > 0)
      {
        // A reply starting with 'F' or 'N' means there is no such entry. CheckTradeItem programs
        // the item when it gets this error.
        if ((this._Parser[0] == 'F') || (this._Parser[0] == 'N'))
          return new Errors(23); // 23-ITEM_NOT_FOUND
        try
        {
          string parse = new string(this._Parser, 0, (int)this._Parse);
          string[] part = parse.Split(new char[] { ',' });
          // The first 6 characters of the name field are the "00000 " number prefix that
          // SetTradeItem writes, so they are stripped. "00015 Milk" gives "Milk".
          tradeItem.Name = this.Maps(part[5].Length > 6 ? part[5].Substring(6, part[5].Length - 6) : part[5]);
          // The price is a plain decimal, not hundredths, matching the N2 value SetTradeItem
          // sends.
          tradeItem.Price = decimal.Parse(part[3], Albeno.Pos.Formats.Digits.Neutral);
          tradeItem.Tariff = this.Tariffs(part[2][0]);
          return null;
        }
        catch
        {
        }
        return new Albeno.Pos.Errors(25);
      }
      return new Albeno.Pos.Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
    }

    /// <summary>
    /// Sets trade item.
    /// </summary>
    /// <param name="tradeItem">The Albeno.Pos.Devices.TradeItem reference to processes trade item.</param>
    /// <param name="names">
    /// If equals true the name of the trade item is not changed.
    /// </param>
    /// <returns>Return null if no error occurs. Otherwise return Albeno.Pos.Errors object.</returns>
    public Errors SetTradeItem(TradeItem tradeItem, bool names)
    {
      if (this._Port == IntPtr.Zero || tradeItem == null || tradeItem.Name == null)
        return new Albeno.Pos.Errors(0);
      int i;
      for (i = 0; i < 6; i++)
        this._Flags[i] = 0;

      var parametersBuilder = RegisterReceiptItemParametersBuilderFactory.Create(this.useDiscount && !tradeItem.UsePriceAlways && tradeItem.DiscountPercent > 0, this.fiscalItemDiscountDisplay);
      // With tariff 2, number 15, programming price 3.5 and name "Milk", this sends
      // "PB15,3.50,0,00015 Milk". The 32-character limit includes the 6-character number prefix,
      // which leaves 26 characters for the name.
      if (!this.Writer(0x6b, "P" + this.Tariffs(tradeItem.Tariff) + ((int)tradeItem.Ptr).ToString() + "," + parametersBuilder.GetPriceForProgramming(tradeItem).ToString("N2", Albeno.Pos.Formats.Digits.Neutral) + ",0" + "," + Maps(((int)tradeItem.Ptr).ToString("00000 ") + tradeItem.Name, 32, true)))
        return new Albeno.Pos.Errors(25);
      if (!this.Reader())
        return new Albeno.Pos.Errors(27);
      if (!this.Parser())
        return new Albeno.Pos.Errors(25);
      if ((this._Flags[0] & 0x20) != 0)
        return new Albeno.Pos.Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
      return null;
    }


    public Albeno.Pos.Errors SetTradeItem(TradeItem tradeItem)
    {
      return null;
    }

    public Albeno.Pos.Errors SetTradeItem(ref List<Object> records, byte id, string content)
    {
      return null;
    }
    /// <summary>
    /// Updates price of the trade item.
    /// </summary>
    /// <param name="tradeItem">The Albeno.Pos.Devices.TradeItem reference to processes trade item.</param>
    /// <param name="price">The price of the updated item.</param>
    /// <returns>Return null if no error occurs. Otherwise return Albeno.Pos.Errors object.</returns>
    public Errors UpdateTradeItem(TradeItem tradeItem, decimal price)
    {
      if (this._Port == IntPtr.Zero || tradeItem == null || price <= 0)
        return new Albeno.Pos.Errors(0);
      for (int idx = 0; idx < 6; idx++)
        this._Flags[idx] = 0;
      // "C15,4.20" sets item 15 to 4.20. A price of zero or less is rejected above.
      if (!this.Writer(0x6b, "C" + ((int)tradeItem.Ptr).ToString() + "," + price.ToString("N2", Albeno.Pos.Formats.Digits.Neutral)))
        return new Albeno.Pos.Errors(25);
      if (!this.Reader())
        return new Albeno.Pos.Errors(27);
      if (!this.Parser())
        return new Albeno.Pos.Errors(25);
      if ((this._Flags[0] & 0x20) != 0)
        return new Albeno.Pos.Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
      return null;
    }


    /// <summary>
    /// Check and update trade item.
    /// </summary>
    /// <param name="tradeItem">The Albeno.Pos.Devices.TradeItem reference to check.</param>
    /// <param name="names">If true it update item with the same ptr.</param>
    /// <param name="tariff">The scanned trade item tariff.</param>
    /// <returns>
    /// The return 'null' value of any trade item that is successfully updated or added to fiscal device tariff.
    /// Otherwise returns the Albeno.Pos.Errors object with error number Albeno.Pos.Errors.ERROR_FISCAL_DEVICE_TARIFF.
    /// If the trade item was not successfully updated or added to fiscal device tariff and the tariff is different from 0 the tariff 
    /// parameter contains the actual tariff value.
    /// </returns>
    public Errors CheckTradeItem(TradeItem tradeItem, bool names, ref int tariff)
    {
      if (this._Port == IntPtr.Zero || tradeItem == null)
        return new Errors(0);
      TradeItem tradeItemFiscal = new TradeItem();
      Errors error = this.GetTradeItem(tradeItemFiscal, tradeItem.Ptr);
      if (error == null)
      {
        // A found item is not reprogrammed. Only a differing tariff is reported, through the ref
        // parameter, which is otherwise left unchanged.
        if (tradeItem.Tariff != tradeItemFiscal.Tariff)
          tariff = tradeItemFiscal.Tariff;
        return null;
      }
      // Only "not found" leads to programming the item; any other error is passed back.
      if (error.Ptr == 23) // Item not found
        return this.SetTradeItem(tradeItem, names);
      return error;
    }

    /// <summary>
    /// Retrieves trade items statistics.
    /// </summary>
    /// <param name="tradeItems">The Albeno.Pos.TradeItemsStatistics reference to retrieve trade items statistics.</param>
    /// <returns>Return null if no error occurs. Otherwise return Albeno.Pos.Errors object.</returns>
    public Errors GetTradeItemsStatistics(TradeItemsStatistics tradeItems)
    {
      if (this._Port == IntPtr.Zero || tradeItems == null)
        return new Errors(0);
      for (int idx = 0; idx < 6; idx++)
        this._Flags[idx] = 0;
      if (!this.Writer(0x6b, "I"))
        return new Errors(25);
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);
      if (this._Parse > 0)
      {
        try
        {
          string parse = new string(this._Parser, 0, (int)this._Parse);
          string[] part = parse.Split(new char[] { ',' });
          // The reply carries three integers, read in order into Name, Capacity and Count.
          tradeItems.Name = int.Parse(part[0], Albeno.Pos.Formats.Digits.Neutral);
          tradeItems.Capacity = int.Parse(part[1], Albeno.Pos.Formats.Digits.Neutral);
          tradeItems.Count = int.Parse(part[2], Albeno.Pos.Formats.Digits.Neutral);
          return null;
        }
        catch
        {
        }
        return new Albeno.Pos.Errors(25);
      }
      return new Albeno.Pos.Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
    }

    /// <summary>
    /// Prints the diagnostic report.
    /// </summary>
    /// <returns>
    /// Return null if no error occurs.
    /// Otherwise return Albeno.Pos.Errors object.
    /// </returns>
    public Albeno.Pos.Errors PrintDiagnosticReport()
    {
      if (this._Port == IntPtr.Zero)
        return new Albeno.Pos.Errors(0);
      for (int i = 0; i < 6; i++)
        this._Flags[i] = 0;
      if (!this.Writer(0x47, String.Empty))
        return new Albeno.Pos.Errors(25);
      if (!this.Reader())
        return new Albeno.Pos.Errors(27);
      if (!this.Parser())
        return new Albeno.Pos.Errors(25);
      if ((this._Flags[0] & 0x20) != 0)
        return new Albeno.Pos.Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
      return null;
    }

    /// <summary>
    /// Prints the trade items report.
    /// </summary>
    /// <param name="all">If true print all trade items end the end of the day (logical and phisical Z report).</param>
    /// <returns>Return null if no error occurs. Otherwise return Albeno.Pos.Errors object.</returns>
    public Errors PrintTradeItemsReport(bool all)
    {
      if (this._Port == IntPtr.Zero)
        return new Errors(0);
      for (int i = 0; i < 6; i++)
        this._Flags[i] = 0;
      if (!this.Writer(0x6f, all ? "1" : "2"))
        return new Errors(25);
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);
      if ((this._Flags[0] & 0x20) != 0)
        return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
      return null;
    }

    /// <summary>
    /// Printes the periodic report data.
    /// </summary>
    /// <param name="start">The DateTime value of the periodic start.</param>
    /// <param name="stop">The DateTime value of periodic stop.</param>
    /// <returns>Return null if no error occurs. Otherwise return Albeno.Pos.Errors object.</returns>
    public Errors PrintPeriodicReport(DateTime start, DateTime stop)
    {
      if (this._Port == IntPtr.Zero)
        return new Errors(0);
      // Equal start and stop dates are allowed.
      if (start > stop)
        return new Errors(40); // ERROR_SELECTED_DATA_IS_NOT_PERIOD
      for (int i = 0; i < 6; i++)
        this._Flags[i] = 0;
      // Each date is six digits (day, month, two-digit year), and the two dates are separated by a
      // comma.
      if (!this.Writer(0x4f, start.ToString("ddMMyy") + "," + stop.ToString("ddMMyy")))
        return new Errors(25);
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);
      if ((this._Flags[0] & 0x20) != 0)
        return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
      return null;
    }

    /// <summary>
    /// Printes x report data.
    /// </summary>
    /// <param name="partial">The flag to print partial report if true else print total.</param>
    /// <returns>Return null if no error occurs. Otherwise return Albeno.Pos.Errors object.</returns>
    public Errors PrintXReport(bool partial)
    {
      if (this._Port == IntPtr.Zero)
        return new Errors(0);
      for (int idx = 0; idx < 6; idx++)
        this._Flags[idx] = 0;
      // The data "2" selects the partial report and "3" the total. The Z report uses the same
      // command with "0a".
      if (!this.Writer(0x45, partial ? "2" : "3"))
        return new Errors(25);
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);
      if ((this._Flags[0] & 0x20) != 0)
        return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
      return null;
    }

    /// <summary>
    /// Printes z report data.
    /// </summary>
    /// <returns>Return null if no error occurs. Otherwise return Albeno.Pos.Errors object.</returns>
    public Errors PrintZReport()
    {
      if (this._Port == IntPtr.Zero)
        return new Errors(0);
      for (int i = 0; i < 6; i++)
        this._Flags[i] = 0;
      if (!this.Writer(0x45, "0a"))
        return new Errors(25);
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);
      if ((this._Flags[0] & 0x20) != 0)
        return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
      return null;
    }

    /// <summary>
    /// Starts communications with fiscal device.
    /// </summary>
    /// <returns>
    ///  Returns null if successful, otherwise the following values apply:
    ///  * Albeno.Pos.Errors (20) connection failed.
    ///  * Albeno.Pos.Errors (0) invalid port.
    /// </returns>
    public Errors Start(Serials.Port port)
    {
      // A call made while the port is already open also returns error 20, and the open port is
      // kept.
      if (!this.Started)
      {
        // Port numbers run from 1 to SerialPortCommunicatorUtil.ComPortMaxValue. The device name
        // is "\\.\COM" followed by the number.
        if (port == null || port.PortNumber < 1 || port.PortNumber > SerialPortCommunicatorUtil.ComPortMaxValue)
          return new Errors(0);
        // Share mode 0 opens the port exclusively. FILE_FLAG_OVERLAPPED is needed because Read and
        // Write pass OVERLAPPED structures and wait on their events.
        this._Port =
            Serials.CreateFile(
                "\\\\.\\COM" + port.PortNumber.ToString(),
                Serials.GENERIC_READ | Serials.GENERIC_WRITE,
                0,
                IntPtr.Zero,
                Serials.OPEN_EXISTING,
                Serials.FILE_FLAG_OVERLAPPED,
                IntPtr.Zero);
        // -1 is INVALID_HANDLE_VALUE.
        if (this._Port.ToInt32() != -1)
        {
          // The driver queues are 1024 bytes in each direction, well above the 215-byte reply
          // limit.
          Albeno.Pos.Devices.Serials.SetupComm(this._Port, 1024, 1024);
          Albeno.Pos.Devices.Serials.DCB dcb = new Albeno.Pos.Devices.Serials.DCB();
          dcb.DCBlength = (uint)System.Runtime.InteropServices.Marshal.SizeOf(dcb);
          if (Albeno.Pos.Devices.Serials.GetCommState(this._Port, ref dcb))
          {
            // The line runs at 8 data bits, no parity and one stop bit. Only the baud rate comes
            // from the port settings.
            dcb.BaudRate = port.BaudRate;
            dcb.Parity = 0; // 0-5=no,odd,even,mark,space
            dcb.ByteSize = 8; // 5,6,7,8
            dcb.StopBits = 0; // 0,1,2 = 1, 1.5, 2
            /* clears fOutxCtsFlow, fOutxDsrFlow, fDtrControl, fDsrSensitivity and fRtsControl */
            dcb.fBitFields &= 0xFFFFCF83;
            if (Albeno.Pos.Devices.Serials.SetCommState(this._Port, ref dcb))
            {
              Albeno.Pos.Devices.Serials.COMMTIMEOUTS commout = new Albeno.Pos.Devices.Serials.COMMTIMEOUTS();
              // A driver read ends when bytes arrive more than 100 ms apart or after 10 s in
              // total. A write may take 10 s plus 100 ms per byte.
              commout.ReadIntervalTimeout = 100;
              commout.ReadTotalTimeoutConstant = 10000;
              commout.WriteTotalTimeoutMultiplier = 100;
              commout.WriteTotalTimeoutConstant = 10000;
              if (Albeno.Pos.Devices.Serials.SetCommTimeouts(this._Port, ref commout))
                return null;
            }
          }
          // If any setup step fails, the handle is closed and _Port is reset. Started then stays
          // false and the call returns 20.
          Albeno.Pos.Devices.Serials.CloseHandle(this._Port);
        }
        this._Port = IntPtr.Zero;
      }
      return new Albeno.Pos.Errors(20);
    }

    /// <summary>
    /// Processes A request message.
    /// </summary>
    /// <returns>
    ///  Return null if no error occurs.
    ///  Otherwise return Albeno.Pos.Errors object.
    /// </returns>
    public Errors Status()
    {
      if (this._Port == IntPtr.Zero)
        return new Errors(0);
      for (int i = 0; i < 6; i++)
        this._Flags[i] = 0;
      if (!this.Writer(0x4A, String.Empty))
        return new Errors(25);
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);
      if ((this._Flags[0] & 0x20) != 0)
        return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
      return null;
    }

    /// <summary>
    /// Stops communications.
    /// </summary>
    public void Stop()
    {
      if (this.Started)
      {
        // _Port is reset, so every command returns error 0 until Start is called again.
        Albeno.Pos.Devices.Serials.CloseHandle(this._Port);
        this._Port = IntPtr.Zero;
      }
    }

    #region Event and Properties

    /// <summary>
    /// The loop event.
    /// </summary>
    public event CancelEventHandler LoopEvent;

    private void OnLoopEvent(CancelEventArgs e)
    {
      if (this.LoopEvent != null)
      {
        this.LoopEvent(this, e);
      }
    }

    public event CancelEventHandler WaitChanged;

    private void OnWaitChanged(CancelEventArgs e)
    {
      if (this.WaitChanged != null)
      {
        this.WaitChanged(this, e);
      }
    }

    /// <summary>
    /// The Capacity property.
    /// </summary>
    public int Capacity
    {
      get
      {
        return 65023;
      }
    }

    /// <summary>
    /// The FaultLimit property.
    /// </summary>
    public decimal FaultLimit
    {
      get
      {
        return 1M;
      }
    }

    /// <summary>
    /// The FinishAll property.
    /// </summary>
    public bool FinishAll
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// The FlagBacks property.
    /// </summary>
    public bool FlagBacks
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// The FlagCancel property.
    /// </summary>
    public bool FlagCancel
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// The FlagDetect property.
    /// </summary>
    public bool FlagDetect
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// The FlagDuplicate property.
    /// </summary>
    public bool FlagDuplicate
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// The FlagPaidFault property.
    /// </summary>
    public bool FlagPaidFault
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// The FlagPaidReprintDisplay property.
    /// </summary>
    public int FlagPaidReprintDisplay
    {
      get
      {
        return 377;
      }
    }

    /// <summary>
    /// The FlagSkipOff property.
    /// </summary>
    public bool FlagSkipOff
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// The FlagTimeAdjust property.
    /// </summary>
    public bool FlagTimeAdjust
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// The FlagTimeAdjustOne property.
    /// </summary>
    public bool FlagTimeAdjustOne
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// The FlagZeroPrint property.
    /// </summary>
    public bool FlagZeroPrint
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// The Fiscalized property.
    /// </summary>
    public bool Fiscalized
    {
      get
      {
        // Reads the status of the last parsed reply and sends no command. The same holds for
        // HasDocument and HasReceipt.
        return (this._Flags[5] & 0x8) != 0;
      }
    }

    /// <summary>
    /// The HasDocument property.
    /// </summary>
    public bool HasDocument
    {
      get
      {
        return (this._Flags[2] & 0x20) != 0;
      }
    }

    /// <summary>
    /// The HasReceipt property.
    /// </summary>
    public bool HasReceipt
    {
      get
      {
        return (this._Flags[2] & 0x8) != 0;
      }
    }

    /// <summary>
    /// The Line1 property.
    /// </summary>
    public uint Line1
    {
      get
      {
        return 0;
      }
    }

    /// <summary>
    /// The Line2 property.
    /// </summary>
    public uint Line2
    {
      get
      {
        return 0;
      }
    }

    /// <summary>
    /// The LinePtr property.
    /// </summary>
    public uint LinePtr
    {
      get
      {
        return 6;
      }
    }

    /// <summary>
    /// The LineUser property.
    /// </summary>
    public uint LineUser
    {
      get
      {
        return 7;
      }
    }

    /// <summary>
    /// The PaidBorder property.
    /// </summary>
    public bool PaidBorder
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// The value of paid header.
    /// </summary>
    public int PaidHeader
    {
      get
      {
        return 6;
      }
    }

    /// <summary>
    /// The PaidPartner property.
    /// </summary>
    public bool PaidPartner
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// The RaiseLoop property.
    /// </summary>
    public bool RaiseLoop
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// The RaiseWait property.
    /// </summary>
    public bool RaiseWait
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// The Started property (read only property).
    /// </summary>
    /// <remarks>
    /// If Staterd is false call Start method.
    /// </remarks>
    public bool Started
    {
      get
      {
        return this._Port != IntPtr.Zero;
      }
    }

    /// <summary>
    /// The StatusOnRecord property.
    /// </summary>
    public bool StatusOnRecord
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// The TariffLimit property.
    /// </summary>
    public int TariffLimit
    {
      get
      {
        return 9;
      }
    }

    /// <summary>
    /// The value of s user property.
    /// </summary>
    /// <remarks>
    /// Change the user name.
    /// </remarks>
    public Albeno.Pos.Devices.User User
    {
      get
      {
        return this._User;
      }
    }



    public bool ChangeablePrice
    {
      get
      {
        return true;
      }
    }

    public bool UseDiscount
    {
      get { return this.useDiscount; }
      set
      {
        // The calculator is swapped before the flag is stored, so both always match.
        this.EnablePercentualDiscount(value);
        this.useDiscount = value;
      }
    }

    public FiscalItemDiscountDisplay FiscalItemDiscountDisplay
    {
      get { return this.fiscalItemDiscountDisplay; }
      set { this.fiscalItemDiscountDisplay = value; }
    }

    public bool IsCashbackEnabled(PaymentType type)
    {
      return true;
    }

    public bool RoundTotalOnPayment
    {
      get
      {
        return false;
      }
    }

    public bool NotCloseBillInstitutionOnFiscal
    {
      get
      {
        return false;
      }
    }

    public bool NoVoidItemOnFiscal
    {
      get
      {
        return false;
      }
    }

    public bool SetTimeSynchronizeWithPOS
    {
      get
      {
        return false;
      }
    }


    #endregion

    #region Methods

    public bool FlagNonFiscalReceiptAllowed { get { return true; } }
    public IList<string> AdditionalInfoNonFiscalTextList { get { return this.additionalInfoNonFiscalTextList; } set { this.additionalInfoNonFiscalTextList = value; } }

    public bool OnLineFiscalization { get { return false; } }

    public Errors OpenVoidFiscalReceipt(ReceiptsStatistics statistics, User user, int ptr)
    {
      return null;
    }
    public Errors RegisterVoidReceiptItem(Back tradeItem)
    {
      return null;
    }

    #endregion

    #region Common

    public TradeItem SetTradeItemNonProgrammableItems(TradeItem record, TradeItem tradeItemFiscal)
    {
      return record;
    }

    /// <summary>
    /// Retrieves tariffs data.
    /// </summary>
    /// <param name="tariffs">The Albeno.Pos.Tariffs reference to retrieve tariffs.</param>
    public Errors Tariffs(Tariffs tariffs)
    {
      if (this._Port == IntPtr.Zero || tariffs == null)
        return new Albeno.Pos.Errors(0);
      try
      {
        int idx;
        for (idx = 0; idx < 6; idx++)
          this._Flags[idx] = 0;
        if (!this.Writer(0x53, String.Empty))
          return new Albeno.Pos.Errors(25);
        if (!this.Reader())
          return new Albeno.Pos.Errors(27);
        if (!this.Parser())
          return new Albeno.Pos.Errors(25);
        // A rejection here always gives error 31, without the 30/31 choice.
        if ((this._Flags[0] & 0x20) != 0)
          return new Albeno.Pos.Errors(0x1f);
        string parse = new string(this._Parser, 0, (int)this._Parse);
        string[] part = parse.Split(new char[] { ',' });
        // Field 2 holds eight '0'/'1' characters, one per tariff A–H. A shorter field throws, and
        // the catch returns 25.
        for (idx = 0; idx < 8; idx++)
          tariffs.Used[idx] = part[2][idx] == '1';
        // Index 8 has no device counterpart and is always off; its rate is likewise set to 0
        // below.
        tariffs.Used[8] = false;
        for (idx = 0; idx < 6; idx++)
          this._Flags[idx] = 0;
        if (!this.Writer(0x61, String.Empty))
          return new Albeno.Pos.Errors(25);
        if (!this.Reader())
          return new Albeno.Pos.Errors(27);
        if (!this.Parser())
          return new Albeno.Pos.Errors(25);
        if ((this._Flags[0] & 0x20) != 0)
          return new Albeno.Pos.Errors(0x1f);
        parse = new string(this._Parser, 0, (int)this._Parse);
        part = parse.Split(new char[] { ',' });
        for (idx = 0; idx < 8; idx++)
          tariffs.Tariff[idx] = decimal.Parse(part[idx], Albeno.Pos.Formats.Digits.Neutral);
        tariffs.Tariff[8] = (decimal)0;
        return null;
      }
      catch
      {
      }
      return new Albeno.Pos.Errors(25);
    }
    /// <summary>
    /// Synchronizes the date and time on the fiscal device with the system date/time value.
    /// </summary>
    /// <param name="back">Use day/time saving rule if true.</param>
    /// <returns>Return null if no error occurs. Otherwise return Albeno.Pos.Errors object.</returns>
    public Errors Time(bool back)
    {
      DateTime date = new DateTime();
      TimeSpan spanHour = new TimeSpan(1, 0, 0);
      Errors error = this.Time(ref date);
      if (error != null)
        return error;
      // This shifts the device clock by one hour: back turns 02:30 into 01:30, otherwise 02:30
      // becomes 03:30. A failed read leaves the clock untouched.
      if (back)
        date = date.Subtract(spanHour);
      else
        date = date.Add(spanHour);
      return this.Time(date);
    }

    /// <summary>
    /// Returns the date and time of fiscal device.
    /// </summary>
    /// <param name="date">The string referance.</param>
    /// <returns>
    /// Return null if no error occurs. Otherwise return Albeno.Pos.Errors object.
    /// </returns>
    public Errors Time(ref string date)
    {
      if (this._Port == IntPtr.Zero)
        return new Errors(0);
      for (int i = 0; i < 6; i++)
        this._Flags[i] = 0;
      if (!this.Writer(0x3E, String.Empty))
        return new Errors(25);
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);
      if (this._Parse > 0)
      {
        date = new string(this._Parser, 0, (int)this._Parse);
        return null;
      }
      return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
    }

    /// <summary>
    /// Returns the date and time of fiscal device.
    /// </summary>
    /// <param name="date">The DateTime referance.</param>
    /// <returns>Return null if no error occurs. Otherwise return Albeno.Pos.Errors object.</returns>
    public Errors Time(ref DateTime date)
    {
      if (this._Port == IntPtr.Zero)
        return new Errors(0);
      for (int i = 0; i < 6; i++)
        this._Flags[i] = 0;
      if (!this.Writer(0x3E, String.Empty))
        return new Errors(25);
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);
      if (this._Parse > 0)
      {
        try
        {
          string parse = new string(this._Parser, 0, (int)this._Parse);
          // The reply layout is dd-MM-yy HH:mm with an optional :ss. The year is 2000 plus the two
          // digits. Seconds default to 0 when the reply is 16 characters or fewer.
          date =
              new DateTime(
                  2000 + int.Parse(parse.Substring(6, 2)),
                  int.Parse(parse.Substring(3, 2)),
                  int.Parse(parse.Substring(0, 2)),
                  int.Parse(parse.Substring(9, 2)),
                  int.Parse(parse.Substring(12, 2)),
                  parse.Length > 16 ? int.Parse(parse.Substring(15, 2)) : 0);
          return null;
        }
        catch
        {
        }
        return new Albeno.Pos.Errors(25);
      }
      return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
    }

    /// <summary>
    /// Sets the date and time of fiscal device.
    /// </summary>
    /// <param name="date">The DateTime value to set.</param>
    /// <returns>Return null if no error occurs. Otherwise return Albeno.Pos.Errors object.</returns>
    private Errors Time(DateTime date)
    {
      if (this._Port == IntPtr.Zero)
        return new Errors(0);
      for (int i = 0; i < 6; i++)
        this._Flags[i] = 0;
      // The clock is written in the same layout, always with seconds.
      if (!this.Writer(0x3D, date.ToString("dd-MM-yy HH:mm:ss")))
        return new Errors(25);
      if (!this.Reader())
        return new Errors(27);
      if (!this.Parser())
        return new Errors(25);
      if ((this._Flags[0] & 0x20) != 0)
        return new Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
      return null;
    }

    public Errors SetTime()
    {
      return null;
    }

    public Albeno.Pos.Errors CheckServer(string parameter)
    {
      return null;
    }

    /// <summary>
    /// Sets operator name.
    /// </summary>
    /// <param name="name">The operator name.</param>
    /// <returns>Returns null if no error occurs. Otherwise return Albeno.Pos.Errors object.</returns>
    public Errors SetOperatorName(string name)
    {
      if (this._Port == IntPtr.Zero || name == null)
        return new Albeno.Pos.Errors(0);
      for (int idx = 0; idx < 6; idx++)
        this._Flags[idx] = 0;
      // This uses the driver's own User number and password. The name is cut to 24 characters,
      // with commas turned into points.
      if (!this.Writer(0x66, String.Format("{0},{1},{2}", this.User.Ptr, this.User.Password, this.Maps(name, 24, true))))
        return new Albeno.Pos.Errors(25);
      if (!this.Reader())
        return new Albeno.Pos.Errors(27);
      if (!this.Parser())
        return new Albeno.Pos.Errors(25);
      if ((this._Flags[0] & 0x20) != 0)
        return new Albeno.Pos.Errors((this._Flags[2] & 1) != 0 ? 30 : 0x1f);
      // The local name changes only after the device accepts it.
      this.User.Name = name;
      return null;
    }

    /// <summary>
    /// This function is being added since a bug in certain printers.
    /// </summary>
    /// <remarks>
    /// Equeals CaclulateItemPrice if bug is not in printer. 
    /// </remarks>
    public decimal CalculateItemAmount(SaleItem item)
    {
      return RegisterReceiptItemParametersBuilderFactory
        .CreateCalculator(this.useDiscount && !item.UsePriceAlways && item.DiscountPercent > 0)
        .CalculateAmount(item);
    }

    public decimal CalculateItemPrice(SaleItem item)
    {
      return RegisterReceiptItemParametersBuilderFactory
        .CreateCalculator(this.useDiscount && !item.UsePriceAlways && item.DiscountPercent > 0).CalculatePrice(item);
    }

    #endregion

    #region Miscellaneous

    public event OnMessageReceivedHandler OnMessageReceived;

    public Errors PrintFiscalWriter(IList<FiscalWriterHelper> fiscalWriters)
    {
      return null;
    }



    #endregion

    #region Communication

    /// <summary>
    /// Maps the device character set to the local character set.
    /// </summary>
    /// <param name="buffer">The text received from the device.</param>
    /// <returns>The mapped text.</returns>
    private string Maps(string buffer)
    {
      string result = String.Empty;
      if (buffer != null && buffer.Length > 0)
      {
        foreach (char c in buffer)
        {
          int code = c;
          // Printable ASCII passes through unchanged. Device codes 192–216 and 224–248 move up by
          // 848 into the Cyrillic block, so 192 becomes U+0410. Any other code goes through the
          // switch, and unlisted codes become '?'.
          if (code >= 32 && code < 127)
            result += c;
          else if ((code >= 192 && code < 217) || (code >= 224 && code < 249))
            result += (char)(code + 848);
          else
          {
            switch (code)
            {
              case 138: result += 'Š'; break;
              case 142: result += 'Ž'; break;
              case 154: result += 'š'; break;
              case 158: result += 'ž'; break;
              case 198: result += 'Ć'; break;
              case 200: result += 'Č'; break;
              case 208: result += 'Đ'; break;
              case 230: result += 'ć'; break;
              case 232: result += 'č'; break;
              case 240: result += 'đ'; break;
              default: result += '?'; break;
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Maps the local character set to the device character set.
    /// </summary>
    /// <param name="buffer">The text to send to the device.</param>
    /// <param name="length">The maximum length of the result, zero for no limit.</param>
    /// <param name="point">If true commas are replaced with points.</param>
    /// <returns>The mapped text.</returns>
    private string Maps(string buffer, int length, bool point)
    {
      string result = String.Empty;
      if (buffer != null)
      {
        // Commas become points when the text goes into a comma-separated field, so the text cannot
        // split the command's fields.
        if (point)
          buffer = buffer.Replace(",", ".");
        if (buffer.Length > 0)
        {
          foreach (char c in buffer)
          {
            int code = c;
            // This reverses the inbound shift: U+0410–U+0428 and U+0430–U+0448 move down by 848 to
            // 192–216 and 224–248. Latin letters with diacritics get single-byte codes, e.g. 'Ć'
            // (U+0106) is sent as 198. The result always stays below 256, as Writer needs.
            if (code >= 32 && code < 127)
              result += c;
            else if ((code >= 1040 && code < 1065) || (code >= 1072 && code < 1097))
              result += (char)(code - 848);
            else
            {
              switch (code)
              {
                case 262: result += 'Æ'; break;
                case 263: result += 'æ'; break;
                case 268: result += 'È'; break;
                case 269: result += 'è'; break;
                case 272: result += 'Ð'; break;
                case 273: result += 'ð'; break;
                case 352: result += '\u008A'; break;
                case 353: result += '\u009A'; break;
                case 381: result += '\u008E'; break;
                case 382: result += '\u009E'; break;
                default: result += '?'; break;
              }
            }
          }
          // Truncation happens after mapping. Mapping turns one character into one character, so
          // the limit counts device bytes.
          if (length > 0 && result.Length > length)
            result = result.Substring(0, length);
        }
      }
      return result;
    }

    /// <summary>
    /// Maps the local character set to the device character set for the customer display.
    /// </summary>
    /// <param name="buffer">The text to send to the device.</param>
    /// <param name="length">The maximum length of the result, zero for no limit.</param>
    /// <returns>The mapped text.</returns>
    private string Maps2(string buffer, int length)
    {
      // This is the same mapping as Maps with point set to false, and it is used for the customer
      // display text.
      string result = String.Empty;
      if (buffer != null && buffer.Length > 0)
      {
        foreach (char c in buffer)
        {
          int code = c;
          if (code >= 32 && code < 127)
            result += c;
          else if ((code >= 1040 && code < 1065) || (code >= 1072 && code < 1097))
            result += (char)(code - 848);
          else
          {
            switch (code)
            {
              case 262: result += 'Æ'; break;
              case 263: result += 'æ'; break;
              case 268: result += 'È'; break;
              case 269: result += 'è'; break;
              case 272: result += 'Ð'; break;
              case 273: result += 'ð'; break;
              case 352: result += '\u008A'; break;
              case 353: result += '\u009A'; break;
              case 381: result += '\u008E'; break;
              case 382: result += '\u009E'; break;
              default: result += '?'; break;
            }
          }
        }
        if (length > 0 && result.Length > length)
          result = result.Substring(0, length);
      }
      return result;
    }

    /// <summary>
    /// Validates the received message and extracts its data and status flags.
    /// </summary>
    /// <returns>True if the received message is valid.</returns>
    private bool Parser()
    {
      // This is cleared first so that a rejected reply never leaves the data length of the
      // previous reply behind.
      this._Parse = 0;
      // A valid reply has at least 17 bytes. It starts with SOH, length, and the echoed sequence
      // and command, followed by the data. After the data come 0x04, six status bytes, 0x05, four
      // checksum bytes and ETX. The marker checks count back from the end, so the data length may
      // vary.
      if (this._Read > 16 &&
          this._Reader[0] == 1 &&
          this._Reader[2] == this._Writer[2] &&
          this._Reader[3] == this._Writer[3] &&
          this._Reader[this._Read - 13] == 4 &&
          this._Reader[this._Read - 6] == 5 &&
          this._Reader[this._Read - 1] == 3)
      {
        // The six status bytes sit between the 0x04 and 0x05 markers. Every caller reads _Flags
        // right after this call.
        Array.Copy(this._Reader, (int)(this._Read - 12), this._Flags, 0, 6);
        // The data runs from index 4 up to the 0x04 marker, so its length is the frame length
        // minus 17; a 40-byte reply carries 23 characters. The 215-byte limit in Reader caps this
        // at 198, which is the size of _Parser.
        this._Parse = this._Read - 17;
        if (this._Parse > 0)
          Array.Copy(this._Reader, 4, this._Parser, 0, (int)this._Parse);
        if (Logger.Log.IsDebugEnabled)
          Logger.Log.DebugFormat("Printer flags: {0}", Albeno.Commons.Binary.ByteArrayHexFormatter.Format(this._Flags));
        return true;
      }
      return false;
    }

    /// <summary>
    /// Reads a single byte from the port.
    /// </summary>
    /// <param name="wait">The time to wait in milliseconds.</param>
    /// <returns>True if a byte was read.</returns>
    private bool Read(int wait)
    {
      uint count = 0;
      // _Buffer holds one byte, so replies are read byte by byte. An immediate completion needs no
      // wait.
      if (Serials.ReadFile(this._Port, this._Buffer, 1, ref count, ref this._OverlappedRead[0]))
        return count == 1;
      if (System.Runtime.InteropServices.Marshal.GetLastWin32Error() == Serials.ERROR_IO_PENDING) // ERROR_IO_PENDING
      {
        // A read still pending after the timeout is cancelled. GetOverlappedResult is asked not to
        // block, so it leaves count at 0 and returns false.
        if (!this._EventRead.WaitOne(wait, false)) Serials.CancelIo(this._Port);
        Serials.GetOverlappedResult(this._Port, ref this._OverlappedRead[0], ref count, false);
        return count == 1;
      }
      return false;
    }

    /// <summary>
    /// Reads the response message from the device.
    /// </summary>
    /// <returns>True if the whole message was read.</returns>
    private bool Reader()
    {
      // Counts NAKs for this reply only. Two resends are made, and a third NAK fails the call.
      byte retries = 0;
      this._Read = 0;
      while (true)
      {
        // Each byte gets up to 11 seconds. A longer gap ends the read with failure.
        if (!this.Read(11000))
          return false;
        byte value = this._Buffer[0];
        // ETX ends the reply and is stored, so Parser can check the last byte.
        if (value == 3)
        {
          this._Reader[this._Read++] = 3;
          return true;
        }
        if (value == 21) // NAK, repeat the request
        {
          retries++;
          if (retries < 3 && this.Write(11000))
          {
            // The resent frame is the same buffer with the same sequence byte, and the partial
            // reply read so far is dropped.
            this._Read = 0;
            continue;
          }
          return false;
        }
        // SYN bytes are neither stored nor counted against the retries. As long as each one
        // arrives within the wait, the caller keeps waiting.
        if (value == 22) // SYN, the device is busy
          continue;
        this._Reader[this._Read++] = value;
        // 215 bytes without an ETX would overrun _Reader, so the read fails here.
        if (this._Read > 214)
          return false;
      }
    }

    /// <summary>
    /// Converts the device tariff letter to the tariff number.
    /// </summary>
    private byte Tariffs(char tariff)
    {
      switch (tariff)
      {
        // Letters A–H map to 1–8. Any other character gives 0.
        case 'A': return 1;
        case 'B': return 2;
        case 'C': return 3;
        case 'D': return 4;
        case 'E': return 5;
        case 'F': return 6;
        case 'G': return 7;
        case 'H': return 8;
        default: return 0;
      }
    }

    /// <summary>
    /// Converts the tariff number to the device tariff letter.
    /// </summary>
    private char Tariffs(byte tariff)
    {
      switch (tariff)
      {
        case 1: return 'A';
        case 2: return 'B';
        case 3: return 'C';
        case 4: return 'D';
        case 5: return 'E';
        case 6: return 'F';
        case 7: return 'G';
        case 8: return 'H';
        // Zero and values above 8 give '\0', which SetTradeItem would send as the tariff letter.
        default: return '\0';
      }
    }

    /// <summary>
    /// Writes the prepared request message to the port.
    /// </summary>
    /// <param name="wait">The time to wait in milliseconds.</param>
    /// <returns>True if the whole message was written.</returns>
    private bool Write(int wait)
    {
      uint count = 0;
      if (Serials.WriteFile(this._Port, this._Writer, this._Write, ref count, ref this._OverlappedWrite[0]))
        return count == this._Write;
      if (System.Runtime.InteropServices.Marshal.GetLastWin32Error() == Serials.ERROR_IO_PENDING) // ERROR_IO_PENDING
      {
        // As in Read, a write still pending after the wait returns false, because count stays
        // below _Write.
        this._EventWrite.WaitOne(wait, false);
        Serials.GetOverlappedResult(this._Port, ref this._OverlappedWrite[0], ref count, false);
        return count == this._Write;
      }
      return false;
    }

    /// <summary>
    /// Builds the request message with checksum and sends it to the device.
    /// </summary>
    /// <param name="id">The command code.</param>
    /// <param name="content">The command data.</param>
    /// <returns>True if the message was sent.</returns>
    private bool Writer(byte id, string content)
    {
      char[] data = content.ToCharArray();
      // The frame is the data plus ten fixed bytes. SOH, length, sequence and command come before
      // the data; the 0x05 marker, four checksum digits and ETX come after it. Five data bytes
      // give a 15-byte frame.
      this._Write = (uint)(10 + data.Length);
      // The frame has to fit the 213-byte _Writer array, so the data may be at most 203 bytes.
      // Longer content is not sent and the call returns false.
      if (this._Write < 214)
      {
        // The sequence byte runs from 32 to 127 and then wraps back to 32. Because it starts at
        // 127, the first frame after construction carries 32. Parser requires the reply to echo
        // this byte and the command, so a late reply to an earlier request is rejected.
        this._Tag++;
        if (this._Tag > 127)
          this._Tag = 32;
        // The length byte counts the bytes ahead of the 0x05 marker, plus 32. A 15-byte frame has
        // its marker at index 9, so it sends 9 + 32 = 41.
        byte value = (byte)(this._Write - 6 + 32);
        // The checksum covers the length byte, sequence, command and the 0x05 marker, and the loop
        // below adds each data byte. SOH and ETX are left out.
        uint sum = (uint)value + this._Tag + id + 5;
        this._Writer[0] = 1;
        this._Writer[1] = value;
        this._Writer[2] = this._Tag;
        this._Writer[3] = id;
        this._Writer[this._Write - 6] = 5;
        this._Writer[this._Write - 1] = 3;
        for (int i = 0; i < data.Length; i++)
        {
          // Each character is cast to a byte, so only codes up to 255 reach the device intact. The
          // Maps helpers keep their output inside that range.
          value = (byte)data[i];
          this._Writer[i + 4] = value;
          sum += value;
        }
        // The sum is written as four hex digits, and A–F are lowered by 7 so every digit falls in
        // 0x30–0x3F. A sum of 0x01AB goes out as 0x30, 0x31, 0x3A, 0x3B.
        char[] check = sum.ToString("X4").ToCharArray();
        for (int i = 0; i < 4; i++)
        {
          value = (byte)check[i];
          if (char.IsLetter(check[i]))
            value -= 7;
          this._Writer[(int)this._Write - 5 + i] = value;
        }
        return this.Write(11000);
      }
      return false;
    }

    #endregion
  }
}
