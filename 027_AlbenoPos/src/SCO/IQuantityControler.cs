namespace Albeno.Pos.SCO
{
    /// <summary>
    /// Decides on an item and a decimal count, given a checkCount flag, and returns a boolean.
    /// </summary>
    internal interface IQuantityControler
    { 
        bool Controler(bool checkCount, string item, decimal count);
    }
}
