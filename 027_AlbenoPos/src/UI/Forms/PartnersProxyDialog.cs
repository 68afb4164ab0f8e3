using System.Windows.Forms;
using Albeno.Pos;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.Hosts;
using Albeno.Pos.Devices;

namespace Albeno.Pos.UI.Forms
{
    // The partner dialog run of PartnersProxy, apart from PartnersProxy.cs: it opens the Partners form over
    // the main form Master, so it joins the build with the UI layer.
    internal partial class PartnersProxy
    {
        internal void DoSet(Host host, Master owner, bool otherEnabled, PartnersProxyFilter partnersProxyFilter)
        {
            // A partner already chosen blocks reselection; only its name is shown, so DoReset must
            // run before another pick is possible.
            if (result != null)
            {
                MessageAlert.Show(owner, result.Name);
                return;
            }
            Partners form = new Partners(host, owner, false, partnersProxyFilter);
            form.ShowDialog(owner);
            resultStatus = form.ResultStatus;
            result = form.Result;
            // All three values come from the same dialog run, so status, result and pro-forma
            // number always stay consistent.
            invoiceproFormaNo = form.InvoiceProFormaNo;
        }
    }
}
