/*
 * Runs the action stored under BacksOnInsertApiType.StartLifeRefunds in the injected item
 * collection and passes its result on. If that key is absent, GetApis gives a no-op action, so the
 * result is null. A non-null error is logged when error logging is on, and its Ptr is overwritten
 * with -36 before it is returned, whatever value the action set.
 */
using log4net;
using Albeno.Pos.StartLife;

namespace Albeno.Pos.ApiComponent
{
    internal class BackOnApiManageRefundOnReceipt : IBackOnApiManage
    {
        private BacksOnInsertApiItemCollection insertHelper;

        internal BackOnApiManageRefundOnReceipt(BacksOnInsertApiItemCollection insertHelper)
        {
            this.insertHelper = insertHelper;
        }

        public Errors ExecuteErrors()
        {
            IBacksOnInsertApiErrors api = insertHelper.GetApis(BacksOnInsertApiType.StartLifeRefunds);
            Errors errors = api.Execute();

            if (errors != null)
            {
                if(Logger.Log.IsErrorEnabled)
                {
                    Logger.Log.ErrorFormat("BackOnApiManageRefundOnReceipt some errors occured on ExecuteErrors. [BacksOnInsertApiType.StartLifeRefunds]. {0}", errors.Message);
                }
                
                errors.Ptr = -36;
            }

            return errors;
        }
    }
}
