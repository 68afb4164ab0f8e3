/*
 * Does nothing: ExecuteErrors reports no error by returning null.
 */
using Albeno.Pos.StartLife;

namespace Albeno.Pos.ApiComponent
{
    internal class BackOnApiManageNull : IBackOnApiManage
    {
        public Errors ExecuteErrors()
        {
            return null;
        }
    }
}
