/*
 * Edits a mailbox's mail tip text. On the first request Page_Load loads the current tip into the
 * MailTip field and fills the display-name label. Save sends the field's text back through
 * ExchangeOnlineHelper inside ExchangeOnlineMailboxMailTips.
 */
using System;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.ExchangeOnlineServices;


namespace TalleRex.Portal.ExchangeOnline
{
    public partial class ExchangeOnlineMailboxMailTip : ExchangeOnlineModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Loaded only on the first request, so a postback keeps the text the user typed.
            if (!IsPostBack)
            {
                string accountName = PanelRequest.Name;
                int itemId = PanelRequest.ItemID;
                var eoHelper = new ExchangeOnlineHelper(this);
                var attributes = eoHelper.GetExchangeOnlineMaiboxMailTip(itemId, accountName);
                MailTip.Text= attributes.MailTips;

                var general = eoHelper.GetMailBoxGeneralData(itemId, accountName);
                litDisplayName.Text = general.DisplayName;
            }
        }

        #region Button Panel
        /// <summary>
        /// Returns true only when the helper call completes without throwing. Any exception shows
        /// the error message and returns false.
        /// </summary>
        override protected bool Save()
        {
            var result = false;
            try
            {
                string accountName = PanelRequest.Name;
                int itemId = PanelRequest.ItemID;

                var eoHelper = new ExchangeOnlineHelper(this);
                // The field's text is sent exactly as entered.
                eoHelper.SaveExchangeOnlineMailboxTip(itemId, accountName, new ExchangeOnlineMailboxMailTips { MailTips = MailTip.Text });

                messageBox.ShowSuccessMessage("EO_MAILBOX_MAIL_TIP");
                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                messageBox.ShowErrorMessage("EO_MAILBOX_MAIL_TIP", ex);
            }
            return result;
        }
        #endregion

    }
}
