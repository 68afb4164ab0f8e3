namespace Dratetia.ePay.Messages
{
    /// <summary>
    /// Generic respons
    /// </summary>
    public class ePayGenericResponse : ePayResponseBase
    {
        public ePayGenericResponse()
            : base(true, false)
        { }

        /// <summary>
        /// Only the fields stored by Decode are available, through GetFieldValue.
        /// </summary>
        protected override void DecodeInternal(string[] msgParts)
        {
            // Nothing to do
        }
    }
}
