namespace Albeno.Pos.SCO
{
    /// <summary>
    /// Payment kinds in SCO: Cash is 0, Card 1 and Cheque 2.
    /// </summary>
    public enum PaymentsSCO
    { 
        Cash = 0,
        Card = 1,
        Cheque = 2
    }
}
