using System;

namespace MITAVEL
{
	/// <summary>
	/// Summary description for EventArgsEpFenvivia.
	/// </summary>
	public class EpOnMessageFenviviaEventArgs : EventArgs
	{
		private Errors error;
		private FenviviaXmlMessage xmlmessage = new FenviviaXmlMessage();
		private string message = string.Empty;

		public EpOnMessageFenviviaEventArgs(FenviviaXmlMessage _xmlmessage)
		{
			xmlmessage = _xmlmessage;
		}
		
		public EpOnMessageFenviviaEventArgs(string _message)
		{
			message = _message;			
		}
		
		public FenviviaXmlMessage XML_MESSAGE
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
