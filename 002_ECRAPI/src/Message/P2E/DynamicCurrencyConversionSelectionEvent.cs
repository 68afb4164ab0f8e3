namespace ECR_API.Message.P2E
{
    /// <summary>
    /// The card holder has chosen whether to pay in the card's currency. The register reacts to its type alone, so no field of the body is read.
    /// </summary>
    public class DynamicCurrencyConversionSelectionEvent : P2EMessage
    {
        public DynamicCurrencyConversionSelectionEvent(byte[] body) : base(body) { }

        protected override void FillBody(byte[] body) { }
    }
}
