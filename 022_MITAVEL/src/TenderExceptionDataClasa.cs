namespace MITAVEL
{
    /// <summary>
    /// SSCO platforma podrzava nekoliko vrsta tendera/gotovine
    /// </summary>
    public enum PaymentsSCO
    {
        /// <summary>
        /// Underlying values follow declaration order: Cash 0, Card 1, Cheque 2.
        /// </summary>
        Cash, Card, Cheque

    }
    /// <summary>
    /// Status komunikacije preko TCP/IP konekcije
    /// </summary>
    public enum ScoUtilListenerStreamStatus
    { Undefined,Broken, Running, Stopped };

}
