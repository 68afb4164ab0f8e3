using Newtonsoft.Json;
using System;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Data;
using System.Data.SqlClient;

namespace IxdaTia
{
    public partial class TelmeTec
    {
        /// <summary>
        /// This static field is shared by every call in the process. Changing the version affects
        /// all requests that follow, including those on other threads.
        /// </summary>
        private static VerzijeSucelja verzijaServisa;

        /// <summary>
        /// Account_Info baza kartica.
        /// </summary>
        /// <param name="apiuser">User koji se koristi pri prijavi za servis.(Credencijali se dobivaju od banke) </param>
        /// <param name="apipassword"> Password koji se koristi pri prijavi za servis.</param>
        /// <param name="card">Kod kartice koja se koristila pri kupovini.</param>
        /// <param name="transCode">Jedinstvena oznaka transakcije</param>
        /// <param name="isWeb">VAŽNO-Može, a i ne mora se poslati.FALSE-ako se servis zove iz desktop aplikacije.TRUE-ako se servis zove iz web aplikacije</param>
        /// <param name="qr"> Parametri za očitavanje koda (default-a null može se poslati ako kupac nema QR kod u bazi)</param>
        /// <param name="token"> Token za autentifikaciju korisnika (default-ali null može, a i ne mora se poslati)</param>
        /// <returns>Povratni parametri sadrže podatke o partneru, kampanji, pogodnostima...</returns>
        public static ResponseAccountInfo Account_Info(string apiuser, string apipassword, string card, string transCode, bool isWeb, QRData qr = null, string token = null)
        {
            // DateTime.MinValue and memberId 0 are default values. DefaultValueHandling.Ignore
            // leaves default values out of the JSON, so a card lookup sends no memberId and no
            // expiry date.
            return Account_Info(apiuser, apipassword, card, transCode, DateTime.MinValue, 0, isWeb, qr, token);
        }

        /// <summary>
        /// Account_Info baza member-a.
        /// </summary>
        /// <param name="apiuser">User koji se koristi pri prijavi za servis.(Credencijali se dobivaju od banke) </param>
        /// <param name="apipassword"> Password koji se koristi pri prijavi za servis.</param>
        /// <param name="transCode">Jedinstvena oznaka transakcije</param>
        /// <param name="memberId">Sifra kupca u nasoj bazi, ukoliko je poznata kartica u retail-u</param>
        /// <param name="qr"> Parametri za očitavanje koda (default-a null može se poslati ako kupac nema QR kod u bazi)</param>
        /// <param name="token"> Token za autentifikaciju korisnika (default-ali null može, a i ne mora se poslati)</param>
        /// <returns>Povratni parametri sadrže podatke o partneru, kampanji, pogodnostima...</returns>
        public static ResponseAccountInfo Account_Info(string apiuser, string apipassword, string transCode, long memberId, QRData qr = null, string token = null)
        {
            // With card null and memberId set, the lookup goes by member, and cardCode is left out
            // of the body.
            return Account_Info(apiuser, apipassword, null, transCode, DateTime.MinValue, memberId, false, qr, token);
        }

        /// <summary>
        /// Account_Info baza kartica od bankara, datum isteka podsistem.
        /// </summary>
        /// <param name="apiuser">User koji se koristi pri prijavi za servis.(Credencijali se dobivaju od banke) </param>
        /// <param name="apipassword"> Password koji se koristi pri prijavi za servis.</param>
        /// <param name="card">Kod kartice koja se koristila pri kupovini.</param>
        /// <param name="transCode">Jedinstvena oznaka transakcije</param>
        /// <param name="expiryDate">Datum trajanja brojeva  od podsistema.</param>
        /// <param name="qr"> Parametri za očitavanje koda (default-a null može se poslati ako kupac nema QR kod u bazi)</param>
        /// <param name="token"> Token za autentifikaciju korisnika (default-ali null može, a i ne mora se poslati)</param>
        /// <returns>Povratni parametri sadrže podatke o kartici, partneru, kampanji, pogodnostima...</returns>
        public static ResponseAccountInfo Account_Info(string apiuser, string apipassword, string card, string transCode, DateTime expiryDate, QRData qr = null, string token = null)
        {
            // This is the only public overload that passes a real expiryDate. It is sent only when
            // the service version is 100 or 140.
            return Account_Info(apiuser, apipassword, card, transCode, expiryDate, 0, false, qr, token);
        }

        /// <summary>
        /// Account_Info util.
        /// </summary>
        /// <param name="apiuser">User koji se koristi pri prijavi za servis.(Credencijali se dobivaju od banke) </param>
        /// <param name="apipassword"> Password koji se koristi pri prijavi za servis.</param>
        /// <param name="card">Kod kartice koja se koristila pri kupovini.</param>
        /// <param name="transCode">Jedinstvena oznaka transakcije</param>
        /// <param name="expiryDate">Datum trajanja brojeva  od podsistema.</param>
        private static ResponseAccountInfo Account_Info(string apiuser, string apipassword, string card, string transCode, DateTime expiryDate, long memberId, bool isWeb, QRData qr = null, string token = null)
        {
            // A new client is created and disposed for each call. Its default headers therefore
            // never carry over between requests.
            using (System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient()) //Klasa koja predstavlja HTTP poruke sa web stranica preko URL identifikatora
            {
                // Timeout is given in milliseconds. For example, 30000 gives a 30 second limit for
                // the whole POST plus reading the response.
                httpClient.Timeout = TimeSpan.FromMilliseconds(Timeout); //Timeout u milisekundama
                httpClient.BaseAddress = new System.Uri(BasePath);
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                // The Basic credential is base64 of the UTF-8 text "user:password". A colon inside
                // apiuser would make the split on the server side ambiguous.
                byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(apiuser + ":" + apipassword);
                httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                // These extra headers are added only for web calls. The card code travels in the
                // Username header as well as in the body.
                if (isWeb)
                {
                    httpClient.DefaultRequestHeaders.Add("Username", card);
                    httpClient.DefaultRequestHeaders.Add("Password", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("test")));
                    httpClient.DefaultRequestHeaders.Add("Token", token);
                }

                //Polja u JSON objektu koji ovisi o verziji servisa
                RequestAccountInfo objJsonAccountInfo = new RequestAccountInfo
                {
                    transactionData = new ACCOUNT_INFO_TRANSACTION_BASIC_DATA_INPUT
                    {
                        transactionCode = transCode,
                        cardCode = card,
                        memberId = memberId,
                    }
                };
                if (qr != null)//UKOLIKO IMA QR KODA
                {
                    // The uuid header is added only when the value is not blank. prefix and the
                    // OTP go into the body whenever qr is given.
                    if (!string.IsNullOrWhiteSpace(qr.UUID))//SAMO BANKAR IMA UUID
                    {
                        httpClient.DefaultRequestHeaders.Add("uuid", qr.UUID);
                    }
                    objJsonAccountInfo.transactionData.identificationSourceCode = qr.prefix;
                    objJsonAccountInfo.transactionData.otp = new OTP_INPUT()
                    {
                        otpTypeId = qr.OTPType.ToString(),
                        otp = qr.OTP
                    };
                }
                // For version 200 the expiry date is never set, even when the caller passed one.
                if (VerzijaServisa == VerzijeSucelja.Verzija100 || VerzijaServisa == VerzijeSucelja.Verzija140)
                {
                    // A MinValue date passed through here still matches the default and is dropped
                    // on serialization.
                    objJsonAccountInfo.transactionData.expiryDate = expiryDate;
                }
                //JSON objekt za poslati u body ovisno o verziji servisa
                string json = JsonConvert.SerializeObject(objJsonAccountInfo, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                var httpContent = new StringContent(json, Encoding.UTF8, "application/json");
                //Varijable za debug
                string contentBody = "";
                // Unused serves as a marker meaning no response arrived. It is overwritten as soon
                // as a response is read, so the catch blocks can tell a failed send from a failed
                // parse.
                HttpStatusCode statusCode = HttpStatusCode.Unused;
                try
                {
                    // Blocking on .Result wraps transport failures and timeouts in
                    // AggregateException. That is why a separate catch comes first and unwraps
                    // them.
                    HttpResponseMessage webResult = httpClient.PostAsync(AccountInfoPath, httpContent).Result; // Send asynchronous POST request to the given Url
                    contentBody = webResult.Content.ReadAsStringAsync().Result;//Debug
                    statusCode = webResult.StatusCode;//Debug

                    ResponseAccountInfo objJSONResult = null;//Response objekt
                    // If VerzijaServisa matches none of the three branches, objJSONResult stays
                    // null. The next line then throws NullReferenceException, which the general
                    // catch turns into a fallback object from GetResponseAccountInfo with statusId
                    // 0. An empty response body ends the same way, because deserializing an empty
                    // string gives null.
                    if (VerzijaServisa == VerzijeSucelja.Verzija100)
                    {
                        objJSONResult = JsonConvert.DeserializeObject<ResponseAccountInfo>(contentBody, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                    }
                    else if (VerzijaServisa == VerzijeSucelja.Verzija140)
                    {
                        objJSONResult = JsonConvert.DeserializeObject<ResponseAccountInfoV2>(contentBody, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                    }
                    else if (VerzijaServisa == VerzijeSucelja.Verzija200)
                    {
                        objJSONResult = JsonConvert.DeserializeObject<ResponseAccountInfoV3>(contentBody, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                    }

                    // The real HTTP status is copied onto the result even on success. Callers read
                    // httpStatusCode and do not rely on exceptions.
                    objJSONResult.httpStatusCode = webResult.StatusCode;
                    //Ukoliko dobijemo http response code koji nije između uspješnih odgovora:200-299
                    if (!webResult.IsSuccessStatusCode)
                    {
                        // For non-2xx answers the parsed body is kept, and its status is adjusted
                        // rather than replaced.
                        objJSONResult.AdjustStatusIfNotOK();
                    }

                    return objJSONResult; //Dohvaćanje body odgovora
                }
                catch (AggregateException ag)
                {
                    // The fallback response type follows the current service version, so callers
                    // can cast it the same way as a parsed result.
                    ResponseAccountInfo objJSONResult = GetResponseAccountInfo();//Response objekt
                    // Flatten collapses nested AggregateExceptions, so InnerException is the first
                    // actual cause and not another wrapper.
                    ag = ag.Flatten();
                    objJSONResult.status = new STATUS()
                    {
                        statusId = 0,
                        name = ag.InnerException.Message,
                        description = ag.Message
                    };
                    objJSONResult.httpStatusCode = statusCode;
                    // These comparisons match the exact English message text of the HTTP stack. A
                    // send failure maps to 503 and a cancelled task maps to 408. Any other message
                    // keeps statusCode, which is still Unused because no response was read.
                    if (ag.InnerException.Message == "An error occurred while sending the request.")
                    {
                        objJSONResult.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    }
                    else if (ag.InnerException.Message == "A task was canceled.")
                    {
                        // When HttpClient.Timeout expires, the result is a cancelled task, so a
                        // slow service is reported as 408 and not as a transport error.
                        objJSONResult.httpStatusCode = HttpStatusCode.RequestTimeout;
                    }
                    return objJSONResult;
                }
                catch (Exception ex)
                {
                    ResponseAccountInfo objJSONResult = GetResponseAccountInfo();//Response objekt
                    objJSONResult.status = new STATUS()
                    {
                        statusId = 0,
                        name = ex.Message,
                        description = ex.Message
                    };
                    if (statusCode == HttpStatusCode.NotFound)
                    {
                        // A 404 whose body begins with '<' is an HTML page and not the service's
                        // JSON. It is reported as 503 so that callers treat it as the service
                        // being unreachable rather than as a missing record.
                        if (ex.Message.StartsWith("Unexpected character encountered while parsing value: <"))
                        {
                            objJSONResult.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                        }
                        else
                        {
                            objJSONResult.httpStatusCode = statusCode;
                        }
                    }
                    else
                    {
                        objJSONResult.httpStatusCode = statusCode;
                    }
                    return objJSONResult;
                }
                finally
                {
                    // The finally block runs before each return. The logged contentBody is empty
                    // when no response was read.
                    DebuggerHelper.Renew(AccountInfoPath, json, contentBody, statusCode);
                }
            }
        }

        /// <summary>
        /// Provjera verzije servisa i kreiranje odgovarajućeg odgovora.
        /// </summary>
        public static ResponseAccountInfo GetResponseAccountInfo()
        {
            // Any version value not listed falls back to the newest response type, V3.
            if (VerzijaServisa == VerzijeSucelja.Verzija100)
            {
                return new ResponseAccountInfo();
            }
            else if (VerzijaServisa == VerzijeSucelja.Verzija140)
            {
                return new ResponseAccountInfoV2();
            }
            else if (VerzijaServisa == VerzijeSucelja.Verzija200)
            {
                return new ResponseAccountInfoV3();
            }
            else return new ResponseAccountInfoV3();
        }

        /// <summary>
        /// CheckCard
        /// </summary>
        /// <param name="apiuser">User koji se koristi pri prijavi za servis.(Credencijali se dobivaju od banke) </param>
        /// <param name="apipassword"> Password koji se koristi pri prijavi za servis.</param>
        /// <param name="card">Kod kartice.</param>
        /// <returns>Povratni parametri sadrže informacije kao npr. je li kartica ispravna, invalid, vec koristena.....</returns>
        public static ResponseCheckCard CheckCard(string apiuser, string apipassword, string card)
        {
            using (System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient()) //Klasa koja predstavlja HTTP poruke sa web stranica preko URL identifikatora
            {
                httpClient.Timeout = TimeSpan.FromMilliseconds(Timeout); //Timeout u milisekundama
                httpClient.BaseAddress = new System.Uri(BasePath);
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(apiuser + ":" + apipassword);
                httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                //Varijable za debug
                string contentBody = "";
                HttpStatusCode statusCode = HttpStatusCode.Unused;
                try
                {
                    // The card is appended to the path. For example, card 123
                    // produces CheckCardPath + "123".
                    HttpResponseMessage webResult = httpClient.GetAsync(CheckCardPath + card).Result; // Send asynchronous GET request to the given Url
                    contentBody = webResult.Content.ReadAsStringAsync().Result;//Debug
                    statusCode = webResult.StatusCode;//Debug

                    ResponseCheckCard objJSONResult = null;//Response objekt
                    // An empty body deserializes to null. The next line then throws, and the
                    // general catch builds a fresh ResponseCheckCard.
                    objJSONResult = JsonConvert.DeserializeObject<ResponseCheckCard>(contentBody, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                    objJSONResult.httpStatusCode = webResult.StatusCode;
                    //Ukoliko dobijemo http response code koji nije između uspješnih odgovora:200-299
                    if (!webResult.IsSuccessStatusCode)
                    {
                        objJSONResult.AdjustStatusIfNotOK();
                    }

                    return objJSONResult; //Dohvaćanje body odgovora
                }
                catch (AggregateException ag)
                {
                    ResponseCheckCard objJSONResult = new ResponseCheckCard();//Response objekt
                    ag = ag.Flatten();
                    objJSONResult.status = new STATUS()
                    {
                        statusId = 0,
                        name = ag.InnerException.Message,
                        description = ag.Message
                    };
                    objJSONResult.httpStatusCode = statusCode;
                    if (ag.InnerException.Message == "An error occurred while sending the request.")
                    {
                        objJSONResult.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    }
                    else if (ag.InnerException.Message == "A task was canceled.")
                    {
                        objJSONResult.httpStatusCode = HttpStatusCode.RequestTimeout;
                    }
                    return objJSONResult;
                }
                catch (Exception ex)
                {
                    ResponseCheckCard objJSONResult = new ResponseCheckCard();//Response objekt
                    objJSONResult.status = new STATUS()
                    {
                        statusId = 0,
                        name = ex.Message,
                        description = ex.Message
                    };
                    if (statusCode == HttpStatusCode.NotFound)
                    {
                        if (ex.Message.StartsWith("Unexpected character encountered while parsing value: <"))
                        {
                            objJSONResult.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                        }
                        else
                        {
                            objJSONResult.httpStatusCode = statusCode;
                        }
                    }
                    else
                    {
                        objJSONResult.httpStatusCode = statusCode;
                    }
                    return objJSONResult;
                }
                finally
                {
                    // CheckCard has no request body, so null is logged. The entry is recorded
                    // under AccountInfoPath.
                    DebuggerHelper.Renew(AccountInfoPath, null, contentBody, statusCode);
                }
            }
        }
        
        /// <summary>
        /// SET_TRANSACTION
        /// </summary>
        /// <param name="apiuser">User koji se koristi pri prijavi za servis.(Credencijali se dobivaju od banke) </param>
        /// <param name="apipassword"> Password koji se koristi pri prijavi za servis.</param>
        /// <param name="transTypeId">Tip transakcije, prema šifrarniku definiranom u FJ-u koji se sinkronizira prema BS-u</param>
        /// <param name="card">Kod kartice koja se koristila pri kupovini.</param>
        /// <param name="transCode">Jedinstvena oznaka transakcije</param>
        /// <param name="transDate">Datum transakcije</param>
        /// <param name="terminalCode">Dodatna oznaka za mjesto održavanja akcije</param>
        /// <param name="locationCode">Identifikator lokacije na kojoj je akcija održana</param>
        /// <param name="stavke">Stavke koje su se kupile</param>
        /// <param name="proizvodi">Proizvodi koji se mogu dohvatiti na retailu</param>
        /// <param name="Fk_RacunZaglavlje">Unikantni broj iz retaila</param>
        /// <param name="amount">Ukupna vrijednost računa</param>
        /// <param name="archiveDocumentId">Unikantni broj računa po kojem se račun može dohvatiti u retail-u</param>
        /// <param name="currencyCode">ISO oznaka valute u kojoj se plaća račun</param>
        /// <param name="qr">Qr</param>
        /// <param name="token">Token za autentifikaciju</param>
        /// <returns>Povratni parametri sadrže podatke o potrošnji, točkama, loyaltyMemberu, porukama, kuponima...</returns>
        public static ResponseSetTransaction SET_TRANSACTION(string apiuser, string apipassword, int transTypeId, string card, bool isWeb, string transCode, DateTime transDate, string terminalCode, string locationCode, TRANSACTION_ITEM_INPUT[] stavke, TRANSACTION_ITEM_PRODUCT_INPUT[] proizvodi, long Fk_RacunZaglavlje = 0, decimal? amount = null, string archiveDocumentId = null, string currencyCode = null, QRData qr = null, string token = null)
        {
            // Passing expiryDate MinValue and memberId 0 means that neither is sent. The card
            // identifies the customer.
            return SET_TRANSACTION(apiuser, apipassword, transTypeId, card, transCode, DateTime.MinValue, 0, isWeb, transDate, terminalCode, locationCode, stavke, proizvodi, Fk_RacunZaglavlje, amount,
                archiveDocumentId, currencyCode, qr, token);
        }

        /// <summary>
        /// SET_TRANSACTION Baza kartica u podsitemu-datum isteka.
        /// </summary>
        /// <param name="apiuser">User koji se koristi pri prijavi za servis.(Credencijali se dobivaju od banke) </param>
        /// <param name="apipassword"> Password koji se koristi pri prijavi za servis.</param>
        /// <param name="transTypeId">Tip transakcije, prema šifrarniku definiranom u FJ-u koji se sinkronizira prema BS-u</param>
        /// <param name="card">Kod kartice koja se koristila pri kupovini.</param>
        /// <param name="transCode">Jedinstvena oznaka transakcije</param>
        /// <param name="expiryDate">Datum trajanja brojeva iz podsustava</param>
        /// <param name="transDate">Datum transakcije</param>
        /// <param name="terminalCode">Dodatna oznaka za mjesto održavanja akcije</param>
        /// <param name="locationCode">Identifikator lokacije na kojoj je akcija održana</param>
        /// <param name="stavke">Stavke koje su se kupile</param>
        /// <param name="proizvodi">Proizvodi koji se mogu dohvatiti na retailu</param>
        /// <param name="Fk_RacunZaglavlje">Unikantni broj iz retaila</param>
        /// <param name="amount">Ukupna vrijednost računa</param>
        /// <param name="archiveDocumentId">Unikantni broj računa po kojem se račun može dohvatiti u retail-u</param>
        /// <param name="currencyCode">ISO oznaka valute u kojoj se plaća račun</param>
        /// <param name="qr">Qr</param>
        /// <returns>Povratni parametri sadrže podatke o potrošnji, točkama, loyaltyMemberu, porukama, kuponima...</returns>
        public static ResponseSetTransaction SET_TRANSACTION(string apiuser, string apipassword, int transTypeId, string card, string transCode, DateTime? expiryDate, DateTime transDate, string terminalCode, string locationCode, TRANSACTION_ITEM_INPUT[] stavke, TRANSACTION_ITEM_PRODUCT_INPUT[] proizvodi, long Fk_RacunZaglavlje = 0, decimal? amount = null, string archiveDocumentId = null, string currencyCode = null, QRData qr = null, string token = null)
        {
            // Here expiryDate is nullable. A null value is left out of the JSON just like a
            // default date.
            return SET_TRANSACTION(apiuser, apipassword, transTypeId, card, transCode, expiryDate, 0, false, transDate, terminalCode, locationCode, stavke, proizvodi, Fk_RacunZaglavlje, amount,
                archiveDocumentId, currencyCode, qr, token);
        }

        /// <summary>
        /// SET_TRANSACTION baza member-a.
        /// </summary>
        /// <param name="apiuser">User koji se koristi pri prijavi za servis.(Credencijali se dobivaju od banke) </param>
        /// <param name="apipassword"> Password koji se koristi pri prijavi za servis.</param>
        /// <param name="transTypeId">Tip transakcije, prema šifrarniku definiranom u FJ-u koji se sinkronizira prema BS-u</param>
        /// <param name="transCode">Jedinstvena oznaka transakcije</param>
        /// <param name="memberId">ID kupca u retail-u</param>
        /// <param name="transDate">Datum transakcije</param>
        /// <param name="terminalCode">Dodatna oznaka za mjesto održavanja akcije</param>
        /// <param name="locationCode">Identifikator lokacije na kojoj je akcija održana</param>
        /// <param name="stavke">Stavke koje su se kupile</param>
        /// <param name="proizvodi">Proizvodi koji se mogu dohvatiti na retailu</param>
        /// <param name="Fk_RacunZaglavlje">Unikantni broj iz retaila</param>
        /// <param name="amount">Ukupna vrijednost računa</param>
        /// <param name="archiveDocumentId">Unikantni broj računa po kojem se račun može dohvatiti u retail-u</param>
        /// <param name="currencyCode">ISO oznaka valute u kojoj se plaća račun</param>
        /// <param name="qr">Qr</param>
        /// <returns>Povratni parametri sadrže podatke o potrošnji, točkama, loyaltyMemberu, porukama, kuponima...</returns>
        public static ResponseSetTransaction SET_TRANSACTION(string apiuser, string apipassword, int transTypeId, string transCode, long memberId, DateTime transDate, string terminalCode, string locationCode, TRANSACTION_ITEM_INPUT[] stavke, TRANSACTION_ITEM_PRODUCT_INPUT[] proizvodi, long Fk_RacunZaglavlje = 0, decimal? amount = null, string archiveDocumentId = null, string currencyCode = null, QRData qr = null, string token = null)
        {
            // Card is null, so the transaction is identified only by memberId, and the web headers
            // are never added.
            return SET_TRANSACTION(apiuser, apipassword, transTypeId, null, transCode, DateTime.MinValue, memberId, false, transDate, terminalCode, locationCode, stavke, proizvodi, Fk_RacunZaglavlje, amount,
                archiveDocumentId, currencyCode, qr, token);
        }

        /// <summary>
        /// SET_TRANSACTION util
        /// </summary>
        /// <param name="apiuser">User koji se koristi pri prijavi za servis.(Credencijali se dobivaju od banke) </param>
        /// <param name="apipassword"> Password koji se koristi pri prijavi za servis.</param>
        /// <param name="transTypeId">Tip transakcije, prema šifrarniku definiranom u FJ-u koji se sinkronizira prema BS-u</param>
        /// <param name="card">Kod kartice koja se koristila pri kupovini.</param>
        /// <param name="transCode">Jedinstvena oznaka transakcije</param>
        /// <param name="expiryDate">Datum trajanja brojeva iz podsustava</param>
        /// <param name="memberId">ID kupca u retail-u</param>
        /// <param name="transDate">Datum transakcije</param>
        /// <param name="terminalCode">Dodatna oznaka za mjesto održavanja akcije</param>
        /// <param name="locationCode">Identifikator lokacije na kojoj je akcija održana</param>
        /// <param name="stavke">Stavke koje su se kupile</param>
        /// <param name="proizvodi">Proizvodi koji se mogu dohvatiti na retailu</param>
        /// <param name="Fk_RacunZaglavlje">Unikantni broj iz retaila</param>
        /// <param name="amount">Ukupna vrijednost računa</param>
        /// <param name="archiveDocumentId">Unikantni broj računa po kojem se račun može dohvatiti u retail-u</param>
        /// <param name="currencyCode">ISO oznaka valute u kojoj se plaća račun</param>
        /// <param name="qr">Qr</param>
        /// <returns>Povratni parametri sadrže podatke o potrošnji, točkama, loyaltyMemberu, porukama, kuponima...</returns>
        private static ResponseSetTransaction SET_TRANSACTION(string apiuser, string apipassword, int transTypeId, string card, string transCode, DateTime? expiryDate, long memberId, bool isWeb, DateTime transDate, string terminalCode, string locationCode, TRANSACTION_ITEM_INPUT[] stavke, TRANSACTION_ITEM_PRODUCT_INPUT[] proizvodi, long Fk_RacunZaglavlje = 0, decimal? amount = null, string archiveDocumentId = null, string currencyCode = null, QRData qr = null, string token = null)
        {
            // The remapping runs before the request is built, so both the sent body and any retry
            // payload stored on failure carry the rewritten codes.
            if(proizvodi!=null && proizvodi.Length > 0)
            {
                foreach(TRANSACTION_ITEM_PRODUCT_INPUT prod in proizvodi)
                {
                    if(prod.promotionCodes != null)
                    {
                        for(int i = 0; i < prod.promotionCodes.Count; i++)
                        {
                            // Promotion type ids are rewritten in place on the caller's objects.
                            // Each known id becomes promotionTypeId 0 plus a promotionTypeCode.
                            // For example, 11 becomes code "1" and 60 becomes code "12". A second
                            // pass over the same array would find id 0 in the default branch and
                            // remove every code, so the same proizvodi must not be sent through
                            // this method twice.
                            switch (prod.promotionCodes[i].promotionTypeId)
                            {
                                #region PROMO CODE
                                case 11:
                                    // Setting the id to 0 together with
                                    // DefaultValueHandling.Ignore leaves the field out of the JSON
                                    // when it is a plain number. In that case only
                                    // promotionTypeCode reaches the service.
                                    prod.promotionCodes[i].promotionTypeId = 0;
                                    prod.promotionCodes[i].promotionTypeCode = "1";
                                    break;
                                case 12:
                                    prod.promotionCodes[i].promotionTypeId = 0;
                                    prod.promotionCodes[i].promotionTypeCode = "2";
                                    break;
                                case 14:
                                    prod.promotionCodes[i].promotionTypeId = 0;
                                    prod.promotionCodes[i].promotionTypeCode = "3";
                                    break;
                                case 15:
                                    prod.promotionCodes[i].promotionTypeId = 0;
                                    prod.promotionCodes[i].promotionTypeCode = "4";
                                    break;
                                case 21:
                                    prod.promotionCodes[i].promotionTypeId = 0;
                                    prod.promotionCodes[i].promotionTypeCode = "5";
                                    break;
                                case 22:
                                    prod.promotionCodes[i].promotionTypeId = 0;
                                    prod.promotionCodes[i].promotionTypeCode = "6";
                                    break;
                                case 25:
                                    prod.promotionCodes[i].promotionTypeId = 0;
                                    prod.promotionCodes[i].promotionTypeCode = "7";
                                    break;
                                case 26:
                                    prod.promotionCodes[i].promotionTypeId = 0;
                                    prod.promotionCodes[i].promotionTypeCode = "8";
                                    break;
                                case 27:
                                    prod.promotionCodes[i].promotionTypeId = 0;
                                    prod.promotionCodes[i].promotionTypeCode = "9";
                                    break;
                                case 30:
                                    prod.promotionCodes[i].promotionTypeId = 0;
                                    prod.promotionCodes[i].promotionTypeCode = "10";
                                    break;
                                case 32:
                                    // Type 32 is sent with the same code "6" as type 22. It is
                                    // told apart only by the "32-" prefix added to its
                                    // promotionCode, so this prefix has to be applied before the
                                    // type id is cleared.
                                    prod.promotionCodes[i].promotionCode = "32-" + prod.promotionCodes[i].promotionCode;
                                    prod.promotionCodes[i].promotionTypeId = 0;
                                    prod.promotionCodes[i].promotionTypeCode = "6";
                                    break;
                                case 36:
                                    prod.promotionCodes[i].promotionTypeId = 0;
                                    prod.promotionCodes[i].promotionTypeCode = "11";
                                    break;
                                case 60:
                                    prod.promotionCodes[i].promotionTypeId = 0;
                                    prod.promotionCodes[i].promotionTypeCode = "12";
                                    break;
                                case 59:
                                    prod.promotionCodes[i].promotionTypeId = 0;
                                    prod.promotionCodes[i].promotionTypeCode = "13";
                                    break;
                                default:
                                    // Any id not listed here is dropped from the request. Stepping
                                    // i back after RemoveAt keeps the next element, which has
                                    // shifted into slot i, from being skipped. For example, with
                                    // ids [11, 99, 12] the loop removes 99 and still remaps 12.
                                    prod.promotionCodes.RemoveAt(i);
                                    i--;
                                    break;
                                    #endregion
                            }
                        }
                    }
                }
            }
            using (System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient()) //Klasa koja predstavlja HTTP poruke sa web stranica preko URL identifikatora
            {
                httpClient.Timeout = TimeSpan.FromMilliseconds(Timeout); //Timeout u milisekundama
                httpClient.BaseAddress = new System.Uri(BasePath);
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(apiuser + ":" + apipassword);
                httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                if (isWeb)
                {
                    httpClient.DefaultRequestHeaders.Add("Username", card);
                    httpClient.DefaultRequestHeaders.Add("Password", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("test")));
                    httpClient.DefaultRequestHeaders.Add("Token", token);
                }

                //Json objekt za serealizaciju na kojem se neke stvari otkidaju ovisno o verziji servisa
                RequestSetTransaction objJSON = new RequestSetTransaction
                {
                    transaction = new TRANSACTION_INPUT
                    {
                        transactionData = new TRANSACTION_BASIC_DATA_INPUT()
                        {
                            transactionCode = transCode,
                            cardCode = card,
                            transactionDate = transDate,
                            terminalCode = terminalCode,
                            locationCode = locationCode,
                            memberId = memberId,
                            transactionTypeId = transTypeId
                        },
                        transactionItems = stavke,
                        transactionItemProducts = proizvodi,
                        amount = amount,
                        archiveDocumentId = archiveDocumentId,
                        currencyCode = currencyCode,
                    }
                };
                if (qr != null)//UKOLIKO IMA QR KODA
                {
                    if (!string.IsNullOrWhiteSpace(qr.UUID))//SAMO BANKAR IMA UUID
                    {
                        httpClient.DefaultRequestHeaders.Add("uuid", qr.UUID);
                    }
                    objJSON.transaction.transactionData.identificationSourceCode = qr.prefix;
                    objJSON.transaction.transactionData.otp = new OTP_INPUT()
                    {
                        otpTypeId = qr.OTPType.ToString(),
                        otp = qr.OTP
                    };
                }
                if (VerzijaServisa == VerzijeSucelja.Verzija100 || VerzijaServisa == VerzijeSucelja.Verzija140)
                {
                    // expiryDate is set only for versions 100 and 140. Version 200 requests never
                    // include it.
                    objJSON.transaction.transactionData.expiryDate = expiryDate;
                }

                //JSON objekt za poslati u body ovisno o verziji servisa
                string json = JsonConvert.SerializeObject(objJSON, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                var httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                //Varijable za debug
                string contentBody = "";
                HttpStatusCode statusCode = HttpStatusCode.Unused;
                try
                {
                    HttpResponseMessage webResult = httpClient.PostAsync(SetTransactionPath, httpContent).Result; // Send asynchronous POST request to the given Url
                    contentBody = webResult.Content.ReadAsStringAsync().Result;//Debug
                    statusCode = webResult.StatusCode;//Debug

                    ResponseSetTransaction objJSONResult = null;//Response objekt
                    // Same rule as the other calls: a null parse result leads into the general
                    // catch. Here that also queues the request for retry.
                    objJSONResult = JsonConvert.DeserializeObject<ResponseSetTransaction>(contentBody, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                    objJSONResult.httpStatusCode = webResult.StatusCode;

                    
                    if (!webResult.IsSuccessStatusCode)
                    {
                        objJSONResult.AdjustStatusIfNotOK();
                    }
                    return objJSONResult; //Dohvaćanje body odgovora
                }
                catch (AggregateException ag)
                {
                    // Fk_RacunZaglavlje and the optional qr are not in the request JSON. They are
                    // serialized separately so that a later replay still has them.
                    AdditionalSerializationDataOfflineSetTransaction data = new AdditionalSerializationDataOfflineSetTransaction
                    {
                        amount = amount,
                        archiveDocumentId = archiveDocumentId,
                        currencyCode = currencyCode,
                        Fk_RacunZaglavlje = Fk_RacunZaglavlje
                    };
                    if (qr != null)
                    {
                        data.qr = qr;
                    }

                    string payloadData = JsonConvert.SerializeObject(data, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                    // A request body is queued for retry only when an exception is thrown. A
                    // response that arrives and parses, even with a non-2xx status, is returned
                    // without queueing. The body stored here is the exact JSON that was attempted,
                    // and payloadData holds the arguments that are not part of that body.
                    InsertPayloadForRetry(json, 1, payloadData, 0, false);


                    ResponseSetTransaction objJSONResult = new ResponseSetTransaction();//Response objekt
                    ag = ag.Flatten();
                    objJSONResult.status = new STATUS()
                    {
                        statusId = 0,
                        name = ag.InnerException.Message,
                        description = ag.Message
                    };
                    objJSONResult.httpStatusCode = statusCode;
                    // The same message-to-status mapping applies as in Account_Info. In this
                    // method the retry row has already been written before the mapping.
                    if(ag.InnerException.Message == "An error occurred while sending the request.")
                    {
                        objJSONResult.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    }
                    else if(ag.InnerException.Message == "A task was canceled.")
                    {
                        objJSONResult.httpStatusCode = HttpStatusCode.RequestTimeout;
                    }
                    return objJSONResult;
                }
                catch (Exception ex)
                {
                    AdditionalSerializationDataOfflineSetTransaction data = new AdditionalSerializationDataOfflineSetTransaction
                    {
                        amount = amount,
                        archiveDocumentId = archiveDocumentId,
                        currencyCode = currencyCode,
                        Fk_RacunZaglavlje = Fk_RacunZaglavlje
                    };
                    if (qr != null)
                    {
                        data.qr = qr;
                    }

                    string payloadData = JsonConvert.SerializeObject(data, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                    // This path also covers a parse failure after the server has answered. For
                    // example, a 404 returning an HTML page still gets its request stored for
                    // retry.
                    InsertPayloadForRetry(json, 1, payloadData, 0, false);

                    ResponseSetTransaction objJSONResult = new ResponseSetTransaction();//Response objekt
                    objJSONResult.status = new STATUS()
                    {
                        statusId = 0,
                        name = ex.Message,
                        description = ex.Message
                    };
                    // The 404 with HTML body check mirrors the other calls. The status is only
                    // reported, and the retry queueing above has already happened.
                    if (statusCode == HttpStatusCode.NotFound)
                    {
                        if (ex.Message.StartsWith("Unexpected character encountered while parsing value: <"))
                        {
                            objJSONResult.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                        }
                        else
                        {
                            objJSONResult.httpStatusCode = statusCode;
                        }
                    }
                    else
                    {
                        objJSONResult.httpStatusCode = statusCode;
                    }
                    return objJSONResult;
                }
                finally
                {
                    DebuggerHelper.Renew(SetTransactionPath, json, contentBody, statusCode);
                    // This runs on every outcome: success, error status, or exception. A log row
                    // is written for each call with Fk_RacunZaglavlje and transCode, and when
                    // Fk_RacunZaglavlje was not supplied the default 0 is used.
                    InsertLog(Fk_RacunZaglavlje, transCode);
                }
            }
        }
        /* 
         * SET_TRANSACTION REDEEM_OFFER
         */
        [Obsolete]
        public static ResponseRedeemOffer REDEEM__OFFER(string apiuser, string apipassword, string card, string redeemRequestCode, bool isWeb, string terminalCode, string locationCode, string[] kuponi, string transCode)
        {
            // The obsolete redeem overloads all route to one private method. Unused identifiers
            // are passed as MinValue or 0.
            return REDEEM__OFFER(apiuser, apipassword, card, redeemRequestCode, isWeb, DateTime.MinValue, 0, terminalCode, locationCode, kuponi, transCode);
        }
        /* 
         * SET_TRANSACTION REDEEM_OFFER
         */
        [Obsolete]
        public static ResponseRedeemOffer REDEEM__OFFER(string apiuser, string apipassword, string card, string redeemRequestCode, DateTime expiryDate, string terminalCode, string locationCode, string[] kuponi, string transCode)
        {
            return REDEEM__OFFER(apiuser, apipassword, card, redeemRequestCode, false, expiryDate, 0, terminalCode, locationCode, kuponi, transCode);
        }
        /* 
         * SET_TRANSACTION REDEEM_OFFER
         */
        [Obsolete]
        public static ResponseRedeemOffer REDEEM__OFFER(string apiuser, string apipassword, string card, string redeemRequestCode, long memberId, string terminalCode, string locationCode, string[] kuponi, string transCode)
        {
            return REDEEM__OFFER(apiuser, apipassword, card, redeemRequestCode, false, DateTime.MinValue, memberId, terminalCode, locationCode, kuponi, transCode);
        }

        /// <summary>
        /// expiryDate is accepted here but never placed in the request body, so these overloads
        /// differ only in card, memberId and the web headers.
        /// </summary>
        [Obsolete]
        private static ResponseRedeemOffer REDEEM__OFFER(string apiuser, string apipassword, string card, string redeemRequestCode, bool isWeb, DateTime expiryDate, long memberId, string terminalCode, string locationCode, string[] kuponi, string transCode)
        {
            using (System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient()) //Klasa koja predstavlja HTTP poruke sa web stranica preko URL identifikatora
            {
                httpClient.Timeout = TimeSpan.FromMilliseconds(Timeout); //Timeout u milisekundama
                httpClient.BaseAddress = new System.Uri(BasePath);
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(apiuser + ":" + apipassword);
                httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));
                // Unlike the other calls, no Token header is added in web mode.
                if (isWeb)
                {
                    httpClient.DefaultRequestHeaders.Add("Username", card);
                    httpClient.DefaultRequestHeaders.Add("Password", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("test")));
                }
                //JSON objekt za slati u body
                string json = JsonConvert.SerializeObject(
                    new RequestRedeemOffer
                    {
                        redeemOfferRequest = new REDEEM_TRANSACTION_INPUT
                        {
                            transactionData = new TRANSACTION_BASIC_DATA_INPUT
                            {
                                cardCode = card,
                                terminalCode = terminalCode,
                                locationCode = locationCode,
                                memberId = memberId,
                                transactionCode = transCode
                            },
                            redeemRequestCode = redeemRequestCode,
                            redeemOffers = kuponi
                        }
                    }, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                var httpContent = new StringContent(json, Encoding.UTF8, "application/json");

                //Varijable za debug
                string contentBody = "";
                HttpStatusCode statusCode = HttpStatusCode.Unused;
                try
                {
                    HttpResponseMessage webResult = httpClient.PostAsync(RedeemOfferPath, httpContent).Result; // Send asynchronous POST request to the given Url
                    contentBody = webResult.Content.ReadAsStringAsync().Result;//Debug
                    statusCode = webResult.StatusCode;//Debug

                    ResponseRedeemOffer objJSONResult = null;//Response objekt
                    // A null parse result goes to the general catch and produces an empty
                    // ResponseRedeemOffer with statusId 0.
                    objJSONResult = JsonConvert.DeserializeObject<ResponseRedeemOffer>(contentBody, new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = DateFormatHandling.IsoDateFormat });
                    objJSONResult.httpStatusCode = webResult.StatusCode;
                    //Ukoliko dobijemo http response code koji nije između uspješnih odgovora:200-299
                    if (!webResult.IsSuccessStatusCode)
                    {
                        objJSONResult.AdjustStatusIfNotOK();
                    }
                    return objJSONResult; //Dohvaćanje body odgovora
                }
                catch (AggregateException ag)
                {
                    ResponseRedeemOffer objJSONResult = new ResponseRedeemOffer();//Response objekt
                    ag = ag.Flatten();
                    objJSONResult.status = new STATUS()
                    {
                        statusId = 0,
                        name = ag.InnerException.Message,
                        description = ag.Message
                    };
                    objJSONResult.httpStatusCode = statusCode;
                    if (ag.InnerException.Message == "An error occurred while sending the request.")
                    {
                        objJSONResult.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    }
                    else if (ag.InnerException.Message == "A task was canceled.")
                    {
                        objJSONResult.httpStatusCode = HttpStatusCode.RequestTimeout;
                    }
                    return objJSONResult;
                }
                catch (Exception ex)
                {
                    ResponseRedeemOffer objJSONResult = new ResponseRedeemOffer();//Response objekt
                    objJSONResult.status = new STATUS()
                    {
                        statusId = 0,
                        name = ex.Message,
                        description = ex.Message
                    };
                    if (statusCode == HttpStatusCode.NotFound)
                    {
                        if (ex.Message.StartsWith("Unexpected character encountered while parsing value: <"))
                        {
                            objJSONResult.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                        }
                        else
                        {
                            objJSONResult.httpStatusCode = statusCode;
                        }
                    }
                    else
                    {
                        objJSONResult.httpStatusCode = statusCode;
                    }
                    return objJSONResult;
                }
                finally
                {
                    // The redeem call is logged under SetTransactionPath and not under
                    // RedeemOfferPath.
                    DebuggerHelper.Renew(SetTransactionPath, json, contentBody, statusCode);
                }
            }
        }
    }
}
