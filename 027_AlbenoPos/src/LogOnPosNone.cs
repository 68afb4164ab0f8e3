/*
 * Implements each ILogOnPos member with an empty body, so every logging call made through this
 * object returns at once and records nothing. Unlike LogOnPos, ActionLog does not forward to
 * ActionLogInput here, and no host is needed.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Albeno.Pos
{
    class LogOnPosNone :
        ILogOnPos
    {
        #region ILogOnPos Members

        public void LoyaltyScan(int itemsCount, string input)
        {
            
        }

        public void ItemInput(short type,
                              decimal count,
                              string input,
                              string error,
                              LogOnPosShortCutInput logShortCutInput)
        {
            
        }

        public void ItemInput(string name, short type, decimal count, string input, ILogOnPosType logOnPosType)
        {
            
        }

        public void ActionLog(string name, short type, ILogOnPosType logOnPosType)
        {
        }

        public void ActionLogStringCollection(IList<System.Collections.Specialized.StringCollection> documents, short type, ILogOnPosType logOnPosType)
        {
        }

        public void ActionLogReceiptItemCollection(ReceiptItemCollection collection, short type, ILogOnPosType logOnPosType, Errors error)
        {
        }

        public void ActionLogStringCollection(StringCollection documents, short type, ILogOnPosType logOnPosType)
        {
        }

        public void ActionLogInput(string name, short type, ILogOnPosType logOnPosType, string input)
        { }

        public void ActionLogInput(string name, short type, ILogOnPosType logOnPosType, string input, decimal count)
        { }

        #endregion
    }
}
