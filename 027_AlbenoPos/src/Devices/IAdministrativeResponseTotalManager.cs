/*
 * Produces a list of TotalV3 entries for an administrative response.
 */
using System.Collections.Generic;

using Albeno.IngenicoBull;

namespace Albeno.Pos.Devices
{
    internal interface IAdministrativeResponseTotalManager
    {
        IList<TotalV3> Manage();
    }
}
