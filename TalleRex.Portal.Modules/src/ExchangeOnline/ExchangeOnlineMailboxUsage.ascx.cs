/*
 * Shows one mailbox's usage figures without letting the user change them. On first load the page
 * fetches the usage model through ExchangeOnlineHelper, keyed by the request's ItemID and Name,
 * and copies each string value unchanged into a field box. A second helper call supplies the
 * header display name. The page has no Save override, so nothing is written back.
 */
using System;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.Providers.ExchangeOnlineServices;
using Localize = System.Web.UI.WebControls.Localize;

namespace TalleRex.Portal.ExchangeOnline
{
    public class ExchangeOnlineMailboxUsage : ExchangeOnlineModuleBase
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected System.Web.UI.WebControls.Image Image1;
        protected Localize locTitle;
        protected System.Web.UI.WebControls.Literal litDisplayName;
        protected System.Web.UI.WebControls.Image imgVipUser;
        protected System.Web.UI.WebControls.Label litServiceLevel;
        protected UserControls.ExchangeOnlineMailboxTabs tabs;
        protected Portal.UserControls.SimpleMessageBox messageBox;

        protected System.Web.UI.UpdatePanel GeneralUpdatePanel;
        protected System.Web.UI.WebControls.Panel General;
        protected UserControls.ExchangeOnlineModelFieldBox LitigationHoldDurationFieldBox;
        protected UserControls.ExchangeOnlineModelFieldBox StorageSize;
        protected UserControls.ExchangeOnlineModelFieldBox MaxReceiveSizeFieldBox;
        protected UserControls.ExchangeOnlineModelFieldBox MaxSendSizeFieldBox;
        protected UserControls.ExchangeOnlineModelFieldBox WhenCreatedFieldBox;
        protected UserControls.ExchangeOnlineModelFieldBox WhenChangedFieldBox;


        protected void Page_Load(object sender, EventArgs e)
        {
            // Values are loaded only on the first request; on a postback the field boxes keep what
            // they were given then.
            if (!IsPostBack)
            {
                string name = PanelRequest.Name;
                int accountId = PanelRequest.ItemID;

                var helper = new ExchangeOnlineHelper(this);
                var model = helper.GetMailboxUsage(accountId, name);

                LitigationHoldDurationFieldBox.Text = model.LitigationHoldDuration;
                MaxReceiveSizeFieldBox.Text = model.MaxReceiveSize;
                MaxSendSizeFieldBox.Text = model.MaxSendSize;
                WhenChangedFieldBox.Text = model.WhenChanged;
                WhenCreatedFieldBox.Text = model.WhenCreated;

                // Storage usage goes into the box named StorageSize.
                StorageSize.Text = model.StorageUsageSize;

                // General data is fetched separately because the usage model carries no display
                // name for the header.
                var generalModel = helper.GetMailBoxGeneralData(accountId, name);
                litDisplayName.Text = generalModel.DisplayName;
            }
        }

    }
}
