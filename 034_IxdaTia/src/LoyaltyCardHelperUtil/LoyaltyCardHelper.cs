/*
 * Wraps a loyalty-card WCF service and saves failed write requests in SQL Server for a later
 * retry. Initialize or InitializeInternalCardOnly must run first, because it fills the static
 * state that every call reads: the connection string, the ids sent with each request, and a
 * binary-encoded binding and endpoint. GetCardInfo, GetSetVoucherInfo and SetTransaction each
 * build a client from that binding. They return ResultCode -1 with ServiceUnavailable when no
 * service path is set, and otherwise call the service through WithoutSynchronizationContext.
 * Failed transactions, and failed voucher reserves or reverts, go to an InsertPayloadForRetry
 * overload, which calls sp_InsertLoyaltyCardTransactionForRetry.
 */
using LoyaltyCardHelperUtil;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;

namespace LoyaltyCardHelperUtil
{
    public class LoyaltyCardHelper
    {
        /// <summary>
        /// Process-wide state that only Initialize sets; myBinding and myEndpoint stay null until
        /// it has run, and a later Initialize replaces everything for all callers.
        /// </summary>
        static private int Timeout { get; set; }
        static private string SqlConnectionString { get; set; }
        static private int SifraPreduzeca { get; set; }
        static private int JezikId { get; set; }
        static private string PutanjaServisa { get; set; }
        /// <summary>
        /// Chooses the Lite voucher call and retry type 3. Each Initialize call resets it to false,
        /// and only InitializeInternalCardOnly turns it on.
        /// </summary>
        static private bool InternalCardOnly { get; set; }
        static private CustomBinding myBinding { get; set; }
        static private EndpointAddress myEndpoint { get; set; }

        /// <summary>
        /// Rebuilds the connection string so it points at the local machine, stores the settings,
        /// and builds the binding from the service path's scheme.
        /// </summary>
        static public void Initialize(string sqlconnection, int timeout, int sifraPreduzeca = 1, int jezikId = 4, string putanjaServisa = "")
        {
            InternalCardOnly = false;
            System.Data.SqlClient.SqlConnectionStringBuilder csb = new System.Data.SqlClient.SqlConnectionStringBuilder(sqlconnection);

            if (csb.DataSource.Contains("\\"))
            {
                // Keeps only the instance name and puts it on the local machine. For example,
                // "SRV01\SQLEXPRESS" becomes ".\SQLEXPRESS".
                csb.DataSource = @".\" + csb.DataSource.Substring(csb.DataSource.IndexOf(@"\") + 1);
            }
            else
            {
                csb.DataSource = ".";
            }

            SqlConnectionString = csb.ToString();
            Timeout = timeout;
            SifraPreduzeca = sifraPreduzeca;
            JezikId = jezikId;
            PutanjaServisa = putanjaServisa;

            if (string.IsNullOrWhiteSpace(putanjaServisa))
            {
                // The loopback address only gives the client an address to be built with. The
                // public calls check PutanjaServisa first and return before they use it.
                myEndpoint = new EndpointAddress("http://127.0.0.1");
            }
            else
            {
                myEndpoint = new EndpointAddress(PutanjaServisa);
            }

            myBinding = new CustomBinding();
            // The encoding element is added before the transport, because a WCF custom binding
            // needs its transport element last.
            myBinding.Elements.Add(new BinaryMessageEncodingBindingElement());

            if (!string.IsNullOrWhiteSpace(putanjaServisa) && putanjaServisa.ToLower().StartsWith("https:"))
            {
                myBinding.Elements.Add(new HttpsTransportBindingElement());
            }
            else
            {
                myBinding.Elements.Add(new HttpTransportBindingElement());
            }
        }

        static public void InitializeInternalCardOnly(string sqlconnection, int timeout, int sifraPreduzeca = 1, int jezikId = 4, string putanjaServisa = "")
        {
            Initialize(sqlconnection, timeout, sifraPreduzeca, jezikId, putanjaServisa);
            // Must come after Initialize, because Initialize resets InternalCardOnly to false.
            InternalCardOnly = true;
        }

        /// <summary>
        /// Makes a service call with no synchronization context on the calling thread. Under Mono
        /// the HTTP request can post part of a blocking call's reply to that context; a window's
        /// thread waits in the call and never runs it, so the call would wait out its timeout.
        /// </summary>
        static private T WithoutSynchronizationContext<T>(Func<T> call)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                return call();
            }
            finally
            {
                // Runs in finally so the caller's context comes back even when the service call
                // throws.
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        /// <summary>
        /// Reads card data only; unlike the write calls, a failure here never saves a retry row.
        /// </summary>
        static public LoyaltyCardInfo GetCardInfo(string searchCard, int fk_orgjed)
        {
            LoyaltyCardInfo retVal = new LoyaltyCardInfo();
            // The client is created before the try, so an error while building it goes to the
            // caller instead of becoming a -1 result.
            IxdaTia.KlijentIIS.LoyaltyCardServiceClient client = new IxdaTia.KlijentIIS.LoyaltyCardServiceClient(myBinding, myEndpoint);

            try
            {
                if (string.IsNullOrWhiteSpace(PutanjaServisa))
                {
                    retVal.ErrorMessage = "Service not available";
                    retVal.ResultCode = -1;
                    retVal.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    return retVal;
                }

                retVal = WithoutSynchronizationContext(() => client.GetCardInfo2(SifraPreduzeca, JezikId, searchCard, fk_orgjed));
                // A negative ResultCode from the service is marked ServiceUnavailable. Any other
                // result keeps the status that came back with the reply.
                if (retVal.ResultCode < 0) retVal.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                client.Close();
                return retVal;
            }
            catch (Exception ex)
            {
                // If client.Close throws after a successful call, retVal already holds the service
                // reply. Its code, message and status are overwritten here.
                retVal.ErrorMessage = ex.Message;
                retVal.ResultCode = -1;
                retVal.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                return retVal;
            }
        }

        /// <summary>
        /// Queries or changes a voucher. Only a failure to reserve it or to revert it to active is
        /// saved for a retry; every other failure is just returned.
        /// </summary>
        static public VoucherStatusInfo GetSetVoucherInfo(string voucher, VoucherStatusType? voucherStatus = null, string card = null, int? fk_oj = null, int? brojkase = null, int? fk_kasir = null, Guid? id_racuna = null, bool revertToActive = false)
        {
            VoucherStatusInfo retVal = new VoucherStatusInfo();
            IxdaTia.KlijentIIS.LoyaltyCardServiceClient client = new IxdaTia.KlijentIIS.LoyaltyCardServiceClient(myBinding, myEndpoint);

            try
            {
                if (string.IsNullOrWhiteSpace(PutanjaServisa))
                {
                    retVal.ErrorMessage = "Service not available";
                    retVal.ResultCode = -1;
                    retVal.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    return retVal;
                }

                // The full call sends card and id_racuna; the Lite call used in internal-card mode
                // sends neither.
                if (!InternalCardOnly)
                {
                    retVal = WithoutSynchronizationContext(() => client.GetSetVoucherInfo2(SifraPreduzeca, JezikId, voucher, voucherStatus, card, fk_oj, brojkase, fk_kasir, id_racuna, revertToActive));
                }
                else
                {
                    retVal = WithoutSynchronizationContext(() => client.GetSetVoucherInfoLite2(SifraPreduzeca, JezikId, voucher, voucherStatus, fk_oj, brojkase, fk_kasir, revertToActive));
                }

                client.Close();

                if (retVal.ResultCode < 0)
                {
                    // Example: with voucherStatus Reserved and a reply of ResultCode -2, a type 2
                    // row (type 3 in internal mode) is saved and the status becomes
                    // ServiceUnavailable. With voucherStatus null and revertToActive false, the
                    // reply is returned with its own status.
                    if ((voucherStatus.HasValue && voucherStatus.Value == VoucherStatusType.Reserved) || revertToActive)
                    {
                        if (!InternalCardOnly)
                        {
                            // Type 2 rows carry the card and id_racuna that the full call
                            // received.
                            InsertPayloadForRetry(voucher, 2, voucherStatus, card, fk_oj, brojkase, fk_kasir, id_racuna, revertToActive);
                        }
                        else
                        {
                            // Lite retries keep the store, register and cashier, here and on the
                            // exception path below.
                            InsertPayloadForRetry(voucher, 3, voucherStatus, null, fk_oj, brojkase, fk_kasir, null, revertToActive);
                        }
                        retVal.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    }
                }
                return retVal;
            }
            catch (Exception ex)
            {
                // Same rule as the negative-result path: an exception queues a retry only for a
                // reserve or a revert. In every case the result becomes -1 and ServiceUnavailable.
                if ((voucherStatus.HasValue && voucherStatus.Value == VoucherStatusType.Reserved) || revertToActive)
                {
                    if (!InternalCardOnly)
                    {
                        InsertPayloadForRetry(voucher, 2, voucherStatus, card, fk_oj, brojkase, fk_kasir, id_racuna, revertToActive);
                    }
                    else
                    {
                        InsertPayloadForRetry(voucher, 3, voucherStatus, null, fk_oj, brojkase, fk_kasir, null, revertToActive);
                    }
                }
                retVal.ErrorMessage = ex.Message;
                retVal.ResultCode = -1;
                retVal.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                return retVal;
            }
        }

        /// <summary>
        /// Sends a completed transaction. Any failure, whether a negative ResultCode or an
        /// exception, saves the whole transaction as a type 1 retry row.
        /// </summary>
        static public LoyaltyCardInfo SetTransaction(SetTransactionOnLine sto)
        {
            LoyaltyCardInfo retVal = new LoyaltyCardInfo();
            IxdaTia.KlijentIIS.LoyaltyCardServiceClient client = new IxdaTia.KlijentIIS.LoyaltyCardServiceClient(myBinding, myEndpoint);

            try
            {
                if (string.IsNullOrWhiteSpace(PutanjaServisa))
                {
                    retVal.ErrorMessage = "Service not available";
                    retVal.ResultCode = -1;
                    retVal.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    return retVal;
                }

                retVal = WithoutSynchronizationContext(() => client.SetTransaction2(SifraPreduzeca, JezikId, sto));
                client.Close();

                if (retVal.ResultCode < 0)
                {
                    // The retry row is written before returning, so the caller gets the result
                    // only after the database insert has finished or failed.
                    InsertPayloadForRetry(sto, 1);
                    retVal.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                }

                return retVal;
            }
            catch (Exception ex)
            {
                InsertPayloadForRetry(sto, 1);
                retVal.ErrorMessage = ex.Message;
                retVal.ResultCode = -1;
                retVal.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                return retVal;
            }
        }

        /// <summary>
        /// Gives the stored connection string without its Password entry, for the error file
        /// written when a retry insert fails.
        /// </summary>
        static private string ConnectionStringForLog()
        {
            System.Data.SqlClient.SqlConnectionStringBuilder csb = new System.Data.SqlClient.SqlConnectionStringBuilder(SqlConnectionString);
            csb.Remove("Password");
            return csb.ToString();
        }

        /// <summary>
        /// Maps a transaction onto the procedure's parameters. Returns true once the row is
        /// inserted; on any failure it writes an error file and returns false, so it never throws
        /// to the calling service method.
        /// </summary>
        static private bool InsertPayloadForRetry(SetTransactionOnLine sto, byte tipOperacije)
        {
            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(SqlConnectionString))
            using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("sp_InsertLoyaltyCardTransactionForRetry", conn))
            {
                try
                {
                    conn.Open();
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;

                    cmd.Parameters.Add("@TipOperacije", System.Data.SqlDbType.TinyInt).Value = tipOperacije;
                    cmd.Parameters.Add("@Bodovi", System.Data.SqlDbType.Decimal).Value = sto.Bodovi;
                    // A null or empty collection becomes DBNull. Otherwise the collection's
                    // GetString text is stored as NVarChar.
                    if (sto.StavkeRacuna == null || sto.StavkeRacuna.Count == 0)
                    {
                        cmd.Parameters.Add("@StavkeRacuna", System.Data.SqlDbType.NVarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        cmd.Parameters.Add("@StavkeRacuna", System.Data.SqlDbType.NVarChar).Value = sto.StavkeRacuna.GetString();
                    }

                    if (sto.TipoviPlacanjaOnLine == null || sto.TipoviPlacanjaOnLine.Count == 0)
                    {
                        cmd.Parameters.Add("@TipoviPlacanjaOnline", System.Data.SqlDbType.NVarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        cmd.Parameters.Add("@TipoviPlacanjaOnline", System.Data.SqlDbType.NVarChar).Value = sto.TipoviPlacanjaOnLine.GetString();
                    }

                    if (sto.UstedaPoKuponima == null || sto.UstedaPoKuponima.Count == 0)
                    {
                        cmd.Parameters.Add("@UstedaPoKuponima", System.Data.SqlDbType.NVarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        cmd.Parameters.Add("@UstedaPoKuponima", System.Data.SqlDbType.NVarChar).Value = sto.UstedaPoKuponima.GetString();
                    }

                    // A null, empty or whitespace-only card is stored as DBNull.
                    if (string.IsNullOrWhiteSpace(sto.Card))
                    {
                        cmd.Parameters.Add("@Card", System.Data.SqlDbType.NVarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        cmd.Parameters.Add("@Card", System.Data.SqlDbType.NVarChar).Value = sto.Card;
                    }

                    cmd.Parameters.Add("@Fk_OrgJed", System.Data.SqlDbType.Int).Value = sto.Fk_OrgJed;
                    cmd.Parameters.Add("@BrojKase", System.Data.SqlDbType.Int).Value = sto.BrojKase;
                    cmd.Parameters.Add("@DatumRacuna", System.Data.SqlDbType.DateTime).Value = sto.DatumRacuna;
                    cmd.Parameters.Add("@BrojRacuna", System.Data.SqlDbType.NVarChar).Value = sto.BrojRacuna;
                    cmd.Parameters.Add("@ID_Racuna", System.Data.SqlDbType.UniqueIdentifier).Value = sto.ID_Racuna;
                    cmd.Parameters.Add("@Fk_Kartica", System.Data.SqlDbType.Int).Value = sto.Fk_Kartica;
                    // Transaction rows always carry 6130 here; voucher rows from the other
                    // overload carry 6131.
                    cmd.Parameters.Add("@Fk_St_668", System.Data.SqlDbType.Int).Value = 6130;
                    cmd.Parameters.Add("@Fk_Kasir", System.Data.SqlDbType.Int).Value = sto.Fk_Kasir;
                    cmd.Parameters.Add("@TransakcijaIznosUkupan", System.Data.SqlDbType.Decimal).Value = sto.TransakcijaIznosUkupan;
                    cmd.Parameters.Add("@TransakcijaBrojRacuna", System.Data.SqlDbType.BigInt).Value = sto.TransakcijaBrojRacuna;
                    cmd.Parameters.Add("@TransakcijaIznosBezPopusta", System.Data.SqlDbType.Decimal).Value = sto.TransakcijaIznosBezPopusta;
                    cmd.Parameters.Add("@TransakcijaIznosPreKartice", System.Data.SqlDbType.Decimal).Value = sto.TransakcijaIznosPreKartice;

                    cmd.ExecuteNonQuery();

                    conn.Close();
                    return true;
                }
                catch (Exception ex)
                {
                    try
                    {
                        // The file goes to the current directory and is named by local time to the
                        // second. A second failure in the same second replaces the earlier file,
                        // because WriteAllText overwrites it.
                        System.IO.File.WriteAllText(DateTime.Now.ToString("yyyy.MM.dd_HH.mm.ss") + "_error.txt", ConnectionStringForLog() + "\n" + ex.Message);
                    }
                    catch { }
                    return false;
                }
                finally
                {
                    // Closes a connection left open when Open succeeded but a later step threw;
                    // the using blocks then dispose the command and the connection.
                    if (conn.State != System.Data.ConnectionState.Closed)
                        conn.Close();
                }
            }
        }

        static private bool InsertPayloadForRetry(string voucher, byte tipOperacije, VoucherStatusType? voucherStatus = null, string card = null, int? fk_oj = null, int? brojkase = null, int? fk_kasir = null, Guid? id_racuna = null, bool revertToActive = false)
        {
            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(SqlConnectionString))
            using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("sp_InsertLoyaltyCardTransactionForRetry", conn))
            {
                try
                {
                    conn.Open();
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;

                    cmd.Parameters.Add("@TipOperacije", System.Data.SqlDbType.TinyInt).Value = tipOperacije;
                    cmd.Parameters.Add("@Bodovi", System.Data.SqlDbType.Decimal).Value = 0.0M;
                    cmd.Parameters.Add("@StavkeRacuna", System.Data.SqlDbType.NVarChar).Value = DBNull.Value;
                    
                    if (!voucherStatus.HasValue)
                    {
                        cmd.Parameters.Add("@TipoviPlacanjaOnline", System.Data.SqlDbType.NVarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        // The enum member's name is stored as text; for example,
                        // VoucherStatusType.Reserved is stored as "Reserved".
                        cmd.Parameters.Add("@TipoviPlacanjaOnline", System.Data.SqlDbType.NVarChar).Value = System.Enum.GetName(typeof(VoucherStatusType), voucherStatus.Value);
                    }
                    cmd.Parameters.Add("@UstedaPoKuponima", System.Data.SqlDbType.NVarChar).Value = DBNull.Value;

                    if (string.IsNullOrWhiteSpace(card))
                    {
                        cmd.Parameters.Add("@Card", System.Data.SqlDbType.NVarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        cmd.Parameters.Add("@Card", System.Data.SqlDbType.NVarChar).Value = card;
                    }

                    if (!fk_oj.HasValue)
                    {
                        cmd.Parameters.Add("@Fk_OrgJed", System.Data.SqlDbType.Int).Value = DBNull.Value;
                    }
                    else
                    {
                        cmd.Parameters.Add("@Fk_OrgJed", System.Data.SqlDbType.Int).Value = fk_oj.Value;
                    }

                    if (!brojkase.HasValue)
                    {
                        cmd.Parameters.Add("@BrojKase", System.Data.SqlDbType.Int).Value = DBNull.Value;
                    }
                    else
                    {
                        cmd.Parameters.Add("@BrojKase", System.Data.SqlDbType.Int).Value = brojkase;
                    }
                    // Records when the retry row was saved, since a voucher request has no receipt
                    // date.
                    cmd.Parameters.Add("@DatumRacuna", System.Data.SqlDbType.DateTime).Value = DateTime.Now;

                    // A null or blank voucher is stored as DBNull in @BrojRacuna.
                    if (string.IsNullOrWhiteSpace(voucher))
                    {
                        cmd.Parameters.Add("@BrojRacuna", System.Data.SqlDbType.NVarChar).Value = DBNull.Value;
                    }
                    else
                    {
                        cmd.Parameters.Add("@BrojRacuna", System.Data.SqlDbType.NVarChar).Value = voucher;
                    }

                    if (!id_racuna.HasValue)
                    {
                        cmd.Parameters.Add("@ID_Racuna", System.Data.SqlDbType.UniqueIdentifier).Value = DBNull.Value;
                    }
                    else
                    {
                        cmd.Parameters.Add("@ID_Racuna", System.Data.SqlDbType.UniqueIdentifier).Value = id_racuna.Value;
                    }
                    // revertToActive true is stored as 1 and false as 0.
                    cmd.Parameters.Add("@Fk_Kartica", System.Data.SqlDbType.Int).Value = !revertToActive ? 0 : 1;
                    cmd.Parameters.Add("@Fk_St_668", System.Data.SqlDbType.Int).Value = 6131;

                    // A missing cashier id becomes DBNull, in the same way as the store and
                    // register ids above.
                    if (!fk_kasir.HasValue)
                    {
                        cmd.Parameters.Add("@Fk_Kasir", System.Data.SqlDbType.Int).Value = DBNull.Value;
                    }
                    else
                    {
                        cmd.Parameters.Add("@Fk_Kasir", System.Data.SqlDbType.Int).Value = fk_kasir.Value;
                    }
                    // On success the result matches the other overload: the connection is closed
                    // and true is returned. Failures follow the same error-file path and return
                    // false.
                    cmd.ExecuteNonQuery();

                    conn.Close();
                    return true;
                }
                catch (Exception ex)
                {
                    try
                    {
                        System.IO.File.WriteAllText(DateTime.Now.ToString("yyyy.MM.dd_HH.mm.ss") + "_error.txt", ConnectionStringForLog() + "\n" + ex.Message);
                    }
                    catch { }
                    return false;
                }
                finally
                {
                    if (conn.State != System.Data.ConnectionState.Closed)
                        conn.Close();
                }
            }
        }
    }
}
