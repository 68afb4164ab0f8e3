/*
 * Turns the raw XML reply from the TicketV3 call into a TicketsV3 object. GetTicketsV3 loads the
 * text and lets WebServiceErrorResult check it for a service error. It then reads every Current
 * element into an array and the Ticket element into one TicketV3. Missing child elements fall back
 * to defaults. Nothing is thrown to the caller: a reported error or any parse failure ends up as
 * text in the Error property.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace WebServiceBonitet
{
    class TicketsV3Results
    {
        private string buffer;

        internal TicketsV3Results(string buffer)
        {
            this.buffer = buffer;
        }

        internal TicketsV3 GetTicketsV3()
        {
            TicketsV3 ticketsV3 = new TicketsV3();
            List<Current> list = new List<Current>();
            // One TicketV3 instance is refilled for each Ticket element, so with several the last
            // one's values remain. With none, Ticket still receives an object holding only default
            // values.
            TicketV3 t = new TicketV3();

            XmlDocument d = new XmlDocument();

            try
            {
                d.LoadXml(this.buffer);

                WebServiceErrorResult wer = new WebServiceErrorResult(d);
                ErrorsWebService ew = wer.OnErrorsWebService();
                // A non-null result means the reply carried an error. Throwing here routes it to
                // the first catch, so its message becomes Error without the prefix added below.
                if (ew != null)
                    throw new ResultErrorException(ew.Error);

                XmlNodeList nl = d.GetElementsByTagName("Current");

                foreach (XmlNode n in nl)
                {

                    if (n != null)
                    {
                        // Absent children default to zero or empty text. Present but non-numeric
                        // text makes int.Parse throw, which abandons the whole parse in the
                        // general catch.
                        list.Add(new Current
                        {
                            Count = int.Parse(n["Count"] == null ? "0" : n["Count"].InnerText),
                            Id = int.Parse(n["Id"] == null ? "0" : n["Id"].InnerText),
                            Name = n["Name"] == null ? string.Empty : n["Name"].InnerText,
                            Ptr = int.Parse(n["Ptr"] == null ? "0" : n["Ptr"].InnerText)
                        });
                    }
                }

                nl = d.GetElementsByTagName("Ticket");

                foreach (XmlNode ticket in nl)
                {
                    // A missing Date becomes the current time, turned into text and parsed back
                    // using the current culture.
                    t.Date = DateTime.Parse(ticket["Date"] == null ? DateTime.Now.ToString() : ticket["Date"].InnerText);
                    t.Block = bool.Parse(ticket["Block"] == null ? "false" : ticket["Block"].InnerText);
                    t.Credit = decimal.Parse(ticket["Credit"] == null ? "0.00" : ticket["Credit"].InnerText);
                    t.Debit = decimal.Parse(ticket["Debit"] == null ? "0.00" : ticket["Debit"].InnerText);
                    t.Limit = decimal.Parse(ticket["Limit"] == null ? "0.00" : ticket["Limit"].InnerText);
                    t.Percent = decimal.Parse(ticket["Percent"] == null ? "0.00" : ticket["Percent"].InnerText);
                    t.BlockType = short.Parse(ticket["BlockType"] == null ? "0" : ticket["BlockType"].InnerText);
                    t.BlockDescription = ticket["BlockDescription"] == null ? string.Empty : ticket["BlockDescription"].InnerText;
                    t.AuxilaryData_1 = ticket["AuxilaryData_1"] == null ? string.Empty : ticket["AuxilaryData_1"].InnerText;
                    t.AuxilaryData_2 = ticket["AuxilaryData_2"] == null ? string.Empty : ticket["AuxilaryData_2"].InnerText;
                    t.AuxilaryData_3 = ticket["AuxilaryData_3"] == null ? string.Empty : ticket["AuxilaryData_3"].InnerText;
                }

                ticketsV3.Currents = list.ToArray();
                ticketsV3.Ticket = t;
            }
            catch (ResultErrorException erre)
            {
                ticketsV3.Error = erre.Message;
            }
            catch (Exception z)
            {
                // Other failures get a fixed prefix. Currents and Ticket stay unset because the
                // assignments at the end of the try were never reached.
                ticketsV3.Error = string.Format("{0}:{1}", "Greška prilikom generisanja objekta [TicketsV3]", z.Message);
            }

            return ticketsV3;
        }
    }
}
