/*
 * Holds a secondary cover id and its bulk count, both set once in the constructor. PackagingDialog
 * stores one per primary cover, where an Id of 0 means no secondary cover.
 */
namespace Albeno.Pos
{
    /// <summary>
    /// Parovi za ambalažu
    /// </summary>
    internal class PackagingSecondary
    {
        internal PackagingSecondary(int _id, decimal _countPackageBase)
        {
            this.Id = _id;
            this.CountPackageBase = _countPackageBase;
        }

        public int Id
        {
            get;
            private set;
        }

        public decimal CountPackageBase
        {
            get;
            private set;
        }
    }
}
