/*
 * Holds a shortcut's Name, Ptr, Quick and Service values; LogOnPos.ItemInput only checks whether
 * one was passed.
 */
namespace Albeno.Pos
{
    class LogOnPosShortCutInput
    {
        #region Property
        internal string Name { get; set; }

        internal int Ptr { get; set; }

        internal int Quick { get; set; }

        internal bool Service { get; set; }
        #endregion
    }
}
