/*
 * Three outcomes: Success, Decline and Error. Success is 0 and so is the enum's default value.
 */
using System.Security.Cryptography;
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Data.SqlClient;

using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    internal enum ConfirmStatus
    {
        Success,
        Decline,
        Error
    }
}
