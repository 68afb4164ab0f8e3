namespace Albeno.Pos.UI.Edits
{
    /// <summary>
    /// An input the on-screen keypads (Digits, Letters) and the forms' key handlers type into. Each On* method
    /// answers whether the input took the key; Mask tells, as Masks flags, which keys it takes now.
    /// </summary>
    internal interface IEdit
    {
        bool OnDecimal();
        bool OnDelete();
        bool OnDigit(char digit);
        bool OnEnter();
        bool OnLetter(char letter);
        bool OnMultiply();
        bool OnMultiplyWeight(decimal weight);
        bool OnPacket(string packet);
        bool OnReset();
        bool OnSpace();

        long Mask { get; }
    }
}
