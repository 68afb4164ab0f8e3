using Dratetia.ePay.Messages.Internal;
namespace Dratetia.ePay.Messages
{
    /// <summary>
    /// Used for Screens.
    /// </summary>
    public sealed class ePayScreenResponse
    {
        private const string _name = "ePayInterface";

        /// <summary>
        /// Gets whether an error occured.
        /// If this is the case, check <see cref="ErrorMessage" /> to see what the issue was. 
        /// When there is no error, you can use <see cref="Details"/> to get more information.
        /// </summary>
        public bool HasErrorOccured
        {
            get
            {
                return ErrorMessage != null;
            }
        }
        /// <summary>
        /// Gets any error that occured. Check <see cref="HasErrorOccured"/> to see if there is a error related to this response. 
        /// If there is no error (<see cref="HasErrorOccured"/> is false), you can use <see cref="Details"/> to get more information.
        /// </summary>
        public ePayErrorMsg ErrorMessage { get; private set; }

        /// <summary>
        /// Gets additional details for this response.
        /// </summary>
        public ePayFrmRsp Details { get; private set; }

        /// <summary>
        /// Gets the field from the ePayInterface message that was actually received.
        /// </summary>
        public IePayResponse ActualResponse { get; private set; }

        /// <summary>
        /// Wraps whatever reply came back for a screen request: an error message fills
        /// ErrorMessage, an rFrm reply fills Details, and any other type becomes an
        /// UnexpectedResponseFromePay error, so exactly one of the two is set afterwards.
        /// </summary>
        internal ePayScreenResponse(IePayResponse rsp)
        {
            ActualResponse = rsp;
            if (rsp is ePayErrorMsg)
                ErrorMessage = rsp as ePayErrorMsg;
            else if (rsp is ePayFrmRsp)
                Details = rsp as ePayFrmRsp;
            else
            {
                ErrorMessage = new ePayErrorMsg((int)ePayErrorMsg.ErrorReason.UnexpectedResponseFromePay);
                // A null rsp fails here on GetType() after ErrorMessage is set, because this
                // constructor has no null check.
                Logger.Warning(_name, "Unknown response received from ePay. Type: {0}.", rsp.GetType());
            }
        }

        /// <summary>
        /// Generate a InvalidCommand error.
        /// Used internally only.
        /// </summary>
        internal static ePayScreenResponse InvalidCommand
        {
            get
            {
                // Each access builds a new instance, so callers never share or mutate a common
                // error object.
                return new ePayScreenResponse(new ePayErrorMsg((int)ePayErrorMsg.ErrorReason.RequestProcessingError));
            }
        }

        /// <summary>
        /// Generate a generic error.
        /// </summary>
        public static ePayScreenResponse Error
        {
            get
            {
                return new ePayScreenResponse(new ePayErrorMsg((int)ePayErrorMsg.ErrorReason.Error));
            }
        }

        public override string ToString()
        {
            if (HasErrorOccured)
                return ErrorMessage.ToString();
            // Details is never null here because the constructor always sets one of ErrorMessage
            // or Details.
            return Details.ToString();
        }
    }

    /// <summary>
    /// Used for rFrm messages.
    /// </summary>
    public sealed class ePayFrmRsp : ePayResponseBase
    {
        private string _value;
        /// <summary>
        /// Gets the result of the display screen.
        /// </summary>
        public ScreenDisplayResult Result { get; private set; }

        /// <summary>
        /// Gets which button was pressed. Note that the listed buttons are the raw hardware buttons.
        /// </summary>
        public ButtonType? ButtonPressed
        {
            get
            {
                if (Result != ScreenDisplayResult.CommandPressed)
                    return null;
                // Parses the raw field on every read; a non-numeric value throws FormatException
                // from the getter, not from decoding.
                return (ButtonType)int.Parse(_value);
            }
        }

        /// <summary>
        /// If the result was Error, this property will return the error message. If any other reason this will return null.
        /// </summary>
        public string AdditionalInfo
        {
            get
            {
                if (Result != ScreenDisplayResult.Error)
                    return null;
                return _value;
            }
        }

        /// <summary>
        /// If the result was EnteredValue, this property will return the String from the ePay terminal. If any other reason this will return null.
        /// </summary>
        public string EnteredValue
        {
            get
            {
                if (Result != ScreenDisplayResult.EnteredValue)
                    return null;
                return _value;
            }
        }

        /// <summary>
        /// If the result was SelectedItem, this will return the List item that the user has selected (first item is 0). If any other reason this will return null.
        /// </summary>
        public int? SelectedItemIndex
        {
            get
            {
                if (Result != ScreenDisplayResult.SelectedItem)
                    return null;
                // Parsed lazily like ButtonPressed, so a bad index value surfaces only when this
                // property is read.
                return int.Parse(_value);
            }
        }

        public ePayFrmRsp()
            : base(true, false)
        { }

        /// <summary>
        /// Field 2 holds the result code and field 3 the optional value; a message with fewer than
        /// three fields throws IndexOutOfRangeException.
        /// </summary>
        protected override void DecodeInternal(string[] msgParts)
        {
            Result = (ScreenDisplayResult)int.Parse(msgParts[2]);
            // When field 3 is absent _value stays null, so the value getters return null even for
            // a matching Result.
            if (msgParts.Length > 3)
                _value = msgParts[3];
        }


        public override string ToString()
        {
            if (Result == ScreenDisplayResult.CommandPressed)
            {
                return string.Format("Form response message with result {0} ({1}).", Result, ButtonPressed);
            }
            else if (Result == ScreenDisplayResult.SelectedItem)
            {
                return string.Format("Form response message with result {0} (item: {1}).", Result, SelectedItemIndex);
            }
            else if (Result == ScreenDisplayResult.EnteredValue)
            {
                return string.Format("Form response message with result {0} and entered value '{1}'.", Result, EnteredValue);
            }
            else if (Result == ScreenDisplayResult.Error)
            {
                return string.Format("Form response message with result {0} and additional info '{1}'.", Result, AdditionalInfo);
            }
            else if (string.IsNullOrEmpty(_value))
            {
                return string.Format("Form response message with result {0}.", Result);
            }
            else
            {
                return string.Format("Form response message with result {0} and additional info {1}.", Result, _value);
            }
        }
    }
}
