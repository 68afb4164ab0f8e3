/*
 * Wraps a card web service client to read card data and status, fetch restricted items, activate
 * cards, insert value, and reserve an amount that is later confirmed or cancelled. The Card and
 * currentReservation fields carry state between calls: Get or GetCardStatusActivate sets Card,
 * Reserve reads Card.Ptr and stores currentReservation, and Confirm, Cancel and RefundOnError act
 * on that stored reservation. Service error ids are mapped to messages in Strings.List, using Id +
 * 178 for small positive ids, 138 for -1 and 183 otherwise. A WebException yields 165 and any
 * other exception yields 164, returned either as a code or as the string at that index.
 */
using System;
using Albeno.Pos.CardsServer;
using Albeno.Pos.StartLife;
using Albeno.Pos.UI;

namespace Albeno.Pos.Hosts
{
	class Carder
	{
		public bool Alter;
		public Card Card;
		/// <summary>
		/// Copied into every reservation that Reserve creates.
		/// </summary>
		public int ValidMinutes;
		/// <summary>
		/// Written into currentReservation just before Confirm sends it.
		/// </summary>
		public decimal Turnover;
		public Service Service;
		/// <summary>
		/// Set1 to Set5 are passed unchanged to Service.Confirm.
		/// </summary>
		public decimal Set1;
		public decimal Set2;
		public decimal Set3;
		public decimal Set4;
		public decimal Set5;
		/// <summary>
		/// Set by Reserve and cleared to null when the service reports an error. Confirm, Cancel
		/// and RefundOnError all use this value.
		/// </summary>
		public Reservation currentReservation;
		/// <summary>
		/// Sent with every service call. RefundOnError sends a copy of it instead.
		/// </summary>
		public Caller Caller = new Caller();

		public Carder(string url)
		{
			Service = new Service();
			Service.Url = url;
			if (Logger.Log.IsInfoEnabled)
			{
				Logger.Log.InfoFormat("Card service instance has been created using url {0}.", Service.Url);
			}
		}

		/// <summary>
		/// Calls a named stored procedure through the service, passing seven parameters and Card by
		/// ref so the service can update it. The card, alter, manual and buffer arguments are only
		/// logged. Returns 0 on success, 165 on a WebException and 164 on any other exception.
		/// </summary>
		public int GetRestrictedItems(Guid card, string alter, bool manual, bool buffer,
			int unit, int lang, string parameter, int cardId, int PosNumber, int sector)
		{
			if (Logger.Log.IsInfoEnabled)
			{
				Logger.Log.InfoFormat("Retrieving collection of banned items - GetRestrictedItems (card: {0}, alter {1}, manual {2}, buffer {3}).", card, alter, manual, buffer);
			}

			// The array length must match the seven entries filled in below, at indexes 0 to 6.
			ParameterArray[] parameters = new ParameterArray[7];

			ParameterArray sifra_preduzeca = new ParameterArray();
			sifra_preduzeca.ParameterName = "@sifra_preduzeca";
			sifra_preduzeca.ParameterValue = unit;
			parameters[0] = sifra_preduzeca;


			ParameterArray jezik_id = new ParameterArray();
			jezik_id.ParameterName = "@jezik_id";
			jezik_id.ParameterValue = lang;
			parameters[1] = jezik_id;

			ParameterArray parametar = new ParameterArray();
			parametar.ParameterName = "@parametar";
			parametar.ParameterValue = parameter;
			parameters[2] = parametar;

			ParameterArray daLiVracamSifru = new ParameterArray();
			daLiVracamSifru.ParameterName = "@daLiVracamSifru";
			daLiVracamSifru.ParameterValue = false;
			parameters[3] = daLiVracamSifru;

			ParameterArray daLiVracamNaziv = new ParameterArray();
			daLiVracamNaziv.ParameterName = "@daLiVracamNaziv";
			daLiVracamNaziv.ParameterValue = false;
			parameters[4] = daLiVracamNaziv;

			ParameterArray DaLiSamoCount = new ParameterArray();
			DaLiSamoCount.ParameterName = "@DaLiSamoCount";
			DaLiSamoCount.ParameterValue = false;
			parameters[5] = DaLiSamoCount;

			ParameterArray fk_InternaKartica = new ParameterArray();
			fk_InternaKartica.ParameterName = "@Fk_InternaKartica";
			fk_InternaKartica.ParameterValue = cardId;
			parameters[6] = fk_InternaKartica;

			try
			{
				// Every method sets its own timeout because the shared Service is set to 5 s by
				// Cancel and RefundOnError and to 60 s by Confirm.
				Service.Timeout = 30000;
				Service.GetRestrictedItems("sp_VratiArtikalIntKarticaGrupaKarticaZabrana"
					, parameters, ref Card, PosNumber, sector);
			}
			catch (System.Net.WebException se)
			{
				if (Logger.Log.IsErrorEnabled)
				{
					Logger.Log.Error("WebException has been caught while attempting to get a list of banned items - GetRestrictedItems.", se);
				}
				return 165;
			}
			catch (System.Exception e)
			{
				if (Logger.Log.IsErrorEnabled)
				{
					Logger.Log.Error("Exception has been caught while attempting to get a list of banned items - GetRestrictedItems.", e);
				}
				return 164;
			}

			return 0;
		}

		/// <summary>
		/// Returns 100 at once when activation is disabled. Otherwise it returns the service's
		/// Error.Id and clears Card when the service reports an error, 0 on success, and 165 or 164
		/// on exceptions. The message text is only logged here.
		/// </summary>
		public int GetCardStatusActivate(Guid card, string alter, bool manual, bool buffer, Card cardUser, int fkst565, int iscurrentfkst565,
			int idcard, bool enableLoyaltyCardActivation)
		{
			if (!enableLoyaltyCardActivation)
			{
				return 100;
			}

			if (Logger.Log.IsInfoEnabled)
			{
				Logger.Log.InfoFormat("Retrieving card status data from card service - GetCardStatusActivate (card: {0}, alter {1}, manual {2}, buffer {3}).", card, alter, manual, buffer);
			}

			string errorString = null;

			try
			{
				Service.Timeout = 30000;
				Card = Service.GetCardStatusActivate(Caller, card, alter, manual, buffer, fkst565, iscurrentfkst565, idcard);

				// If the service returns a null Card, this throws and cardUser gets a fresh User.
				// The Card.Error check then throws too, so the outer catch returns 164.
				try
				{
					cardUser.User = this.Card.User;
				}
				catch
				{
					cardUser.User = new User();
				}

				if (Card.Error != null)
				{
					switch (Card.Error.Id)
					{
						// For example, Id 1 reads Strings.List[179].
						case 1:
							errorString = Strings.List[Card.Error.Id + 178];
							break;
						case -1:
							errorString = Strings.List[138];
							break;
						case 100:
							errorString = Strings.List[674];
							break;
						case 0:
						default:
							errorString = Strings.List[183];
							break;
					}
					// The id is saved before Card is set to null, because reading it afterwards
					// would throw.
					int errorValue = Card.Error.Id;
					Card = null;
					if (Logger.Log.IsWarnEnabled)
					{
						Logger.Log.WarnFormat("Error has been returned by service while attempting to get status card data - GetCardStatusActivate. Error description has been recognized as {0}.", errorString);
					}
					return errorValue;
				}
			}
			catch (System.Net.WebException we)
			{
				if (Logger.Log.IsErrorEnabled)
				{
					Logger.Log.Error("WebException has been caught while attempting to get card data.", we);
				}
				return 165;
			}
			catch (System.Exception e)
			{
				if (Logger.Log.IsErrorEnabled)
				{
					Logger.Log.Error("Exception has been caught while attempting to get card data.", e);
				}
				return 164;
			}

			return 0;
		}

		/// <summary>
		/// Same flow as the overload above, but the mapped message is also handed back through
		/// _error. _error is left untouched on success and on exceptions.
		/// </summary>
		public int GetCardStatusActivate(Guid card, string alter, bool manual, bool buffer, Card cardUser, int fkst565, int iscurrentfkst565,
			int idcard, bool enableLoyaltyCardActivation, ref string _error)
		{
			if (!enableLoyaltyCardActivation)
			{
				return 100;
			}

			if (Logger.Log.IsInfoEnabled)
			{
				Logger.Log.InfoFormat("Retrieving card status data from card service - GetCardStatusActivate (card: {0}, alter {1}, manual {2}, buffer {3}).", card, alter, manual, buffer);
			}

			try
			{
				Service.Timeout = 30000;
				Card = Service.GetCardStatusActivate(Caller, card, alter, manual, buffer, fkst565, iscurrentfkst565, idcard);
				try
				{
					cardUser.User = this.Card.User;
				}
				catch
				{
					cardUser.User = new User();
				}

				if (Card.Error != null)
				{
					switch (Card.Error.Id)
					{
						case 1:
							_error = Strings.List[Card.Error.Id + 178];
							break;
						case -1:
							_error = Strings.List[138];
							break;
						case 100:
							_error = Strings.List[674];
							break;
						case 0:
						default:
							_error = Strings.List[183];
							break;
					}
					int errorValue = Card.Error.Id;
					Card = null;
					if (Logger.Log.IsWarnEnabled)
					{
						Logger.Log.WarnFormat("Error has been returned by service while attempting to get status card data - GetCardStatusActivate. Error description has been recognized as {0}.", _error);
					}
					return errorValue;
				}
			}
			catch (System.Net.WebException we)
			{
				if (Logger.Log.IsErrorEnabled)
				{
					Logger.Log.Error("WebException has been caught while attempting to get card data.", we);
				}
				return 165;
			}
			catch (System.Exception e)
			{
				if (Logger.Log.IsErrorEnabled)
				{
					Logger.Log.Error("Exception has been caught while attempting to get card data.", e);
				}
				return 164;
			}

			return 0;
		}

		/// <summary>
		/// Returns the service's result unchanged. Positive values are logged as errors, while 0 or
		/// negative values pass through silently. Exceptions give 165 or 164.
		/// </summary>
		public int ActivateCard(int korId, int fk_st_201, int fk_Id_Fk_St_201, int fk_st_565)
		{
			if (Logger.Log.IsInfoEnabled)
			{
				Logger.Log.InfoFormat("Retrieving card status data from card service - ActivateCard (korId: {0}, fk_st_201 {1}, fk_Id_Fk_St_201 {2}, fk_st_565 {3}).",
					korId, fk_st_201, fk_Id_Fk_St_201, fk_st_565);
			}

			int result = 0;
			try
			{
				Service.Timeout = 30000;
				result = Service.ActivateCard(Caller, korId, fk_st_201, fk_Id_Fk_St_201, fk_st_565);
				if (result > 0)
				{
					if (Logger.Log.IsWarnEnabled)
						Logger.Log.WarnFormat(
							"Error has been returned by service while attempting to activate card - ActivateCard. Error description has been recognized as error value {0}.", result);
				}
			}
			catch (System.Net.WebException we)
			{
				if (Logger.Log.IsErrorEnabled)
				{
					Logger.Log.Error("WebException has been caught while attempting to get card data.", we);
				}
				return 165;
			}
			catch (System.Exception e)
			{
				if (Logger.Log.IsErrorEnabled)
				{
					Logger.Log.Error("Exception has been caught while attempting to get card data.", e);
				}
				return 164;
			}

			return result;
		}

		/// <summary>
		/// Returns null on success and a message string otherwise. On a service error Card is also
		/// left null. User, AlterTrack, Track and LoyaltyCardDiscounts are each copied in their own
		/// try block, so one failed copy does not stop the others.
		/// </summary>
		public string Get(Guid card, string alter, bool manual, bool buffer, Card cardUser)
		{
			if (Logger.Log.IsInfoEnabled)
			{
				Logger.Log.InfoFormat("Retrieving card data from card service (card: {0}, alter {1}, manual {2}, buffer {3}).", card, alter, manual, buffer);
			}

			string errorString = null;

			try
			{
				Service.Timeout = 30000;
				Card = Service.Get(Caller, card, alter, manual, buffer);

				try
				{
					cardUser.User = this.Card.User;
				}
				catch
				{
					cardUser.User = new User();
				}

				try
				{
					cardUser.AlterTrack = Card.AlterTrack;
				}
				catch
				{
				}

				try
				{
					cardUser.Track = Card.Track;
				}
				catch
				{
				}

				try
				{
					cardUser.LoyaltyCardDiscounts = Card.LoyaltyCardDiscounts;
				}
				catch
				{
				}

				if (Card.Error != null)
				{
					switch (Card.Error.Id)
					{
						// Ids 1 to 3 map to entries 179 to 181.
						case 1:
						case 2:
						case 3:
							errorString = Strings.List[Card.Error.Id + 178];
							break;
						case -1:
							errorString = Strings.List[138];
							break;
						case 0:
						default:
							errorString = Strings.List[183];
							break;
					}
					Card = null;
					if (Logger.Log.IsWarnEnabled)
					{
						Logger.Log.WarnFormat("Error has been returned by service while attempting to get card data. Error description has been recognized as {0}.", errorString);
					}
				}
			}
			catch (System.Net.WebException we)
			{
				if (Logger.Log.IsErrorEnabled)
				{
					Logger.Log.Error("WebException has been caught while attempting to get card data.", we);
				}
				// Unlike the int-returning methods, this gives the message stored at index 165
				// rather than the number.
				errorString = Strings.List[165];
			}
			catch (System.Exception e)
			{
				if (Logger.Log.IsErrorEnabled)
				{
					Logger.Log.Error("Exception has been caught while attempting to get card data.", e);
				}
				errorString = Strings.List[164];
			}

			return errorString;
		}

		/// <summary>
		/// Needs Card from an earlier successful Get. If Card is null, reading Card.Ptr throws and
		/// the result is Strings.List[164]. Returns null on success, with the reservation kept in
		/// currentReservation.
		/// </summary>
		public string Reserve(Guid transactionId, decimal amount, decimal personalAmount, long receipt)
		{
			if (Logger.Log.IsInfoEnabled)
			{
				Logger.Log.InfoFormat("Creating card transaction at card service (transactionId: {0}, amount {1}, receipt {2}).", transactionId, amount, receipt);
			}

			string errorString = null;

			try
			{
				Reservation reservation = new Reservation();
				reservation.CardId = Card.Ptr;
				reservation.TransactionId = transactionId;
				reservation.ValidMinutes = ValidMinutes;

				reservation.Amount = amount;
				reservation.PersonalAmount = personalAmount;

				Service.Timeout = 30000;

				currentReservation = Service.Reserve(Caller, reservation, receipt);

				if (currentReservation.Error != null)
				{
					switch (currentReservation.Error.Id)
					{
						case 1:
						case 2:
						// Ids 1 to 4 map to entries 179 to 182.
						case 3:
						case 4:
							errorString = Strings.List[currentReservation.Error.Id + 178];
							break;
						case -1:
							errorString = Strings.List[138];
							break;
						case 0:
						default:
							errorString = Strings.List[183];
							break;
					}
					currentReservation = null;
					if (Logger.Log.IsWarnEnabled)
					{
						Logger.Log.WarnFormat("Error has been returned by service while attempting to create card transaction. Error description has been recognized as {0}.", errorString);
					}
				}
			}
			catch (System.Net.WebException we)
			{
				if (Logger.Log.IsErrorEnabled)
				{
					Logger.Log.Error("WebException has been caught while attempting to create card transaction.", we);
				}
				errorString = Strings.List[165];
			}
			catch (System.Exception e)
			{
				if (Logger.Log.IsErrorEnabled)
				{
					Logger.Log.Error("Exception has been caught while attempting create card transaction.", e);
				}
				errorString = Strings.List[164];
			}

			return errorString;
		}

		/// <summary>
		/// Uses the Ptr of the card argument, not the Card field. Returns null when the service
		/// returns 0 and a mapped message otherwise. Nothing is logged here.
		/// </summary>
		public string Insert(Card card, decimal insert, int fkst214)
		{
			string errorString = null;

			try
			{
				int errorId;
				Service.Timeout = 30000;
				errorId = Service.Insert(Caller, card.Ptr, insert, fkst214);

				if (errorId == 0)
				{
					return null;
				}

				switch (errorId)
				{
					case 1:
					case 2:
					case 3:
					case 4:
						errorString = Strings.List[errorId + 178];
						break;
					case -1:
						errorString = Strings.List[138];
						break;
					case 0:
					default:
						errorString = Strings.List[183];
						break;
				}
			}
			catch (System.Net.WebException)
			{
				errorString = Strings.List[165];
			}
			catch (System.Exception)
			{
				errorString = Strings.List[164];
			}

			return errorString;
		}

		/// <summary>
		/// Returns true only when the service answers with no error. A service error or any
		/// exception, including a null reservation, gives false.
		/// </summary>
		public bool Cancel()
		{
			try
			{
				Service.Timeout = 5000;
				if (Service.Cancel(Caller, currentReservation) == null)
				{
					return true;
				}
			}
			catch
			{
			}

			return false;
		}

		/// <summary>
		/// Turnover is set on the reservation before sending. A null currentReservation throws
		/// here, the exception is swallowed, and the method returns false.
		/// </summary>
		public bool Confirm()
		{
			try
			{
				Service.Timeout = 60000;

				currentReservation.Turnover = Turnover;

				if (Service.Confirm(Caller, currentReservation, Set1, Set2, Set3, Set4, Set5) == null)
				{
					return true;
				}
			}
			catch
			{
			}

			return false;
		}

		/// <summary>
		/// Cancels the current reservation using a copy of Caller and records the request and
		/// outcome through CarderLogger. Returns true only when the service reports no error.
		/// </summary>
		public bool RefundOnError(Host host, Guid receiptGuid)
		{
			string request = string.Empty;

			try
			{
				// If currentReservation is null this throws, and the fallback text below is logged
				// instead. The log entry then carries card id 0.
				request = string.Format("OBRISANA TRANSAKCIJA NA HO ---> TransactionId: {0}, CardId: {1}, Amount: {2}, PersonalAmount: {3}",
					currentReservation.TransactionId, currentReservation.CardId, currentReservation.Amount, currentReservation.PersonalAmount);
			}
			catch (Exception ex)
			{
				Albeno.Pos.SCO.OnLogger.OnErrorLog(ex.Message, ex);
				request = "Exception on RefundOnError log parametar";
			}

			CarderLogger carderLogger = new CarderLogger(host, receiptGuid, currentReservation != null ? currentReservation.CardId : 0);

			try
			{
				Service.Timeout = 5000;

				Caller caller_temp = new Caller();
				caller_temp.Lang = Caller.Lang;
				caller_temp.Point = Caller.Point;
				// The service receives the negated sector, for example 4 becomes -4. The shared
				// Caller itself is left unchanged.
				caller_temp.Sector = Caller.Sector * -1;
				caller_temp.Unit = Caller.Unit;
				caller_temp.Year = Caller.Year;

				Albeno.Pos.CardsServer.Error err = Service.Cancel(caller_temp, currentReservation);

				// Status Ok is passed both for success and for a service error. Only the exception
				// path below passes Error.
				carderLogger.InsertLog(request, (err == null ? "OK" : "ERROR >> " + err.Message), ApiResponseStatusType.Ok);

				if (err == null)
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				carderLogger.InsertLog(request, ex.Message, ApiResponseStatusType.Error);
				SCO.OnLogger.OnErrorLog("Exception while executing RefundOnError method. Exception >> ", ex);
			}

			return false;
		}
	}
}
