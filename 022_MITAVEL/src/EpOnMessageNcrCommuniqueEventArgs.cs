/*
 * Event data that carries a text message together with the listener stream object and its status,
 * so a handler receives all three in one argument. The stream and status are set only through the
 * constructor and are read-only afterwards. The message text starts as an empty string, is
 * replaced by the constructor argument, and can also be overwritten later through its setter.
 */
using System;

namespace MITAVEL
{
	/// <summary>
	/// Summary description for EventArgsEpFenviviaCommunique.
	/// </summary>
	public class EpOnMessageNcrCommuniqueEventArgs : EventArgs
	{
        private ScoUtilListenerStream scoUtilListenerStream;
        private ScoUtilListenerStreamStatus scoUtilListenerStreamStatus;
		private string messageCommunique = string.Empty;

        public EpOnMessageNcrCommuniqueEventArgs(ScoUtilListenerStream _scoUtilListenerStream, string _messageCommunique, ScoUtilListenerStreamStatus _scoUtilListenerStreamStatus)	
		{
            scoUtilListenerStream = _scoUtilListenerStream;
			messageCommunique = _messageCommunique;
            scoUtilListenerStreamStatus = _scoUtilListenerStreamStatus;
        }

        public ScoUtilListenerStream ScoUtilListenerStream
        {
            get { return scoUtilListenerStream; }
        }

        public string MessageCommunique
        {
            get { return messageCommunique; }
            set {messageCommunique = value;}
        }

        public ScoUtilListenerStreamStatus ScoUtilListenerStreamStatus
        {
            get { return scoUtilListenerStreamStatus; }
        }
    }
}
