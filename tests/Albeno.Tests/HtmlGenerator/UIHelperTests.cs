using Albeno.HTMLGenerator;
using SYVEREL.Common;
using Xunit;

namespace Albeno.Tests.HtmlGenerator
{
    public class UIHelperTests
    {
        [Fact]
        public void InfoScreenShowsTheStateAndValuesInTheTemplate()
        {
            const string template = "<div>_ElemStatus_</div><div>_unsent_</div>_indikatori_";

            var page = UIHelper.GetInfoScreen(template, SYVERELState.online, true, "ACS", true, false, false, false, 3, null, false);
            Assert.Contains("color:#19a746\"><strong>AKTIVAN</strong>", page);
            Assert.Contains("<label id=\"uns\">3</label>", page);
            Assert.Contains("<label id=\"readname\">(ACS)</label>", page);

            var locked = UIHelper.GetInfoScreen(template, SYVERELState.locked, true, "", false, false, false, false, 0, null, false);
            Assert.Contains("ZAKLJU&#268;AN", locked);
        }
    }
}
