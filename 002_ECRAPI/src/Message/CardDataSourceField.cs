namespace ECR_API.Message
{
    /// <summary>
    /// Where the card data came from, sent as one raw character.
    /// </summary>
    public enum CardDataSourceField : byte
    {
        ICC = (byte)'C',
        Contactless = (byte)'K',
        ManualEntry = (byte)'M',
        MSR = (byte)'S'
    }
}
