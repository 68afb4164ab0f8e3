/*
 * Drives a fiscal-printer reports menu for a POS form, plus static SCO variants that run the same
 * report actions without dialogs and return a message string, empty on success. The inherited Ptr
 * tracks state: 0 to 8 select a row on pageStart, 10 and 11 mean the period date-entry page, and
 * 20 means the open-sessions page. Row Mastered handlers call ReportPtr to move Ptr, and
 * buttonOk_Clicked or Enter dispatches on Ptr to the action methods that call IFiscal. The Z flow
 * passes a new Finish object and the stored "pos.finish" time to host.Finish. If no sessions come
 * back, it prints Z, clears the listed fiscal items, saves the new "pos.finish" and may wipe
 * printer records. The static printerName is shared by the instance and SCO paths.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Data;
using System.Diagnostics;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Controls;
using Albeno.Fiscal.Hubie;

namespace Albeno.Pos.UI.Forms
{
	/// <summary>Izveštaji</summary>
	class Reports : Albeno.Pos.UI.Forms.Base
	{
		/// <summary>
		/// Holds the Rights dialog only while it is shown modally, so OnBuffer can forward scanned
		/// or typed input to it. It is null at all other times.
		/// </summary>
		private Base buffer;
		private readonly IFiscal fiscal;
		private readonly string agentIp;
		private readonly Host host;
		private readonly int FkKasir;
		private readonly int SectorId;
		/// <summary>
		/// Static, so every Reports instance and the static SCO methods share one value. The
		/// constructor and OnReportsSCO_Z each overwrite it, and the last one to write wins before
		/// DeleteFiscalRecords or the SCO delete factory reads it.
		/// </summary>
		private static string printerName;
		private Albeno.Pos.UI.Controls.Header headerReports;
		private System.Windows.Forms.Label labelReports;
		private System.Windows.Forms.Panel pageStart;
		private System.Windows.Forms.Panel pagePeriod;
		private System.Windows.Forms.Panel pageSessions;
		private Albeno.Pos.UI.Controls.Report reportDiagnostic;
		private Albeno.Pos.UI.Controls.Report reportRecords;
		private Albeno.Pos.UI.Controls.Report reportSolds;
		private Albeno.Pos.UI.Controls.Report reportZ;
		private Albeno.Pos.UI.Controls.Report reportX;
		private Albeno.Pos.UI.Controls.Report reportPeriod;
		private Albeno.Pos.UI.Controls.Button buttonOk;
		private Albeno.Pos.UI.Controls.Button buttonEnd;
		private Albeno.Pos.UI.Controls.Button buttonBack;
		private Albeno.Pos.UI.Controls.Sessions sessionsReports;
		private Albeno.Pos.UI.Controls.Date dateStart;
		private Albeno.Pos.UI.Controls.Date dateEnd;
		private Albeno.Pos.UI.Controls.Digits digitsPeriod;
		private Albeno.Pos.UI.Controls.Report reportTimes;
		private IFiscalsWrapper fiscalsWrapper;
		private System.ComponentModel.Container components;
		private LabelAlertFrame labDisplayChange;
		/// <summary>
		/// Created at field initialisation instead of in InitializeComponent, so the object already
		/// exists when OnInitEcho positions it and adds it to pageStart.
		/// </summary>
		private Albeno.Pos.UI.Controls.Report reportFiscalECHO=new Albeno.Pos.UI.Controls.Report();
		private Albeno.Pos.UI.Controls.Report forceFiscalReceiptClose=new Albeno.Pos.UI.Controls.Report();



		/// <summary>Konstruktor</summary>
		/// <param name="host">Host</param>
		/// <param name="fiscal">Fiskalni štampač</param>
		/// <param name="agentIp">IP agenta SP</param>
		/// <param name="fkkasir">Fk kasir</param>
		/// <param name="sectorId">Sector id</param>
		/// <param name="printername">Printer name</param>
		/// <param name="fiscalsWrapper">Fiscals wrapper</param>
		public Reports(Host host, IFiscal fiscal, string agentIp, int fkkasir, int sectorId, string printername,
			IFiscalsWrapper fiscalsWrapper)
		{
			// Must run before the lines below, which use buttonOk, labelReports and pageStart.
			InitializeComponent();
			this.fiscal=fiscal;
			this.agentIp=agentIp;
			this.host=host;
			this.FkKasir=fkkasir;
			this.SectorId=sectorId;

			// Without a touch screen, the on-screen OK and End buttons and the keypad are hidden.
			// Input then arrives through the OnEnter, OnEscape, OnDigit and OnArrow overrides.
			if (!Base.Touch)
				this.buttonOk.Visible=this.buttonEnd.Visible=this.digitsPeriod.Visible=false;

			printerName=printername;

			this.labelReports.Text=Strings.List[55];

			// These calls need pageStart from InitializeComponent. The two runtime rows are placed
			// under reportTimes (Y 384) at Y 428 and 472, each 44 pixels high like the designer
			// rows.
			OnInitEcho();
			OnInitTimes();
			OnInitForceFiscalReceiptClose();

			// The wrapper must be stored before its Ptr values are read. The same values are later
			// used by OnX and OnZ as Strings.List indexes for their confirmation prompts.
			this.fiscalsWrapper=fiscalsWrapper;
			this.reportDiagnostic.Ptr=this.fiscalsWrapper.OnDiagnosticPtr;
			this.reportX.Ptr=this.fiscalsWrapper.OnReportXPtr;
			this.reportZ.Ptr=this.fiscalsWrapper.OnReportZPtr;
		}



		/// <summary>Inicijalizuj</summary>
		private void OnInitTimes()
		{
			// Only printers that synchronise their time with the POS get a different Ptr on the
			// times row. All others keep the 220 set in InitializeComponent.
			if (this.fiscal.SetTimeSynchronizeWithPOS)
			{
				this.reportTimes.Ptr=758;
			}
		}



		/// <summary>Inicijalizuj</summary>
		private void OnInitEcho()
		{
			this.reportFiscalECHO.Anchor=AnchorStyles.Left|AnchorStyles.Right;
			this.reportFiscalECHO.Location=new System.Drawing.Point(0, 428);
			this.reportFiscalECHO.Name="reportFiscalECHO";
			this.reportFiscalECHO.Size=new System.Drawing.Size(800, 44);
			this.reportFiscalECHO.Ptr=754;
			this.reportFiscalECHO.TabIndex=22;
			this.reportFiscalECHO.Mastered+=new System.EventHandler(this.reportFiscalECHO_Mastered);
			this.pageStart.Controls.Add(this.reportFiscalECHO);
			// The row is always created and added to pageStart, but it is shown only when the
			// printer is an FpFX1300mk.
			if (!(this.fiscal is Devices.FpFX1300mk))
				this.reportFiscalECHO.Visible=false;
		}



		/// <summary>Inicijalizuj</summary>
		private void OnInitForceFiscalReceiptClose()
		{
			this.forceFiscalReceiptClose.Anchor=AnchorStyles.Left|AnchorStyles.Right;
			this.forceFiscalReceiptClose.Location=new System.Drawing.Point(0, 472);
			this.forceFiscalReceiptClose.Name="forceFiscalReceiptClose";
			this.forceFiscalReceiptClose.Size=new System.Drawing.Size(800, 44);
			this.forceFiscalReceiptClose.Ptr=818;
			this.forceFiscalReceiptClose.TabIndex=23;
			this.forceFiscalReceiptClose.Mastered+=new EventHandler(forceFiscalReceiptClose_Mastered);
			this.pageStart.Controls.Add(this.forceFiscalReceiptClose);

			// Same visibility rule as the echo row: visible only for FpFX1300mk.
			if (!(this.fiscal is Devices.FpFX1300mk))
				this.forceFiscalReceiptClose.Visible=false;
		}



		/// <summary>Sinhronizuj vreme POS -> Fiskalni</summary>
		private void OnSynchronizeTimesPOS2Fiscal()
		{

			// The current POS time is passed by ref to fiscal.Time. A null result shows the
			// success message. Error Ptr 25 shows the error and stops. Any other error asks for
			// permission and then calls SetTime, appending that call's error text if it fails. If
			// the user refuses, the method returns without a message.
			DateTime dt=System.DateTime.Now;
			Albeno.Pos.Errors e=this.fiscal.Time(ref dt);
			if (e!=null)
			{

				if (e.Ptr==25)
				{
					Forms.Message.Show(this, Strings.List[2], e.Message, null);
					return;
				}
				else if (Forms.Permit.Show(this, e.Message, Strings.List[3]))
				{
					e=this.fiscal.SetTime();
					Forms.Message.Show(this, Strings.List[2], Strings.List[759]+((e!=null) ? "\n"+e.Message : string.Empty), null);
					return;
				}

			}
			else
			{
				Forms.Message.Show(this, Strings.List[2], Strings.List[759], null);
				return;
			}


		}



		/// <summary>Dohvati vrednost fiskalnog parametra</summary>
		private void OnSIM()
		{
			string result=string.Empty;
			// The parameter is read from the dialog before the using block disposes it. An empty
			// or null result skips the check entirely.
			using (FiscalParameterChoice fpc=new FiscalParameterChoice(fiscal))
			{

				fpc.ShowDialog(this);
				result=fpc.Result;

			}

			if (!string.IsNullOrEmpty(result))
			{

				// Repeats CheckServer until it returns null or the user declines the retry prompt.
				// The Wait box is closed before each prompt, so it never stays over the dialog.
				do
				{

					Wait w=Wait.Show(Strings.List[9]);
					Albeno.Pos.Errors e=this.fiscal.CheckServer(result);
					w.Close();

					//OKE GOTOV
					if (e==null)
						return;

				} while (Permit.Show(this, Strings.List[31]+"\n"+Strings.List[462], Strings.List[0]));
			}
		}



		/// <summary>Zatvaranje slogja na fiskalnom</summary>
		private void OnForceCloseReceipt()
		{
			// The first attempt uses ReceiptsStatistics(false). Only if that fails is a second
			// attempt made with true, and only the second failure is reported to the user.
			ReceiptsStatistics rs=new ReceiptsStatistics(false);
			Albeno.Pos.Errors e=this.fiscal.CloseFiscalReceipt(rs);
			if (e!=null)
			{
				rs=new ReceiptsStatistics(true);
				e=this.fiscal.CloseFiscalReceipt(rs);
				if (e!=null)
				{
					Forms.Message.Show(this, Strings.List[2], Strings.List[72], e.Message);
				}
			}
		}



		/// <summary>Izvrši izveštaj</summary>
		/// <param name="sender">Jabuka</param>
		/// <param name="e">Event</param>
		private void forceFiscalReceiptClose_Mastered(object sender, EventArgs e)
		{
			// Ptr 8 and 7 match the buttonOk_Clicked cases that run OnForceCloseReceipt and OnSIM
			// for these two runtime rows.
			this.ReportPtr(8);
		}



		/// <summary>Izvrši izveštaj</summary>
		/// <param name="sender">Jabuka</param>
		/// <param name="e">Event</param>
		private void reportFiscalECHO_Mastered(object sender, EventArgs e)
		{
			this.ReportPtr(7);
		}



		/// <summary>Svi X izveštaji</summary>
		/// <param name="host">Host</param>
		/// <param name="fiscal">IFiscal</param>
		/// <param name="agentIp">Agent IP</param>
		public static string OnReportsSCO_X(Host host, IFiscal fiscal, string agentIp)
		{
			// Returns an empty string when PrintXReport succeeds. Otherwise it returns the error
			// text; a thrown exception is logged and turned into an Errors object first.
			string exception = string.Empty;
			Albeno.Pos.Errors e;

			try
			{

				e = fiscal.PrintXReport(false);

			}
			catch (Exception er)
			{

				e = new Albeno.Pos.Errors(er.Message);
				Logger.Log.Error("Albeno.Pos.UI.Forms.Reports.OnX()", er);

			}


			if (e != null)
			{
				exception = e.Message;
			}

			return exception;
		}



		/// <summary>Svi Z izveštaji</summary>
		/// <param name="host">Host</param>
		/// <param name="fiscal">IFiscal</param>
		/// <param name="agentIp">Agent IP</param>
		/// <param name="sectorId">Sector id</param>
		/// <param name="printername">Printer Name</param>
		public static string OnReportsSCO_Z(Host host, IFiscal fiscal, string agentIp, int sectorId, string printername)
		{
			string exception = string.Empty;

			// Overwrites the shared static printerName, so the delete-records factory call further
			// down sees this caller's printer.
			printerName=printername;

			// The timestamp is captured before any printer work. It is saved as "pos.finish" only
			// once the listed fiscal items have been cleared.
			DateTime finish=System.DateTime.Now;
			Finish _finish=new Finish();

			ReportZResultFiscal reportZResultFiscal=new ReportZResultFiscal();
			int marker=0;
			string exceptionZ=string.Empty;

			// FP-600/150/700cg
			if (fiscal is Fp600 || fiscal is Fp150 || fiscal is Fp700cg || fiscal is Fp550cg || fiscal is Fp160cg)
			{
				// For these five models the remaining Z count is read first and logged as
				// GetZReportsFreeSpace. The cashier argument is -1, and sectorId sits in the
				// position that OnZ fills with the department id.
				Albeno.Pos.Errors e=fiscal.RemainingZReport(reportZResultFiscal);
				//Svi FP-600/150/700cg
				if (e==null)
				{
					marker=reportZResultFiscal.GetReportsFreeSpace;
					Host.InsertInputTimeSpan(marker.ToString(), finish, finish, PromptSpanLogType.GetZReportsFreeSpace, -1,
						host.ConnectionString, sectorId, host.PosNumber);
					exceptionZ="\nBROJ PREOSTALIH Z IZVESTAJA U MEMORIJI STAMPACA: "+reportZResultFiscal.GetReportsFreeSpace.ToString();
				}
			}
			// host.Finish fills _finish.Sessions and _finish.Fiscals from the stored "pos.finish"
			// time, or from a fixed early default when nothing has been stored. Any error here
			// ends the method with the Strings.List[72] message.
			Albeno.Pos.Errors er=host.Finish(_finish, Setup.Get("pos.finish", new DateTime(1800, 01, 01)));

			if (er==null)
			{

				// A Z report is printed only when no sessions are returned. Otherwise the caller
				// receives Strings.List[103] and nothing is printed.
				if (_finish.Sessions.Count==0)
				{

					if (fiscal is Fp600 || fiscal is Fp150 || fiscal is Fp700cg || fiscal is Fp550cg || fiscal is Fp160cg)
					{
						//U logu za Z beleži se kao "Nepoznat vremenski okvir"
						er=fiscal.PrintZReportLogged(reportZResultFiscal);
						// The Z log row is inserted only after a successful logged print. -2 is
						// passed where the interactive Finish passes this.FkKasir.
						if (er==null)
						{
							int fkOrgUnit=host.GetFkOrgUnit(0, host.PosNumber);
							er=host.InsertLogZReport(reportZResultFiscal, -2, fkOrgUnit, fiscal);
						}
					}
					else
					{
						er=fiscal.PrintZReport();
					}

					if (er==null)
					{

						string exception1=null;
						// The on-demand request runs only when host.Server is set. Its failure
						// does not stop the flow; it only adds Strings.List[108] to the trailing
						// message.
						if (host.Server!=null)
						{

							IRequestOnDemand requestOnDemand=new RequestOnDemandFactory().Create(host, agentIp);
							if (!requestOnDemand.Request())
							{
								exception1=Albeno.Pos.UI.Strings.List[108];
							}

						}

						if (_finish.Fiscals.Count>0)
						{

							// FinishAll printers clear every collected item id in one Finish call.
							// Other printers delete the items one by one with DeleteTradeItem.
							if (fiscal.FinishAll)
							{
								er=fiscal.Finish(_finish.Fiscals);
								if (er==null)
								{
									Setup.Set("pos.finish", finish);
								}
								else
								{
									exception1=exception1==null ? Albeno.Pos.UI.Strings.List[109] :
										exception1+"\n"+Albeno.Pos.UI.Strings.List[109];
								}
							}
							else
							{
								int i;
								// The loop breaks only on error Ptr 27; other errors are
								// overwritten by the next iteration. Example: with 3 ids and error
								// 27 on the second, i stays 1, "pos.finish" is not saved and
								// Strings.List[109] is added.
								for (i=0; i<_finish.Fiscals.Count; i++)
								{
									Albeno.Pos.Errors e1=fiscal.DeleteTradeItem((int)_finish.Fiscals[i]);
									er=e1;
									if (e1!=null && er.Ptr==27)
									{
										exception="Fiskalni stampac nedostupan";
										break;
									}
								}

								if (i>=_finish.Fiscals.Count)
								{
									Setup.Set("pos.finish", finish);
								}
								else
								{
									exception1=exception1==null ? Strings.List[109] :
										exception1+"\n"+Strings.List[109];
								}
							}
						}
						else
						{
							Setup.Set("pos.finish", finish);
						}

						// A null exception1 means printing, the request and the clearing all
						// succeeded. The result then carries the finish time, and the configured
						// delete-records step may run.
						if (exception1==null)
						{
							// Izvestaj je uspesno stampan.
							exception=Strings.List[99]+" - "+finish.ToString("dd.MM.yyyy HH:mm:ss");

							// Only an Ok result from the configuration factory starts the printer
							// record wipe. Any other ThreeStateResultType skips it.
							ThreeStateResultType f = new FiscalDeleteRecordsConfigurationFactory().Create( fiscal, sectorId, printerName);

							if (f == ThreeStateResultType.Ok)

							{
								OnDeleteFiscalRecordsSCO(fiscal);
							}
						}
						else
						{
							// Izvestaj je uspesno stampan, ali:
							exception=Strings.List[100]+" - "+exception1;
						}

					}
					else if (er.Ptr==540)
					{
						// Error Ptr 540 gets its own text. Every other print failure falls to the
						// generic Strings.List[64] message below.
						exception=Strings.List[105]+" - "+Strings.List[540];
					}
					else
					{
						exception=Strings.List[105]+" - "+Strings.List[64];
					}

				}
				else
				{
					exception=Strings.List[103];
				}

			}
			else
			{
				exception=Strings.List[72]+" - "+er.Message;
			}

			return exception;
		}



		/// <summary>Izvešatj za promenu vremena</summary>
		/// <param name="host">Host</param>
		/// <param name="fiscal">IFiscal</param>
		/// <param name="agentIp">Agent IP</param>
		/// <param name="back">Back</param>
		public static string OnReportsSCO_OnTimes(Host host, IFiscal fiscal, string agentIp, bool back)
		{
			string exception = string.Empty;

			// Time adjustment runs only when the printer reports FlagTimeAdjust. Otherwise the
			// caller gets Strings.List[222].
			if (fiscal.FlagTimeAdjust)
			{

				DateTime dtO;
				dtO=new DateTime();
				if (fiscal.Time(ref dtO)!=null)
					dtO=DateTime.MinValue;

				Albeno.Pos.Errors e = null;
				try
				{
					// fiscal.Time(back) does the adjustment, with back passed straight through. A
					// thrown exception is logged and converted so the caller still receives a
					// message string.
					e = fiscal.Time(back);
				}
				catch (Exception er)
				{
					e = new Albeno.Pos.Errors(er.Message);
					Logger.Log.Error("Albeno.Pos.UI.Forms.Times.Time()", er);
				}

				if (e != null)
				{
					exception = Strings.List[64]+" - "+e.Message;
				}

			}
			else
			{
				exception = Strings.List[222];
			}

			return exception;
		}



		/// <summary>Kreiranje periodičnog izveštaja</summary>
		/// <param name="fiscal">IFiscal</param>
		/// <param name="start">Datum početka</param>
		/// <param name="end">Datum kraja</param>
		public static  string OnReportsSCO_Period(IFiscal fiscal, string start, string end)
		{
			string exception = string.Empty;

			//promena formata ulaza - pretvaranje u ispravan format
			DateTime dateStart;

			try
			{

				// Accepts either eight bare digits "ddMMyyyy", which get dots inserted after the
				// 2nd and 4th characters, or the already dotted form. A null string throws inside
				// the try and ends up as MinValue.
				if (start.Length == 8)
				{
					start = start.Substring(0, 2)+"."+start.Substring(2, 2)+"."+start.Substring(4, 4);
				}

				// Parsing uses the current thread culture. Any failure leaves MinValue, whose year
				// of 1 is caught by the year check below.
				dateStart = DateTime.ParseExact(start, "dd.MM.yyyy", System.Threading.Thread.CurrentThread.CurrentCulture);
			}
			catch
			{
			    Logger.Log.Error("Albeno.Pos.UI.Forms.Reports.OnReportsSCO_Period() ... dateStart not valid = "+start);
				dateStart = DateTime.MinValue;
			}

			DateTime dateEnd;

			try
			{

				if (end.Length == 8)
				{
					end = end.Substring(0, 2) + "." + end.Substring(2, 2) + "." + end.Substring(4, 4);
				}

				dateEnd = DateTime.ParseExact(end, "dd.MM.yyyy", System.Threading.Thread.CurrentThread.CurrentCulture);
			}
			catch
			{
				Logger.Log.Error("Albeno.Pos.UI.Forms.Reports.OnReportsSCO_Period() ... dateEnd not valid = "+end);
				dateEnd = DateTime.MinValue;
			}

			//Sprečavanje štampe za datume koji nisu parsovani
			//ukoliko se string ne paresuje na sledeći način: 31.03.2021 u formatu dd.mm.yyyy
			if (dateStart.Year < 2000 || dateEnd.Year < 2000)
			{
				// Parse failures, and also any real date before year 2000, stop here with
				// Strings.List[686]. Nothing is sent to the printer in that case.
				Logger.Log.Error("Albeno.Pos.UI.Forms.Times.Time()...Error = " + Strings.List[686]);
				return Strings.List[686];
			}
			// Equal start and end dates are allowed. Only an end date before the start date is
			// rejected.
			if (dateEnd < dateStart)
			{
				exception = Strings.List[72]+" - "+Strings.List[138];

			}
			else
			{

				Albeno.Pos.Errors e = null;
				try
				{

					e = fiscal.PrintPeriodicReport(dateStart, dateEnd);

				}
				catch (Exception er)
				{

					e = new Albeno.Pos.Errors(er.Message);

				}

				if (e != null)
				{
					exception = Strings.List[64]+" - "+e.Message;
				}
			}

			// Both outcomes are written through Logger.Log.Error, so a successful run also appears
			// in the error log.
			if (exception.Length > 0)
			{
				Logger.Log.Error("Albeno.Pos.UI.Forms.Times.Time()...Error = " + exception);
			} else {
				Logger.Log.Error("Albeno.Pos.UI.Forms.Times.Time()...Status OK");
			}

			return exception;
		}



		/// <summary>Finalizuj</summary>
		private void Finish(ReportZResultFiscal reportZResultFiscal)
		{

			// Interactive version of OnReportsSCO_Z. It shows Wait and Progress boxes and
			// messages, logs the Z with this.FkKasir, covers nine printer models for the logged Z
			// print, and opens the sessions page when sessions remain.
			DateTime finish=System.DateTime.Now;
			Finish _finish=new Finish();

			// The Wait box stays up across the whole flow. It is hidden before each message and
			// closed at the end, on every branch.
			Wait wait=Wait.Show(Strings.List[98]);
			Albeno.Pos.Errors e=this.host.Finish(_finish, Setup.Get("pos.finish", new DateTime(1800, 01, 01)));
			if (e==null)
			{

				if (_finish.Sessions.Count==0)
				{
					wait.Footer=Strings.List[63];

					if (fiscal is Fp600 || fiscal is Fp150 || fiscal is Fp700cg || fiscal is Fp550cg || fiscal is Fp160cg ||
						fiscal is FpFX1300mk || fiscal is Fp550mk || fiscal is Fp550mk_V2 || fiscal is Fp700mk)
					{
						// Receives the ReportZResultFiscal prepared in OnZ. For the mk models, OnZ
						// has already fixed its ReportNumber and ReportsFreeSpace.
						e=fiscal.PrintZReportLogged(reportZResultFiscal);
						if (e==null)
						{
							int fkOrgUnit=host.GetFkOrgUnit(0, host.PosNumber);
							e=host.InsertLogZReport(reportZResultFiscal, this.FkKasir, fkOrgUnit, fiscal);
						}
					}
					else
					{
						e=fiscal.PrintZReport();
					}

					if (e==null)
					{

						string exception=null;
						if (host.Server!=null)
						{

							wait.Footer=Strings.List[107];

							IRequestOnDemand requestOnDemand=new RequestOnDemandFactory().Create(host, agentIp);
							if (!requestOnDemand.Request())
							{
								exception=Albeno.Pos.UI.Strings.List[108];
							}

						}

						if (_finish.Fiscals.Count>0)
						{

							if (fiscal.FinishAll)
							{

								e=fiscal.Finish(_finish.Fiscals);
								if (e==null)
								{
									Setup.Set("pos.finish", finish);
								}
								else
								{
									exception=exception==null ? Albeno.Pos.UI.Strings.List[109] :
										exception+"\n"+Albeno.Pos.UI.Strings.List[109];
								}

							}
							else
							{

								// The Wait box is hidden while the Progress box shows the per-item
								// deletion.
								wait.Hide();
								Progress progress=Progress.Show(Strings.List[97]);
								Decimal totaal=(Decimal)_finish.Fiscals.Count;
								Decimal handeld=0;
								int i;
								for (i=0; i<_finish.Fiscals.Count; i++)
								{
									// The counter is increased before each delete. Example: with 4
									// ids the bar reads 25, 50, 75 and 100.
									progress.Current=(int)((++handeld/totaal)*100);
									Albeno.Pos.Errors e2=fiscal.DeleteTradeItem((int)_finish.Fiscals[i]);
									e=e2;
									if (e2!=null && e.Ptr==27)
									{
										break;
									}
								}

								progress.Current=100;
								progress.Hide();

								// i reaches the count only when the loop was not broken by error
								// 27. Only then is "pos.finish" advanced.
								if (i>=_finish.Fiscals.Count)
								{
									Setup.Set("pos.finish", finish);
								}
								else
								{
									exception=exception==null ? Strings.List[109] :
										exception+"\n"+Strings.List[109];
								}
								progress.Close();
							}

						}
						else
						{
							Setup.Set("pos.finish", finish);
						}

						wait.Hide();
						if (exception==null)
						{
							// Izvestaj je uspesno stampan.
							Forms.Message.Show(this, Strings.List[2], Strings.List[99], finish.ToString("dd.MM.yyyy HH:mm:ss"));
							// Runs only after a fully clean run, never when the trailing message
							// carries a warning.
							DeleteFiscalRecords();
						}
						else
						{
							// Izvestaj je uspesno stampan, ali:
							Forms.Message.Show(this, Strings.List[2], Strings.List[100], exception);
						}

					}
					else if (e.Ptr==540)
					{
						wait.Hide();
						Forms.Message.Show(this, Strings.List[0], Strings.List[105], Strings.List[540]);
					}
					else
					{
						wait.Hide();
						Forms.Message.Show(this, Strings.List[0], Strings.List[105], Strings.List[64]);
					}

				}
				else
				{
					// Sessions remain, so the form switches to pageSessions with Ptr 20 and hands
					// the list to sessionsReports. buttonBack_Clicked later returns Ptr to 1 (the
					// Z row).
					Forms.Message.Show(this, Strings.List[2], Strings.List[102], Strings.List[103]);
					base.Ptr=20;
					this.sessionsReports.List=_finish.Sessions;

					// The inner assignment sets buttonBack.Enabled to true, and buttonOk.Enabled
					// receives its negation, false.
					this.buttonOk.Enabled=!(this.buttonBack.Enabled=true);
					if (Base.Touch)
						this.buttonOk.Visible=!(this.buttonBack.Visible=true);
					this.labelReports.Text=Albeno.Pos.UI.Strings.List[104];
					this.pageSessions.BringToFront();
				}

			}
			else
			{
				Forms.Message.Show(this, Strings.List[0], Strings.List[72], e.Message);
			}
			wait.Close();

			//   Zatvori meni izvestaja odmah nakon punjenja izvestaja pri zavrsetku POS-a
			if (Albeno.Pos.SCO.Configuration.JE_SCO)
			{
				// In SCO mode buttonBack_Clicked is called directly. It acts only when Ptr is 10,
				// 11 or 20, so it leaves the sessions page and does nothing on the row list.
				this.buttonBack_Clicked(this, null);
			}
		}



		/// <summary>Dijagnostika</summary>
		private void OnDiagnostic()
		{
			// The diagnostic, records and solds actions are handled entirely by the wrapper, which
			// gets this form as owner.
			this.fiscalsWrapper.OnPrintDiagnostic(this);
		}



		/// <summary>Artikli</summary>
		private void OnRecords()
		{
			this.fiscalsWrapper.OnRecords(this);
		}



		/// <summary>Dnevni izveštaj najprodavanijih artikala</summary>
		private void OnSolds()
		{
			this.fiscalsWrapper.OnSolds(this);
		}



		/// <summary>Z izveštaj</summary>
		private void OnZ()
		{
			// rzrf is shared by RemainingZReport, the mk preset below and the Finish call, so all
			// three work on the same result object.
			ReportZResultFiscal rzrf = new ReportZResultFiscal();
			Albeno.Pos.Errors e;
			string exceptionZ = string.Empty;

			if (fiscal is Fp600 || fiscal is Fp150 || fiscal is Fp700cg || fiscal is Fp550cg || fiscal is Fp160cg)
			{
				e = fiscal.RemainingZReport(rzrf);
				if (e == null)
				{
					// Puts the remaining-Z count on pageStart as an alert label above the report
					// rows.
					InitializeComponentAlert(rzrf.GetReportsFreeSpace);

					DateTime dtStart=System.DateTime.Now;
					int fk_orgunit;
					try
					{
						// Any exception while reading the department id falls back to -1 for the
						// time-span log.
						fk_orgunit=host.GetCompany.DepartmentId;
					}
					catch
					{
						fk_orgunit=-1;
					}
					Host.InsertInputTimeSpan(rzrf.GetReportsFreeSpace.ToString(), dtStart, dtStart, PromptSpanLogType.GetZReportsFreeSpace, FkKasir, host.ConnectionString, fk_orgunit, host.PosNumber);

					exceptionZ="BROJ PREOSTALIH Z IZVEŠTAJA U MEMORIJI ŠTAMPAČA: "+rzrf.GetReportsFreeSpace;
				}
			}

			//Fixed Report for PP FX1300
			//Razlog: Zbog starih štampača proveravala se preostali broj izveštaja sa x brojem sa memorije štampača
			//U tom slučaju se pri svakoj štampi izveštav, smanjivao broj preostalih izveštaja ali je broj Z izveštaja ostajao isti
			//Fiksiranje je izvršeno tako što se za default setuje broj Z izveštaja kao GodinaMesecDanIzveštaja
			//Fixed Report for PPO FX1300mk
			//Broj izveštaja je godina * 1000 + redni broj dana u godini
			if (fiscal is FpFX1300mk || fiscal is Fp550mk || fiscal is Fp550mk_V2 || fiscal is Fp700mk)
			{
				// For the mk models, the number is year times 1000 plus the day of the year, so
				// day 45 of year Y gives Y*1000+45. These models do not overlap the
				// RemainingZReport list, so only one of the two blocks ever applies.
				rzrf.ReportsFreeSpace = 1000;
				rzrf.ReportNumber = (DateTime.Now.Year * 1000) + DateTime.Now.DayOfYear;
			}

			// exceptionZ stays empty for models outside the first list. The prompt title is the
			// wrapper's Z string index.
			if (Forms.Permit.Show(this, Strings.List[101]+"\n\n"+exceptionZ, Strings.List[this.fiscalsWrapper.OnReportZPtr]))
			{
				Finish(rzrf);
			}
		}



		/// <summary>Obriši sloge sa stampača</summary>
		private void DeleteFiscalRecords()
		{
			// The factory receives this form as owner. Records are wiped only on an Ok result.
			ThreeStateResultType f = new FiscalDeleteRecordsConfigurationFactory().Create(this, fiscal,SectorId, printerName);

			if (f == ThreeStateResultType.Ok)
			{
				OnDeleteFiscalRecords();
			}
		}



		/// <summary>Resetovanje PLU tabele u slucaju greske u prenosu</summary>
		private void DarkoReset()
		{
			// The form is hidden while sp_posPLUReset runs with a 60-second timeout. The filled
			// DataSet is not read. A failure is logged and shown, and the form is made visible
			// again in both cases.
			Logger.Log.Info("Local PLU reset.");
			this.Visible=false;

			try
			{

				Logger.Log.Debug("Stored procedure sp_posPLUReset invokation.");

				SqlConnection cnn=new SqlConnection(host.ConnectionString);
				SqlCommand sqlCommand=new SqlCommand("sp_posPLUReset", cnn);
				sqlCommand.CommandType=CommandType.StoredProcedure;
				sqlCommand.CommandTimeout=60;
				SqlDataAdapter sqlda=new SqlDataAdapter(sqlCommand);
				DataSet ds=new DataSet();
				sqlda.Fill(ds);

			}
			catch (Exception err)
			{
				Logger.Log.Error("Local PLU reset failed", err);
				MessageBox.Show(this, err.Message, "Reset PLU database Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			this.Visible=true;

		}



		/// <summary>Obriši sloge sa stampača</summary>
		private void OnDeleteFiscalRecords()
		{

			//Užimanje slobodne tarife
			Tariffs tariffs=new Tariffs();
			// Reads the printer's tariff table. A failure stops before any busy window is shown.
			Albeno.Pos.Errors eT=fiscal.Tariffs(tariffs);
			if (eT!=null)
			{
				MessageBox.Show(this, "Greška prilikom proveravanja tarifa u štampaču ...", "Priprema štampača neuspešna!",
					MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			// ix ends as the first used tariff index. Example: Used = false, true, true gives ix
			// 1, so the fixed item gets tariff byte 2. With no used tariff, ix stays -1 and the
			// byte is 0.
			int ix=-1;
			for (int i=0; i<tariffs.Tariff.Length; i++)
			{
				if (tariffs.Used[i] && ix==-1)
				{
					ix=i;
				}
			}

			//Prikazivanje busy modala
			WaitProgressBarBasic wpb=WaitProgressBarBasic.Show("Molim sačekajte...", "Priprema štampača ...", 0);

			//Inicijalizacija izveštaja
			StringCollection car=new StringCollection();
			// The item count feeds the "detected" line and the progress total of the per-item
			// loop.
			TradeItemsStatistics tis=new TradeItemsStatistics();
			eT=fiscal.GetTradeItemsStatistics(tis);
			if (eT!=null)
			{
				wpb.Close();
				MessageBox.Show(this, "Greška prilikom proveravanja stavki ...", "Priprema štampača neuspešna!",
					MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			string line=
				"PRINTER SETUP "+System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
			Detects detects=new Detects();
			if (fiscal.Detects(detects)!=null)
			{
				wpb.Close();
				MessageBox.Show(this, "Greška prilikom proveravanja stavki ...", "Priprema štampača neuspešna!",
					MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			car.Add(line);
			car.Add(String.Empty);
			car.Add("serial: "+detects.Serial);
			car.Add("owner: "+detects.Owner);

			// kreiranje artikla na lokaciji 81000
			//FX1300 60000 -> 65023
			int ptr = 65023;
			// Fp600 and Fp700cg keep their fixed item at position 81000. All other printers use
			// 65023.
			if(fiscal is Fp600  || fiscal is Fp700cg)
			{
			    ptr = 81000;
			}

			// The fixed item built here is created on the printer if it is missing
			// (Fp600/Fp700cg), or written on each loop pass for the other models.
			TradeItem to=new TradeItem(ptr, "Albeno", 1,
				1, (byte)(ix+1), "FP", 0, string.Empty, string.Empty,
				string.Empty, string.Empty);

			wpb.Update(null, "Brisanje artikala iz memorije fiskalnog štampača u toku...", 0);
			car.Add(string.Empty);
			car.Add("RECORD DELETE");
			car.Add("detected: "+tis.Count.ToString());
			car.Add("start: "+DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));

			// Fp600 and Fp700cg use one bulk delete that keeps the fixed item. Other printers go
			// through the per-item loop in the else branch.
			if (fiscal is Fp600 || fiscal is Fp700cg)
			{
				List<object> durum = new List<object>();

				// Fills durum with the printer's item records using the 107/"L" request. The
				// parser then checks whether position ptr is among them, and only a missing item
				// is created.
				eT = fiscal.SetTradeItem(ref durum, (byte) 107, "L");

				if(eT != null)
				{
					wpb.Close();
					Message.Show(this, "fiskalni štampač - provera artikla", "Greška fiskalnog štampača prilikom provere artikla na poziciji 81000!!!", null);
					this.Visible = true;
					return;
				}

				IFiscalRecordParser parser = new FiscalRecordParser();

				if(!parser.HasRecordMaxPosition(fiscal, durum, ptr.ToString()))
				{
					eT = fiscal.SetTradeItem(to, false);

					if(eT != null && eT.Ptr != 23 ) // ignorise se greska 23, u slucaju da je artikl vec kreiran!
					{
						wpb.Close();
						Message.Show(this, "fiskalni štampač - brisanje artikala", "Greška fiskalnog štampača prilikom kreiranja fiksno artikla na poziciji 81000", null);
						this.Visible = true;
						return;
					}
				}

				// Each failure in this branch closes the busy window, shows a message, makes the
				// form visible and returns before DarkoReset.
				eT = fiscal.DeleteTradeItemAll();

				if (eT != null)
				{
					wpb.Close();
					Message.Show(this, "fiskalni štampač - brisanje artikala", "Greška fiskalnog štampača prilikom brisanja artikala /ptr 1-80999/", null);
					this.Visible = true;
					return;
				}

				//provera broja artikala blokada storniranja u fiskalima
				tis = new TradeItemsStatistics();
				// After the bulk delete, exactly one item must remain: the fixed one. A failed
				// read or any other count stops here.
				eT = fiscal.GetTradeItemsStatistics(tis);

				//Provera da li je ostao samo 1 artikl amesto prethodnih 65023
				if ( eT != null || tis.Count != 1)
				{
					wpb.Close();
					Message.Show(this, "fiskalni štampač - broj programiranih artikala", "Broj programiranih artikala različit od 1, molimo pozovite administratora!!!", null);
					this.Visible = true;
					return;
				}

				// The local PLU table is reset only after the printer has passed the single-item
				// check.
				this.DarkoReset();
			}
			else
			{
				// Each pass writes the fixed item and deletes it at to.Ptr while to.Ptr is below
				// 65023. The loop ends on the first SetTradeItem error or once to.Ptr is 65023 or
				// more.
				bool deleting=true;
				int oldVal=0;
				Decimal total=(Decimal)tis.Count;
				Decimal progress=0;

				while (deleting)
				{

					eT=fiscal.SetTradeItem(to);
					if (eT==null)
					{

						// to was built with Ptr 65023, so if SetTradeItem leaves Ptr unchanged,
						// the first successful pass ends the loop.
						if (to.Ptr<65023)
						{
							//update progress bara
							int val=(int)((++progress/total)*100);
							// The bar is updated only when the whole-percent value changes, which
							// avoids redrawing for every item.
							if (val!=oldVal)
							{
								wpb.Update(null, null, val);
								oldVal=val;
							}

							fiscal.DeleteTradeItem(to.Ptr);

						}
						else
						{
							deleting=false;
						}

					}
					else
					{

						deleting=false;
						// Error 23 ends the loop without a report line. Any other code is recorded
						// as "fiscal error N".
						if (eT.Ptr !=23)
						{
							car.Add("fiscal error "+eT.Ptr.ToString());
						}

					}

				}

			}

			car.Add("stop: "+DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
			wpb.Update(null, null, 100);

			car.Add(string.Empty);
			car.Add("REPORT RECORDS CREATED");
			car.Add(string.Empty);
			car.Add("author: USER");
			car.Add("finish: "+DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));

			ReceiptsStatistics rs=new ReceiptsStatistics();
			wpb.Close();
		}



		/// <summary>Obriši sloge sa stampača</summary>
		private static void OnDeleteFiscalRecordsSCO(IFiscal fiscal)
		{

			//Užimanje slobodne tarife
			Tariffs tariffs=new Tariffs();
			// SCO variant with no dialogs. Failures in the statistics or detection reads return
			// silently. It always uses position 65023, then prints the item report and the
			// collected lines.
			Albeno.Pos.Errors eT = fiscal.Tariffs(tariffs);

			int ix=-1;
			for (int i=0; i<tariffs.Tariff.Length; i++)
			{
				if (tariffs.Used[i] && ix==-1)
				{
					ix=i;
				}
			}

			//Inicijalizacija izveštaja
			StringCollection car=new StringCollection();
			TradeItemsStatistics tis=new TradeItemsStatistics();
			eT=fiscal.GetTradeItemsStatistics(tis);
			if (eT!=null)
			{
				return;
			}
			string line=
				"PRINTER SETUP "+System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
			Detects detects=new Detects();
			if (fiscal.Detects(detects)!=null)
			{
				return;
			}
			car.Add(line);
			car.Add(String.Empty);
			car.Add("serial: "+detects.Serial);
			car.Add("owner: "+detects.Owner);

			//FX1300 60000 -> 65023
			TradeItem to=new TradeItem(65023, "Albeno", 1,
				1, (byte)(ix+1), "FP", 0, string.Empty, string.Empty,
				string.Empty, string.Empty);
			// Writes the fixed item once before the loop, whose first SetTradeItem call writes it
			// again.
			fiscal.SetTradeItem(to, false);

			car.Add(string.Empty);
			car.Add("RECORD DELETE");
			car.Add("detected: "+tis.Count.ToString());
			car.Add("start: "+DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));

			bool deleting=true;
			int oldVal=0;
			Decimal total=(Decimal)tis.Count;
			Decimal progress=0;

			while (deleting)
			{

				eT=fiscal.SetTradeItem(to);
				if (eT==null)
				{

					if (to.Ptr<65023)
					{
						//update progress bara
						int val=(int)((++progress/total)*100);
						if (val!=oldVal)
						{
							oldVal=val;
						}

						fiscal.DeleteTradeItem(to.Ptr);
					}
					else
					{
						deleting=false;
					}

				}
				else
				{

					deleting=false;
					if (eT.Ptr !=23)
					{
						car.Add("fiscal error "+eT.Ptr.ToString());
					}

				}

			}

			car.Add("stop: "+DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
			// Runs after the loop whatever way it ended.
			fiscal.PrintTradeItemsReport(true);
			car.Add(string.Empty);
			car.Add("REPORT RECORDS CREATED");
			car.Add(string.Empty);
			car.Add("author: USER");
			car.Add("finish: "+DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));

			ReceiptsStatistics rs=new ReceiptsStatistics();
			// The collected lines (setup header, serial, owner, start and stop times, any fiscal
			// error codes) are printed as a non-fiscal receipt.
			fiscal.PrintNonFiscalReceipt(rs, car);

		}



		/// <summary>X izveštaj</summary>
		private void OnX()
		{
			// The X report runs only after confirmation. A successful print also writes an
			// open-drawer log row with Guid.Empty and the current cashier.
			if (Forms.Permit.Show(this, Strings.List[65], Strings.List[this.fiscalsWrapper.OnReportXPtr]))
			{

				Albeno.Pos.Errors e;
				Wait wait=Wait.Show(Strings.List[63]);
				try
				{

					e=fiscal.PrintXReport(false);
					//Logovanje otvaranja fioke kada se štampa izveštaj
					if (e==null)
					{
						host.InsertOpenDrawerLog(Guid.Empty, this.FkKasir, host.ConnectionString);
					}
				}
				catch (Exception er)
				{

					e=new Albeno.Pos.Errors(er.Message);
					Logger.Log.Error("Albeno.Pos.UI.Forms.Reports.OnX()", er);

				}
				wait.Close();

				if (e!=null)
				{
					Forms.Message.Show(this, Strings.List[0], Strings.List[64], e.Message);
				}
			}
		}



		/// <summary>Periodičan izveštaj</summary>
		/// <param name="start">Datum početka</param>
		/// <param name="end">Datum kraja</param>
		private void OnPeriod(DateTime start, DateTime end)
		{
			// Dates reach here only after dateEnd_EditsEnter has checked that the end is not
			// before the start.
			if (Forms.Permit.Show(this, Strings.List[65], Strings.List[62]))
			{

				Albeno.Pos.Errors e;
				Wait wait=Wait.Show(Strings.List[63]);
				try
				{

					e=fiscal.PrintPeriodicReport(start, end);

				}
				catch (Exception er)
				{

					e=new Albeno.Pos.Errors(er.Message);
					Logger.Log.Error("Albeno.Pos.UI.Forms.Reports.OnPeriod()", er);

				}
				wait.Close();

				if (e!=null)
				{
					Forms.Message.Show(this, Strings.List[0], Strings.List[64], e.Message);
				}

			}
		}



		/// <summary>Atualizacija datuma</summary>
		private void OnTimes()
		{
			// Three cases. With FlagTimeAdjust, the printer time is read (MinValue on error) and
			// the Times dialog is offered. With SetTimeSynchronizeWithPOS, the POS time is pushed
			// to the printer. Otherwise a message is shown.
			if (fiscal.FlagTimeAdjust)
			{

				DateTime dtO;
				dtO=new DateTime();
				if (fiscal.Time(ref dtO)!=null)
					dtO=DateTime.MinValue;

				// The || short-circuits, so the Rights dialog appears only when
				// DisableFiscalOnTimesMethod is false. A positive Rights result lets the Times
				// dialog open.
				if (this.host.StaticItems.GetBoolean(StaticItemType.DisableFiscalOnTimesMethod) || this.Rights(19, Strings.List[220]) > 0)
				{
					// An unreadable printer time is passed as an empty string instead of a
					// formatted date.
					Forms.Times times=new Times(fiscal, dtO==DateTime.MinValue ? string.Empty : dtO.ToString("dd.MM.yyyy HH:mm:ss"));
					times.ShowDialog(this);
				}

			}
			else if (fiscal.SetTimeSynchronizeWithPOS)
			{
				OnSynchronizeTimesPOS2Fiscal();
			}
			else
			{
				Forms.Message.Show(this, Albeno.Pos.UI.Strings.List[2], Albeno.Pos.UI.Strings.List[222], null);
			}
		}



		/// <summary>Prava pristupa i dodatna validacija odobravanja</summary>
		/// <param name="right">Pravo pristupa</param>
		/// <param name="name">Naziv reporta</param>
		public int Rights(int right, string name)
		{
			// The dialog is stored in buffer for as long as it is modal, so OnBuffer forwards
			// input to it. buffer is cleared once the dialog returns.
			Forms.Rights rights=new Forms.Rights(this.host, right, name);
			this.buffer=rights;
			rights.ShowDialog(this);
			this.buffer=null;
			return rights.Result;
		}



		/// <summary>Koji ptr je</summary>
		/// <param name="ptr">Ptr</param>
		private void ReportPtr(int ptr)
		{
			// Clears Master on the row selected by the current Ptr, then stores the new index.
			// Example: going from X (0) to Z unmarks reportX and sets Ptr to 1.
			switch (this.Ptr)
			{
				case 0 : this.reportX.Master=false;
					break;
				case 1 : this.reportZ.Master=false;
					break;
				case 2 : this.reportSolds.Master=false;
					break;
				case 3 : this.reportRecords.Master=false;
					break;
				case 4 : this.reportDiagnostic.Master=false;
					break;
				case 5 : this.reportPeriod.Master=false;
					break;
				case 6 : this.reportTimes.Master=false;
					break;
				case 7 : this.reportFiscalECHO.Master=false;
					break;
				case 8 : this.forceFiscalReceiptClose.Master=false;
					break;
			}
			this.Ptr=ptr;
		}
		/// <summary>
		/// All three pages share position (0,80) and size 800x520, and BringToFront decides which
		/// one is shown. Report rows are 44 pixels high from Y 120: X, Z, solds, records,
		/// diagnostic, period, times. reportX starts as the marked row.
		/// </summary>
		private void InitializeComponent()
		{
			this.headerReports=new Albeno.Pos.UI.Controls.Header();
			this.labelReports=new System.Windows.Forms.Label();
			this.pageStart=new System.Windows.Forms.Panel();
			this.reportTimes=new Albeno.Pos.UI.Controls.Report();
			this.reportPeriod=new Albeno.Pos.UI.Controls.Report();
			this.reportDiagnostic=new Albeno.Pos.UI.Controls.Report();
			this.reportRecords=new Albeno.Pos.UI.Controls.Report();
			this.reportSolds=new Albeno.Pos.UI.Controls.Report();
			this.reportZ=new Albeno.Pos.UI.Controls.Report();
			this.reportX=new Albeno.Pos.UI.Controls.Report();
			this.pagePeriod=new System.Windows.Forms.Panel();
			this.digitsPeriod=new Albeno.Pos.UI.Controls.Digits();
			this.dateEnd=new Albeno.Pos.UI.Controls.Date();
			this.dateStart=new Albeno.Pos.UI.Controls.Date();
			this.buttonOk=new Albeno.Pos.UI.Controls.Button();
			this.buttonEnd=new Albeno.Pos.UI.Controls.Button();
			this.buttonBack=new Albeno.Pos.UI.Controls.Button();
			this.pageSessions=new System.Windows.Forms.Panel();
			this.sessionsReports=new Albeno.Pos.UI.Controls.Sessions();
			this.pageStart.SuspendLayout();
			this.pagePeriod.SuspendLayout();
			this.pageSessions.SuspendLayout();
			this.SuspendLayout();
			//
			//headerReports
			//
			this.headerReports.Anchor=((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Left)
						|System.Windows.Forms.AnchorStyles.Right)));
			this.headerReports.Location=new System.Drawing.Point(0, 0);
			this.headerReports.Name="headerReports";
			this.headerReports.Ptr=53;
			this.headerReports.Size=new System.Drawing.Size(800, 40);
			this.headerReports.TabIndex=0;
			//
			//labelReports
			//
			this.labelReports.Anchor=((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Left)
						|System.Windows.Forms.AnchorStyles.Right)));
			this.labelReports.BackColor=System.Drawing.Color.FromArgb(((int)(((byte)(195)))), ((int)(((byte)(194)))), ((int)(((byte)(184)))));
			this.labelReports.Font=new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.labelReports.ForeColor=System.Drawing.Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(21)))), ((int)(((byte)(39)))));
			this.labelReports.Location=new System.Drawing.Point(0, 40);
			this.labelReports.Name="labelReports";
			this.labelReports.Size=new System.Drawing.Size(800, 40);
			this.labelReports.TabIndex=2;
			this.labelReports.TextAlign=System.Drawing.ContentAlignment.MiddleCenter;
			//
			//pageStart
			//
			this.pageStart.Anchor=((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Bottom)
						|System.Windows.Forms.AnchorStyles.Left)
						|System.Windows.Forms.AnchorStyles.Right)));
			this.pageStart.Controls.Add(this.reportTimes);
			this.pageStart.Controls.Add(this.reportPeriod);
			this.pageStart.Controls.Add(this.reportDiagnostic);
			this.pageStart.Controls.Add(this.reportRecords);
			this.pageStart.Controls.Add(this.reportSolds);
			this.pageStart.Controls.Add(this.reportZ);
			this.pageStart.Controls.Add(this.reportX);
			this.pageStart.Location=new System.Drawing.Point(0, 80);
			this.pageStart.Name="pageStart";
			this.pageStart.Size=new System.Drawing.Size(800, 520);
			this.pageStart.TabIndex=3;
			//
			//reportTimes
			//
			this.reportTimes.Anchor=((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left|System.Windows.Forms.AnchorStyles.Right)));
			this.reportTimes.Location=new System.Drawing.Point(0, 384);
			this.reportTimes.Name="reportTimes";
			this.reportTimes.Ptr=220;
			this.reportTimes.Size=new System.Drawing.Size(800, 44);
			this.reportTimes.TabIndex=21;
			this.reportTimes.Mastered+=new System.EventHandler(this.reportTimes_Mastered);
			//
			//reportPeriod
			//
			this.reportPeriod.Anchor=((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left|System.Windows.Forms.AnchorStyles.Right)));
			this.reportPeriod.Location=new System.Drawing.Point(0, 340);
			this.reportPeriod.Name="reportPeriod";
			this.reportPeriod.Ptr=62;
			this.reportPeriod.Size=new System.Drawing.Size(800, 44);
			this.reportPeriod.TabIndex=20;
			this.reportPeriod.Mastered+=new System.EventHandler(this.reportPeriod_Mastered);
			//
			//reportDiagnostic
			//
			this.reportDiagnostic.Anchor=((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left|System.Windows.Forms.AnchorStyles.Right)));
			this.reportDiagnostic.Location=new System.Drawing.Point(0, 296);
			this.reportDiagnostic.Name="reportDiagnostic";
			this.reportDiagnostic.Ptr=61;
			this.reportDiagnostic.Size=new System.Drawing.Size(800, 44);
			this.reportDiagnostic.TabIndex=19;
			this.reportDiagnostic.Mastered+=new System.EventHandler(this.reportDiagnostic_Mastered);
			//
			//reportRecords
			//
			this.reportRecords.Anchor=((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left|System.Windows.Forms.AnchorStyles.Right)));
			this.reportRecords.Location=new System.Drawing.Point(0, 252);
			this.reportRecords.Name="reportRecords";
			this.reportRecords.Ptr=60;
			this.reportRecords.Size=new System.Drawing.Size(800, 44);
			this.reportRecords.TabIndex=18;
			this.reportRecords.Mastered+=new System.EventHandler(this.reportRecords_Mastered);
			//
			//reportSolds
			//
			this.reportSolds.Anchor=((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left|System.Windows.Forms.AnchorStyles.Right)));
			this.reportSolds.Location=new System.Drawing.Point(0, 208);
			this.reportSolds.Name="reportSolds";
			this.reportSolds.Ptr=59;
			this.reportSolds.Size=new System.Drawing.Size(800, 44);
			this.reportSolds.TabIndex=17;
			this.reportSolds.Mastered+=new System.EventHandler(this.reportSolds_Mastered);
			//
			//reportZ
			//
			this.reportZ.Anchor=((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left|System.Windows.Forms.AnchorStyles.Right)));
			this.reportZ.Location=new System.Drawing.Point(0, 164);
			this.reportZ.Name="reportZ";
			this.reportZ.Ptr=58;
			this.reportZ.Size=new System.Drawing.Size(800, 44);
			this.reportZ.TabIndex=16;
			this.reportZ.Mastered+=new System.EventHandler(this.reportZ_Mastered);
			//
			//reportX
			//
			this.reportX.Anchor=((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left|System.Windows.Forms.AnchorStyles.Right)));
			this.reportX.Location=new System.Drawing.Point(0, 120);
			this.reportX.Master=true;
			this.reportX.Name="reportX";
			this.reportX.Ptr=57;
			this.reportX.Size=new System.Drawing.Size(800, 44);
			this.reportX.TabIndex=15;
			this.reportX.Mastered+=new System.EventHandler(this.reportX_Mastered);
			//
			//pagePeriod
			//
			this.pagePeriod.Anchor=((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Bottom)
						|System.Windows.Forms.AnchorStyles.Left)
						|System.Windows.Forms.AnchorStyles.Right)));
			this.pagePeriod.Controls.Add(this.digitsPeriod);
			this.pagePeriod.Controls.Add(this.dateEnd);
			this.pagePeriod.Controls.Add(this.dateStart);
			this.pagePeriod.Location=new System.Drawing.Point(0, 80);
			this.pagePeriod.Name="pagePeriod";
			this.pagePeriod.Size=new System.Drawing.Size(800, 520);
			this.pagePeriod.TabIndex=4;
			//
			//digitsPeriod
			//
			this.digitsPeriod.Anchor=System.Windows.Forms.AnchorStyles.Bottom;
			this.digitsPeriod.Location=new System.Drawing.Point(280, 280);
			this.digitsPeriod.Name="digitsPeriod";
			this.digitsPeriod.Size=new System.Drawing.Size(240, 240);
			this.digitsPeriod.TabIndex=11;
			//
			//dateEnd
			//
			this.dateEnd.Anchor=((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Left)
						|System.Windows.Forms.AnchorStyles.Right)));
			this.dateEnd.Location=new System.Drawing.Point(0, 40);
			this.dateEnd.Name="dateEnd";
			this.dateEnd.Ptr=137;
			this.dateEnd.Size=new System.Drawing.Size(800, 40);
			this.dateEnd.TabIndex=1;
			this.dateEnd.EditsEnter+=new System.EventHandler(this.dateEnd_EditsEnter);
			this.dateEnd.EditsDoubleDelete+=new System.EventHandler(this.dateEnd_EditsDoubleDelete);
			//
			//dateStart
			//
			this.dateStart.Anchor=((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Left)
						|System.Windows.Forms.AnchorStyles.Right)));
			this.dateStart.Location=new System.Drawing.Point(0, 0);
			this.dateStart.Name="dateStart";
			this.dateStart.Ptr=136;
			this.dateStart.Size=new System.Drawing.Size(800, 40);
			this.dateStart.TabIndex=0;
			this.dateStart.EditsEnter+=new System.EventHandler(this.dateStart_EditsEnter);
			//
			//buttonOk
			//
			this.buttonOk.Anchor=((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOk.Location=new System.Drawing.Point(700, 0);
			this.buttonOk.Name="buttonOk";
			this.buttonOk.Ptr=38;
			this.buttonOk.Size=new System.Drawing.Size(100, 40);
			this.buttonOk.TabIndex=5;
			this.buttonOk.Clicked+=new System.EventHandler(this.buttonOk_Clicked);
			//
			//buttonEnd
			//
			this.buttonEnd.Location=new System.Drawing.Point(0, 0);
			this.buttonEnd.Name="buttonEnd";
			this.buttonEnd.Ptr=36;
			this.buttonEnd.Size=new System.Drawing.Size(100, 40);
			this.buttonEnd.TabIndex=6;
			this.buttonEnd.Clicked+=new System.EventHandler(this.buttonEnd_Clicked);
			//
			//buttonBack
			//
			this.buttonBack.Location=new System.Drawing.Point(0, 40);
			this.buttonBack.Name="buttonBack";
			this.buttonBack.Ptr=37;
			this.buttonBack.Size=new System.Drawing.Size(100, 40);
			this.buttonBack.TabIndex=7;
			this.buttonBack.Visible=false;
			this.buttonBack.Clicked+=new System.EventHandler(this.buttonBack_Clicked);
			//
			//pageSessions
			//
			this.pageSessions.Anchor=((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Bottom)
						|System.Windows.Forms.AnchorStyles.Left)
						|System.Windows.Forms.AnchorStyles.Right)));
			this.pageSessions.Controls.Add(this.sessionsReports);
			this.pageSessions.Location=new System.Drawing.Point(0, 80);
			this.pageSessions.Name="pageSessions";
			this.pageSessions.Size=new System.Drawing.Size(800, 520);
			this.pageSessions.TabIndex=5;
			//
			//sessionsReports
			//
			this.sessionsReports.Anchor=((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Bottom)
						|System.Windows.Forms.AnchorStyles.Left)
						|System.Windows.Forms.AnchorStyles.Right)));
			this.sessionsReports.Location=new System.Drawing.Point(0, 0);
			this.sessionsReports.Name="sessionsReports";
			this.sessionsReports.Size=new System.Drawing.Size(800, 520);
			this.sessionsReports.TabIndex=0;
			//
			//Reports
			//
			this.AutoScaleBaseSize=new System.Drawing.Size(5, 14);
			this.ClientSize=new System.Drawing.Size(800, 600);
			this.Controls.Add(this.pageStart);
			this.Controls.Add(this.pagePeriod);
			this.Controls.Add(this.pageSessions);
			this.Controls.Add(this.buttonBack);
			this.Controls.Add(this.buttonEnd);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.labelReports);
			this.Controls.Add(this.headerReports);
			this.Name="Reports";
			this.pageStart.ResumeLayout(false);
			this.pagePeriod.ResumeLayout(false);
			this.pageSessions.ResumeLayout(false);
			this.ResumeLayout(false);

		}


		/// <summary>Klik na dugme <c>buttonBack</c></summary>
		/// <param name="sender">Jabuka</param>
		/// <param name="e">Event</param>
		private void buttonBack_Clicked(object sender, EventArgs e)
		{

			// From the period page (10 or 11), Ptr returns to 5 and both dates are cleared. From
			// the sessions page (20), Ptr returns to 1 and the list is dropped. Any other Ptr does
			// nothing.
			switch (Ptr)
			{
				case 10 :
				case 11 :
					Ptr=5;
					// Visibility is swapped only on touch screens. Enabled is swapped on every
					// screen, so OK works again on the list and Back is disabled.
					if (Base.Touch)
						this.buttonOk.Visible=!(this.buttonBack.Visible=false);
					this.buttonOk.Enabled=!(this.buttonBack.Enabled=false);
					this.labelReports.Text=Albeno.Pos.UI.Strings.List[55];
					this.pageStart.BringToFront();
					this.dateStart.OnDelete();
					this.dateEnd.OnDelete();
					break;
				case 20 :
					Ptr=1;
					if (Base.Touch)
						this.buttonOk.Visible=!(this.buttonBack.Visible=false);
					this.buttonOk.Enabled=!(this.buttonBack.Enabled=false);
					this.labelReports.Text=Albeno.Pos.UI.Strings.List[55];
					this.pageStart.BringToFront();
					this.sessionsReports.List=null;
					break;



			}

		}



		/// <summary>Klik na dugme <c>buttonEnd</c></summary>
		/// <param name="sender">Jabuka</param>
		/// <param name="e">Event</param>
		private void buttonEnd_Clicked(object sender, EventArgs e)
		{
			// Closes the whole reports form. OnEscape reaches this from any row index 0 to 8.
			this.Close();
		}



		/// <summary>Klik na dugme <c>buttonOk</c></summary>
		/// <param name="sender">Jabuka</param>
		/// <param name="e">Event</param>
		private void buttonOk_Clicked(object sender, EventArgs e)
		{

			// Ptr 5 does not print anything. It opens the period page with Ptr 10 and gives the
			// keypad to dateStart; the period report runs later from dateEnd_EditsEnter.
			switch (Ptr)
			{
				case 0:
					OnX();
					break;
				case 1:
					OnZ();
					break;
				case 2:
					OnSolds();
					break;
				case 3:
					OnRecords();
					break;
				case 4:
					OnDiagnostic();
					break;
				case 5:
					Ptr=10;
					this.dateStart.Master=true;
					this.dateEnd.Master=false;
					this.digitsPeriod.Owner=this.dateStart;
					this.buttonOk.Enabled=!(this.buttonBack.Enabled=true);
					if (Base.Touch)
						this.buttonOk.Visible=!(this.buttonBack.Visible=true);
					this.labelReports.Text=Albeno.Pos.UI.Strings.List[56];
					this.pagePeriod.BringToFront();
					break;
				case 6:
					OnTimes();
					break;
				case 7:
					OnSIM();
					break;
				case 8:
					OnForceCloseReceipt();
					break;
			}
		}



		/// <summary>Klik na dugme <c>dateEnd</c></summary>
		/// <param name="sender">Jabuka</param>
		/// <param name="e">Event</param>
		private void dateEnd_EditsDoubleDelete(object sender, EventArgs e)
		{
			// Deleting twice on the end date hands the keypad and the marking back to the start
			// date.
			this.dateStart.Master=true;
			this.digitsPeriod.Owner=this.dateStart;
			this.dateEnd.Master=false;
		}



		/// <summary>Klik na dugme <c>dateEnd</c></summary>
		/// <param name="sender">Jabuka</param>
		/// <param name="e">Event</param>
		private void dateEnd_EditsEnter(object sender, EventArgs e)
		{

			// Both buffers are read at Enter. An end date before the start shows an error and
			// keeps the page open for correction.
			DateTime start=this.dateStart.Buffer;
			DateTime end=this.dateEnd.Buffer;
			if (end<start)
			{
				Forms.Message.Show(this, Albeno.Pos.UI.Strings.List[2], Albeno.Pos.UI.Strings.List[72],
					Albeno.Pos.UI.Strings.List[138]);
				return;
			}
			else
			{
				this.OnPeriod(start, end);
			}

		}



		/// <summary>Klik na dugme <c>dateEnd</c></summary>
		/// <param name="sender">Jabuka</param>
		/// <param name="e">Event</param>
		private void dateStart_EditsEnter(object sender, EventArgs e)
		{

			// Enter on the start date moves the keypad and the marking to the end date. Ptr stays
			// unchanged.
			this.dateEnd.Master=true;
			this.digitsPeriod.Owner=this.dateEnd;
			this.dateStart.Master=false;
		}



		/// <summary>Dijagnostika</summary>
		private void reportDiagnostic_Mastered(object sender, EventArgs e)
		{
			// Each row's Mastered handler passes its fixed row index (diagnostic 4, period 5,
			// records 3, solds 2, X 0, Z 1, times 6) to ReportPtr.
			ReportPtr(4);
		}



		/// <summary>Interval</summary>
		private void reportPeriod_Mastered(object sender, System.EventArgs e)
		{
			ReportPtr(5);
		}



		/// <summary>Artikli</summary>
		private void reportRecords_Mastered(object sender, EventArgs e)
		{
			ReportPtr(3);
		}



		/// <summary>Najprodavaniji artikli</summary>
		private void reportSolds_Mastered(object sender, System.EventArgs e)
		{
			ReportPtr(2);
		}



		/// <summary>X izveštaj</summary>
		private void reportX_Mastered(object sender, System.EventArgs e)
		{
			ReportPtr(0);
		}



		/// <summary>Z izveštaj</summary>
		private void reportZ_Mastered(object sender, System.EventArgs e)
		{
			ReportPtr(1);
		}



		/// <summary>Atributivanje datuma</summary>
		private void reportTimes_Mastered(object sender, EventArgs e)
		{
			ReportPtr(6);
		}



		/// <summary>Oslobađanje resursa</summary>
		/// <param name="disposing">Disposing</param>
		protected override void Dispose(bool disposing)
		{
			// components is disposed only when disposing and the container exists; the base form
			// then releases the rest.
			if (disposing && components!=null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}



		/// <summary>Buffer</summary>
		/// <param name="buffer">Buffer</param>
		public override void OnBuffer(string buffer)
		{
			// Input is dropped unless a Rights dialog is currently open.
			if (this.buffer!=null)
				this.buffer.OnBuffer(buffer);
		}



		/// <summary>Delete</summary>
		protected override bool OnDelete()
		{

			// Delete reaches the keypad only on the period page. It returns true in every state.
			switch (Ptr)
			{
				case 10 :
				case 11 :
					this.digitsPeriod.OnDelete();
					break;
			}
			return true;

		}



		/// <summary>Broj</summary>
		/// <param name="digit">Broj</param>
		protected override  bool OnDigit(char digit)
		{
			// Digits are forwarded only on the period page (10 or 11) and ignored elsewhere.
			switch (Ptr)
			{
				case 10 :
				case 11 :
					this.digitsPeriod.OnDigit(digit);
					break;
			}
			return true;
		}

		/// <summary>
		/// Down and Up set Master on the next or previous row. Ptr itself changes only in
		/// ReportPtr, called from the rows' Mastered handlers. Down at 8, Up at 0 and the sub-page
		/// states 10, 11 and 20 match no case.
		/// </summary>
		protected override  bool OnArrow(Keys keys)
		{

			switch (keys)
			{
				case System.Windows.Forms.Keys.Down :
					switch (Ptr)
					{
						case 0 :
							this.reportZ.Master=true;
							break;
						case 1 :
							this.reportSolds.Master=true;
							break;
						case 2 :
							this.reportRecords.Master=true;
							break;
						case 3 :
							this.reportDiagnostic.Master=true;
							break;
						case 4 :
							this.reportPeriod.Master=true;
							break;
						case 5 :
							this.reportTimes.Master=true;
							break;
						case 6 :
							this.reportFiscalECHO.Master=true;
							break;
						case 7 :
							this.forceFiscalReceiptClose.Master=true;
							break;
					}
					break;
				case System.Windows.Forms.Keys.Up :
					switch (Ptr)
					{
						case 1 :
							this.reportX.Master=true;
							break;
						case 2 :
							this.reportZ.Master=true;
							break;
						case 3 :
							this.reportSolds.Master=true;
							break;
						case 4 :
							this.reportRecords.Master=true;
							break;
						case 5 :
							this.reportDiagnostic.Master=true;
							break;
						case 6 :
							this.reportPeriod.Master=true;
							break;
						case 7 :
							this.reportTimes.Master=true;
							break;
						case 8 :
							this.reportFiscalECHO.Master=true;
							break;
					}
					break;
			}
			return true;
		}



		/// <summary>Enter</summary>
		protected override bool OnEnter()
		{

			// On the period page Enter goes to the keypad. On the sessions page it is ignored. On
			// the row list it runs buttonOk_Clicked, but only while OK is enabled.
			switch (Ptr)
			{

				case 10 :
				case 11 :
					this.digitsPeriod.OnEnter();
					break;

				case 20 :
					break;

				default:
					if (this.buttonOk.Enabled)
						this.buttonOk_Clicked(null, null);
					break;

			}
			return true;
		}



		/// <summary>Escape</summary>
		protected override bool OnEscape()
		{

			// From a report row, Escape closes the form through buttonEnd. From a sub-page it goes
			// back through buttonBack. Each path runs only while that button is enabled.
			switch (Ptr)
			{
				case 0:
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
				case 7:
				case 8:
					if (this.buttonEnd.Enabled)
						this.buttonEnd_Clicked(null, null);
					break;

				case 10 :
				case 11 :
				case 20 :
					if (this.buttonBack.Enabled)
						this.buttonBack_Clicked(null, null);
					break;

			}
			return true;
		}




		/// <summary>Prompt za štampu promene na displeju</summary>
		private void InitializeComponentAlert(int marker)
		{
			// The label is created once and reused on later Z prompts. The Text set below replaces
			// the wording passed to the constructor.
			if (labDisplayChange == null)
			{
				labDisplayChange = new LabelAlertFrame("Broj preostalih Z izveštaja u fiskalnoj memoriji štampača : " + marker.ToString(), Color.Black, SystemColors.Control, Color.FromArgb(195, 194, 184), Color.FromArgb(107, 28, 28), new Size(this.pageStart.Width - 10, 35), 3);
			}

			this.labDisplayChange.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.labDisplayChange.Name = "label1";
			this.labDisplayChange.Size = new System.Drawing.Size(this.pageStart.Width - 10, 35);
			// Centred vertically in the gap above the rows: with reportX at Y 120, the label sits
			// at Y 55, and its width is pageStart.Width minus 10, which is 790 at design size.
			this.labDisplayChange.Location = new System.Drawing.Point(5, reportX.Location.Y / 2 - 5);
			this.labDisplayChange.TabIndex = 12;

			this.labDisplayChange.Text = "Preostali broj izveštaja u fiskalnoj memoriji štampača : " + marker.ToString();

			this.pageStart.Controls.Add(this.labDisplayChange);
		}
	} 
}
