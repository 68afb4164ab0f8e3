using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Albeno.Ixnenor.Cs300;
using Albeno.Commons.Binary;
using Albeno.Devices.Printers.RawPrinterUtility;
using Albeno.Displays.Ocd.Client;
using Albeno.Fiscal;
using Albeno.Fiscal.Common;
using Albeno.HypercomAsseco;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Discounts;
using Albeno.Pos.Formats;
using Albeno.Pos.SCO;
using Albeno.Pos.UI.Controls;
using Albeno.StartLife;
using Microsoft.Deployment.WindowsInstaller;
using ProfitAppAPIv2;
using Microsoft.Win32;
using System.Net.Sockets;
using PririDex;
using Albeno.Devices;
using Newtonsoft.Json;
using System.Threading;
using MITAVEL;
using System.ServiceProcess;
using System.Security;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Net.Http;
using Digits = Albeno.Pos.Formats.Digits;

namespace Albeno.Pos.UI.Forms
{
    internal partial class Master : Base, IManualBillDiscountPerformer, IDiscountReporter, IDiscountPointItemsExtension, IGetCountDiscountPerformer, IGetBufferDiscountPerformer
    {
        #region NCR processNCR
#if DUPLICATE // processNCR is built from Master.ScoListenerAndLoyaltyCoupons.cs (it hands each message to processNCRCore, Master.NcrScoMessageProcessing.cs)
        public void processNCR(NetworkStream stream, string message, TcpClient tcpClient)
        {
            try
            {
                MITAVEL.NcrXmlMessage ncrS = new MITAVEL.NcrXmlMessage();
                MITAVEL.NcrXmlParser xp = new MITAVEL.NcrXmlParser(message);

                string nsc = String.Empty;

                if (!xp.isMessage(""))
                {
                    Logger.Log.InfoFormat("#<<BYNCR >> ({0})", "received = " + xp.GetXML());
                }

                if (xp.isMessage("Initialize"))
                {
                    ncrS = MITAVEL.NcrMessages.InitializationCompleteB2("1.0", "LN101", 30000);
                    NscScoReseter();
                }

                if (xp.isMessage("RequestPosState"))
                {
                    ncrS = MITAVEL.NcrMessages.PosStateB2("inactive");
                }

                if (xp.isMessage("ValidateUserId"))
                {
                    ncrS = MITAVEL.NcrMessages.ValidateUserIdB2(xp);
                }

                if (xp.isMessage("AdditionalIdentification"))
                {
                    string additionalIdentification = xp.GetFieldData("Data", string.Empty);
                    if (ncrScoItemCollection != null)
                    {
                        ncrScoItemCollection.SetBuyerId(additionalIdentification);
                    }
                }

                if (xp.isMessage("SignOn"))
                {
                    // signon
                    string loggingResult = LogonSCO(PASSWORD_SCO.Length > 0 ? PASSWORD_SCO : xp.GetFieldData("Password", "10"));    // SCO
                    ncrS = MITAVEL.NcrMessages.SignOnOffB2("SignOn", "LN101", loggingResult);
                }

                if (xp.isMessage("SignOff"))
                {
                    // signOff
                    string resultLogOff = LogOff_SCO();
                    ncrS = MITAVEL.NcrMessages.SignOnOffB2("SignOff", "LN101", resultLogOff);
                }

                if (xp.isMessage("ShuttingDown"))
                {
                    // zatvaranje aplikacije
                    ncrS = MITAVEL.NcrMessages.ShutdownCompleteB2();
                }

                if (xp.isMessage("ShutdownRequested"))
                {
                    // traženje dozvole gašenja aplikacije
                    ncrS = MITAVEL.NcrMessages.ShutDownRequestedB2("0");
                }

                if (xp.isMessage("LoyaltyCard"))
                {
                    // Loyalty barkod

                    string scoStringLoyalty = xp.GetFieldData("AccountNumber", "");

                    IScanInputOnPromptSpecial promptLoyaltyLocal = new Albeno.Pos.UI.Paths.ScoPromptOnTextFactory().Create(scoStringLoyalty, host);
                    if (promptLoyaltyLocal.DoPromptLoyaltyRegister() == PromptSpecialRegistration.Yes)
                    {
                        scoStringLoyalty = promptLoyaltyLocal.Buffer;
                    }
                    string loyaltySCO_Response = loyaltySCO(promptLoyaltyLocal);
                    ModifierSCO();
                    ncrS = MITAVEL.NcrMessages.LoyaltyCardB2(scoStringLoyalty, loyaltySCO_Response);

                    bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "LoyaltyCard");
                    if (stream.CanWrite)
                    {
                        stream.Write(bytesSent, 0, bytesSent.Length);
                    }

                    int leftToPayLP = 0;
                    bytesSent = TotalsNcrSco(out leftToPayLP, 0).ByteAllMessage;

                    if (stream.CanWrite)
                    {
                        stream.Write(bytesSent, 0, bytesSent.Length);
                    }

                }

                if (xp.isMessage("Item"))
                {
                    // skeniranje barkoda

                    bool checkIt = false;
                    ItemDetails = new Albeno.Pos.SCO.ItemDetails();
                    getItemsDetailsResponceData = new Albeno.Pos.SCO.getItemsDetailsResponceData();
                    recordgetItemDetails = null;
                    receiptItemgetItemDetails = null;
                    errorCoverSCO = string.Empty;

                    string scoString = xp.GetFieldData("UPC", "");
                    int scoInt = 0;
                    try
                    {
                        string quantitySCO = xp.GetFieldData("Quantity", "");
                        scoInt = Albeno.Pos.SCO.Converter.Convert2Int(quantitySCO);

                        if (scoInt == 1)
                        {
                            scoInt = 0;
                        }
                    }
                    catch
                    {
                        // nema se sta raditi
                        scoInt = 0;
                    }

                    string error = string.Empty;

                    if (scoString.StartsWith("6") && scoString.Length == 28)
                    {
                        error = "VAUCER je moguce skenirati kada udjete u placanje.";
                        ncrS = MITAVEL.NcrMessages.ItemExceptionB2(scoString, ncrScoItemCollection == null ? "1" : (ncrScoItemCollection.Count + 1).ToString(), error, "1");
                        bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "ItemException");
                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }
                        return;
                    }

                    if ((scoString.StartsWith("9") && scoString.Length == 28) || ((scoString.StartsWith("32") && scoString.Length == 28) || (scoString.Length == 13 && scoString.StartsWith("29"))))
                    {
                        transactionCollectionSCO = new Albeno.Pos.SCO.TransactionCollectionSCO();
                        checkIt = true;

                        error = KUPONI(scoString);
                    }

                    if (ncrScoItemCollection != null && ncrScoItemCollection.Count == 0 && ncrScoItemCollection.TRANSACTIONID == string.Empty)
                    {
                        string buyerId = ncrScoItemCollection.BuyerId; // if exists

                        ncrScoItemCollection.Clear();
                        ncrScoItemCollection.SetTransactionId(host.User.Point.Receipt.ToString());

                        if (!string.IsNullOrEmpty(buyerId))
                        {
                            ncrScoItemCollection.SetBuyerId(buyerId);
                        }

                        ncrS = MITAVEL.NcrMessages.StartTransactionB2("normal", ncrScoItemCollection.TRANSACTIONID);
                        bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "StartTransaction");
                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }
                    }

                    if (checkIt)
                    {
                        // kupon rabat
                        if (ncrScoItemCollection != null && ncrScoItemCollection.Count == 0)
                        {
                             error = "Skeniranje kupona izvrsite nakon skeniranja artikala, pre naplate";
                             try
                             {
                                 if (scoString.Length>0)
                              Albeno.Pos.SCO.NCR_SCO.RemoveBarCodeCoupon(receiptModifiersManager, receiptsMaster.Receipt.BarcodeCoupons, scoString);
                            }catch
                             {

                            }
                        }

                        if (error.Length>0)
                        {
                            ncrS = MITAVEL.NcrMessages.ItemExceptionB2(scoString, (ncrScoItemCollection.Count + 1).ToString(), getCleanStringNonDiacritics(error), "1");
                            bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "ItemException");
                            if (stream.CanWrite)
                            {
                                stream.Write(bytesSent, 0, bytesSent.Length);
                            }
                            return;
                        }

                        ncrScoItemCollection.SetBarcodeCoupon(scoString);
                        ncrScoItemCollection.Add(new Albeno.Pos.SCO.NcrScoItem(scoString, 0, 1, ncrScoItemCollection.Count + 1));

                        ncrS = Albeno.Pos.SCO.NcrMessagesOnClient.CouponB2(scoString, ncrScoItemCollection == null ? "1" : ncrScoItemCollection.Count.ToString(), "0", "Skenirali ste kupon\n" + scoString);
                        bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "Coupon");
                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }

                        int LeftToPayCoupon = 0;
                        bytesSent = TotalsNcrSco(out LeftToPayCoupon, 0).ByteAllMessage;

                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }

                        return;
                    }

                    IScanInputOnPromptSpecial prompt = new Albeno.Pos.UI.Paths.ScoPromptOnTextFactory().Create(scoString, host);
                    if (prompt.DoPromptLoyaltyRegister() == PromptSpecialRegistration.Yes)
                    {
                        scoString = prompt.Buffer;
                    }

                    returnValue = AddItemSCO(scoString, scoInt, out ItemDetails, out getItemsDetailsResponceData, out recordgetItemDetails, out receiptItemgetItemDetails);

                    if (returnValue.Length > 0)
                    {
                        // check for velsaren
                        if (error.Length == 0)
                        {
                            if (ItemDetails == null || ItemDetails.itemId == null)
                            {
                                // loyalty check

                                Errors err = RegexRegisterLoyaltyCheckSco.Validate(host, scoString);
                                if (err == null)
                                {
                                    string loyaltyValue = loyaltySCO(prompt);
                                    ModifierSCO();

                                    if (loyaltyValue.Length == 0 || loyaltyValue.StartsWith("*")) // loyaltyValue may start with *
                                    {
                                        loyaltyValue = string.Empty;

                                        ncrScoItemCollection.SetSuperCard(scoString);
                                    }

                                    if (ncrScoItemCollection.SUPER_CARD.Length > 0)
                                    {
                                        loyaltySCO(prompt);
                                        ModifierSCO();
                                    }
                                    if (loyaltyValue.Length == 0 || loyaltyValue.StartsWith("*"))
                                    {
                                        decimal redemption = Albeno.Pos.SCO.NCR_SCO.RedemptionPoints(loyaltyCardValidator);

                                        ncrS = Albeno.Pos.SCO.NCR_SCO.LoyaltyCardB2(scoString, loyaltyValue, redemption == 0);
                                        bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "LoyaltyCard");
                                        if (stream.CanWrite)
                                        {
                                            stream.Write(bytesSent, 0, bytesSent.Length);
                                        }
                                        int LeftToPayLy = 0;
                                        bytesSent = TotalsNcrSco(out LeftToPayLy, 0).ByteAllMessage;

                                        if (stream.CanWrite)
                                        {
                                            stream.Write(bytesSent, 0, bytesSent.Length);
                                        }

                                        return;
                                    }else if (!loyaltyValue.StartsWith("#"))
                                    {
                                        returnValue = getCleanStringNonDiacritics(loyaltyValue);
                                    }
                                }
                            }
                        }

                        ncrS = MITAVEL.NcrMessages.ItemExceptionB2(scoString, (ncrScoItemCollection.Count + 1).ToString(), returnValue, "1");
                        bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "ItemException");

                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }

                    }
                    else
                    {
                        int itemPriceInt = ItemDetails.itemPrice;
                        int referencePricePerUnit = Albeno.Pos.SCO.Converter.Convert2Int(ItemDetails.referencePricePerUnit); // valid for weight items    

                        int remainderItemSCO = (int)(receiptItemgetItemDetails.Count * 1000);

                        errorCoverSCO = OnCoverCheckSCO(recordgetItemDetails, receiptItemgetItemDetails.Count);
                        if (errorCoverSCO.Length > 0)
                        {
                            errorCoverSCO = getCleanStringNonDiacritics(errorCoverSCO);
                            ncrS = MITAVEL.NcrMessages.ItemExceptionB2(scoString, ncrScoItemCollection.Count.ToString(), errorCoverSCO, "0");
                            bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "ItemException");
                            if (stream.CanWrite)
                            {
                                stream.Write(bytesSent, 0, bytesSent.Length);
                            }
                            return;
                        }

                        InsertItemSCO(receiptItemgetItemDetails.Count, recordgetItemDetails, receiptItemgetItemDetails, -1);
                        ModifierSCO();

                        ncrScoItemCollection.Add(new Albeno.Pos.SCO.NcrScoItem(scoString, itemPriceInt, receiptItemgetItemDetails.Count, ncrScoItemCollection.Count + 1));

                        decimal returnX = itemPriceInt;

                        string safeString6 = MITAVEL.NcrMessages.ConvertUnicodeCharsOver(20, ItemDetails.itemDescription);
                        bytesSent = new Albeno.Pos.SCO.MessageBuilderNCR().ItemSoldQuantity(safeString6, scoString, referencePricePerUnit.ToString(), ncrScoItemCollection.Count.ToString(), recordgetItemDetails.Item18Plus, recordgetItemDetails.ItemAntiTheftTagSCO, returnX.ToString(), remainderItemSCO == 1000 ? "" : remainderItemSCO.ToString(), recordgetItemDetails.ItemWeightNoCheckSCO);

                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }

                        int leftToPayItem = 0;
                        bytesSent = TotalsNcrSco(out leftToPayItem, 0).ByteAllMessage;

                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }
                    }

                    return;
                }



                if (xp.isMessage("ChangeItemQuantity"))
                {
                    // promena kolicine stavke

                    string upc = xp.GetFieldData("UPC", ""); // string ASCII 1-28
                    string itemnumber = xp.GetFieldData("ItemNumber", ""); // string ASCII 1-5
                    string quantity = xp.GetFieldData("Quantity", ""); // string ASCII 5
                    //  sada kolicina ide kao ceo broj sa ImpliedDecimal zero, koji se ne ispisuje.

                    string errorChange = string.Empty;

                    decimal priceChange = 0M;
                    decimal qunatityChange = 0M;
                    int intQuantity = 0;

                    try
                    {
                        intQuantity = int.Parse(quantity);
                        qunatityChange = intQuantity;
                    }
                    catch
                    {
                        intQuantity = 0;
                        qunatityChange = 0;
                    }

                    if (qunatityChange <= 0)
                    {
                        errorChange = "Kolicina nije dozvoljena (nema vrednost).";
                    }

                    if (errorChange.Length == 0)
                    {
                        bool isChanged = false;

                        foreach (ReceiptItem ri in receiptsMaster.Receipt.Items)
                        {
                            if (ri.Accumulate)
                            {
                                if (ri.DateUser.Year < 2000 && ri.Record.Barcode == upc && ri.Pair == -1)
                                {
                                    ri.Count = qunatityChange;
                                    ri.Record.Count = qunatityChange;
                                    priceChange = ri.Record.Price;

                                    this.Refresh();
                                    isChanged = true;

                                    break;
                                }
                            }
                        }

                        if (!isChanged)
                        {
                            errorChange = "kolicina nije izmenjena, artikal nije pronadjen u listi.";
                        }
                    }

                    int priceInt = (int)(priceChange * 100);
                    int totalInt = (int)(priceChange * qunatityChange * 100);

                    ncrS = MITAVEL.NcrMessages.ItemQuantityChangedB2(upc, itemnumber, intQuantity.ToString(), priceInt.ToString(), totalInt.ToString(), errorChange);
                    bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "ChangeItemQuantity");

                    if (stream.CanWrite)
                    {
                        stream.Write(bytesSent, 0, bytesSent.Length);
                    }

                    int leftToPayQuantityChange = 0;
                    bytesSent = TotalsNcrSco(out leftToPayQuantityChange, 0).ByteAllMessage;

                    if (stream.CanWrite)
                    {
                        stream.Write(bytesSent, 0, bytesSent.Length);
                    }
                    return;
                }

                if (xp.isMessage("EnterTenderMode") || xp.isMessage("ExitTenderMode"))
                {
                    AddLoyaltyCardValidatorCoupons();
                    Albeno.Pos.SCO.OnTotalsNcrScoResult totalsNcrScoOnResult = TotalsNcrSco(out var leftToPayMode, 0);
                    bytesSent = totalsNcrScoOnResult.ByteAllMessage;

                    if (stream.CanWrite)
                    {
                        stream.Write(bytesSent, 0, bytesSent.Length);
                    }

                    if (xp.isMessage("EnterTenderMode") && totalsNcrScoOnResult.NcrScoErrorType == OnTotalsNcrScoError.ScoBenefitPayment)
                    {
                        ncrS = Albeno.Pos.SCO.NCR_SCO.TransactionExceptionSuperCardPaymentExceptionB2(getCleanStringNonDiacritics(totalsNcrScoOnResult.Error));
                        bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "TransactionException");
                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }
                        totalsNcrScoOnResult = TotalsNcrSco(out leftToPayMode, 0);
                        bytesSent = totalsNcrScoOnResult.ByteAllMessage;

                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }
                        return;
                    }

                    if (xp.isMessage("EnterTenderMode"))
                    {
                        string errorCoupons = UnUsedBarCodeCouponsNCR();
                        if (errorCoupons.Length > 0)
                        {
                            errorCoupons += "#UKONITE KUPONE PRE PLACANJA...\n";
                        }

                        string stringCover = CoverSCO();
                        string all = errorCoupons + stringCover;

                        if (all.Length > 0)
                        {
                            ncrS = MITAVEL.NcrMessages.TransactionExceptionB2(getCleanStringNonDiacritics(all), "1");
                            bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "TransactionException");

                            if (stream.CanWrite)
                            {
                                stream.Write(bytesSent, 0, bytesSent.Length);
                            }
                        }
                        OnLogger.OnDebugLog("EnterTenderMode on SCO. Entering RedeemOfferCheck");
                        RedeemOfferCheck();
                        totalsNcrScoOnResult = TotalsNcrSco(out leftToPayMode, 0);
                        bytesSent = totalsNcrScoOnResult.ByteAllMessage;

                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }
                        OnLogger.OnDebugLog("EnterTenderMode on SCO. Leaving RedeemOfferCheck");
                    }
                    else if (xp.isMessage("ExitTenderMode"))
                    {
                        OnLogger.OnDebugLog($"ExitTenderMode on SCO. Calling ILoyaltySuperCardRedeemOffer.Deactivate = {ILoyaltySuperCardRedeemOffer != null}");
                        if (ILoyaltySuperCardRedeemOffer != null)
                        {
                            ILoyaltySuperCardRedeemOffer.Deactivate(true);
                        }
                        OnLogger.OnDebugLog("ExitTenderMode on SCO. Entering RedeemOfferCheck");
                    }
                    return;
                }

                if (xp.isMessage("VoidTransaction") || (xp.isMessage("Device") && xp.GetFieldData("Key", "") == "Void"))
                {
                    // storniranje transakcije
                    string id = xp.GetFieldData("Id", ""); // id transakcije

                    if (id == string.Empty && ncrScoItemCollection != null)
                    {
                        id = ncrScoItemCollection.TRANSACTIONID;    // id transakcije
                    }

                    string error = string.Empty;
                    try
                    {
                        if (id != string.Empty)
                        {
                            VoidBillSCO_AAA();
                            CashPaySCO_AAA("");
                        }
                        else
                        {
                            error = "Nepoznat id transakcije/storniranje nije moguce";
                        }
                    }

                    catch (Exception ex)
                    {
                        error = ex.Message;
                    }

                    ncrS = MITAVEL.NcrMessages.VoidTransactionB2(id, getCleanStringNonDiacritics(error));
                    bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "VoidTransaction");

                    if (stream.CanWrite)
                    {
                        stream.Write(bytesSent, 0, bytesSent.Length);
                    }

                    if (error.Length == 0)
                    {
                        bytesSent = EndTransactionNcrSco(id);

                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }
                    }

                    return;

                }

                if (xp.isMessage("VoidItem"))
                {
                    string error = string.Empty;

                    string voidUPC = xp.GetFieldData("UPC", string.Empty); // UPC/PLU 1-28 ascii
                    string voidItemNumber = xp.GetFieldData("ItemNumber", string.Empty); // redni broj artikla 1-4 ascii

                    if (voidUPC == string.Empty)
                    {
                        error += "nepoznat barkod";
                    }

                    if (voidItemNumber == string.Empty || Albeno.Pos.SCO.Converter.Convert2Int(voidItemNumber) == 0)
                    {
                        error += ", nepoznat redni broj stavke";
                    }

                    if ((voidUPC.StartsWith("9") && voidUPC.Length == 28) || ((voidUPC.StartsWith("32") && voidUPC.Length == 28) || (voidUPC.Length == 13 && voidUPC.StartsWith("29"))))
                    {
                        Albeno.Pos.SCO.NCR_SCO.RemoveBarCodeCoupon(receiptModifiersManager, receiptsMaster.Receipt.BarcodeCoupons, voidUPC);
                        error = string.Empty;
                        ncrScoItemCollection.Void(Albeno.Pos.SCO.Converter.Convert2Int(voidItemNumber));
                        OnDeactivateCoupon(voidUPC, ReceiptItemStatusType.Coupon);
                    }
                    else if (error.Length == 0)
                    {
                        // mozda je decimalna vrednost
                        decimal amount = ncrScoItemCollection.GetCount(Albeno.Pos.SCO.Converter.Convert2Int(voidItemNumber));

                        error = VoidItemSCO(voidUPC, amount.ToString());
                        if (error.Length == 0)
                        {
                            ncrScoItemCollection.Void(Albeno.Pos.SCO.Converter.Convert2Int(voidItemNumber));
                        }
                    }

                    ncrS = MITAVEL.NcrMessages.ItemVoidedB2(voidUPC, voidItemNumber, error);
                    bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "ItemVoided");
                    if (stream.CanWrite)
                    {
                        stream.Write(bytesSent, 0, bytesSent.Length);
                    }

                    int leftToPayVoid = 0;
                    bytesSent = TotalsNcrSco(out leftToPayVoid, 0).ByteAllMessage;

                    if (stream.CanWrite)
                    {
                        stream.Write(bytesSent, 0, bytesSent.Length);
                    }
                    return;
                }

                if (xp.isMessage("TenderExceptionReply") && xp.FieldEqual("TenderType", "IDEAPoints"))
                {
                    bool validatePoints = false;
                    int limitPoints = 0;

                    if (loyaltyCardValidator != null && loyaltyCardValidator.LoyaltyCardInfoResponse != null)
                    {
                        validatePoints = true;
                        limitPoints = (int)(loyaltyCardValidator.LoyaltyCardInfoResponse.MaximumRedemptionAllowed * 100M);
                    }

                    if (validatePoints && limitPoints > 0 && xp.FieldEqual("Confirmation", "1"))
                    {
                        // SA POSa

                        loyaltyCardValidator.LoyaltyCardInfoResponse.ScoRedemptionAllowed = true;
                        ModifierSCO();

                        int bonusValueInt = (int)(loyaltyCardValidator.LoyaltyCardInfoResponse.BonusRedemptionValue * 100M);

                        ncrS = MITAVEL.NcrMessages.TenderAcceptedB2("IDEAPoints", limitPoints.ToString(), "Iskorisceno bodova: " +  loyaltyCardValidator.LoyaltyCardInfoResponse.MaximumRedemptionAllowed.ToString("N2", Digits.Neutral));
                        nsc = ncrS.GetXML();
                        bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(nsc, "Tender");

                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }

                        int leftToPaySuperCardIdea = 0;
                        Albeno.Pos.SCO.OnTotalsNcrScoResult pp = TotalsNcrSco(out leftToPaySuperCardIdea, bonusValueInt);
                        bytesSent = pp.ByteAllMessage;

                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }

                        if (pp.NcrScoErrorType == OnTotalsNcrScoError.ScoBenefitPayment)
                        {
                            DeactivateLoyalty();

                            Thread.Sleep(500);

                            ncrS = Albeno.Pos.SCO.NCR_SCO.TransactionExceptionSuperCardPaymentExceptionB2(getCleanStringNonDiacritics(pp.Error));
                            bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "TransactionException");
                            if (stream.CanWrite)
                            {
                                stream.Write(bytesSent, 0, bytesSent.Length);
                            }

                            Thread.Sleep(500);
                            pp = TotalsNcrSco(out leftToPaySuperCardIdea, 0);
                            bytesSent = pp.ByteAllMessage;

                            if (stream.CanWrite)
                            {
                                stream.Write(bytesSent, 0, bytesSent.Length);
                            }

                            return;
                        }
                    }
                    else
                    {
                        // NIJE SA POSa
                        ncrS = Albeno.Pos.SCO.NCR_SCO.TenderExceptionIdeaPointsCancelB2("IDEAPoints");
                        bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "IDEAPoints");

                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }
                    }
                    return;
                }

                if (xp.isMessage("Tender") || xp.isMessage("TenderExceptionReply"))
                {
                    // placanja
                    string result6 = string.Empty;

                    string sample = string.Empty;
                    int forcedValueToPayItems = 0;
                    int forcedValueToPayItemsLoyalty = 0;

                    string otherSampleError = string.Empty;
                    Albeno.Pos.SCO.PaymentsSCO payments = Albeno.Pos.SCO.PaymentsSCO.Cash;
                    string otherSample = xp.GetFieldData("Amount", "0"); // amount
                    MITAVEL.TenderExceptionData tenderExceptionData = new MITAVEL.TenderExceptionData(
                        Albeno.Pos.SCO.NCR_SCO.PaymentTypeScoConverter(payments),
                        otherSample, forcedValueToPayItems, forcedValueToPayItemsLoyalty, "vrsta placanja nije podrzana konfiguracijom", otherSampleError);

                    try
                    {
                        if (xp.isMessage("TenderExceptionReply"))
                        {
                            tenderExceptionData = null;
                            otherSampleError = "Credit";
                            payments = Albeno.Pos.SCO.PaymentsSCO.Card;

                            string VoucherErrorSCO = GetItemsSCO(new decimal(0), string.Empty, out itemEntryAddItems, out amountAddItems, out textEntryAddItems);

                            if (VoucherErrorSCO.Length > 0 && VoucherErrorSCO.EndsWith("#MSG207#"))
                            {
                                if (VoucherErrorSCO.EndsWith("#MSG207#")) // velsaren greska uz ideu na placanje
                                {
                                    DeactivateLoyalty();
                                }

                                ncrS = Albeno.Pos.SCO.NCR_SCO.TransactionExceptionSuperCardPaymentExceptionB2(getCleanStringNonDiacritics(VoucherErrorSCO));
                                bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "TransactionException");
                                if (stream.CanWrite)
                                {
                                    stream.Write(bytesSent, 0, bytesSent.Length);
                                }
                                int leftToPaySuperCard1 = 0;
                                bytesSent = TotalsNcrSco(out leftToPaySuperCard1, 0).ByteAllMessage;

                                if (stream.CanWrite)
                                {
                                    stream.Write(bytesSent, 0, bytesSent.Length);
                                }
                                return;
                            }

                            int MissingPayingValue = (int)(amountAddItems * 100M);
                            if (ncrScoItemCollection != null && ncrScoItemCollection.Count != 0)
                            {
                                MissingPayingValue -= ncrScoItemCollection.TotalTenderPayed();
                            }

                            List<Albeno.Pos.SCO.PaymentTypeSCO> payTypesArray = new List<Albeno.Pos.SCO.PaymentTypeSCO>();
                            payTypesArray.Add(new Albeno.Pos.SCO.PaymentTypeSCO(Albeno.Pos.SCO.PaymentsSCO.Card, Albeno.Pos.SCO.Converter.Convert2Int(MissingPayingValue), string.Empty));
                            bool cancelReply = xp.GetFieldData("Cancel", "0") == "1";
                            Paids paymentsSCO = cancelReply ? null : PaymentCardSCO(payTypesArray, true);

                            string paymentCardResult = cancelReply ? string.Empty : paymentsSCO.ERROR_SCO;
                            otherSample = MissingPayingValue.ToString();
                            if (!cancelReply && (paymentCardResult.Length == 0 || paymentCardResult.StartsWith("*")))
                            {
                                // uspesno paid

                                if (ncrScoItemCollection != null)
                                {
                                    ncrScoItemCollection.SetPaidsCardToTransaction(paymentsSCO);
                                }

                                ncrS = MITAVEL.NcrMessages.TenderAcceptedB2("AssistTender", otherSample, "Placanje karticom - rucno");
                                result6 = ncrS.GetXML();
                            }else
                            {
                                tenderExceptionData = new MITAVEL.TenderExceptionData(Albeno.Pos.SCO.NCR_SCO.PaymentTypeScoConverter(payments),
                                otherSample, forcedValueToPayItems, forcedValueToPayItemsLoyalty, paymentCardResult, otherSampleError);

                            }
                        }
                        else
                        {
                            if (xp.FieldEqual("TenderType", "Cash"))
                            {
                                // placanje u kesu
                                tenderExceptionData = null;

                                otherSampleError = "Cash";
                                payments = Albeno.Pos.SCO.PaymentsSCO.Cash;

                                ncrS = MITAVEL.NcrMessages.TenderAcceptedB2("Cash", otherSample, "Gotovina");
                                result6 = ncrS.GetXML();
                            }

                            if (xp.FieldEqual("TenderType", "Credit"))
                            {
                                // placanje karticom
                                tenderExceptionData = null;

                                otherSampleError = "Credit";
                                payments = Albeno.Pos.SCO.PaymentsSCO.Card;

                                List<Albeno.Pos.SCO.PaymentTypeSCO> payTypesArray = new List<Albeno.Pos.SCO.PaymentTypeSCO>();
                                payTypesArray.Add(new Albeno.Pos.SCO.PaymentTypeSCO(Albeno.Pos.SCO.PaymentsSCO.Card, Albeno.Pos.SCO.Converter.Convert2Int(otherSample), string.Empty));
                                Paids paymentsSCO = PaymentCardSCO(payTypesArray, false);

                                string paymentCardResult = paymentsSCO.ERROR_SCO;

                                if (paymentCardResult.Length == 0 || paymentCardResult.StartsWith("*"))
                                {
                                    // uspesno paid

                                    if (ncrScoItemCollection != null)
                                    {
                                        ncrScoItemCollection.SetPaidsCardToTransaction(paymentsSCO);
                                    }

                                    ncrS = MITAVEL.NcrMessages.TenderAcceptedB2("Credit", otherSample, "Placanje karticom");
                                    result6 = ncrS.GetXML();
                                }
                                else
                                {
                                    tenderExceptionData = new MITAVEL.TenderExceptionData(Albeno.Pos.SCO.NCR_SCO.PaymentTypeScoConverter(payments),
                                    otherSample, forcedValueToPayItems, forcedValueToPayItemsLoyalty, paymentCardResult, otherSampleError);
                                }
                            }

                            if (xp.FieldEqual("TenderType", "AssistTender"))
                            {
                                // placanje karticom
                                tenderExceptionData = null;

                                otherSampleError = "Credit";
                                payments = Albeno.Pos.SCO.PaymentsSCO.Card;

                                List<Albeno.Pos.SCO.PaymentTypeSCO> payTypesArray = new List<Albeno.Pos.SCO.PaymentTypeSCO>();
                                payTypesArray.Add(new Albeno.Pos.SCO.PaymentTypeSCO(Albeno.Pos.SCO.PaymentsSCO.Card, Albeno.Pos.SCO.Converter.Convert2Int(otherSample), string.Empty));
                                Paids paymentsSCO = PaymentCardSCO(payTypesArray, true);

                                string paymentCardResult = paymentsSCO.ERROR_SCO;

                                if (paymentCardResult.Length == 0 || paymentCardResult.StartsWith("*"))
                                {
                                    // uspesno paid

                                    if (ncrScoItemCollection != null)
                                    {
                                        ncrScoItemCollection.SetPaidsCardToTransaction(paymentsSCO);
                                    }

                                    ncrS = MITAVEL.NcrMessages.TenderAcceptedB2("AssistTender", otherSample, "Placanje karticom - rucno"); 
                                    result6 = ncrS.GetXML();
                                }
                                else
                                {
                                    tenderExceptionData = new MITAVEL.TenderExceptionData(Albeno.Pos.SCO.NCR_SCO.PaymentTypeScoConverter(payments),
                                    otherSample, forcedValueToPayItems, forcedValueToPayItemsLoyalty, paymentCardResult, otherSampleError);
                                }
                            }

                            if (xp.FieldEqual("TenderType", "IDEAPoints"))
                            {
                                // placanje poen
                                decimal limitedPoints = 0M;
                                if (loyaltyCardValidator != null && loyaltyCardValidator.LoyaltyCardInfoResponse != null)
                                {
                                    limitedPoints = loyaltyCardValidator.LoyaltyCardInfoResponse.MaximumRedemptionAllowed;
                                }

                                if (limitedPoints == 0)
                                {
                                    ncrS = Albeno.Pos.SCO.NCR_SCO.TenderExceptionIdeaPointsAbortB2("IDEAPoints", getCleanStringNonDiacritics("Placanje bodovima nije dozvoljeno"));
                                }
                                else
                                {
                                    ncrS = Albeno.Pos.SCO.NCR_SCO.TenderExceptionIdeaPointsDialogB2("IDEAPoints", string.Format("{0} {1}", limitedPoints.ToString("N2",Digits.Neutral), host.User.Point.Sector.Unit.CurrencyDisplayShortName));
                                }

                                bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "IDEAPoints");

                                if (stream.CanWrite)
                                {
                                    stream.Write(bytesSent, 0, bytesSent.Length);
                                }
                                return;

                            }

                            if (xp.FieldEqual("TenderType", "IDEAManualTender"))
                            {
                                ncrS = Albeno.Pos.SCO.NCR_SCO.TenderExceptionManualTenderB2();
                                bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "IDEAManualTender");

                                if (stream.CanWrite)
                                {
                                    stream.Write(bytesSent, 0, bytesSent.Length);
                                }
                                return;
                            }

                            if (xp.FieldEqual("TenderType", "Voucher"))
                            {
                                payments = Albeno.Pos.SCO.PaymentsSCO.Cheque;

                                sample = xp.GetFieldData("UPC", string.Empty); // barkod - 1-28 ascii
                                otherSampleError = "Cash";  // placanje po gotovini
                                tenderExceptionData = null;
                                string result5 = "Skenirani kupon nije odgovarajuce strukture.";
                                int vauacherCertainValue5 = 0;

                                if (sample.StartsWith("6") && sample.Length == 28)
                                {
                                    decimal paymentToComleteTransacionSCO = amountAddItems * 100M;
                                    int paidInSCO = ncrScoItemCollection.TotalTenderPayed();
                                    int prefixInt = MITAVEL.NcrMessages.ChangeRounder((int)paymentToComleteTransacionSCO, paidInSCO);
                                    try
                                    {
                                        vauacherCertainValue5 = int.Parse(sample.Substring(9, 4)) * 100;
                                    }
                                    catch
                                    {
                                        vauacherCertainValue5 = 0;
                                    }
                                    
                                    otherSample = vauacherCertainValue5.ToString();

                                    if (vauacherCertainValue5 <= 0)
                                    {
                                        tenderExceptionData = new MITAVEL.TenderExceptionData(
                                                Albeno.Pos.SCO.NCR_SCO.PaymentTypeScoConverter(payments),
                                                otherSample, forcedValueToPayItems, forcedValueToPayItemsLoyalty, "Iznos sa vaucera nije validan", otherSampleError);
                                    }

                                    if (tenderExceptionData == null)
                                    {
                                        bool doItVoucherFlag = false;
                                        if (ncrScoItemCollection != null)
                                        {
                                            foreach (Albeno.Pos.SCO.PaymentTypeSCO tt in ncrScoItemCollection.Payments)
                                            {
                                                if (tt.Name == Albeno.Pos.SCO.PaymentsSCO.Cheque && tt.Voucher == sample)
                                                {
                                                    doItVoucherFlag = true;
                                                    break;
                                                }
                                            }

                                        }

                                        List<Albeno.Pos.SCO.PaymentTypeSCO> payTypesArray = new List<Albeno.Pos.SCO.PaymentTypeSCO>();
                                        payTypesArray.Add(new Albeno.Pos.SCO.PaymentTypeSCO(Albeno.Pos.SCO.PaymentsSCO.Cheque, vauacherCertainValue5, sample));
                                        if (!doItVoucherFlag)
                                        {
                                            if (vauacherCertainValue5 > prefixInt)
                                            {
                                                result5 = "Iznos vaucera premasuje preostali iznos za placanje";
                                            }
                                            else
                                            {
                                                result5 = VAUCER(payTypesArray, sample);
                                            }
                                        }
                                        else
                                        {
                                            result5 = "Kupon vaucer vec skeniran! (" + sample + ")";
                                        }

                                        if (result5.Length == 0)
                                        {
                                            // operation is ok

                                            ncrS = MITAVEL.NcrMessages.TenderAcceptedB2("Voucher", otherSample, "Placanje vaucerom (" + sample + ")");

                                            result6 = ncrS.GetXML();
                                        }
                                    }
                                }

                                if (result5.Length > 0)
                                {
                                    tenderExceptionData = new MITAVEL.TenderExceptionData(
                                                    Albeno.Pos.SCO.NCR_SCO.PaymentTypeScoConverter(payments),
                                                    otherSample, forcedValueToPayItems, forcedValueToPayItemsLoyalty, result5, otherSampleError);

                                }
                            }
                        }
                    }
                    catch
                    {
                        tenderExceptionData = new MITAVEL.TenderExceptionData(
                                Albeno.Pos.SCO.NCR_SCO.PaymentTypeScoConverter(payments),
                                otherSample, forcedValueToPayItems, forcedValueToPayItemsLoyalty, "greska placanja", otherSampleError);
                    }

                    if (tenderExceptionData != null)
                    {
                        ncrS = MITAVEL.NcrMessages.TenderExceptionB2(tenderExceptionData);
                        bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "TenderException");

                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }

                        return;
                    }
                    else // if na OK placanje kesom ili manuelnom karticom
                    {
                        if (ncrScoItemCollection != null)
                        {
                            ncrScoItemCollection.AddPayments(new Albeno.Pos.SCO.PaymentTypeSCO(payments, Albeno.Pos.SCO.Converter.Convert2Int(otherSample), sample));
                        }

                        byte[] staticBytesSent = TotalsNcrSco(out int leftToPayStatic, 0).ByteAllMessage;

                        if (leftToPayStatic <= 0)
                        {
                            string all2ErrorsPaymentCombine = string.Empty;
                            try
                            {
                                all2ErrorsPaymentCombine = PaymentCombineSCONew(ncrScoItemCollection.RemoveEmptyPayments(), ncrScoItemCollection != null && ncrScoItemCollection.PAIDS_CARD != null ? ncrScoItemCollection.PAIDS_CARD : null);
                                OnLogger.OnDebugLog($"#DEBUG# ENDTRANSACTION on leftToPay <= 0...leftToPay = {leftToPayStatic}, error = {all2ErrorsPaymentCombine}");
                            }
                            catch (Exception ex)
                            {
                                all2ErrorsPaymentCombine = ex.Message;
                            }
                            bool endTransactionOk = all2ErrorsPaymentCombine.Length == 0 || all2ErrorsPaymentCombine.StartsWith("*");

                            if (!endTransactionOk)
                            {
                                tenderExceptionData = new MITAVEL.TenderExceptionData(
                                            Albeno.Pos.SCO.NCR_SCO.PaymentTypeScoConverter(payments),
                                            otherSample, forcedValueToPayItems, forcedValueToPayItemsLoyalty, getCleanStringNonDiacritics(all2ErrorsPaymentCombine), otherSampleError);

                                if (ncrScoItemCollection != null)
                                {
                                    ncrScoItemCollection.RemovePayments(new Albeno.Pos.SCO.PaymentTypeSCO(payments, Albeno.Pos.SCO.Converter.Convert2Int(otherSample), sample));
                                }
                                staticBytesSent = TotalsNcrSco(out leftToPayStatic, 0).ByteAllMessage;
                                if (stream.CanWrite)
                                {
                                    stream.Write(staticBytesSent, 0, staticBytesSent.Length);
                                }

                                ncrS = MITAVEL.NcrMessages.TransactionExceptionB2(tenderExceptionData.Message + "\nTRANSAKCIJA CE BITI STORNIRANA AUTOMATSKI NAKON 3 SEKUNDE !!!!", "1");
                                bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "TransactionException");

                                if (stream.CanWrite)
                                {
                                    stream.Write(bytesSent, 0, bytesSent.Length);
                                }

                                if (ncrScoItemCollection != null)
                                {
                                    ncrScoItemCollection.SetForcedVoid();
                                }

                                return;
                            }

                            bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(result6, "Tender");
                            if (stream.CanWrite)
                            {
                                stream.Write(bytesSent, 0, bytesSent.Length);
                            }

                            if (stream.CanWrite)
                            {
                                stream.Write(staticBytesSent, 0, staticBytesSent.Length);

                                Logger.Log.InfoFormat("#<<BYPOS >> ({0}) Totals_OnClose", "sent = " + System.Text.Encoding.UTF8.GetString(staticBytesSent));

                            }

                            bytesSent = EndTransactionNcrSco(ncrScoItemCollection.TRANSACTIONID);

                            if (stream.CanWrite)
                            {
                                stream.Write(bytesSent, 0, bytesSent.Length);
                            }

                            return;
                        }


                        bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(result6, "Tender");
                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }


                        int leftToPay = 0;
                        bytesSent = TotalsNcrSco(out leftToPay, 0).ByteAllMessage;

                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }
                    }
                    return;
                }

                if (xp.isMessage("DataNeededReply"))
                {
                    // SCO ReportNeededData 
                    if (xp.GetFieldData("Data.1", string.Empty) == "StartFPMsg")
                    {
                        bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(Albeno.Pos.SCO.NCR_SCO.DataNeededFiscalB2().GetXML(), "DataNeededFiscal");

                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }
                    }

                    string pressedDataId = xp.GetFieldData("Data.1", string.Empty);
                   
                    if (pressedDataId == "X" || pressedDataId == "Z" || pressedDataId  == "KV+" || pressedDataId  == "KV-" || pressedDataId == "PZ")
                    {
                        string stringResultSCO = ValidateFiscalSCO(PASSWORD_SCO, pressedDataId , "", "");

                        string cleanStringResult = getCleanStringNonDiacritics(stringResultSCO);

                        if (pressedDataId == "PZ" && cleanStringResult.Length == 0)
                        {
                            // odjava sa pos-a odmah posto je z otvoren
                            string resultLogOff = LogOff_SCO();
                            bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(MITAVEL.NcrMessages.SignOnOffB2("SignOff", "LN101", resultLogOff).GetXML(), "signOffAfterPZ");
                            if (stream.CanWrite)
                            {
                                stream.Write(bytesSent, 0, bytesSent.Length);
                            }
                            bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(Albeno.Pos.SCO.NCR_SCO.DataNeededOkB2("KASIR JE ODJAVLJEN NA POS-u.\nMORATE URADITI RUCNO ZATVARANJE LINIJE - ODJAVU SA SCO", "ODJAVLJEN KASIR - UPOZORENJE").GetXML(), "DataNeededAfterFiscalOk");

                        }else
                        {
                            if (cleanStringResult.Length == 0)
                            {
                                cleanStringResult = "funkcija zavrsena.";
                            }

                            bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(Albeno.Pos.SCO.NCR_SCO.DataNeededOkB2(cleanStringResult, "Fiskalni printer - poruka").GetXML(), "DataNeededAfterFiscalOk");
                        }

                        

                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }
                    }

                    if (pressedDataId == "PI")
                    {
                        NcrPeriodicalReport = new Albeno.Pos.SCO.NcrPeriodicalReport();
                        int map = 2;
                        NcrPeriodicalReport.SetId(map);

                        bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(Albeno.Pos.SCO.NCR_SCO.DataNeededFiscalOnPeriodB2(map.ToString(), "Uneti period(DDMMYYDDMMYY)").GetXML(), "DataNeededFiscalOnPeriodB2");
                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }
                    }

                    if (xp.GetFieldData("Id", "") == NcrPeriodicalReport.ID.ToString() && NcrPeriodicalReport.ID > 0)
                    {
                        NcrPeriodicalReport.SetPeriod(xp.GetFieldData("Data.1", ""));

                        string SCO_FB_result = string.Empty;
                        string date1SCO = string.Empty;
                        string date2SCO = string.Empty;

                        if (NcrPeriodicalReport.PERIOD.Length != 12)
                        {
                            SCO_FB_result = "ZADATI PERIOD NIJE U KOREKTNOM FORMATU\n\nDDMMYYDDMMYY";
                        }

                        if (SCO_FB_result == string.Empty)
                        {
                            date1SCO = NcrPeriodicalReport.PERIOD.Substring(0, 6).Insert(4, "20");
                            date2SCO = NcrPeriodicalReport.PERIOD.Substring(6, 6).Insert(4, "20");

                            SCO_FB_result = ValidateFiscalSCO(PASSWORD_SCO, "PI", date1SCO, date2SCO);
                        }
                        

                        string cleanStringResultPeriod = getCleanStringNonDiacritics(SCO_FB_result);

                        if (cleanStringResultPeriod.Length == 0)
                        {
                            cleanStringResultPeriod = "funkcija zavrsena.\nIzvestaj za period\n" + date1SCO.Insert(4,".").Insert(2,".") + "-" + date2SCO.Insert(4, ".").Insert(2, ".");
                        }

                        bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(Albeno.Pos.SCO.NCR_SCO.DataNeededOkB2(cleanStringResultPeriod, "Fiskalni printer - poruka"  ).GetXML(), "DataNeededAfterFiscalOk");
                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }
                    }

                    return;
                }

                bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "init");

                if (stream.CanWrite)
                {
                    stream.Write(bytesSent, 0, bytesSent.Length);

                    if (xp.isMessage("ShuttingDown"))
                    {
                        ncrS = MITAVEL.NcrMessages.ShutdownCompleteB2();

                        bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "ShutdownComplete");
                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }

                        ShutDownSelf();
                    }

                    // forcedvoid leave the last line opened, so we can close it manually
                    if (xp.isMessage("ValidateUserId") && ncrScoItemCollection != null && ncrScoItemCollection.ForcedVoid)
                    {
                        string id = ncrScoItemCollection.TRANSACTIONID;    // id transakcije
                        string error = string.Empty;
                        try
                        {
                            if (id != string.Empty)
                            {
                                VoidBillSCO_AAA();
                                CashPaySCO_AAA("");
                            }
                            else
                            {
                                error = "Nepoznat id transakcije/storniranje nije moguce";
                            }


                        }

                        catch (Exception ex)
                        {
                            error = ex.Message;
                        }

                        Thread.Sleep(3000);
                        ncrS = MITAVEL.NcrMessages.VoidTransactionB2(id, getCleanStringNonDiacritics(error));
                        bytesSent = Albeno.Pos.SCO.NCR_SCO.PrepareBytes(ncrS.GetXML(), "VoidTransaction");
                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }

                        bytesSent = EndTransactionNcrSco(id);

                        if (stream.CanWrite)
                        {
                            stream.Write(bytesSent, 0, bytesSent.Length);
                        }
                        return;
                    }
                }
                else
                {
                    tcpClient.Close();
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                this.BeginInvoke(new Action<string>(LogMeJSON), new object[] { Environment.NewLine + "........................................" + Environment.NewLine + "   JSON SEND>>>:" + Environment.NewLine + ex.Message + Environment.NewLine + "........................................" + Environment.NewLine });
            }
        }
#endif
        #endregion
    }
}
