using System.Windows.Forms;

namespace Albeno.Pos.StartLife
{ 
    /// <summary>
    /// Runs a back-on-API step and returns its outcome as Errors.
    /// </summary>
    internal interface IBackOnApiManage
    {  
        Errors ExecuteErrors();
    }
}
