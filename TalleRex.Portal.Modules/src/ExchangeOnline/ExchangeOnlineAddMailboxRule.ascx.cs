/*
 * Hosts the mailbox rule control, handing it this module's Module on every load, postbacks
 * included.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeOnline
{
    public partial class ExchangeOnlineAddMailboxRule : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            this.ruleControl.Module = this.Module;
        }
    }
}
