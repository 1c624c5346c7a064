/*
 * Sets up the add-mailbox-rule page: hands this module to the rule control and indents the content
 * block by 20px when the request's pid names the global rules page.
 */
using System;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.ExchangeServer
{
    public class ExchangeAddMailboxRule : TalleRexModuleBase
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divContent;
        protected TalleRex.Portal.ExchangeServer.UserControls.ExchangeMailboxRuleControl ruleControl;

        public bool IsGlobal => Request["pid"] == "GlobalExchangeMailboxRules";

        protected void Page_Load(object sender, EventArgs e)
        {
            ruleControl.Module = Module;
            if (IsGlobal) divContent.Style.Add("margin-left", "20px");
        }
    }
}
