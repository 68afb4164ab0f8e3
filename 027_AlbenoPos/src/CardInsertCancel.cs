/*
 * Insert does nothing, so a cancelled choice in CardInsertFactory ends card insertion silently.
 */
using Albeno.Pos.Devices;

namespace Albeno.Pos
{
    internal class CardInsertCancel : ICardInsert
    {
        #region ICardInsert Members

        public void Insert(IFiscal fiscal)
        {
        }

        #endregion
    }
}
