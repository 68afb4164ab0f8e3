/*
 * Decodes a card reader status message into a terminal id, a V1 code and an optional V2 code, each
 * readable as a raw int or as an enum. DecodeInternal fills the fields from the split message
 * parts. ToString reports the V2 status when its code is nonzero and the V1 status otherwise.
 */
namespace Dratetia.ePay.Messages.Async
{
    public class ePayCardReaderStatusMsg : ePayAsyncMsgBase
    {
        public enum CardReaderStatus
        {
            InsertCard = 1,
            UsingMagnaticStripe = 3,
            UsingChip = 4,
            RemoveCard = 7,
            PresentCard = 8,
            PresentOneCardOnly = 9,
            UseOtherCard = 10,
            SeePhoneForInstructions = 11,
            TryNfcAgain = 12,
        }

        /// <summary>
        /// The same number can mean different things in the two sets: 3 is UsingMagnaticStripe in
        /// V1 but InsertCard in V2.
        /// </summary>
        public enum CardReaderStatusV2
        {
            NotDefined = 0,
            PresentCard = 1,
            InsertOrSwipeCard = 2,
            InsertCard = 3,
            SwipeCard = 4,
            PresentCard_NfcOnly = 5,
            TryNfcAgain = 6,
            RemoveCardFromReader = 7,
            RemoveCardFromNfc = 8,
            PresentOneNfcCardOnly = 9,
            UseOtherCard = 10,
            SeePhone = 11,
        }

        public string TerminalId { get; private set; }
        public CardReaderStatus Status
        {
            get { return (CardReaderStatus)Code; }
        }
        public int Code { get; private set; }

        public CardReaderStatusV2 StatusV2
        {
            get { return (CardReaderStatusV2)CodeV2; }
        }

        public int CodeV2 { get; private set; }

        public ePayCardReaderStatusMsg()
        {
        }

        protected override void DecodeInternal(string[] msgParts)
        {
            // Fields 1 and 2 must exist, and field 2 must parse as an int, or decoding throws.
            TerminalId = msgParts[1];
            Code = int.Parse(msgParts[2]);

            // The V2 code is an optional fourth field. Messages without it leave CodeV2 at 0,
            // which maps to NotDefined.
            if(msgParts.Length > 3)
                CodeV2 = int.Parse(msgParts[3]);
            else
                CodeV2 = 0;
        }

        public override string ToString()
        {
            // Code 7 with CodeV2 0 prints 'CardReader V1: 7=RemoveCard.'
            if(CodeV2 == 0)
                return string.Format("CardReader V1: {0}={1}.", Code, Status);

            return string.Format("CardReader V2: {0}={1}.", CodeV2, StatusV2);
        }
    }
}
