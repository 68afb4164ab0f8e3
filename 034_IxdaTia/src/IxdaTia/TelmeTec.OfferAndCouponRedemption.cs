/*
 * Wraps offer and coupon redemption calls to a remote JSON service as blocking static methods.
 * Each method builds its own HttpClient with Basic authentication, serializes a request object,
 * and sends a PUT, or a POST for coupon redemption. It then turns the reply into a typed response
 * and stamps the HTTP status onto it. Exceptions raised while sending, reading or parsing are
 * caught and turned into a response with a synthetic STATUS, so transport failures become status
 * codes rather than exceptions. The cancel and confirm methods also pass the request JSON to
 * InsertPayloadForRetry when they fail that way. Every call ends by reporting the request, the
 * response and the status to DebuggerHelper.Renew.
 */
using System;
using System.Text;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http.Headers;
using System.Xml.Serialization;

namespace IxdaTia
{
    public partial class TelmeTec
    {
        /// <summary>
        /// Cancels the offers listed in redeemOffers for the redemption identified by
        /// redeemRequestCode. The code goes into the URL through CancelRedeemOfferPath, and the
        /// JSON body carries only the offer list.
        /// </summary>
        [Obsolete]
        public static ResponseCancelRedeemOffer CANCEL_REDEEM_OFFER(string apiuser, string apipassword, string redeemRequestCode, string[] redeemOffers)
        {
            // A new client is created and disposed on every call, so the headers set on
            // DefaultRequestHeaders below apply only to this one request.
            using (var _client = new HttpClient())
            {
                // Timeout is read as milliseconds; for example, 30000 gives 30 seconds. When it
                // elapses, the pending send is canceled and the cancellation surfaces in the
                // AggregateException handler below.
                _client.Timeout = TimeSpan.FromMilliseconds(Timeout);
                _client.BaseAddress = new Uri(BasePath);
                _client.DefaultRequestHeaders.Accept.Clear();
                _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                // Basic credentials are the UTF-8 bytes of "user:password" in base64. For example,
                // user "a" and password "b" give "a:b", which is sent as "Basic YTpi".
                var byteArray = Encoding.UTF8.GetBytes(apiuser + ":" + apipassword);
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                var post = new RequestCancelRedeemOffer()
                {
                    redeemOffers = redeemOffers
                };

                // With DefaultValueHandling.Ignore, members left null, zero or false are left out
                // of the JSON. A null redeemOffers is therefore not sent at all, rather than sent
                // as null.
                string requestString = JsonConvert.SerializeObject(post, new Newtonsoft.Json.JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat });
                var content = new StringContent(requestString, Encoding.UTF8, "application/json");

                string responseString = "";
                // Unused is the starting value and means no response has been seen yet. It stays
                // Unused when the send fails before a response arrives, and that is the value the
                // catch blocks and the finally block then report.
                HttpStatusCode httpStatusCode = HttpStatusCode.Unused;
                try
                {
                    // Blocking on .Result wraps any failure of the send task in an
                    // AggregateException, which is why that type has its own catch. The relative
                    // path from String.Format is resolved against BaseAddress.
                    var response = _client.PutAsync(String.Format(CancelRedeemOfferPath, redeemRequestCode), content).Result;
                    // The body is read before the status is recorded, so a failure while reading
                    // it leaves httpStatusCode at Unused.
                    responseString = response.Content.ReadAsStringAsync().Result;
                    httpStatusCode = response.StatusCode;
                    // The body is parsed into the response type whether or not the status is a
                    // success, so error replies must fit the same shape. A body that is not JSON,
                    // such as an HTML page, makes the parser throw, and the general catch handles
                    // that.
                    var operation = JsonConvert.DeserializeObject<ResponseCancelRedeemOffer>(responseString, new Newtonsoft.Json.JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat });
                    // The HTTP status is not part of the JSON, so it is copied onto the parsed
                    // object after deserialization.
                    operation.httpStatusCode = response.StatusCode;
                    if (!response.IsSuccessStatusCode)
                    {
                        // Only non-2xx replies reach AdjustStatusIfNotOK; for example, a 400 does
                        // and a 200 does not. The object is returned either way, so a non-2xx
                        // reply never triggers the retry queue.
                        operation.AdjustStatusIfNotOK();
                    }
                    return operation;
                }
                catch (AggregateException exception)
                {
                    // The payload is queued for retry only on the exception paths, and before the
                    // fallback result is built. The key is the redeem request code, and the same
                    // call with the same arguments appears in the general catch below.
                    InsertPayloadForRetry(redeemRequestCode, 5, requestString, 0, false);

                    var operation = new ResponseCancelRedeemOffer();
                    // Flatten collapses nested AggregateExceptions, so InnerException below is the
                    // first real exception rather than another wrapper.
                    exception = exception.Flatten();
                    // statusId is set to 0 for every synthetic failure. The name holds the inner
                    // exception's message and the description holds the outer one.
                    operation.status = new STATUS()
                    {
                        statusId = 0,
                        name = exception.InnerException.Message,
                        description = exception.Message
                    };
                    // This starts from whatever status was captured before the failure, usually
                    // Unused because .Result threw before any status was assigned. The checks
                    // below may override it.
                    operation.httpStatusCode = httpStatusCode;
                    // The match is on exact message text. A failure to reach the server is
                    // reported as 503 ServiceUnavailable.
                    if (exception.InnerException.Message == "An error occurred while sending the request.")
                    {
                        operation.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    }
                    else if (exception.InnerException.Message == "A task was canceled.")
                    {
                        // A timeout of the client surfaces as a canceled task, so it is reported
                        // as 408 RequestTimeout. Any other inner message keeps the status assigned
                        // above.
                        operation.httpStatusCode = HttpStatusCode.RequestTimeout;
                    }
                    return operation;
                }
                catch (Exception exception)
                {
                    // This catch mostly receives parsing errors from DeserializeObject, which are
                    // not wrapped in an AggregateException. It queues the payload exactly as the
                    // transport-failure path does.
                    InsertPayloadForRetry(redeemRequestCode, 5, requestString, 0, false);

                    var operation = new ResponseCancelRedeemOffer();
                    operation.status = new STATUS()
                    {
                        statusId = 0,
                        name = exception.Message,
                        description = exception.Message
                    };
                    // A 404 gets special treatment because its body may be a markup page rather
                    // than JSON.
                    if (httpStatusCode == HttpStatusCode.NotFound)
                    {
                        // A parser complaint about a leading '<' means the body was markup, not
                        // JSON. In that case a 404 is reported as 503, so a page served without
                        // the service answering counts as the service being unavailable.
                        if (exception.Message.StartsWith("Unexpected character encountered while parsing value: <"))
                        {
                            operation.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                        }
                        else
                        {
                            // A 404 whose body failed to parse for another reason stays 404.
                            operation.httpStatusCode = httpStatusCode;
                        }
                    }
                    else
                    {
                        // Any other captured status is passed through unchanged. For example, a
                        // 500 with a non-JSON body stays 500, and a failure before any response
                        // stays Unused.
                        operation.httpStatusCode = httpStatusCode;
                    }
                    return operation;
                }
                finally
                {
                    // The finally block runs on every exit from the try, after the return value
                    // has been chosen. It always logs against SetTransactionPath whichever
                    // endpoint was called, and it receives an empty responseString when no body
                    // was read.
                    DebuggerHelper.Renew(SetTransactionPath, requestString, responseString, httpStatusCode);
                }
            }
        }

        /// <summary>
        /// Confirms a redeem transaction for the given subject offer ids. The numeric transaction
        /// id is formatted into ConfirmRedeemOfferPath, and only the id list goes in the body.
        /// </summary>
        [Obsolete]
        public static ResponseConfirmRedeemOffer CONFIRM_REDEEM_OFFER(string apiuser, string apipassword, long redeemTransactionId, long[] subjectOfferIds)
        {
            // This follows the same per-call client setup as the other methods: a timeout from
            // Timeout, BasePath as the base address, JSON-only Accept, and Basic credentials.
            using (var _client = new HttpClient())
            {
                _client.Timeout = TimeSpan.FromMilliseconds(Timeout);
                _client.BaseAddress = new Uri(BasePath);
                _client.DefaultRequestHeaders.Accept.Clear();
                _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var byteArray = Encoding.UTF8.GetBytes(apiuser + ":" + apipassword);
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                var post = new RequestConfirmRedeemOffer()
                {
                    subjectOfferIds = subjectOfferIds
                };

                // A null subjectOfferIds is left out of the body under
                // DefaultValueHandling.Ignore.
                string requestString = JsonConvert.SerializeObject(post, new Newtonsoft.Json.JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat });
                var content = new StringContent(requestString, Encoding.UTF8, "application/json");

                string responseString = "";
                HttpStatusCode httpStatusCode = HttpStatusCode.Unused;
                try
                {
                    // The long id becomes a path segment through String.Format; for example, 1234
                    // fills the placeholder as "1234".
                    var response = _client.PutAsync(String.Format(ConfirmRedeemOfferPath, redeemTransactionId), content).Result;
                    responseString = response.Content.ReadAsStringAsync().Result;
                    httpStatusCode = response.StatusCode;
                    // The reply is parsed into ResponseConfirmRedeemOffer whatever its status, and
                    // then stamped with that status below.
                    var operation = JsonConvert.DeserializeObject<ResponseConfirmRedeemOffer>(responseString, new Newtonsoft.Json.JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat });
                    operation.httpStatusCode = response.StatusCode;
                    if (!response.IsSuccessStatusCode)
                    {
                        operation.AdjustStatusIfNotOK();
                    }
                    return operation;
                }
                catch (AggregateException exception)
                {
                    // On failure, the request is queued under the transaction id as text, with 6
                    // as the second argument instead of the 5 used by the offer cancel.
                    InsertPayloadForRetry(redeemTransactionId.ToString(), 6, requestString, 0, false);

                    var operation = new ResponseConfirmRedeemOffer();
                    exception = exception.Flatten();
                    operation.status = new STATUS()
                    {
                        statusId = 0,
                        name = exception.InnerException.Message,
                        description = exception.Message
                    };
                    // The status starts from the captured one, and the message checks below can
                    // replace it with 503 for a send failure or 408 for a canceled task.
                    operation.httpStatusCode = httpStatusCode;
                    if (exception.InnerException.Message == "An error occurred while sending the request.")
                    {
                        operation.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    }
                    else if (exception.InnerException.Message == "A task was canceled.")
                    {
                        operation.httpStatusCode = HttpStatusCode.RequestTimeout;
                    }
                    return operation;
                }
                catch (Exception exception)
                {
                    // The general catch queues the same payload as the transport path, so every
                    // exception leads to exactly one InsertPayloadForRetry call for this request.
                    InsertPayloadForRetry(redeemTransactionId.ToString(), 6, requestString, 0, false);

                    var operation = new ResponseConfirmRedeemOffer();
                    operation.status = new STATUS()
                    {
                        statusId = 0,
                        name = exception.Message,
                        description = exception.Message
                    };
                    // A 404 whose body starts with markup is reported as 503, and every other
                    // status is passed through as captured.
                    if (httpStatusCode == HttpStatusCode.NotFound)
                    {
                        if (exception.Message.StartsWith("Unexpected character encountered while parsing value: <"))
                        {
                            operation.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                        }
                        else
                        {
                            operation.httpStatusCode = httpStatusCode;
                        }
                    }
                    else
                    {
                        operation.httpStatusCode = httpStatusCode;
                    }
                    return operation;
                }
                finally
                {
                    // The exchange is logged under SetTransactionPath here as well, whichever way
                    // the method exits.
                    DebuggerHelper.Renew(SetTransactionPath, requestString, responseString, httpStatusCode);
                }
            }
        }

        /// <summary>
        /// Reverses a redeem transaction for the given subject offer ids, using a PUT to
        /// ReverseRedeemOfferPath filled with the transaction id. Unlike cancel and confirm,
        /// neither catch here calls InsertPayloadForRetry.
        /// </summary>
        [Obsolete]
        public static ResponseReverseRedeemOffer REVERSE_REDEEM_OFFER(string apiuser, string apipassword, long redeemTransactionId, long[] subjectOfferIds)
        {
            using (var _client = new HttpClient())
            {
                _client.Timeout = TimeSpan.FromMilliseconds(Timeout);
                _client.BaseAddress = new Uri(BasePath);
                _client.DefaultRequestHeaders.Accept.Clear();
                _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var byteArray = Encoding.UTF8.GetBytes(apiuser + ":" + apipassword);
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                var post = new RequestReverseRedeemOffer()
                {
                    subjectOfferIds = subjectOfferIds
                };

                // The body carries only subjectOfferIds, under the same serializer settings as the
                // other requests.
                string requestString = JsonConvert.SerializeObject(post, new Newtonsoft.Json.JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat });
                var content = new StringContent(requestString, Encoding.UTF8, "application/json");

                string responseString = "";
                HttpStatusCode httpStatusCode = HttpStatusCode.Unused;
                try
                {
                    // As elsewhere, blocking on .Result makes send failures and timeouts arrive as
                    // an AggregateException.
                    var response = _client.PutAsync(String.Format(ReverseRedeemOfferPath, redeemTransactionId), content).Result;
                    responseString = response.Content.ReadAsStringAsync().Result;
                    httpStatusCode = response.StatusCode;
                    var operation = JsonConvert.DeserializeObject<ResponseReverseRedeemOffer>(responseString, new Newtonsoft.Json.JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat });
                    operation.httpStatusCode = response.StatusCode;
                    if (!response.IsSuccessStatusCode)
                    {
                        operation.AdjustStatusIfNotOK();
                    }
                    return operation;
                }
                catch (AggregateException exception)
                {
                    // The fallback result is built directly, with nothing queued for retry.
                    var operation = new ResponseReverseRedeemOffer();
                    exception = exception.Flatten();
                    operation.status = new STATUS()
                    {
                        statusId = 0,
                        name = exception.InnerException.Message,
                        description = exception.Message
                    };
                    operation.httpStatusCode = httpStatusCode;
                    // The message mapping is the same as in the other methods: a send failure
                    // becomes 503 and a canceled task becomes 408.
                    if (exception.InnerException.Message == "An error occurred while sending the request.")
                    {
                        operation.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    }
                    else if (exception.InnerException.Message == "A task was canceled.")
                    {
                        operation.httpStatusCode = HttpStatusCode.RequestTimeout;
                    }
                    return operation;
                }
                catch (Exception exception)
                {
                    // Parsing failures end up here and keep the captured status, except for a 404
                    // with a markup body, which becomes 503.
                    var operation = new ResponseReverseRedeemOffer();
                    operation.status = new STATUS()
                    {
                        statusId = 0,
                        name = exception.Message,
                        description = exception.Message
                    };
                    if (httpStatusCode == HttpStatusCode.NotFound)
                    {
                        if (exception.Message.StartsWith("Unexpected character encountered while parsing value: <"))
                        {
                            operation.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                        }
                        else
                        {
                            operation.httpStatusCode = httpStatusCode;
                        }
                    }
                    else
                    {
                        operation.httpStatusCode = httpStatusCode;
                    }
                    return operation;
                }
                finally
                {
                    // The exchange is reported to the debugger helper on every exit.
                    DebuggerHelper.Renew(SetTransactionPath, requestString, responseString, httpStatusCode);
                }
            }
        }
        /// <summary>
        /// Convenience overload for the web flag. It passes DateTime.MinValue as the expiry and 0
        /// as the member id, and the 0 member id is later dropped from the JSON by
        /// DefaultValueHandling.Ignore.
        /// </summary>
        [Obsolete]
        public static ResponseCouponRedemption COUPON_REDEMPTION(string apiuser, string apipassword, string card, string redeemRequestCode, bool isWeb, string terminalCode, string locationCode, string[] kuponi, string transCode, QRData qr = null)
        {
            return COUPON_REDEMPTION(apiuser, apipassword, card, redeemRequestCode, isWeb, DateTime.MinValue, 0, terminalCode, locationCode, kuponi, transCode, qr);
        }
        /// <summary>
        /// Convenience overload that takes an expiry date. It sets isWeb to false and memberId to
        /// 0, so no extra web headers are sent.
        /// </summary>
        [Obsolete]
        public static ResponseCouponRedemption COUPON_REDEMPTION(string apiuser, string apipassword, string card, string redeemRequestCode, DateTime expiryDate, string terminalCode, string locationCode, string[] kuponi, string transCode, QRData qr = null)
        {
            return COUPON_REDEMPTION(apiuser, apipassword, card, redeemRequestCode, false, expiryDate, 0, terminalCode, locationCode, kuponi, transCode, qr);
        }
        /// <summary>
        /// Convenience overload that takes a member id. isWeb is false and the expiry is
        /// DateTime.MinValue.
        /// </summary>
        [Obsolete]
        public static ResponseCouponRedemption COUPON_REDEMPTION(string apiuser, string apipassword, string card, string redeemRequestCode, long memberId, string terminalCode, string locationCode, string[] kuponi, string transCode, QRData qr = null)
        {
            return COUPON_REDEMPTION(apiuser, apipassword, card, redeemRequestCode, false, DateTime.MinValue, memberId, terminalCode, locationCode, kuponi, transCode, qr);
        }

        /// <summary>
        /// Worker shared by the three public overloads. It is the only method here that POSTs to a
        /// fixed path rather than formatting an id into the URL.
        /// </summary>
        [Obsolete]
        private static ResponseCouponRedemption COUPON_REDEMPTION(string apiuser, string apipassword, string card, string redeemRequestCode, bool isWeb, DateTime expiryDate, long memberId, string terminalCode, string locationCode, string[] kuponi, string transCode, QRData qr = null)
        {
            using (var _client = new HttpClient())
            {
                // The same per-call client setup and Basic credentials are used as in the other
                // methods.
                _client.Timeout = TimeSpan.FromMilliseconds(Timeout);
                _client.BaseAddress = new Uri(BasePath);
                _client.DefaultRequestHeaders.Accept.Clear();
                _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var byteArray = Encoding.UTF8.GetBytes(apiuser + ":" + apipassword);
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                // When isWeb is set, Username and Password headers are added alongside the Basic
                // authorization. The Username header carries the card code.
                if (isWeb)
                {
                    _client.DefaultRequestHeaders.Add("Username", card);
                    _client.DefaultRequestHeaders.Add("Password", Convert.ToBase64String(Encoding.UTF8.GetBytes("test")));
                }

                // The body nests the transaction data inside couponRedemption. Under
                // DefaultValueHandling.Ignore, a memberId of 0 or any null string or barcode array
                // is omitted instead of being sent empty.
                var post = new RequestCouponRedemption()
                {
                    couponRedemption = new COUPON_REDEMPTION_INPUT()
                    {
                        transactionData = new TRANSACTION_BASIC_DATA_INPUT()
                        {
                            cardCode = card,
                            terminalCode = terminalCode,
                            locationCode = locationCode,
                            memberId = memberId,
                            transactionCode = transCode
                        },
                        redeemRequestCode = redeemRequestCode,
                        barcodes = kuponi
                    }
                };
                // QR data is optional and must be applied before SerializeObject, so the
                // identification source and OTP fields end up in the JSON and the uuid header is
                // in place for the send.
                if (qr != null)
                {
                    // The uuid header is added only for a non-blank UUID; null, empty or
                    // whitespace-only values send no header.
                    if (!String.IsNullOrWhiteSpace(qr.UUID))
                    {
                        _client.DefaultRequestHeaders.Add("uuid", qr.UUID);
                    }
                    post.couponRedemption.transactionData.identificationSourceCode = qr.prefix;
                    // The OTP type is sent as its ToString text, together with the one-time code
                    // from the QR data.
                    post.couponRedemption.transactionData.otp = new OTP_INPUT()
                    {
                        otpTypeId = qr.OTPType.ToString(),
                        otp = qr.OTP
                    };
                }

                string requestString = JsonConvert.SerializeObject(post, new Newtonsoft.Json.JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat });
                var content = new StringContent(requestString, Encoding.UTF8, "application/json");

                string responseString = "";
                HttpStatusCode httpStatusCode = HttpStatusCode.Unused;
                try
                {
                    // The POST has no placeholder to fill, so CouponRedemptionPath is used as
                    // given.
                    var response = _client.PostAsync(CouponRedemptionPath, content).Result;
                    responseString = response.Content.ReadAsStringAsync().Result;
                    httpStatusCode = response.StatusCode;
                    // The reply is parsed into ResponseCouponRedemption whatever its status, and
                    // the status is then copied onto it.
                    var operation = JsonConvert.DeserializeObject<ResponseCouponRedemption>(responseString, new Newtonsoft.Json.JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat });
                    operation.httpStatusCode = response.StatusCode;
                    if (!response.IsSuccessStatusCode)
                    {
                        operation.AdjustStatusIfNotOK();
                    }
                    return operation;
                }
                catch (AggregateException exception)
                {
                    // Like the reverse calls, coupon redemption builds its fallback result without
                    // queuing anything for retry.
                    var operation = new ResponseCouponRedemption();
                    exception = exception.Flatten();
                    operation.status = new STATUS()
                    {
                        statusId = 0,
                        name = exception.InnerException.Message,
                        description = exception.Message
                    };
                    operation.httpStatusCode = httpStatusCode;
                    // A send failure maps to 503 and a canceled task, such as a timeout, maps to
                    // 408. Any other message keeps the captured status.
                    if (exception.InnerException.Message == "An error occurred while sending the request.")
                    {
                        operation.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    }
                    else if (exception.InnerException.Message == "A task was canceled.")
                    {
                        operation.httpStatusCode = HttpStatusCode.RequestTimeout;
                    }
                    return operation;
                }
                catch (Exception exception)
                {
                    // A parser or other non-aggregate failure keeps the captured status, unless it
                    // was a 404 with a markup body.
                    var operation = new ResponseCouponRedemption();
                    operation.status = new STATUS()
                    {
                        statusId = 0,
                        name = exception.Message,
                        description = exception.Message
                    };
                    if (httpStatusCode == HttpStatusCode.NotFound)
                    {
                        if (exception.Message.StartsWith("Unexpected character encountered while parsing value: <"))
                        {
                            operation.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                        }
                        else
                        {
                            operation.httpStatusCode = httpStatusCode;
                        }
                    }
                    else
                    {
                        operation.httpStatusCode = httpStatusCode;
                    }
                    return operation;
                }
                finally
                {
                    // The request and response are logged under SetTransactionPath regardless of
                    // outcome.
                    DebuggerHelper.Renew(SetTransactionPath, requestString, responseString, httpStatusCode);
                }
            }
        }

        /// <summary>
        /// Cancels the coupon redemption identified by redeemRequestCode. The code goes into
        /// CancelCouponRedemptionPath, and the body is serialized from a request object with
        /// nothing set.
        /// </summary>
        [Obsolete]
        public static ResponseCancelCouponRedemption CANCEL_COUPON_REDEMPTION(string apiuser, string apipassword, string redeemRequestCode)
        {
            using (var _client = new HttpClient())
            {
                _client.Timeout = TimeSpan.FromMilliseconds(Timeout);
                _client.BaseAddress = new Uri(BasePath);
                _client.DefaultRequestHeaders.Accept.Clear();
                _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var byteArray = Encoding.UTF8.GetBytes(apiuser + ":" + apipassword);
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                // No fields are assigned, so under DefaultValueHandling.Ignore the body contains
                // only whatever that type serializes by default.
                var post = new RequestCancelCouponRedemption()
                {
                };

                string requestString = JsonConvert.SerializeObject(post, new Newtonsoft.Json.JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat });
                var content = new StringContent(requestString, Encoding.UTF8, "application/json");

                string responseString = "";
                HttpStatusCode httpStatusCode = HttpStatusCode.Unused;
                try
                {
                    // The request is a PUT with the redeem request code substituted into the path.
                    var response = _client.PutAsync(String.Format(CancelCouponRedemptionPath, redeemRequestCode), content).Result;
                    responseString = response.Content.ReadAsStringAsync().Result;
                    httpStatusCode = response.StatusCode;
                    var operation = JsonConvert.DeserializeObject<ResponseCancelCouponRedemption>(responseString, new Newtonsoft.Json.JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat });
                    operation.httpStatusCode = response.StatusCode;
                    if (!response.IsSuccessStatusCode)
                    {
                        operation.AdjustStatusIfNotOK();
                    }
                    return operation;
                }
                catch (AggregateException exception)
                {
                    // A failed cancel is queued under the redeem request code with 9 as the second
                    // argument, in both catch blocks.
                    InsertPayloadForRetry(redeemRequestCode, 9, requestString, 0, false);

                    var operation = new ResponseCancelCouponRedemption();
                    exception = exception.Flatten();
                    operation.status = new STATUS()
                    {
                        statusId = 0,
                        name = exception.InnerException.Message,
                        description = exception.Message
                    };
                    // The status starts from the captured value before the message checks below
                    // refine it.
                    operation.httpStatusCode = httpStatusCode;
                    if (exception.InnerException.Message == "An error occurred while sending the request.")
                    {
                        operation.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    }
                    else if (exception.InnerException.Message == "A task was canceled.")
                    {
                        operation.httpStatusCode = HttpStatusCode.RequestTimeout;
                    }
                    return operation;
                }
                catch (Exception exception)
                {
                    // The general catch queues the payload too, so parse failures are retried the
                    // same way as transport failures.
                    InsertPayloadForRetry(redeemRequestCode, 9, requestString, 0, false);

                    var operation = new ResponseCancelCouponRedemption();
                    operation.status = new STATUS()
                    {
                        statusId = 0,
                        name = exception.Message,
                        description = exception.Message
                    };
                    // A 404 with a body starting with '<' becomes 503, and every other status
                    // stays as received.
                    if (httpStatusCode == HttpStatusCode.NotFound)
                    {
                        if (exception.Message.StartsWith("Unexpected character encountered while parsing value: <"))
                        {
                            operation.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                        }
                        else
                        {
                            operation.httpStatusCode = httpStatusCode;
                        }
                    }
                    else
                    {
                        operation.httpStatusCode = httpStatusCode;
                    }
                    return operation;
                }
                finally
                {
                    // The exchange is logged here on every exit, including after a successful
                    // return.
                    DebuggerHelper.Renew(SetTransactionPath, requestString, responseString, httpStatusCode);
                }
            }
        }

        /// <summary>
        /// Confirms the given items of a coupon redemption. The redemption id goes into
        /// ConfirmCouponRedemptionPath, and the item ids go in the body.
        /// </summary>
        [Obsolete]
        public static ResponseConfirmCouponRedemption CONFIRM_COUPON_REDEMPTION(string apiuser, string apipassword, long couponRedemptionId, long[] couponRedemptionItemIds)
        {
            using (var _client = new HttpClient())
            {
                _client.Timeout = TimeSpan.FromMilliseconds(Timeout);
                _client.BaseAddress = new Uri(BasePath);
                _client.DefaultRequestHeaders.Accept.Clear();
                _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var byteArray = Encoding.UTF8.GetBytes(apiuser + ":" + apipassword);
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                var post = new RequestConfirmCouponRedemption()
                {
                    couponRedemptionItemIds = couponRedemptionItemIds
                };

                // A null couponRedemptionItemIds is left out of the body entirely.
                string requestString = JsonConvert.SerializeObject(post, new Newtonsoft.Json.JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat });
                var content = new StringContent(requestString, Encoding.UTF8, "application/json");

                string responseString = "";
                HttpStatusCode httpStatusCode = HttpStatusCode.Unused;
                try
                {
                    // The long redemption id fills the path placeholder through String.Format.
                    var response = _client.PutAsync(String.Format(ConfirmCouponRedemptionPath, couponRedemptionId), content).Result;
                    responseString = response.Content.ReadAsStringAsync().Result;
                    httpStatusCode = response.StatusCode;
                    var operation = JsonConvert.DeserializeObject<ResponseConfirmCouponRedemption>(responseString, new Newtonsoft.Json.JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat });
                    operation.httpStatusCode = response.StatusCode;
                    if (!response.IsSuccessStatusCode)
                    {
                        operation.AdjustStatusIfNotOK();
                    }
                    return operation;
                }
                catch (AggregateException exception)
                {
                    // Failures are queued under the redemption id as text, with 10 as the second
                    // argument, from both catch blocks.
                    InsertPayloadForRetry(couponRedemptionId.ToString(), 10, requestString, 0, false);

                    var operation = new ResponseConfirmCouponRedemption();
                    exception = exception.Flatten();
                    operation.status = new STATUS()
                    {
                        statusId = 0,
                        name = exception.InnerException.Message,
                        description = exception.Message
                    };
                    // The status starts from the captured value, with 503 for a send failure and
                    // 408 for a canceled task overriding it below.
                    operation.httpStatusCode = httpStatusCode;
                    if (exception.InnerException.Message == "An error occurred while sending the request.")
                    {
                        operation.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    }
                    else if (exception.InnerException.Message == "A task was canceled.")
                    {
                        operation.httpStatusCode = HttpStatusCode.RequestTimeout;
                    }
                    return operation;
                }
                catch (Exception exception)
                {
                    // The payload is queued here as well, so any exception in the try leads to one
                    // InsertPayloadForRetry call.
                    InsertPayloadForRetry(couponRedemptionId.ToString(), 10, requestString, 0, false);

                    var operation = new ResponseConfirmCouponRedemption();
                    operation.status = new STATUS()
                    {
                        statusId = 0,
                        name = exception.Message,
                        description = exception.Message
                    };
                    // The 404 markup case becomes 503, and other statuses pass through unchanged.
                    if (httpStatusCode == HttpStatusCode.NotFound)
                    {
                        if (exception.Message.StartsWith("Unexpected character encountered while parsing value: <"))
                        {
                            operation.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                        }
                        else
                        {
                            operation.httpStatusCode = httpStatusCode;
                        }
                    }
                    else
                    {
                        operation.httpStatusCode = httpStatusCode;
                    }
                    return operation;
                }
                finally
                {
                    // Every call reports to DebuggerHelper.Renew, whether it succeeded or fell
                    // back.
                    DebuggerHelper.Renew(SetTransactionPath, requestString, responseString, httpStatusCode);
                }
            }
        }

        /// <summary>
        /// Reverses the given items of a coupon redemption by a PUT to ReverseCouponRedemptionPath.
        /// As with the offer reversal, neither catch queues a retry.
        /// </summary>
        [Obsolete]
        public static ResponseReverseCouponRedemption REVERSE_COUPON_REDEMPTION(string apiuser, string apipassword, long couponRedemptionId, long[] couponRedemptionItemIds)
        {
            using (var _client = new HttpClient())
            {
                _client.Timeout = TimeSpan.FromMilliseconds(Timeout);
                _client.BaseAddress = new Uri(BasePath);
                _client.DefaultRequestHeaders.Accept.Clear();
                _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                var byteArray = Encoding.UTF8.GetBytes(apiuser + ":" + apipassword);
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                var post = new RequestReverseCouponRedemption()
                {
                    couponRedemptionItemIds = couponRedemptionItemIds
                };

                string requestString = JsonConvert.SerializeObject(post, new Newtonsoft.Json.JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat });
                var content = new StringContent(requestString, Encoding.UTF8, "application/json");

                string responseString = "";
                HttpStatusCode httpStatusCode = HttpStatusCode.Unused;
                try
                {
                    // The redemption id fills the path placeholder, and the item ids travel in the
                    // body.
                    var response = _client.PutAsync(String.Format(ReverseCouponRedemptionPath, couponRedemptionId), content).Result;
                    responseString = response.Content.ReadAsStringAsync().Result;
                    httpStatusCode = response.StatusCode;
                    var operation = JsonConvert.DeserializeObject<ResponseReverseCouponRedemption>(responseString, new Newtonsoft.Json.JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore, DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat });
                    operation.httpStatusCode = response.StatusCode;
                    if (!response.IsSuccessStatusCode)
                    {
                        operation.AdjustStatusIfNotOK();
                    }
                    return operation;
                }
                catch (AggregateException exception)
                {
                    // The transport-failure fallback is built here without a retry entry.
                    var operation = new ResponseReverseCouponRedemption();
                    exception = exception.Flatten();
                    operation.status = new STATUS()
                    {
                        statusId = 0,
                        name = exception.InnerException.Message,
                        description = exception.Message
                    };
                    operation.httpStatusCode = httpStatusCode;
                    // A send failure maps to 503 and a canceled task maps to 408, matched on exact
                    // message text.
                    if (exception.InnerException.Message == "An error occurred while sending the request.")
                    {
                        operation.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                    }
                    else if (exception.InnerException.Message == "A task was canceled.")
                    {
                        operation.httpStatusCode = HttpStatusCode.RequestTimeout;
                    }
                    return operation;
                }
                catch (Exception exception)
                {
                    // Parsing and other failures keep the captured status, with a 404 markup body
                    // reported as 503.
                    var operation = new ResponseReverseCouponRedemption();
                    operation.status = new STATUS()
                    {
                        statusId = 0,
                        name = exception.Message,
                        description = exception.Message
                    };
                    if (httpStatusCode == HttpStatusCode.NotFound)
                    {
                        if (exception.Message.StartsWith("Unexpected character encountered while parsing value: <"))
                        {
                            operation.httpStatusCode = HttpStatusCode.ServiceUnavailable;
                        }
                        else
                        {
                            operation.httpStatusCode = httpStatusCode;
                        }
                    }
                    else
                    {
                        operation.httpStatusCode = httpStatusCode;
                    }
                    return operation;
                }
                finally
                {
                    // The exchange is logged under SetTransactionPath on every exit.
                    DebuggerHelper.Renew(SetTransactionPath, requestString, responseString, httpStatusCode);
                }
            }
        }

        /// <summary>
        /// Unlike the other methods here, this one is not marked Obsolete. It forwards to the
        /// OFFER_REDEMPTION overload that takes an expiry date and a member id, passing
        /// DateTime.MinValue and 0, and passes billCode through. Its items are
        /// OFFER_REDEMPTION_ITEM_INPUT objects rather than barcode strings.
        /// </summary>
        public static ResponseOfferRedemption OFFER_REDEMPTION(string apiuser, string apipassword, string card, string redeemRequestCode, bool isWeb, string terminalCode, string locationCode, OFFER_REDEMPTION_ITEM_INPUT[] kuponi, string transCode, string billCode, QRData qr = null)
        {
            return OFFER_REDEMPTION(apiuser, apipassword, card, redeemRequestCode, isWeb, DateTime.MinValue, 0, terminalCode, locationCode, kuponi, transCode, billCode, qr);
        }
    }
}
