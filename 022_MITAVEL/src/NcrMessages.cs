/*
 * Static helpers around the XML message format, with no state kept between calls. Most methods
 * build one outgoing NcrXmlMessage in a fixed order (WithID, then BeginMessageB2 with the message
 * name, then a run of typed field calls, then EndMessage) and return it to the caller. ShowXML
 * reformats a message string for display. Combine and ConvertUnicodeCharsOver prepare payload
 * data. The two rounding methods compute change amounts in steps of 100.
 */
using System;
using System.Xml.XPath;

namespace MITAVEL
{
	/// <summary>
	/// Summary description for FenviviaMessage.
	/// </summary>
public class NcrMessages
{
		public static string ShowXML(string x_msg)
        {
            string line = string.Empty;
            // Fifteen spaces are appended so that reading the character after the last index with
            // Substring(x2, 1) stays in range. A null x_msg throws a NullReferenceException on the
            // Length call below.
            string x = x_msg + "               ";
            string buffer = "";
            string znak = "";
            int xlen = x_msg.Length;
            int x1 = 0;
            bool bPredhodnoPoljeJeZavrseno = false;
            string next = " ";
            string prev = " ";

            bool bPoljeJeZavrseno = false;
            bool bPisiTabulator = false;
            string podstring = " ";

            // The result is bracketed by two dash rulers with no line breaks added, so an empty
            // input returns the two rulers joined.
            line = "-------------------------------";

            for (x1 = 0; x1 < xlen; x1++)
            {
                bPisiTabulator = false;
                znak = x.Substring(x1, 1);
                // At index 0 prev and next keep their initial spaces. A "><" pair that begins at
                // index 0 is therefore flushed by the '<' check on the next character rather than
                // by the '>' check.
                if (x1 > 0)
                {
                    int x2 = x1 - 1;
                    prev = x.Substring(x2, 1);
                    x2 = x1 + 1;
                    next = x.Substring(x2, 1);                
                }

                if (znak.Equals("<"))
                {
                    // The buffer is flushed at a "><" boundary. Segments that begin with "<field
                    // name" get a four-space indent. The flag stops the same boundary being
                    // flushed twice, once at '>' and again at the following '<'.
                    if (!bPredhodnoPoljeJeZavrseno && (x1 > 0 && prev.Equals(">")))
                    {
                        if (buffer.Length >= 11)
                        {
                            podstring = buffer.Substring(0, 11);
                            bPisiTabulator = podstring.Equals("<field name");
                        }
                        if (bPisiTabulator)
                        {
                            line = line + "    " + buffer;
                        }
                        else
                        {
                            line = line + buffer;
                        }
                        buffer = "";
                        bPredhodnoPoljeJeZavrseno = true;
                    }
                }
                else
                {
                    bPredhodnoPoljeJeZavrseno = false;
                }
                if (!bPoljeJeZavrseno)
                {
                    buffer = buffer + znak;
                }
                bPoljeJeZavrseno = false;
                // Example: for "<a><b>", the '>' at index 2 sees next '<' and flushes "<a>". At
                // index 3 the flag blocks a second flush. The final "<b>" is added after the loop,
                // because its next character is padding.
                if (znak.Equals(">"))
                {
                    if (!bPredhodnoPoljeJeZavrseno && next.Equals("<"))
                    {
                        if (buffer.Length >= 11)
                        {
                            podstring = buffer.Substring(0, 11);
                            bPisiTabulator = podstring.Equals("<field name");
                        }
                        if (bPisiTabulator)
                        {
                            line = line + "    " + buffer;
                        }
                        else
                        {
                            line = line + buffer;
                        }
                        buffer = "";
                        bPredhodnoPoljeJeZavrseno = true;
                    }
                }
                else
                {
                    bPredhodnoPoljeJeZavrseno = false;
                }
                

                
            }
            // Whatever follows the last boundary, usually the closing tags, is still in the buffer
            // here and must be appended.
            if (buffer.Length > 0)
            {
                line = line + buffer;
            }

            line += "-------------------------------";

            return line;
        }

        public static byte[] Combine(byte[] firstArray, byte[] secondArray)
        {
            // The result holds firstArray's bytes followed by secondArray's. Passing null for
            // either array throws before any copy is made.
            var returnVal = new byte[firstArray.Length + secondArray.Length];
            System.Buffer.BlockCopy(firstArray, 0, returnVal, 0, firstArray.Length);
            System.Buffer.BlockCopy(secondArray, 0, returnVal, firstArray.Length, secondArray.Length);
            return returnVal;
        }

        public static string ConvertUnicodeCharsOver(int nMaxVal, string szData)
        {
            string szReturnData = szData;

            string newString = "";
            char ch;
            int ich;

            // The check runs per UTF-16 code unit. A character whose code is at or above nMaxVal
            // becomes a decimal character reference. For example, with nMaxVal 128, 'é' (233)
            // becomes "&#233;", while ASCII text passes through unchanged. A surrogate pair yields
            // two references.
            foreach (char c in szReturnData)
            {
                ch = c;
                ich = (int)ch;
                if (ich < nMaxVal)
                {
                    newString += ch.ToString();
                }
                else
                {
                    newString += "&#"+ich.ToString()+";";
                }
            }

            return newString;    
        }

        public static NcrXmlMessage PosStateB2(string state)
        {
            NcrXmlMessage msg = new NcrXmlMessage();
            msg.WithID();
            // BeginMessageB2 starts a fresh buffer and writes a msgid attribute of "B2". WithID
            // only guarantees that attribute is not suppressed by an earlier WithOutID.
            msg.BeginMessageB2("PosState");
            msg.StringField("State", state);
            msg.EndMessage();
            return msg;
        }

        public static NcrXmlMessage InitializationCompleteB2(string _version, string _laneNumber, int _heartbeatTimeout)
        {
            NcrXmlMessage msg = new NcrXmlMessage();
            msg.WithID();
            msg.BeginMessageB2("InitializationComplete");
            msg.StringField("Version", _version);
            msg.StringField("LaneNumber", _laneNumber);
            msg.IntegerField("HeartbeatTimeout", _heartbeatTimeout.ToString());
            msg.EndMessage();
            return msg;
        }

        public static NcrXmlMessage ValidateUserIdB2(NcrXmlParser _myXMLParser)
        {
            NcrXmlMessage msg = new NcrXmlMessage();
            msg.WithID();
            msg.BeginMessageB2("ValidateUserId");
            // FieldEqual compares case-insensitively and turns a missing field into a value that
            // cannot match, so the request must carry both fields to reach authentication level 2.
            // Otherwise level 0 is sent with an error text.
            if (_myXMLParser.FieldEqual("UserId", "8") && _myXMLParser.FieldEqual("Password", "15"))
            {
                msg.IntegerField("AuthenticationLevel", "2");
                // The requested user id is echoed in both branches, or the literal "not found" if
                // the request has none.
                msg.StringField("UserId", _myXMLParser.GetFieldData("UserId", "not found"));
            }
            else 
            {
                msg.IntegerField("AuthenticationLevel", "0");
                msg.StringField("UserId", _myXMLParser.GetFieldData("UserId", "not found"));
                msg.StringField("Message.1", "Invalid User Id");
            }
            msg.EndMessage();
            return msg;
        }

        /// <summary>
        /// The message name is a parameter, so one builder serves several message types that share
        /// the same lane-number layout.
        /// </summary>
        public static NcrXmlMessage SignOnOffB2(string message, string _laneNumber, string _error)
        {
            NcrXmlMessage msg = new NcrXmlMessage();
            msg.WithID();
            msg.BeginMessageB2(message);
            msg.StringField("LaneNumber", _laneNumber);
            // The optional error text is added only when non-empty. A null _error throws here.
            if (_error.Length > 0)
            {
                msg.StringField("Message.1", _error);
            }
            msg.EndMessage();
            return msg;
        }

        public static NcrXmlMessage ShutDownRequestedB2(string _rebootRequired)
        {
            NcrXmlMessage msg = new NcrXmlMessage();
            msg.WithID();
            msg.BeginMessageB2("ShutdownRequested");
            msg.IntegerField("RebootRequired", _rebootRequired);
            msg.EndMessage();
            return msg;
        }

        public static NcrXmlMessage ShutdownCompleteB2()
        {
            // force the type to B2
            NcrXmlMessage msg = new NcrXmlMessage();
            // Unlike the other builders, this one calls neither BeginMessage nor EndMessage. It
            // appends only the opening <message> tag with msgid "B2", with no fields element or
            // closing tag. The numeric argument does not appear in the output.
            msg.HeaderMessageOnly("ShutdownComplete", "B2", 2);
            return msg;
        }

        public static NcrXmlMessage StartTransactionB2(string type, string id)
        {
            NcrXmlMessage msg = new NcrXmlMessage();
            msg.WithID();
            msg.BeginMessageB2("StartTransaction");
            msg.StringField("Type", type);
            msg.StringField("Id", id);
            msg.EndMessage();
            return msg;
        }

        public static NcrXmlMessage EndTransactionB2(string type, string id)
        {
            NcrXmlMessage msg = new NcrXmlMessage();
            msg.WithID();
            // Only the id is written. The type argument does not reach the message.
            msg.BeginMessageB2("EndTransaction");
            msg.StringField("Id", id);
            msg.EndMessage();
            return msg;
        }

        public static NcrXmlMessage VoidTransactionB2(string id, string message)
        {
            NcrXmlMessage msg = new NcrXmlMessage();
            msg.WithID();
            msg.BeginMessageB2("TransactionVoided");
            msg.StringField("Id", id);
            if (message.Length > 0)
            {
                msg.StringField("Message.1", message);
            }
            msg.EndMessage();
            return msg;
        }

        public static NcrXmlMessage ItemExceptionB2(string barcode, string id, string description, string recalled)
        {
            NcrXmlMessage msg = new NcrXmlMessage();
            msg.WithID();
            msg.BeginMessageB2("ItemException");
            msg.StringField("UPC", barcode);
            msg.IntegerField("ItemNumber", id);
            // The same description text goes into both Description and Message.1.
            msg.StringField("Description", description);
            msg.StringField("Message.1", description);
            msg.EndMessage();
            return msg;
        }

        public static NcrXmlMessage ItemQuantityChangedB2(string _barcode, string _id, string _count, string _price, string _extendedPrice, string _error)
        {
            NcrXmlMessage msg = new NcrXmlMessage();
            msg.WithID();
            msg.BeginMessageB2("ItemQuantityChanged");
            msg.StringField("UPC", _barcode);
            msg.IntegerField("ItemNumber", _id);
            // Prices and quantity are passed as strings and written unparsed into int-typed
            // fields, so the caller must supply their integer text.
            msg.IntegerField("Price", _price);
            msg.IntegerField("ExtendedPrice", _extendedPrice);
            msg.IntegerField("Quantity", _count);
            if (_error.Length > 0)
            {
                msg.StringField("Message.x", _error);
            }
            msg.EndMessage();
            return msg;
        }

        public static NcrXmlMessage TenderExceptionB2(TenderExceptionData tenderExceptionData)
        {
            NcrXmlMessage msg = new NcrXmlMessage();
            msg.WithID();
            msg.BeginMessageB2("TenderException");
            msg.StringField("TenderType", tenderExceptionData.TenderType);
            // The numeric exception type and id are converted with ToString before being written
            // as int fields.
            msg.IntegerField("ExceptionType", tenderExceptionData.ExceptionType.ToString());
            msg.IntegerField("ExceptionId", tenderExceptionData.ExceptionId.ToString());
            msg.StringField("Message.1", tenderExceptionData.Message);
            msg.EndMessage();
            return msg;
        }

        public static NcrXmlMessage TenderVoidedB2(TenderExceptionData tenderExceptionData)
        {
            NcrXmlMessage msg = new NcrXmlMessage();
            msg.WithID();
            msg.BeginMessageB2("TenderVoided");
            msg.StringField("TenderType", tenderExceptionData.TenderType);
            // Amount is written as a string field here, and the message text fills both
            // Description and Message.1.
            msg.StringField("Amount", tenderExceptionData.Amount);
            msg.StringField("Description", tenderExceptionData.Message);
            msg.IntegerField("ExceptionId", tenderExceptionData.ExceptionId.ToString());
            msg.StringField("Message.1", tenderExceptionData.Message);
            msg.EndMessage();
            return msg;
        }

        public static NcrXmlMessage TransactionExceptionB2(string message, string exceptionId)
        {
            NcrXmlMessage msg = new NcrXmlMessage();
            msg.WithID();
            msg.BeginMessageB2("TransactionException");
            // The destination is fixed to "both" and the exception type to 0. Only the text and
            // the exception id vary.
            msg.StringField("Destination.1", "both");
            msg.StringField("Message.1", message);
            msg.IntegerField("ExceptionType", "0");
            msg.IntegerField("ExceptionId", exceptionId);
            msg.EndMessage();
            return msg;
        }

        public static NcrXmlMessage LoyaltyCardB2(string loyaltyCardNumber, string error)
        {
            NcrXmlMessage msg = new NcrXmlMessage();
            msg.WithID();
            msg.BeginMessageB2("LoyaltyCard");
            msg.StringField("AccountNumber", loyaltyCardNumber);
            // Status is "1" when no error text is given and "0" otherwise. Only in the error case
            // is Message.1 added.
            msg.StringField("Status", (error.Length == 0) ? "1" : "0");
            if (error.Length != 0)
            {
                msg.StringField("Message.1", error);
            }
            msg.EndMessage();
            return msg;
        }

        public static NcrXmlMessage CouponB2(string barkod, string id, string amount, string message)
        {
            NcrXmlMessage msg = new NcrXmlMessage();
            msg.WithID();
            msg.BeginMessageB2("Coupon");
            // The barcode argument goes into the Id field, and the message text into Description.
            msg.StringField("Id", barkod);
            msg.IntegerField("ItemNumber", id);
            msg.StringField("Amount", amount);
            msg.StringField("Description", message);
            msg.EndMessage();
            return msg;
        }

        public static NcrXmlMessage CouponExceptionB2(string barkod, string id, TenderExceptionData tenderExceptionData)
        {
            NcrXmlMessage msg = new NcrXmlMessage();
            msg.WithID();
            msg.BeginMessageB2("CouponException");
            msg.StringField("UPC", barkod);
            msg.IntegerField("ItemNumber", id);
            // Exception type, id and text come from the exception data, while the barcode and item
            // number come from the separate arguments.
            msg.IntegerField("ExceptionType", tenderExceptionData.ExceptionType.ToString());
            msg.IntegerField("ExceptionId", tenderExceptionData.ExceptionId.ToString());
            msg.StringField("Message.1", tenderExceptionData.Message);
            msg.EndMessage();
            return msg;
        }

        public static NcrXmlMessage ItemVoidedB2(string barcode, string id, string error)
        {
            NcrXmlMessage msg = new NcrXmlMessage();
            msg.WithID();
            msg.BeginMessageB2("ItemVoided");
            msg.StringField("UPC", barcode);
            msg.IntegerField("ItemNumber", id);
            // Message.1 is added only for a non-empty error. A null error throws here.
            if (error.Length > 0)
            {
                msg.StringField("Message.1", error);
            }

            msg.EndMessage();
            return msg;
        }

        public static NcrXmlMessage TenderAcceptedB2(string tenderType, string amount, string description)
        {
            NcrXmlMessage msg = new NcrXmlMessage();
            msg.WithID();
            msg.BeginMessageB2("TenderAccepted");
            msg.StringField("TenderType", tenderType);
            msg.StringField("Amount", amount);
            // Description is added only when non-empty. The other fields are always written.
            if (description.Length != 0)
            {
                msg.StringField("Description", description);
            }
            msg.EndMessage();
            return msg;
        }

        public static NcrXmlMessage DataNeededB2(int type, int id, string message)
        {
            NcrXmlMessage msg = new NcrXmlMessage();
            msg.WithID();
            msg.BeginMessageB2("DataNeeded");
            // Only the type, id and top caption come from the arguments. The other caption texts
            // are fixed literals in this method.
            msg.IntegerField("Type", type.ToString());        //tipovi koje koristi poruka DataNeede
            msg.IntegerField("id", id.ToString());                               //jedinstven id poruke           

            msg.StringField("TopCaption.1", message);                   //title  maksimalna duzina poruke je 32 bajta
            msg.StringField("TopCaption.Destination.1", "both");        //ide na AR i na UWS

            msg.StringField("SummaryInstruction.1", "ovde ide poruka, jel?");            //prvi red poruka  maksimalna duzina poruke je 32 bajta
            msg.StringField("SummaryInstruction.Destination.1", "both");        //ide na AR i na UWS

            msg.StringField("DetailedInstruction.1", "DetailedInstruction , zxxx?");        //drugi red poruke  maksimalna duzina poruke je 72 bajta
             msg.StringField("DetailedInstruction.Destination.1", "both");         //ide na AR i na UWS

            msg.StringField("BottomCaption.1", "donja poruka...");  //donja poruka   maksimalna duzina poruke je 32 bajta
            msg.StringField("BottomCaption.Destination.1", "both");        //ide na AR i na UWS

            msg.EndMessage();
            return msg;
        }

        public static int ChangeRounder(int ukupanIznos, int placenoDoSada)
        {
            // ovo je nakon NOSALE poruke ako korisnik promeni nocicu
            int ret;
            // The amount still to be given out is the total minus what has been paid.
            int zaIzdati = ukupanIznos - placenoDoSada;
            
            // Any remaining amount from 1 to 100 maps to 100. For example, 1000 - 950 = 50 gives
            // 100, while 0 falls through and gives 0.
            if(zaIzdati<=100 && zaIzdati>0) ret = 100;  //ovo je exception da se izda za izdati 1 dinar
            else
            {
                // Otherwise the amount is rounded to the nearest 100, with halves rounding up. For
                // example, 275 gives remainder 75 and quotient 2, so the result is 300, while 140
                // gives 100. For a negative amount, C# truncation toward zero makes -275 give
                // -200.
                int decimalno = zaIzdati % 100;
                int celobrojno = zaIzdati / 100;
               
                if(decimalno >= 50)
                {
                    celobrojno +=1;
                }

                ret = celobrojno * 100;
            }
            return ret;
        }

        public static int ChangeDueRounder(int ukupanIznos, int placenoDoSada)
        {
            // ovo je nezavisno od toga za sta je pare korisnik dao - ovo se izracuna na kraju kad je placeno
            int ret;
            // Only the size of the difference matters, so overpaying and underpaying by the same
            // amount give the same result. Math.Abs throws an OverflowException for int.MinValue.
            int zaIzdati = ukupanIznos - placenoDoSada;
            zaIzdati = Math.Abs(zaIzdati);
            int decimalno = zaIzdati % 100; 
            // The result is only 100 or 0. For example, a difference of 275 has remainder 75 and
            // returns 100, while 1030 has remainder 30 and returns 0.
            if (decimalno >= 50)
            {
                ret = 100;
            }
            else
            {
                ret = 0;
           }

            return ret;
        }

    

    }
}
