using System.Collections.Generic;
using System.Collections.Specialized;

namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// Builds ProfitApp slip text either as one StringCollection or as a list of them.
    /// </summary>
    internal interface IProfitAppSlipManager
    {
        StringCollection Slip();
        IList<StringCollection> GenerateSlip();
    }
}
