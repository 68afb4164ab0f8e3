/*
 * Wraps the cards web service: reading a card, listing items barred for it, activating and topping
 * up cards, and reserving, confirming or cancelling a card payment. The instance keeps state
 * between calls. Get fills Card; Reserve uses Card.Ptr and stores currentReservation; Confirm,
 * Cancel and RefundOnError act on that reservation. The usual order is therefore Get, Reserve,
 * then Confirm or Cancel. Integer methods return 0, a service code, 165 on a WebException or 164
 * on any other exception. String methods return null on success, otherwise a message from
 * Strings.List using the same 165 and 164 indexes.
 */
using System;
using System.Net;
using Albeno.Pos.CardsServer;
using Albeno.Pos.StartLife;
using Albeno.Pos.UI;
using Albeno.Pos.ApiComponent;

namespace Albeno.Pos.Hosts
{
    internal class Carder
    {
        #region Public Fields (10) 

        public bool Alter;
        public Card Card;
        /// <summary>
        /// Copied into each reservation that Reserve creates.
        /// </summary>
        public int ValidMinutes;
        /// <summary>
        /// Written onto the reservation by Confirm just before the confirm call.
        /// </summary>
        public decimal Turnover;
        public Service Service;
        /// <summary>
        /// Passed unchanged to the service by Confirm.
        /// </summary>
        public decimal Set1, Set2, Set3, Set4, Set5;
        /// <summary>
        /// Identifies this point of sale in every service call. RefundOnError sends a modified copy
        /// instead of changing it.
        /// </summary>
        public Caller Caller = new Caller();
        /// <summary>
        /// Set by Reserve and cleared when the service reports an error. Cancel, Confirm and
        /// RefundOnError send whatever it holds.
        /// </summary>
        public Reservation currentReservation;

        #endregion Public Fields 

        #region Constructors (1) 

        /// <summary>
        /// Only the URL is set here; each method assigns its own Timeout just before its request.
        /// </summary>
        public Carder(string url)
        {
            Service = new Service();
            Service.Url = url;
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Card service instance has been created using url {0}.", Service.Url);
        }

        #endregion Constructors 

        #region Methods (12) 

        // Public Methods (12) 

        public int GetRestrictedItems(Guid card, string alter, bool manual, bool buffer, int unit, int lang, string parameter, int cardId, int PosNumber, int sector)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Retrieving collection of banned items - GetRestrictedItems (card: {0}, alter {1}, manual {2}, buffer {3}).", card, alter, manual, buffer);
            // Seven stored-procedure parameters: unit, lang, parameter, three flags always sent as
            // false, and cardId. The names must match the procedure's parameter names.
            ParameterArray[] param = new ParameterArray[7];
            param[0] = new ParameterArray();
            param[0].ParameterName = "@sifra_preduzeca";
            param[0].ParameterValue = unit;
            param[1] = new ParameterArray();
            param[1].ParameterName = "@jezik_id";
            param[1].ParameterValue = lang;
            param[2] = new ParameterArray();
            param[2].ParameterName = "@parametar";
            param[2].ParameterValue = parameter;
            param[3] = new ParameterArray();
            param[3].ParameterName = "@daLiVracamSifru";
            param[3].ParameterValue = false;
            param[4] = new ParameterArray();
            param[4].ParameterName = "@daLiVracamNaziv";
            param[4].ParameterValue = false;
            param[5] = new ParameterArray();
            param[5].ParameterName = "@DaLiSamoCount";
            param[5].ParameterValue = false;
            param[6] = new ParameterArray();
            param[6].ParameterName = "@Fk_InternaKartica";
            param[6].ParameterValue = cardId;
            try
            {
                Service.Timeout = 30000;
                // Card is passed by ref, so the service call can replace the Card field with its
                // result. A 30-second timeout applies.
                Service.GetRestrictedItems("sp_VratiArtikalIntKarticaGrupaKarticaZabrana", param, ref Card, PosNumber, sector);
            }
            catch (WebException e)
            {
                if (Logger.Log.IsErrorEnabled)
                    Logger.Log.Error("WebException has been caught while attempting to get a list of banned items - GetRestrictedItems.", e);
                // 165 marks a network failure and 164 any other failure; 0 below means the call
                // completed.
                return 165;
            }
            catch (Exception e)
            {
                if (Logger.Log.IsErrorEnabled)
                    Logger.Log.Error("Exception has been caught while attempting to get a list of banned items - GetRestrictedItems.", e);
                return 164;
            }
            return 0;
        }
        /// <summary>
        /// Aktivira karticu na kojoj je posjele kupovine uplaćen novac
        /// </summary>
        /// <param name="card">barkod kartice</param>
        /// <param name="fkst565">id kase gdje je zaduzena kartica</param>
        /// <param name="iscurrentfkst565">id kase Pos koji traži aktivaciju artikla</param>
        /// <param name="idcard">id zaduzene kartice </param>
        public int GetCardStatusActivate(Guid card, string alter, bool manual, bool buffer, Card cardUser, int fkst565, int iscurrentfkst565, int idcard, bool enableLoyaltyCardActivation)
        {
            // With activation disabled, the method returns 100 without contacting the service and
            // leaves Card unchanged.
            if (!enableLoyaltyCardActivation)
                return 100;
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Retrieving card status data from card service - GetCardStatusActivate (card: {0}, alter {1}, manual {2}, buffer {3}).", card, alter, manual, buffer);
            string _error = null;
            int c;
            try
            {
                Service.Timeout = 30000;

                Card = Service.GetCardStatusActivate(Caller, card, alter, manual, buffer, fkst565, iscurrentfkst565, idcard);
                try
                {
                    // If the service returned no card, reading Card.User throws and cardUser gets
                    // an empty User. The Card.Error check below then throws as well, and the outer
                    // catch returns 164.
                    cardUser.User = Card.User;
                }
                catch
                {
                    cardUser.User = new CardsServer.User();
                }
                if (Card.Error != null)
                {
                    // Ids map to message indexes: 100 → 674, 1 → 179, -1 → 138, anything else →
                    // 183. The message is only logged here; the numeric id is what gets returned.
                    switch (Card.Error.Id)
                    {
                        case 100:
                            _error = Strings.List[674];//Došlo je do greške prilikom pretrage kartice!
                            break;
                        case 1:
                            _error = Strings.List[Card.Error.Id + 178];
                            break;
                        case -1:
                            _error = Strings.List[138];
                            break;
                        case 0:
                        default:
                            _error = Strings.List[183];//"Kartica nije prepoznata!";
                            break;
                    }
                    c = Card.Error.Id; //iskada geška znači nije prošla aktivirana kartica
                    // Card is cleared so no later call works with the rejected card; the id saved
                    // just above is returned instead.
                    Card = null;
                    if (Logger.Log.IsWarnEnabled)
                        Logger.Log.WarnFormat("Error has been returned by service while attempting to get status card data - GetCardStatusActivate. Error description has been recognized as {0}.", _error);
                    return c;
                }
            }
            catch (WebException wex)
            {
                if (Logger.Log.IsErrorEnabled)
                    Logger.Log.Error("WebException has been caught while attempting to get card data.", wex);
                return 165;
            }
            catch (Exception ex)
            {
                if (Logger.Log.IsErrorEnabled)
                    Logger.Log.Error("Exception has been caught while attempting to get card data.", ex);
                return 164;
            }

            return 0;
        }

        /// <summary>
        /// Same flow as the overload above, but the mapped message is also handed back through
        /// _error. On success, on exceptions and when activation is disabled, _error keeps the
        /// value the caller passed in.
        /// </summary>
        public int GetCardStatusActivate(Guid card, string alter, bool manual, bool buffer, Card cardUser, int fkst565, int iscurrentfkst565, int idcard, bool enableLoyaltyCardActivation, ref string _error)
        {
            if (!enableLoyaltyCardActivation)
                return 100;
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Retrieving card status data from card service - GetCardStatusActivate (card: {0}, alter {1}, manual {2}, buffer {3}).", card, alter, manual, buffer);

            try
            {
                Service.Timeout = 30000;

                Card = Service.GetCardStatusActivate(Caller, card, alter, manual, buffer, fkst565, iscurrentfkst565, idcard);
                try
                {
                    cardUser.User = Card.User;
                }
                catch
                {
                    cardUser.User = new CardsServer.User();
                }
                if (Card.Error != null)
                {
                    switch (Card.Error.Id)
                    {
                        case 100:
                            _error = Strings.List[674];//Došlo je do greške prilikom pretrage kartice!
                            break;
                        case 1:
                            _error = Strings.List[Card.Error.Id + 178];
                            break;
                        case -1:
                            _error = Strings.List[138];
                            break;
                        case 0:
                        default:
                            _error = Strings.List[183];//"Kartica nije prepoznata!";
                            break;
                    }
                    // The id is saved before Card is cleared, since Card.Error can no longer be
                    // read afterwards.
                    var error = Card.Error.Id;
                    Card = null;
                    if (Logger.Log.IsWarnEnabled)
                        Logger.Log.WarnFormat("Error has been returned by service while attempting to get status card data - GetCardStatusActivate. Error description has been recognized as {0}.", _error);
                    return error;
                }
            }
            catch (WebException wex)
            {
                if (Logger.Log.IsErrorEnabled)
                    Logger.Log.Error("WebException has been caught while attempting to get card data.", wex);
                return 165;
            }
            catch (Exception ex)
            {
                if (Logger.Log.IsErrorEnabled)
                    Logger.Log.Error("Exception has been caught while attempting to get card data.", ex);
                return 164;
            }
            return 0;
        }
        /// <summary>
        /// Nakon što je uspješno uplaćen novac na karticu Nakon što je izvršena metoda "GetCardStatusActivate"
        /// potrebno je izvršiti ažuriranje statusa kartice u aplikaciji CARDS - metoda "ActivateCard"
        /// </summary>
        /// <param name="korId">id korisnika koji radi u PosSingle programu</param>
        /// <param name="fk_st_201">ID partnera na kojem se bienska kosza a koji je došao iz web metode GetCardStatusActivate </param>
        /// <param name="fk_Id_Fk_St_201">fkSt214 kupovine koja je došla iz webmetode InsertAO - koristio za aktivationCode </param>
        /// <param name="fk_st_565">Id kase gdje je zaduzena kartica ArtikalKartica(idcard) </param>
        public int ActivateCard(int korId, int fk_st_201, int fk_Id_Fk_St_201, int fk_st_565)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Retrieving card status data from card service - ActivateCard (korId: {0}, fk_st_201 {1}, fk_Id_Fk_St_201 {2}, fk_st_565 {3}).", korId, fk_st_201, fk_Id_Fk_St_201, fk_st_565);
            int _error = 0;
            try
            {
                Service.Timeout = 30000;
                // Positive service values are logged as a warning. Every value, including zero and
                // negatives, is returned unchanged.
                _error = Service.ActivateCard(Caller, korId, fk_st_201, fk_Id_Fk_St_201, fk_st_565);
                if (_error > 0 && Logger.Log.IsWarnEnabled)
                    Logger.Log.WarnFormat("Error has been returned by service while attempting to activate card - ActivateCard. Error description has been recognized as error value {0}.", _error);
            }
            catch (WebException wex)
            {
                if (Logger.Log.IsErrorEnabled)
                    Logger.Log.Error("WebException has been caught while attempting to get card data.", wex);
                return 165;
            }
            catch (Exception ex)
            {
                if (Logger.Log.IsErrorEnabled)
                    Logger.Log.Error("Exception has been caught while attempting to get card data.", ex);
                return 164;
            }
            return _error;
        }
        /// <summary>
        /// Returns null when the card was read, otherwise a message. cardUser receives the card's
        /// details even when the service reports an error, because the copies run before the error
        /// check.
        /// </summary>
        public string Get(Guid card, string alter, bool manual, bool buffer, Card cardUser)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Retrieving card data from card service (card: {0}, alter {1}, manual {2}, buffer {3}).", card, alter, manual, buffer);
            string _error = null;
            try
            {
                Service.Timeout = 30000;
                // Card is replaced by the service's answer; the copies below push its user, tracks
                // and loyalty discounts into the caller's cardUser.
                Card = Service.Get(Caller, card, alter, manual, buffer);
                try
                {
                    cardUser.User = Card.User;
                }
                catch
                {
                    cardUser.User = new CardsServer.User();
                }
                // Each copy has its own try, so a failure on one field does not stop the others. A
                // missing user becomes an empty User; the other fields are left as they were.
                try
                {
                    cardUser.AlterTrack = Card.AlterTrack;
                }
                catch { }
                try
                {
                    cardUser.Track = Card.Track;
                }
                catch { }
                try
                {
                    cardUser.LoyaltyCardDiscounts = Card.LoyaltyCardDiscounts;
                }
                catch { }

                if (Card.Error != null)
                {
                    // Error ids 1, 2 and 3 map to Strings.List[179], [180] and [181]. -1 maps to
                    // 138 and any other id to 183.
                    switch (Card.Error.Id)
                    {
                        case 1:
                        case 2:
                        case 3:
                            _error = Strings.List[Card.Error.Id + 178];
                            break;
                        case -1:
                            _error = Strings.List[138];
                            break;
                        case 0:
                        default:
                            _error = Strings.List[183];
                            break;
                    }
                    // Card is cleared on error, so a following Reserve fails on Card.Ptr and
                    // returns message 164.
                    Card = null;
                    if (Logger.Log.IsWarnEnabled)
                        Logger.Log.WarnFormat("Error has been returned by service while attempting to get card data. Error description has been recognized as {0}.", _error);
                }
            }
            catch (WebException wex)
            {
                if (Logger.Log.IsErrorEnabled)
                    Logger.Log.Error("WebException has been caught while attempting to get card data.", wex);
                _error = Strings.List[165];
            }
            catch (Exception ex)
            {
                if (Logger.Log.IsErrorEnabled)
                    Logger.Log.Error("Exception has been caught while attempting to get card data.", ex);
                _error = Strings.List[164];
            }
            return _error;
        }

        public string Reserve(Guid transactionId, decimal amount, decimal personalAmount, long receipt)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("Creating card transaction at card service (transactionId: {0}, amount {1}, receipt {2}).", transactionId, amount, receipt);
            string _error = null;
            try
            {
                // Builds the request from the card chosen by Get and the current ValidMinutes. If
                // Card is null, reading Card.Ptr throws and message 164 is returned.
                Reservation reservation = new Reservation();
                reservation.CardId = Card.Ptr;
                reservation.TransactionId = transactionId;
                reservation.ValidMinutes = ValidMinutes;
                reservation.Amount = amount;
                reservation.PersonalAmount = personalAmount;
                Service.Timeout = 30000;
                // The answer replaces currentReservation, which Confirm, Cancel and RefundOnError
                // later send back.
                currentReservation = Service.Reserve(Caller, reservation, receipt);

                if (currentReservation.Error != null)
                {
                    switch (currentReservation.Error.Id)
                    {
                        // Ids 1 to 4 map to Strings.List[179] through [182]; for example, id 4 →
                        // 182.
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                            _error = Strings.List[currentReservation.Error.Id + 178];
                            break;
                        case -1:
                            _error = Strings.List[138];
                            break;
                        case 0:
                        default:
                            _error = Strings.List[183];
                            break;
                    }
                    // With the reservation cleared, a later Confirm throws on the null and returns
                    // false.
                    currentReservation = null;
                    if (Logger.Log.IsWarnEnabled)
                        Logger.Log.WarnFormat("Error has been returned by service while attempting to create card transaction. Error description has been recognized as {0}.", _error);
                }
            }
            catch (WebException wex)
            {
                if (Logger.Log.IsErrorEnabled)
                    Logger.Log.Error("WebException has been caught while attempting to create card transaction.", wex);
                _error = Strings.List[165];
            }
            catch (Exception ex)
            {
                if (Logger.Log.IsErrorEnabled)
                    Logger.Log.Error("Exception has been caught while attempting create card transaction.", ex);
                _error = Strings.List[164];
            }
            return _error;
        }
        /// <summary>
        /// Web metoda providera za depozit input transakcije
        /// </summary>
        /// <param name="brojRacuna">fiskalni broj računa</param>
        public string InsertWithReceiptNumber(Card card, decimal iznos, int fkSt214, int fkOrgJed, int brojKase, long brojRacuna)
        {
            // Logs through SCO.OnLogger rather than Logger.Log and sends no Caller. It passes
            // card.Ptr, iznos, fkSt214, fkOrgJed, brojKase and brojRacuna to a stored procedure.
            SCO.OnLogger.OnInfoLog($"InsertWithReceiptNumber: CardPtr={card.Ptr}, Iznos={iznos}, BrojKase={brojKase}, BrojRacuna={brojRacuna}");
            try
            {
                ParameterArray[] param = new ParameterArray[6];
                param[0] = new ParameterArray();
                param[0].ParameterName = "@Id";
                param[0].ParameterValue = card.Ptr;
                param[1] = new ParameterArray();
                param[1].ParameterName = "@Iznos";
                param[1].ParameterValue = iznos;
                param[2] = new ParameterArray();
                param[2].ParameterName = "@Fk_St_214";
                param[2].ParameterValue = fkSt214;
                param[3] = new ParameterArray();
                param[3].ParameterName = "@fk_orgJed";
                param[3].ParameterValue = fkOrgJed;
                param[4] = new ParameterArray();
                param[4].ParameterName = "@BrojKase";
                param[4].ParameterValue = brojKase;
                param[5] = new ParameterArray();
                param[5].ParameterName = "@BrojRacuna";
                param[5].ParameterValue = brojRacuna;
                Service.Timeout = 30000;
                var result = Service.GetErrorDataSet("sp_posInternaKarticaTransakcijaUplate", param);
                // A null result is treated as failure and reported with message 183.
                if (result == null)
                {
                    SCO.OnLogger.OnErrorLog("InsertWithReceiptNumber: service returned null.");
                    return Strings.List[183];
                }
                // None and InfoMessage count as success. Any other state returns the service text,
                // with InnerMessage appended after " | " when present; for example, "A" and "B"
                // give "A | B".
                if (result.ErrorState != CardsServer.ErrorState.None && result.ErrorState != CardsServer.ErrorState.InfoMessage)
                {
                    var detail = string.IsNullOrEmpty(result.InnerMessage)
                        ? result.Message
                        : result.Message + " | " + result.InnerMessage;
                    SCO.OnLogger.OnWarnLog($"InsertWithReceiptNumber: service error. ErrorState={result.ErrorState}, Detail={detail}");
                    return detail;
                }
                SCO.OnLogger.OnInfoLog($"InsertWithReceiptNumber: succeeded. CardPtr={card.Ptr}, BrojRacuna={brojRacuna}");
                return null;
            }
            catch (WebException wex)
            {
                SCO.OnLogger.OnErrorLog("WebException on InsertWithReceiptNumber.", wex);
                return Strings.List[165];
            }
            catch (Exception ex)
            {
                SCO.OnLogger.OnErrorLog("Exception on InsertWithReceiptNumber.", ex);
                return Strings.List[164];
            }
        }

        public string Insert(Card card, decimal insert, int fkst214)
        {
            string _error = null;
            int result;
            try
            {
                Service.Timeout = 30000;
                // A service answer of 0 returns null. Codes 1 to 4 map to Strings.List[179]
                // through [182], -1 to 138, and anything else to 183. Exceptions are not logged
                // here, only mapped to messages 165 and 164.
                result = Service.Insert(Caller, card.Ptr, insert, fkst214);
                if (result == 0)
                    return null;
                else
                {
                    switch (result)
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                            _error = Strings.List[result + 178];
                            break;
                        case -1:
                            _error = Strings.List[138];
                            break;
                        case 0:
                        default:
                            _error = Strings.List[183];
                            break;
                    }

                }
            }
            catch (WebException)
            {
                _error = Strings.List[165];
            }
            catch (Exception)
            {
                _error = Strings.List[164];
            }
            return _error;
        }

        public bool Cancel()
        {
            try
            {
                // Uses a 5-second timeout. Returns true only when the service returns null; any
                // exception yields false.
                Service.Timeout = 5000;
                if (Service.Cancel(Caller, currentReservation) == null)
                    return true;
            }
            catch { }
            return false;
        }

        public bool Confirm()
        {
            try
            {
                // Uses a 60-second timeout. Turnover is written into the stored reservation before
                // sending, so set Turnover and Set1 to Set5 before calling. A missing reservation
                // throws on that write and, like any exception, yields false.
                Service.Timeout = 60000;
                currentReservation.Turnover = Turnover;
                if (Service.Confirm(Caller, currentReservation, Set1, Set2, Set3, Set4, Set5) == null)
                    return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Cancels the current reservation after a failure and records the attempt for the receipt
        /// in the host's protocol log.
        /// </summary>
        public bool RefundOnError(Host host, Guid receiptGuid)
        {
            string request = string.Empty;
            try
            {
                // The request text is built first for the protocol log. If currentReservation is
                // null, the interpolation throws and the fixed placeholder text below is logged
                // instead.
                request =
                    $"OBRISANA TRANSAKCIJA NA HO ---> TransactionId: {currentReservation.TransactionId}, CardId: {currentReservation.CardId}, Amount: {currentReservation.Amount}, PersonalAmount: {currentReservation.PersonalAmount}";
            }
            catch (Exception exception)
            {
                SCO.OnLogger.OnErrorLog(exception.Message, exception);
                request = "Exception on RefundOnError log parametar";
            }

            // Card id 0 is logged when there is no reservation.
            CarderLogger carderLogger = new CarderLogger(host, receiptGuid, currentReservation != null ? currentReservation.CardId : 0);
            try
            {
                Service.Timeout = 5000;
                // A separate Caller is built so the shared Caller keeps its values. Only Sector
                // changes, and it is negated, e.g. 7 becomes -7.
                var caller = new Caller()
                {
                    Lang = Caller.Lang,
                    Point = Caller.Point,
                    Sector = Caller.Sector * -1,
                    Unit = Caller.Unit,
                    Year = Caller.Year
                };
                var result = Service.Cancel(caller, currentReservation);
                // Logged with status Ok whether the service answered null ("OK") or with an error
                // ("ERROR >> " plus its message). Only the null answer returns true.
                carderLogger.InsertLog(request, result == null ? "OK" : "ERROR >> " + result.Message, ApiResponseStatusType.Ok);
                if (result == null)
                    return true;
            }
            catch (Exception exception)
            {
                // Exceptions go to the protocol log with status Error and to SCO.OnLogger, and the
                // method returns false.
                carderLogger.InsertLog(request, exception.Message, ApiResponseStatusType.Error);
                SCO.OnLogger.OnErrorLog("Exception while executing RefundOnError method. Exception >> ", exception);
            }

            return false;
        }
        #endregion Methods 
    }

    /// <summary>
    /// Writes RefundOnError outcomes to the host's API protocol log for one receipt and card.
    /// </summary>
    internal class CarderLogger
    {
        private readonly Host host;
        private readonly Guid receiptGuid;
        private readonly int cardId;

        internal CarderLogger(Host host, Guid receiptGuid, int cardId)
        {
            this.host = host;
            this.receiptGuid = receiptGuid;
            this.cardId = cardId;
        }
        internal void InsertLog(string request, string response, ApiResponseStatusType statusType)
        {
            // Label used only in the warning below: "Error" for an Ok status and "Exception"
            // otherwise.
            var responseType = statusType == ApiResponseStatusType.Ok ? "Error" : "Exception";
            // A non-null return from the host is only logged as a warning; nothing is thrown to
            // the caller.
            var errorOnInsert = host.InsertPosInsertApiProtocolError(null, receiptGuid, request, response,
                ApiProtocolLogType.CarderRefundOnError, cardId.ToString(), statusType);
            if (errorOnInsert != null)
            {
                SCO.OnLogger.OnWarnLog($"{responseType} while executing RefundOnError method. InsertPosInsertApiProtocol has returned: {errorOnInsert.Message}");
            }
        }
    }
}
