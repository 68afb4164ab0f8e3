/*
 * Event data that holds either a built XML message or a plain text message, chosen by the
 * constructor used. The member not passed in keeps its initial value, a new empty NcrXmlMessage or
 * an empty string. ERROR is a separate auto-property set independently.
 */
using System;

namespace MITAVEL
{
	/// <summary>
	/// Summary description for EventArgsEpFenvivia.
	/// </summary>
	public class EpOnMessageNcrEventArgs : EventArgs
	{
		private Errors error;
		private NcrXmlMessage xmlmessage = new NcrXmlMessage();
		private string message = string.Empty;

		public EpOnMessageNcrEventArgs(NcrXmlMessage _xmlmessage)
		{
			xmlmessage = _xmlmessage;
		}
		
		public EpOnMessageNcrEventArgs(string _message)
		{
			message = _message;			
		}
		
		public NcrXmlMessage XML_MESSAGE
		{
			get { return xmlmessage;}
		}
		
		public string MESSAGE
		{
			get{ return message;}
			set{ message=value;}
		}
		public Errors ERROR
		{
			get; set;
		}
	}
}
