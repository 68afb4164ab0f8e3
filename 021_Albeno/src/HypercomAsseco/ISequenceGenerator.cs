namespace Albeno.HypercomAsseco
{
    /// <summary>
    /// Hands out request sequence numbers, one new number per call.
    /// </summary>
    internal interface ISequenceGenerator
    {
        ushort Next();
    }
}
