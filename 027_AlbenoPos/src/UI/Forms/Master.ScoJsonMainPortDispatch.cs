/*
 * Takes one JSON request from the self-checkout main port, routes it by its "Request" name to a
 * matching JSON_* handler, and writes the UTF-8 reply back on the same stream. While
 * ErrorAfterZreport holds "IFC_ERROR_OTHER", every recognised request except signon goes to the
 * Error variant of its handler instead. After the handler runs and before the reply is written,
 * the method checks the request name and several shared fields and may push confirmation or
 * activate events through processJSONPosEventPort on nwStream[2]. Its behaviour depends on state
 * kept across calls: per-transaction fields reset by starttransaction, a printer command cleared
 * by signon and signOff, and error texts cleared once shown.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Runtime.CompilerServices;

namespace Albeno.Pos.UI.Forms
{
	internal partial class Master : Base,
		Albeno.Pos.IManualBillDiscountPerformer,
		Albeno.Pos.Discounts.IDiscountReporter,
		Albeno.Pos.Discounts.IDiscountPointItemsExtension,
		Albeno.Pos.Discounts.IGetCountDiscountPerformer,
		Albeno.Pos.Discounts.IGetBufferDiscountPerformer
	{
		/// <summary>
		/// Handles one main-port request end to end. The reply goes to stream, and tcpClient is
		/// closed only when the stream can no longer be written. Every exception, from parsing
		/// through the final write, ends in the catch at the bottom, so nothing propagates to the
		/// caller.
		/// </summary>
		public void processJSONMainPort(NetworkStream stream, string message, TcpClient tcpClient)
		{
			// The whole body sits in one try. A failure at any step skips every later step,
			// including the reply write, and only produces a log line through LogMeJSON.
			try
			{
				// json starts as the raw text and is trimmed to its first brace below. response
				// stays empty unless a branch below assigns it.
				string json = message;
				string response = string.Empty;
				// Any framing before the first brace is dropped. For example,
				// "31\n{"Request":"getStatus"}" becomes "{"Request":"getStatus"}". With no brace,
				// IndexOf returns -1, Substring throws ArgumentOutOfRangeException, and the outer
				// catch handles it.
				int startIndex = json.IndexOf('{');
				json = json.Substring(startIndex, json.Length - startIndex);
                // Callbacks are re-enabled at the start of every request, so a false left by an
                // earlier request does not carry over. The CallBacksAllowed check further down
                // only sees what happens while this request is being handled.
                transactionCollectionSCO.setcallBacksAllowed(true);
                // Without a target type, Newtonsoft returns a JObject for a JSON object, so fields
                // are read through the dynamic indexer. Malformed JSON throws here and ends in the
                // outer catch.
                dynamic request = Newtonsoft.Json.JsonConvert.DeserializeObject(json);
				string requestName;
				// If the "Request" key is missing, the indexer yields null and calling ToString on
				// it throws at runtime. That also goes to the outer catch, and no reply is sent.
				requestName = request["Request"].ToString();
				Logger.Log.InfoFormat("sco protocol >> ({0}) invocation.", requestName);
                // Both reset helpers run for every request, including unrecognised names, before
                // any handler is chosen.
                ResetJSONreferences(requestName);
				ResetJSONreferencesAddItems(requestName);
                // Every branch compares lower-cased forms, so request names match without regard
                // to case. For example, "GetStatus", "getstatus" and "GETSTATUS" all take this
                // branch.
                if (requestName.ToLower() == "getstatus")
				{
                    // This same test on ErrorAfterZreport is repeated in every branch except
                    // signon. While the flag holds "IFC_ERROR_OTHER", the *Error handler builds
                    // the reply.
                    if (transactionCollectionSCO.ErrorAfterZreport == "IFC_ERROR_OTHER")
						response = JSON_getstatusError(json);
					else
                       response = JSON_getstatus(json);
				}
				else if (requestName.ToLower() == "signon")
                {
                    // signon has no Error variant. Clearing the printer command here stops the
                    // "pz"/"z" customer prompt further down from firing on later requests.
                    transactionCollectionSCO.setprinterCommand(string.Empty);
					response = JSON_signon(json);
				}
				else if (requestName.ToLower() == "starttransaction")
				{
					// Coupon deactivation is wrapped so that any exception is swallowed and the
					// per-transaction reset below still runs. If Length or Deactivate throws,
					// though, the setbarcodecoupon call is skipped.
					try
					{
						if (transactionCollectionSCO.BarCodeCoupon.Length > 0)
						{
							receiptModifiersManager.Deactivate(transactionCollectionSCO.BarCodeCoupon);
						}
						transactionCollectionSCO.setbarcodecoupon(string.Empty);
					}
					catch
					{
					}

					
					// A new transaction resets per-transaction state. isPreparePaymentSCO goes
					// back to false, so the voucher prompt for addSimpleCoupon applies again until
					// it is set true. The loyalty and coupon text entries and messages are
					// replaced with fresh objects, and unusedBarcodesChecked and the empty tender
					// array start over.
					isPreparePaymentSCO = false;
					_TextEntryLoyalty = new Albeno.Pos.SCO.TextEntry();
					messageLoyalty = new Albeno.Pos.SCO.MessageJSON();
					IS_MANUAL_PERFORM_PAYMENT = false;
					_TextEntryCoupon = new Albeno.Pos.SCO.TextEntry();
					messageCoupon = new Albeno.Pos.SCO.MessageJSON();
					unusedBarcodesChecked = false;
					emptyTenderEntryJSON = new Albeno.Pos.SCO.TenderEntry[] { };
					IS_VOID_TRANSACTION = false; //pustamo informaciju o void transakciji na false
                    // Nulling paidsSCO here means a performPayment that leaves it null triggers
                    // the payment error prompt further down, using the fixed fallback text.
                    paidsSCO = null;
                    openTransactionLoyalty = new Albeno.Pos.SCO.Transaction();
					if (transactionCollectionSCO.ErrorAfterZreport == "IFC_ERROR_OTHER")
						response = JSON_starttransactionError(json);
					else
                       response = JSON_starttransaction(json);
				}
				else if (requestName.ToLower() == "getItemDetails".ToLower())
				{
                    // getItemDetails is the only branch that encodes its own reply into bytesSent.
                    // The shared encoding step after the branches skips it for this name.
                    string itemDetailsResponse = string.Empty;
					if (transactionCollectionSCO.ErrorAfterZreport == "IFC_ERROR_OTHER")
						itemDetailsResponse = JSON_getItemDetailsError(json);
					else
						itemDetailsResponse = JSON_getItemDetails(json);
					// The reply is trimmed before UTF-8 encoding, the same as the shared path used
					// for all other requests.
					bytesSent = Encoding.UTF8.GetBytes(itemDetailsResponse.Trim());
                }
				else if (requestName.ToLower() == "addItem".ToLower())
				{
					if (transactionCollectionSCO.ErrorAfterZreport == "IFC_ERROR_OTHER")
						response = JSON_addItemError(json);
					else
						response = JSON_addItem(json);
				}
				else if (requestName.ToLower() == "preparePayment".ToLower())
				{
					// preparePayment follows the same pattern: while the Z-report error is set,
					// the Error handler's text replaces the normal reply.
					if (transactionCollectionSCO.ErrorAfterZreport == "IFC_ERROR_OTHER")
						response = JSON_preparePaymentError(json);
					else
						response = JSON_preparePayment(json);
				}
				else if (requestName.ToLower() == "unpreparePayment".ToLower())
				{
					if (transactionCollectionSCO.ErrorAfterZreport == "IFC_ERROR_OTHER")
						response = JSON_unpreparePaymentError(json);
					else
						response = JSON_unpreparePayment(json);
				}
				else if (requestName.ToLower() == "addTender".ToLower())
				{
					if (transactionCollectionSCO.ErrorAfterZreport == "IFC_ERROR_OTHER")
						response = JSON_addTenderError(json);
					else
						response = JSON_addTender(json);
				}
				else if (requestName.ToLower() == "performPayment".ToLower())
				{
					if (transactionCollectionSCO.ErrorAfterZreport == "IFC_ERROR_OTHER")
						response = JSON_performPaymentError(json);
					else
						response = JSON_performPayment(json);
				}
				else if (requestName.ToLower() == "transactionFinished".ToLower())
				{					
					// transactionFinished is also checked after dispatch. The voucher error field
					// and IS_ERROR_TRANSACTION_FINISHED_CALLBACK can each raise an attendant
					// prompt.
					if (transactionCollectionSCO.ErrorAfterZreport == "IFC_ERROR_OTHER")
						response = JSON_transactionFinishedError(json);
					else
						response = JSON_transactionFinished(json);
				}
				else if (requestName.ToLower() == "signOff".ToLower())
				{
                    // Like signon, signOff clears the printer command, so the sign-off prompt
                    // driven by "pz"/"z" stops being sent.
                    transactionCollectionSCO.setprinterCommand(string.Empty);
					if (transactionCollectionSCO.ErrorAfterZreport == "IFC_ERROR_OTHER")
						response = JSON_signOffError(json);
					else
						response = JSON_signOff(json);
				}
				else if (requestName.ToLower() == "voidTransaction".ToLower())
				{
					if (transactionCollectionSCO.ErrorAfterZreport == "IFC_ERROR_OTHER")
						response = JSON_voidTransactionError(json);
					else
						response = JSON_voidTransaction(json);
				}
				else if (requestName.ToLower() == "processCustomerCard".ToLower())
				{
					if (transactionCollectionSCO.ErrorAfterZreport == "IFC_ERROR_OTHER")
						response = JSON_processCustomerCardError(json);
					else
                        response = JSON_processCustomerCard(json);
				}
				else if (requestName.ToLower() == "addSimpleCoupon".ToLower())
				{
					if (transactionCollectionSCO.ErrorAfterZreport == "IFC_ERROR_OTHER")
						response = JSON_addSimpleCouponError(json);
					else
						response = JSON_addSimpleCoupon(json);
				}
				else if (requestName.ToLower() == "voidEntry".ToLower())
				{
					if (transactionCollectionSCO.ErrorAfterZreport == "IFC_ERROR_OTHER")
						response = JSON_voidEntryError(json);
					else
                        response = JSON_voidEntry(json);
				}
				else if (requestName.ToLower() == "sendFiskalAuth".ToLower())
				{
					if (transactionCollectionSCO.ErrorAfterZreport == "IFC_ERROR_OTHER")
						response = JSON_sendFiskalAuthError(json);
					else
                        response = JSON_sendFiskalAuth(json);
				}
				else if (requestName.ToLower() == "sendFiskalCommand".ToLower())
				{					
					// sendFiskalCommand is one of the three names excluded from the
					// printer-command prompt below. Fiscal commands can therefore run while that
					// prompt would otherwise be due.
					if (transactionCollectionSCO.ErrorAfterZreport == "IFC_ERROR_OTHER")
						response = JSON_sendFiskalCommandError(json);
					else
						response = JSON_sendFiskalCommand(json);
				}
				// Every other request, including an unrecognised one, is encoded from response. An
				// unknown request name leaves response empty, so a zero-length reply is written.
				if (requestName.ToLower() != "getItemDetails".ToLower())
				    bytesSent = Encoding.UTF8.GetBytes(response.Trim());
				// Logs whether the stream can be written, just before that value decides between
				// replying and closing the connection.
				Logger.Log.InfoFormat("###CALLBACKS### >> ({0}) invocation.", "stram.CanWrite = " + stream.CanWrite.ToString());
				// When the stream cannot be written, no callbacks are sent and no reply is
				// written. The client and stream are closed instead.
				if (stream.CanWrite)
				{
                    // All callback events depend on this flag. The reply write at the end of this
                    // block happens whether or not callbacks are allowed.
                    if (transactionCollectionSCO.CallBacksAllowed)
					{
                        // The check short-circuits, so ERROR_SCO is only read when paidsSCO is not
                        // null. A null paidsSCO or a non-empty ERROR_SCO after performPayment
                        // raises an attendant confirmation.
                        if ((requestName.ToLower() == "performPayment".ToLower()) && (paidsSCO == null || paidsSCO.ERROR_SCO.Length > 0))
                        {
							// The prompt blocks in this method share one layout. An event carries
							// zeroed MsgData, a MsgText of the form "kind|text|", and a request
							// holding a descriptor. The descriptor has id "PISLarge", TimeOut 0,
							// one option "Button Ok", and the message text as translatableTextKey.
							Albeno.Pos.SCO.MsgData msgData = new Albeno.Pos.SCO.MsgData();
                            msgData.MsgButtons = 0;
                            msgData.MsgDefButton = 0;
                            msgData.MsgDialogType = 0;
                            msgData.MsgMode = 0;
                            Albeno.Pos.SCO.MessageJSON messageOk = new Albeno.Pos.SCO.MessageJSON();
                            messageOk.translatableTextKey = "Button Ok";
                            messageOk.translatableTextParams = emptystringJSON;
                            messageOk.untranslatableText = string.Empty;
                            Albeno.Pos.SCO.ConfirmationOption confirmationOptions = new Albeno.Pos.SCO.ConfirmationOption();
                            confirmationOptions.label = messageOk;
                            confirmationOptions.option = "Button Ok";
                            Albeno.Pos.SCO.ConfirmationOption[] confirmationOptionArray = new Albeno.Pos.SCO.ConfirmationOption[1]
                            {
                                confirmationOptions
                            };
                            string theMessage = string.Empty;
							try
							{
                               // With no payment result, a fixed text is shown. Otherwise the text
                               // comes from ERROR_SCO.
                               theMessage = paidsSCO == null ? "Interna greska prilikom placanja karticom." : paidsSCO.ERROR_SCO;
							}
							catch 
							{
                               theMessage = string.Empty;
							}
                            Albeno.Pos.SCO.MessageJSON promptMessage = new Albeno.Pos.SCO.MessageJSON();
                            promptMessage.translatableTextKey = theMessage;
                            promptMessage.translatableTextParams = emptystringJSON;
                            promptMessage.untranslatableText = string.Empty;
                            Albeno.Pos.SCO.ConfirmationDescriptor confirmationDescriptor = new Albeno.Pos.SCO.ConfirmationDescriptor();
                            confirmationDescriptor.TimeOut = 0;
                            confirmationDescriptor.confirmationOptions = confirmationOptionArray;
                            confirmationDescriptor.id = "PISLarge";
                            confirmationDescriptor.message = promptMessage;                            
                            Albeno.Pos.SCO.AttendantConfirmationRequest confirmationRequest = new Albeno.Pos.SCO.AttendantConfirmationRequest();
                            confirmationRequest.confirmationDescriptor = confirmationDescriptor;
                            Albeno.Pos.SCO.attendantConfirmationRequestPosEvent confirmationRequestPosEvent = new Albeno.Pos.SCO.attendantConfirmationRequestPosEvent();
                            confirmationRequestPosEvent.MsgData = msgData;
                            // MsgText repeats the prompt text between pipe separators after the
                            // event kind.
                            confirmationRequestPosEvent.MsgText = "attendantConfirmationRequest|" + theMessage + "|";
                            confirmationRequestPosEvent.MsgType = "Message";
                            confirmationRequestPosEvent.attendantConfirmationRequest = confirmationRequest;
                            // The serialized event is framed with its character count and a
                            // newline. For example, a 120-character JSON string is sent as "120\n"
                            // followed by the JSON. Every event sent in this method uses this
                            // framing.
                            string eventText = Newtonsoft.Json.JsonConvert.SerializeObject(confirmationRequestPosEvent);
							eventText = eventText.Length + "\n" + eventText;
                            // The lambda captures eventText and the streams, and ExecuteSecure
                            // runs it. Events go to nwStream[2] through the POS-event listener
                            // client, not to the main-port stream used for the reply.
                            ExecuteSecure((System.Action)(( ) => this.processJSONPosEventPort(this.nwStream[2], eventText , this.TcpClientListenerPOSEVENTS)));
                        }
						// The sign-off prompt is not raised for signOff, signOn or
						// sendFiskalCommand. All other requests, including unrecognised names, can
						// trigger it.
						if ( (requestName.ToLower() != "signOff".ToLower()) &&
                            (requestName.ToLower() != "signOn".ToLower()) &&
						     (requestName.ToLower() != "sendFiskalCommand".ToLower()))
                        {
                            // The comparison lower-cases PrinterCommand, so "Z" and "PZ" also
                            // match.
                            if (transactionCollectionSCO.PrinterCommand.ToLower() == "pz" || transactionCollectionSCO.PrinterCommand.ToLower() == "z")
						    {
                                Albeno.Pos.SCO.MsgData msgData = new Albeno.Pos.SCO.MsgData();
                                msgData.MsgButtons = 0;
                                msgData.MsgDefButton = 0;
                                msgData.MsgDialogType = 0;
                                msgData.MsgMode = 0;
                                Albeno.Pos.SCO.MessageJSON messageOk = new Albeno.Pos.SCO.MessageJSON();
                                messageOk.translatableTextKey = "Button Ok";
                                messageOk.translatableTextParams = emptystringJSON;
                                messageOk.untranslatableText = string.Empty;
                                Albeno.Pos.SCO.ConfirmationOption confirmationOptions = new Albeno.Pos.SCO.ConfirmationOption();
                                confirmationOptions.label = messageOk;
                                confirmationOptions.option = "Button Ok";
                                Albeno.Pos.SCO.ConfirmationOption[] confirmationOptionArray = new Albeno.Pos.SCO.ConfirmationOption[1]
                                {
                                                                    confirmationOptions
                                };
                                Albeno.Pos.SCO.MessageJSON promptMessage = new Albeno.Pos.SCO.MessageJSON();
                                promptMessage.translatableTextKey = "Morate se odjaviti na SCO kasi!|";
                                promptMessage.translatableTextParams = emptystringJSON;
                                promptMessage.untranslatableText = string.Empty;
                                Albeno.Pos.SCO.ConfirmationDescriptor confirmationDescriptor = new Albeno.Pos.SCO.ConfirmationDescriptor();
                                confirmationDescriptor.TimeOut = 0;
                                confirmationDescriptor.confirmationOptions = confirmationOptionArray;
                                confirmationDescriptor.id = "PISLarge";
                                confirmationDescriptor.message = promptMessage;
                                // This is the only prompt here built as a customer confirmation.
                                // All the others are attendant confirmations.
                                Albeno.Pos.SCO.CustomerConfirmationRequest confirmationRequest = new Albeno.Pos.SCO.CustomerConfirmationRequest();
                                confirmationRequest.confirmationDescriptor = confirmationDescriptor;
                                Albeno.Pos.SCO.customerConfirmationRequestPosEvent confirmationRequestPosEvent = new Albeno.Pos.SCO.customerConfirmationRequestPosEvent();
                                confirmationRequestPosEvent.MsgData = msgData;
                                confirmationRequestPosEvent.MsgText = "customerConfirmationRequest|Morate se odjaviti na SCO kasi!|";
                                confirmationRequestPosEvent.MsgType = "Message";
                                confirmationRequestPosEvent.customerConfirmationRequest = confirmationRequest;
                                string eventText = Newtonsoft.Json.JsonConvert.SerializeObject(confirmationRequestPosEvent);
                                eventText = eventText.Length + "\n" + eventText;
                                ExecuteSecure((System.Action)(() => this.processJSONPosEventPort(this.nwStream[2], eventText, this.TcpClientListenerPOSEVENTS)));
                            }
                        }
						
						// The theft-tag flow runs only when item details succeeded and the
						// looked-up record has ItemAntiTheftTagSCO set. Result is read from the
						// stored getItemsDetailsResponceData.
						if (requestName.ToLower() == "getItemDetails".ToLower() && getItemsDetailsResponceData.Result == "IFC_OK" && recordgetItemDetails != null && recordgetItemDetails.ItemAntiTheftTagSCO) 
						{
							// ExecuteM holds the action that sends the non-blocking attendant
							// confirmation once the activate event is accepted.
							System.Action ExecuteM = null;
							// The do/while(false) body runs exactly once.
							do
							{
								var posEventActivateData = new Albeno.Pos.SCO.posEventActivateData();
								// The activate event asks the checkout to switch to the theft-tag
								// layout. Its reply decides whether the attendant confirmation
								// follows.
								posEventActivateData.action = "setLayout:thefttagAvailable:true";
								var posEventActivate = new Albeno.Pos.SCO.posEventActivate();
								posEventActivate.Data = posEventActivateData;
								posEventActivate.POSEvent = "activate";
								posEventActivate.Request = "POSEvent";
								string eventText = Newtonsoft.Json.JsonConvert.SerializeObject(posEventActivate);
								eventText = eventText.Length + "\n" + eventText;
                                string msgArt = string.Empty;
                                // Reading msgArt right after this call relies on ExecuteSecure
                                // having run the action, and stored processJSONPosEventPort's
                                // return value, before it returns. An empty msgArt gives IndexOf
                                // -1, so Substring throws and the outer catch ends the request
                                // without a reply.
                                ExecuteSecure((System.Action)(() => msgArt = this.processJSONPosEventPort(this.nwStream[2], eventText, this.TcpClientListenerPOSEVENTS)));
								// The same framing strip as for the incoming request: everything
								// before the first brace is dropped before deserializing.
								int startIndexArt = msgArt.IndexOf('{');
								msgArt = msgArt.Substring(startIndexArt, msgArt.Length - startIndexArt);
								Albeno.Pos.SCO.posEventActivateResponce posEventActivateResponce = Newtonsoft.Json.JsonConvert.DeserializeObject<Albeno.Pos.SCO.posEventActivateResponce>(msgArt);
								// The confirmation is only sent when the checkout reports IFC_OK
								// for the activate event. Any other result sends nothing more.
								if (posEventActivateResponce.Data.result == "IFC_OK")
								{
									Albeno.Pos.SCO.MsgData msgData = new Albeno.Pos.SCO.MsgData();
									msgData.MsgButtons = 0;
									msgData.MsgDefButton = 0;
									msgData.MsgDialogType = 0;
									msgData.MsgMode = 0;
									Albeno.Pos.SCO.MessageCallBackJSON messageOk = new Albeno.Pos.SCO.MessageCallBackJSON();
									messageOk.translatableTextParams = emptystringJSON;
									messageOk.untranslatableText = "OK";
									Albeno.Pos.SCO.MessageCallBackJSON promptMessage = new Albeno.Pos.SCO.MessageCallBackJSON();
									promptMessage.translatableTextParams = emptystringJSON;
									// MessageCallBackJSON has no translatable key. The prompt and
									// the label are sent as untranslatable text, with the prompt
									// taken from Strings.List[646].
									promptMessage.untranslatableText = Strings.List[646];
									Albeno.Pos.SCO.NbAttConfDescriptor nbAttConfDescriptor = new Albeno.Pos.SCO.NbAttConfDescriptor();
									nbAttConfDescriptor.blockOnExpiry = false;
									// The confirmation is grouped under THEFT_TAG, expires when
									// the transaction ends, and does not block on expiry.
									nbAttConfDescriptor.expiresWhen = "atTransactionEnd";
									nbAttConfDescriptor.groupId = "THEFT_TAG";
									nbAttConfDescriptor.label = messageOk;
									nbAttConfDescriptor.message = promptMessage;
									Albeno.Pos.SCO.nbAttConfRequest nbAttConfRequest = new Albeno.Pos.SCO.nbAttConfRequest();
									nbAttConfRequest.nbAttConfDescriptor = nbAttConfDescriptor;
									Albeno.Pos.SCO.nbAttConfResponce nbAttConfResponce = new Albeno.Pos.SCO.nbAttConfResponce();
									nbAttConfResponce.MsgData = msgData;
									// MsgText carries the barcode stored for the item-details
									// lookup.
									nbAttConfResponce.MsgText = "nbAttConfRequest|" + transactionCollectionSCO.BarCodeItemDetails + "|";
									nbAttConfResponce.MsgType = "Message";
									nbAttConfResponce.nbAttConfRequest = nbAttConfRequest;
									// eventText is reassigned before ExecuteM is built. Because
									// the lambda captures the variable, it sends the
									// nbAttConfRequest text and not the activate event.
									eventText = Newtonsoft.Json.JsonConvert.SerializeObject(nbAttConfResponce);
									eventText = eventText.Length + "\n" + eventText; 
									if (ExecuteM == null)
										ExecuteM = (System.Action)(() => this.processJSONPosEventPort(this.nwStream[2], eventText, this.TcpClientListenerPOSEVENTS));
									ExecuteSecure(ExecuteM);
								}
							}
							while (false);
						}

                        // For an unknown item, an attendant prompt is raised. Its text is chosen
                        // from the response data, errorCoverSCO, or a default string.
                        if (requestName.ToLower() == "getItemDetails".ToLower() && getItemsDetailsResponceData.Result == "IFC_ERROR_ITEM_UNKNOWN")
						{
                            Logger.Log.InfoFormat("###CALLBACKS### >> ({0}) invocation.", "getItemDetails,IFC_ERROR_ITEM_UNKNOWN");
                            Albeno.Pos.SCO.MsgData msgData = new Albeno.Pos.SCO.MsgData();
                            msgData.MsgButtons = 0;
                            msgData.MsgDefButton = 0;
                            msgData.MsgDialogType = 0;
                            msgData.MsgMode = 0;
                            Albeno.Pos.SCO.MessageJSON messageOk = new Albeno.Pos.SCO.MessageJSON();
                            messageOk.translatableTextKey = "Button Ok";
                            messageOk.translatableTextParams = emptystringJSON;
                            messageOk.untranslatableText = string.Empty;
                            Albeno.Pos.SCO.ConfirmationOption confirmationOptions = new Albeno.Pos.SCO.ConfirmationOption();
                            confirmationOptions.label = messageOk;
                            confirmationOptions.option = "Button Ok";
                            Albeno.Pos.SCO.ConfirmationOption[] confirmationOptionArray = new Albeno.Pos.SCO.ConfirmationOption[1]
                            {
                            confirmationOptions
                            };
                            string theMessage = string.Empty;
							try
                            {
                                // Any missing link in this chain, or an empty textEntries array,
                                // throws. The catch then leaves theMessage empty.
                                theMessage = getItemsDetailsResponceData.POSStatus.openTransaction.textEntries[0].message.untranslatableText;
                            }
                            catch 
                            {
                                theMessage = string.Empty;
                            }
							// A pending errorCoverSCO replaces the response text and is consumed
							// here, so it is shown only once.
							if (errorCoverSCO.Length > 0)
							{
								theMessage = errorCoverSCO;
                                errorCoverSCO = string.Empty;
							}
                            Albeno.Pos.SCO.MessageJSON promptMessage = new Albeno.Pos.SCO.MessageJSON();
							// An empty message falls back to Strings.List[75]. For example, no
							// text entry and no errorCoverSCO gives List[75].
							promptMessage.translatableTextKey = theMessage.Length > 0 ? theMessage : Strings.List[75];
                            promptMessage.translatableTextParams = emptystringJSON;
                            promptMessage.untranslatableText = string.Empty;
                            Albeno.Pos.SCO.ConfirmationDescriptor confirmationDescriptor = new Albeno.Pos.SCO.ConfirmationDescriptor();
                            confirmationDescriptor.TimeOut = 0;
                            confirmationDescriptor.confirmationOptions = confirmationOptionArray;
                            confirmationDescriptor.id = "PISLarge";
                            confirmationDescriptor.message = promptMessage;
                            Albeno.Pos.SCO.AttendantConfirmationRequest confirmationRequest = new Albeno.Pos.SCO.AttendantConfirmationRequest();
                            confirmationRequest.confirmationDescriptor = confirmationDescriptor;
                            Albeno.Pos.SCO.attendantConfirmationRequestPosEvent confirmationRequestPosEvent = new Albeno.Pos.SCO.attendantConfirmationRequestPosEvent();
                            confirmationRequestPosEvent.MsgData = msgData;
                            // The MsgText for this prompt names the barcode from the item-details
                            // lookup, not the message text.
                            confirmationRequestPosEvent.MsgText = "attendantConfirmationRequest|" + transactionCollectionSCO.BarCodeItemDetails + "|";
                            confirmationRequestPosEvent.MsgType = "Message";
                            confirmationRequestPosEvent.attendantConfirmationRequest = confirmationRequest;
							 string eventText = Newtonsoft.Json.JsonConvert.SerializeObject(confirmationRequestPosEvent);
							 eventText = eventText.Length + "\n" + eventText;
                            ExecuteSecure((System.Action)(() => this.processJSONPosEventPort(this.nwStream[2],eventText, this.TcpClientListenerPOSEVENTS)));
						}


                        // A voucher scanned through addSimpleCoupon before payment preparation has
                        // started raises an attendant prompt. The check needs a non-empty
                        // BarCodeVoucherCallBackCheck.
                        if (requestName.ToLower() == "addSimpleCoupon".ToLower() && !isPreparePaymentSCO && transactionCollectionSCO.BarCodeVoucherCallBackCheck.Length > 0)
						{
							Albeno.Pos.SCO.MsgData msgData = new Albeno.Pos.SCO.MsgData();
							msgData.MsgButtons = 0;
							msgData.MsgDefButton = 0;
							msgData.MsgDialogType = 0;
							msgData.MsgMode = 0;
							Albeno.Pos.SCO.MessageJSON messageOk = new Albeno.Pos.SCO.MessageJSON();
							messageOk.translatableTextKey = "Button Ok";
							messageOk.translatableTextParams = emptystringJSON;
							messageOk.untranslatableText = string.Empty;
							Albeno.Pos.SCO.ConfirmationOption confirmationOptions = new Albeno.Pos.SCO.ConfirmationOption();
							confirmationOptions.label = messageOk;
							confirmationOptions.option = "Button Ok";
							Albeno.Pos.SCO.ConfirmationOption[] confirmationOptionArray = new Albeno.Pos.SCO.ConfirmationOption[1]
							{
				              confirmationOptions
							};
							string theMessage = string.Empty;
							try
							{
								theMessage = "VAUCER je moguce skenirati kada udjete u placanje.";
							}
							catch
							{
								theMessage = string.Empty;
							}
							Albeno.Pos.SCO.MessageJSON promptMessage = new Albeno.Pos.SCO.MessageJSON();
							promptMessage.translatableTextKey = theMessage;
							promptMessage.translatableTextParams = emptystringJSON;
							promptMessage.untranslatableText = string.Empty;
							Albeno.Pos.SCO.ConfirmationDescriptor confirmationDescriptor = new Albeno.Pos.SCO.ConfirmationDescriptor();
							confirmationDescriptor.TimeOut = 0;
							confirmationDescriptor.confirmationOptions = confirmationOptionArray;
							confirmationDescriptor.id = "PISLarge";
							confirmationDescriptor.message = promptMessage;
							Albeno.Pos.SCO.AttendantConfirmationRequest confirmationRequest = new Albeno.Pos.SCO.AttendantConfirmationRequest();
							confirmationRequest.confirmationDescriptor = confirmationDescriptor;
							Albeno.Pos.SCO.attendantConfirmationRequestPosEvent confirmationRequestPosEvent = new Albeno.Pos.SCO.attendantConfirmationRequestPosEvent();
							confirmationRequestPosEvent.MsgData = msgData;
							// MsgText marks the entry as a voucher and includes the scanned
							// voucher barcode.
							confirmationRequestPosEvent.MsgText = "attendantConfirmationRequest| (VAUCER) " + transactionCollectionSCO.BarCodeVoucherCallBackCheck + "|";
							confirmationRequestPosEvent.MsgType = "Message";
							confirmationRequestPosEvent.attendantConfirmationRequest = confirmationRequest;
							string eventText = Newtonsoft.Json.JsonConvert.SerializeObject(confirmationRequestPosEvent);
							eventText = eventText.Length + "\n" + eventText;
							ExecuteSecure((System.Action)(() => this.processJSONPosEventPort(this.nwStream[2], eventText, this.TcpClientListenerPOSEVENTS)));
						}

						// A non-empty ReturnValueAddItems after addItem raises an attendant prompt
						// with a fixed text about quantity or price.
						if (requestName.ToLower() == "addItem".ToLower() && transactionCollectionSCO.ReturnValueAddItems.Length > 0)
						{
							Albeno.Pos.SCO.MsgData msgData = new Albeno.Pos.SCO.MsgData();
							msgData.MsgButtons = 0;
							msgData.MsgDefButton = 0;
							msgData.MsgDialogType = 0;
							msgData.MsgMode = 0;
							Albeno.Pos.SCO.MessageJSON messageOk = new Albeno.Pos.SCO.MessageJSON();
							messageOk.translatableTextKey = "Button Ok";
							messageOk.translatableTextParams = emptystringJSON;
							messageOk.untranslatableText = string.Empty;
							Albeno.Pos.SCO.ConfirmationOption confirmationOptions = new Albeno.Pos.SCO.ConfirmationOption();
							confirmationOptions.label = messageOk;
							confirmationOptions.option = "Button Ok";
							Albeno.Pos.SCO.ConfirmationOption[] confirmationOptionArray = new Albeno.Pos.SCO.ConfirmationOption[1]
							{
				              confirmationOptions
							};
							string theMessage = string.Empty;
							try
							{
								theMessage = "Proverite validnost kolicine ili cene artikla.";
							}
							catch
							{
								theMessage = string.Empty;
							}
							Albeno.Pos.SCO.MessageJSON promptMessage = new Albeno.Pos.SCO.MessageJSON();
						    promptMessage.translatableTextKey = theMessage.Length > 0 ? theMessage : Strings.List[75];
							promptMessage.translatableTextParams = emptystringJSON;
							promptMessage.untranslatableText = string.Empty;
							Albeno.Pos.SCO.ConfirmationDescriptor confirmationDescriptor = new Albeno.Pos.SCO.ConfirmationDescriptor();
							confirmationDescriptor.TimeOut = 0;
							confirmationDescriptor.confirmationOptions = confirmationOptionArray;
							confirmationDescriptor.id = "PISLarge";
							confirmationDescriptor.message = promptMessage;
							Albeno.Pos.SCO.AttendantConfirmationRequest confirmationRequest = new Albeno.Pos.SCO.AttendantConfirmationRequest();
							confirmationRequest.confirmationDescriptor = confirmationDescriptor;
							Albeno.Pos.SCO.attendantConfirmationRequestPosEvent confirmationRequestPosEvent = new Albeno.Pos.SCO.attendantConfirmationRequestPosEvent();
							confirmationRequestPosEvent.MsgData = msgData;
							// MsgText uses the item-details barcode here as well.
							confirmationRequestPosEvent.MsgText = "attendantConfirmationRequest|" + transactionCollectionSCO.BarCodeItemDetails + "|";
							confirmationRequestPosEvent.MsgType = "Message";
							confirmationRequestPosEvent.attendantConfirmationRequest = confirmationRequest;
							string eventText = Newtonsoft.Json.JsonConvert.SerializeObject(confirmationRequestPosEvent);
							eventText = eventText.Length + "\n" + eventText;
                            ExecuteSecure((System.Action)(() => this.processJSONPosEventPort(this.nwStream[2], eventText, this.TcpClientListenerPOSEVENTS)));
						}

						// When the loyalty card result is IFC_OK_NOT_EXECUTED,
						// error_loyalty_ZA_CALLBACK is shown to the attendant.
						if (requestName.ToLower() == "processCustomerCard".ToLower() && error_loyalty_result == "IFC_OK_NOT_EXECUTED")
                        {
							Albeno.Pos.SCO.MsgData msgData = new Albeno.Pos.SCO.MsgData();
							msgData.MsgButtons = 0;
							msgData.MsgDefButton = 0;
							msgData.MsgDialogType = 0;
							msgData.MsgMode = 0;
							Albeno.Pos.SCO.MessageJSON messageOk = new Albeno.Pos.SCO.MessageJSON();
							messageOk.translatableTextKey = "Button Ok";
							messageOk.translatableTextParams = emptystringJSON;
							messageOk.untranslatableText = string.Empty;
							Albeno.Pos.SCO.ConfirmationOption confirmationOptions = new Albeno.Pos.SCO.ConfirmationOption();
							confirmationOptions.label = messageOk;
							confirmationOptions.option = "Button Ok";
							Albeno.Pos.SCO.ConfirmationOption[] confirmationOptionArray = new Albeno.Pos.SCO.ConfirmationOption[1]
							{
				              confirmationOptions
							};
							Albeno.Pos.SCO.MessageJSON promptMessage = new Albeno.Pos.SCO.MessageJSON();
							// The loyalty text is used as given, without a fallback. An empty
							// value produces a prompt with an empty message.
							promptMessage.translatableTextKey = error_loyalty_ZA_CALLBACK;
							promptMessage.translatableTextParams = emptystringJSON;
							promptMessage.untranslatableText = string.Empty;
							Albeno.Pos.SCO.ConfirmationDescriptor confirmationDescriptor = new Albeno.Pos.SCO.ConfirmationDescriptor();
							confirmationDescriptor.TimeOut = 0;
							confirmationDescriptor.confirmationOptions = confirmationOptionArray;
							confirmationDescriptor.id = "PISLarge";
							confirmationDescriptor.message = promptMessage;
							Albeno.Pos.SCO.AttendantConfirmationRequest confirmationRequest = new Albeno.Pos.SCO.AttendantConfirmationRequest();
							confirmationRequest.confirmationDescriptor = confirmationDescriptor;
							Albeno.Pos.SCO.attendantConfirmationRequestPosEvent confirmationRequestPosEvent = new Albeno.Pos.SCO.attendantConfirmationRequestPosEvent();
							confirmationRequestPosEvent.MsgData = msgData;
							confirmationRequestPosEvent.MsgText = "attendantConfirmationRequest|" + transactionCollectionSCO.BarCodeItemDetails + "|";
							confirmationRequestPosEvent.MsgType = "Message";
							confirmationRequestPosEvent.attendantConfirmationRequest = confirmationRequest;
							string eventText = Newtonsoft.Json.JsonConvert.SerializeObject(confirmationRequestPosEvent);
							eventText = eventText.Length + "\n" + eventText;
							ExecuteSecure((System.Action)(() => this.processJSONPosEventPort(this.nwStream[2], eventText, this.TcpClientListenerPOSEVENTS)));

						}

						// A successful loyalty result still raises the same prompt when
						// error_loyalty_ZA_CALLBACK holds text. The two blocks differ only in this
						// condition.
						if (requestName.ToLower() == "processCustomerCard".ToLower() && error_loyalty_result == "IFC_OK" && error_loyalty_ZA_CALLBACK.Length > 0)
						{
							Albeno.Pos.SCO.MsgData msgData = new Albeno.Pos.SCO.MsgData();
							msgData.MsgButtons = 0;
							msgData.MsgDefButton = 0;
							msgData.MsgDialogType = 0;
							msgData.MsgMode = 0;
							Albeno.Pos.SCO.MessageJSON messageOk = new Albeno.Pos.SCO.MessageJSON();
							messageOk.translatableTextKey = "Button Ok";
							messageOk.translatableTextParams = emptystringJSON;
							messageOk.untranslatableText = string.Empty;
							Albeno.Pos.SCO.ConfirmationOption confirmationOptions = new Albeno.Pos.SCO.ConfirmationOption();
							confirmationOptions.label = messageOk;
							confirmationOptions.option = "Button Ok";
							Albeno.Pos.SCO.ConfirmationOption[] confirmationOptionArray = new Albeno.Pos.SCO.ConfirmationOption[1]
							{
				              confirmationOptions
							};
							Albeno.Pos.SCO.MessageJSON promptMessage = new Albeno.Pos.SCO.MessageJSON();
							promptMessage.translatableTextKey = error_loyalty_ZA_CALLBACK;
							promptMessage.translatableTextParams = emptystringJSON;
							promptMessage.untranslatableText = string.Empty;
							Albeno.Pos.SCO.ConfirmationDescriptor confirmationDescriptor = new Albeno.Pos.SCO.ConfirmationDescriptor();
							confirmationDescriptor.TimeOut = 0;
							confirmationDescriptor.confirmationOptions = confirmationOptionArray;
							confirmationDescriptor.id = "PISLarge";
							confirmationDescriptor.message = promptMessage;
							Albeno.Pos.SCO.AttendantConfirmationRequest confirmationRequest = new Albeno.Pos.SCO.AttendantConfirmationRequest();
							confirmationRequest.confirmationDescriptor = confirmationDescriptor;
							Albeno.Pos.SCO.attendantConfirmationRequestPosEvent confirmationRequestPosEvent = new Albeno.Pos.SCO.attendantConfirmationRequestPosEvent();
							confirmationRequestPosEvent.MsgData = msgData;
							confirmationRequestPosEvent.MsgText = "attendantConfirmationRequest|" + transactionCollectionSCO.BarCodeItemDetails + "|";
							confirmationRequestPosEvent.MsgType = "Message";
							confirmationRequestPosEvent.attendantConfirmationRequest = confirmationRequest;
							string eventText = Newtonsoft.Json.JsonConvert.SerializeObject(confirmationRequestPosEvent);
							eventText = eventText.Length + "\n" + eventText;
							ExecuteSecure((System.Action)(() => this.processJSONPosEventPort(this.nwStream[2], eventText, this.TcpClientListenerPOSEVENTS)));

						}
                        // Voucher errors from finishing the transaction are shown once. The field
                        // is cleared after its text is copied into promptMessage.
                        if (requestName.ToLower() == "transactionFinished".ToLower() && ERROR_FINISHED_TRANSACTION_VAUCHERS.Length > 0)
						{
							Albeno.Pos.SCO.MsgData msgData = new Albeno.Pos.SCO.MsgData();
							msgData.MsgButtons = 0;
							msgData.MsgDefButton = 0;
							msgData.MsgDialogType = 0;
							msgData.MsgMode = 0;
							Albeno.Pos.SCO.MessageJSON messageOk = new Albeno.Pos.SCO.MessageJSON();
							messageOk.translatableTextKey = "Button Ok";
							messageOk.translatableTextParams = emptystringJSON;
							messageOk.untranslatableText = string.Empty;
							Albeno.Pos.SCO.ConfirmationOption confirmationOptions = new Albeno.Pos.SCO.ConfirmationOption();
							confirmationOptions.label = messageOk;
							confirmationOptions.option = "Button Ok";
							Albeno.Pos.SCO.ConfirmationOption[] confirmationOptionArray = new Albeno.Pos.SCO.ConfirmationOption[1]
							{
				              confirmationOptions
							};
							Albeno.Pos.SCO.MessageJSON promptMessage = new Albeno.Pos.SCO.MessageJSON();
							promptMessage.translatableTextKey = ERROR_FINISHED_TRANSACTION_VAUCHERS;
							promptMessage.translatableTextParams = emptystringJSON;
							promptMessage.untranslatableText = string.Empty;
							// The text is already in promptMessage. Clearing the field here stops the
							// prompt from being raised again on a later transactionFinished.
							ERROR_FINISHED_TRANSACTION_VAUCHERS = string.Empty;
							Albeno.Pos.SCO.ConfirmationDescriptor confirmationDescriptor = new Albeno.Pos.SCO.ConfirmationDescriptor();
							confirmationDescriptor.TimeOut = 0;
							confirmationDescriptor.confirmationOptions = confirmationOptionArray;
							confirmationDescriptor.id = "PISLarge";
							confirmationDescriptor.message = promptMessage;
							Albeno.Pos.SCO.AttendantConfirmationRequest confirmationRequest = new Albeno.Pos.SCO.AttendantConfirmationRequest();
							confirmationRequest.confirmationDescriptor = confirmationDescriptor;
							Albeno.Pos.SCO.attendantConfirmationRequestPosEvent confirmationRequestPosEvent = new Albeno.Pos.SCO.attendantConfirmationRequestPosEvent();
							confirmationRequestPosEvent.MsgData = msgData;
							confirmationRequestPosEvent.MsgText = "attendantConfirmationRequest|" + ERROR_FINISHED_TRANSACTION_VAUCHERS + "|";
							confirmationRequestPosEvent.MsgType = "Message";
							confirmationRequestPosEvent.attendantConfirmationRequest = confirmationRequest;
							string eventText = Newtonsoft.Json.JsonConvert.SerializeObject(confirmationRequestPosEvent);
							eventText = eventText.Length + "\n" + eventText;
							ExecuteSecure((System.Action)(() => this.processJSONPosEventPort(this.nwStream[2], eventText, this.TcpClientListenerPOSEVENTS)));

						}
						// IS_ERROR_TRANSACTION_FINISHED_CALLBACK raises a second attendant prompt
						// whose MsgText is a fixed text.
						if (requestName.ToLower() == "transactionFinished".ToLower() && IS_ERROR_TRANSACTION_FINISHED_CALLBACK)
						{
							Albeno.Pos.SCO.MsgData msgData = new Albeno.Pos.SCO.MsgData();
							msgData.MsgButtons = 0;
							msgData.MsgDefButton = 0;
							msgData.MsgDialogType = 0;
							msgData.MsgMode = 0;
							Albeno.Pos.SCO.MessageJSON messageOk = new Albeno.Pos.SCO.MessageJSON();
							messageOk.translatableTextKey = "Button Ok";
							messageOk.translatableTextParams = emptystringJSON;
							messageOk.untranslatableText = string.Empty;
							Albeno.Pos.SCO.ConfirmationOption confirmationOptions = new Albeno.Pos.SCO.ConfirmationOption();
							confirmationOptions.label = messageOk;
							confirmationOptions.option = "Button Ok";
							Albeno.Pos.SCO.ConfirmationOption[] confirmationOptionArray = new Albeno.Pos.SCO.ConfirmationOption[1]
							{
				              confirmationOptions
							};
							Albeno.Pos.SCO.MessageJSON promptMessage = new Albeno.Pos.SCO.MessageJSON();
							// If the voucher block above ran on this same request, it has already
							// cleared the field, so this key is empty.
							promptMessage.translatableTextKey = ERROR_FINISHED_TRANSACTION_VAUCHERS;
							promptMessage.translatableTextParams = emptystringJSON;
							promptMessage.untranslatableText = string.Empty;
							ERROR_FINISHED_TRANSACTION_VAUCHERS = string.Empty;
							Albeno.Pos.SCO.ConfirmationDescriptor confirmationDescriptor = new Albeno.Pos.SCO.ConfirmationDescriptor();
							confirmationDescriptor.TimeOut = 0;
							confirmationDescriptor.confirmationOptions = confirmationOptionArray;
							confirmationDescriptor.id = "PISLarge";
							confirmationDescriptor.message = promptMessage;
							Albeno.Pos.SCO.AttendantConfirmationRequest confirmationRequest = new Albeno.Pos.SCO.AttendantConfirmationRequest();
							confirmationRequest.confirmationDescriptor = confirmationDescriptor;
							Albeno.Pos.SCO.attendantConfirmationRequestPosEvent confirmationRequestPosEvent = new Albeno.Pos.SCO.attendantConfirmationRequestPosEvent();
							confirmationRequestPosEvent.MsgData = msgData;
							confirmationRequestPosEvent.MsgText = "attendantConfirmationRequest|" + "NEUSPEO ZAVRSETAK RACUNA !!!" + "|";
							confirmationRequestPosEvent.MsgType = "Message";
							confirmationRequestPosEvent.attendantConfirmationRequest = confirmationRequest;
							string eventText = Newtonsoft.Json.JsonConvert.SerializeObject(confirmationRequestPosEvent);
							eventText = eventText.Length + "\n" + eventText;
							ExecuteSecure((System.Action)(() => this.processJSONPosEventPort(this.nwStream[2], eventText, this.TcpClientListenerPOSEVENTS)));

						}

					}
					// The reply is written only after every callback event above has been handed
					// to ExecuteSecure. It is written whether or not callbacks are allowed.
					stream.Write(bytesSent, 0, bytesSent.Length);
				}
				else
				{
					// The client is closed before its stream. No reply is sent for this request.
					tcpClient.Close();
					stream.Close();
				}
			}
			catch (Exception ex)
			{
				// BeginInvoke posts the log text to the form's UI thread and does not wait. The
				// request gets no reply, and the connection is left open.
				this.BeginInvoke(new Action<string>(LogMeJSON), (Environment.NewLine + "........................................" + Environment.NewLine + "   JSON SEND>>>:" + Environment.NewLine) + ex.Message + Environment.NewLine + "........................................" + Environment.NewLine);
			}
		}
	}
}
