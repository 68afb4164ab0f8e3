/*
 * Builds one XML message as text in a StringBuilder. A message is started by BeginMessage
 * (directly or through the B2, B3 and JS wrappers), which discards any previous content and writes
 * the message and fields opening tags. Field methods then append escaped field elements, and
 * EndMessage appends the closing tags, so calls must come in that order. GetXML returns the text
 * built so far.
 */
using System;
using System.Security;
using System.Text;

namespace MITAVEL
{
	/// <summary>
	/// Summary description for XmlMessage.
	/// </summary>
	public class NcrXmlMessage
	{
        /// <summary>
        /// This flag is consumed by the next BeginMessage with a non-zero id, which puts it back to
        /// true. A call to WithOutID therefore affects only one message.
        /// </summary>
        public bool bIncludeID = true;
        public StringBuilder xml = new StringBuilder();

        public void WithID()
        {
            bIncludeID = true;
        }

        public void WithOutID()
        {
            bIncludeID = false;
        }

        public string GetXML()
        {
            return xml.ToString();
        }

        public void BeginMessageJS(string MessageName, string MessageID, int msgID)
        {
            // The cast keeps only the low 8 bits of msgID, so 0x1B2 becomes 0xB2. A value whose
            // low byte is 0 produces a message with no msgid attribute.
            BeginMessage(MessageName, MessageID, (byte)msgID);
        }

        public void BeginMessageB2(string MessageName)
        {
            BeginMessage(MessageName, "B2", 0xB2);
        }

        public void BeginMessageB3(string MessageName)
        {
            BeginMessage(MessageName, "B3", 0xB3);
        }

        public void BeginMessage(string MessageName, string MessageID, byte msgID)
        {
            string pom;
            pom = msgID.ToString("%x");
            pom = pom.ToUpper();
            pom = MessageID;
            // The buffer is replaced rather than cleared, so content from an earlier message on
            // this object is dropped.
            xml = new StringBuilder();
            // The byte only decides whether a msgid attribute is written. The attribute's text is
            // the MessageID string, for example "B2" for 0xB2.
            if (msgID == 0)
            {
                xml.Append("<message name=\"" + MessageName + "\">");
            }
            else
            {
                if(bIncludeID)
                {
                    xml.Append("<message name=\"" + MessageName + "\" msgid=\"" + pom + "\">");
                }
                else
                {
                    xml.Append("<message name=\"" + MessageName + "\">");
                }
                bIncludeID = true;
            }
            xml.Append("<fields>");
        }

        public void HeaderMessageOnly(string MessageName, string MessageID, byte msgID)
        {
            string pom;
            pom = msgID.ToString("%x");
            pom = pom.ToUpper();
            pom = MessageID;
            // This appends to the current buffer without resetting it and writes no fields
            // element.
            xml.Append("<message name=\"" + MessageName + "\" msgid=\"" + pom + "\">");
        }
        



        public void AddField(string fldName, string fldType, string data)
        {
            // SecurityElement.Escape replaces the characters <, >, &, quote and apostrophe with
            // entities, so field data cannot break the markup.
            data = SecurityElement.Escape(data);
            // Any type name longer than one character gets an ftype attribute. The empty type used
            // by Field produces a bare field element.
            if(fldType.Length > 1)
            {
                xml.Append("<field name=\"" + fldName + "\" ftype=\"" + fldType + "\">" + data + "</field>");
            }
            else
            {
                xml.Append("<field name=\"" + fldName + "\">" + data + "</field>");
            }
        }


        public void Field(string fldName, string data)
        {
            AddField(fldName, "", data);
        }

        //These are found in the XML spec:
        public void StringField(string fldName, string data)
        {
            AddField(fldName, "string", data);
        }

        public void IntegerField(string fldName, string data)
        {
            AddField(fldName, "int", data);
        }

        public void BinBase64Field(string fldName, string data)
        {
            // The text is encoded as UTF-8 bytes and then as Base64. For example, "Hi" becomes
            // "SGk=".
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(data);
            string stringbase64 = Convert.ToBase64String(plainTextBytes);
            string base64 = stringbase64;
            AddField(fldName, "bin.base64", base64);
        }

        public void BinBase64FieldFromFile(string fldName,string data)
        {
            string bytearray = "";
            AddField(fldName, "bin.base64", bytearray);
        }

        public string BinBase64EncodeString(string data)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(data);
            string stringbase64 = Convert.ToBase64String(plainTextBytes);
            string base64 = stringbase64;
            return base64;
        }

        public void EndMessage()
        {
            // Both closing tags are needed to balance the tags written by BeginMessage.
            xml.Append("</fields>");
            xml.Append("</message>");
        }


    }
}
