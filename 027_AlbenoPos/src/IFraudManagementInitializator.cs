/*
 * Sets up a path for fraud management; it takes and returns nothing.
 */
using Albeno.Pos.Devices;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Configuration;

namespace Albeno.Pos
{
    internal interface IFraudManagementInitializator
    {
        void InitializePath();
    }
}
