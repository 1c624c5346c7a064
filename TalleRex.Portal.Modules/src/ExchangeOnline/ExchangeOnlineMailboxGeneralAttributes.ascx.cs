/*
 * Edits a mailbox's custom attributes. On the first request Page_Load reads the mailbox's general
 * data through ExchangeOnlineHelper and fills both the attribute list and the display-name label.
 * Save wraps the list's current values in ExchangeOnlineMailBoxCustomAttributes and writes them
 * back, reporting success or the caught exception.
 */
using System;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.Portal.ExchangeOnline
{
    public partial class ExchangeOnlineMailboxGeneralAttributes : ExchangeOnlineModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Loaded only on the first request, so postbacks keep the user's edits in the list.
            if (!IsPostBack)
            {
                string accountName = PanelRequest.Name;
                int itemId = PanelRequest.ItemID;
                var eoHelper = new ExchangeOnlineHelper(this);
                var attributes = eoHelper.GetMailBoxGeneralData(itemId, accountName);
                AttributesList.SetValues(attributes.CustomAttributes);

                // The display name comes from a second GetMailBoxGeneralData call for the same
                // mailbox.
                var general = eoHelper.GetMailBoxGeneralData(itemId, accountName);
                litDisplayName.Text = general.DisplayName;
            }
        }

        #region Button Panel
        /// <summary>
        /// Returns true only when the helper call completes without throwing. Any exception shows
        /// the error message and returns false.
        /// </summary>
        protected override bool Save()
        {
            var result = false;
            try
            {
                var list = AttributesList.GetValues();

                string accountName = PanelRequest.Name;
                int itemId = PanelRequest.ItemID;

                var eoHelper = new ExchangeOnlineHelper(this);
                eoHelper.SaveExchangeOnlineMailboxCustomAttributes(itemId, accountName, new ExchangeOnlineMailBoxCustomAttributes { CustomAttributes = list });

                messageBox.ShowSuccessMessage("EO_GENERAL_SETTINGS_ATTRIBUTES");
                result = true;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessage("EO_GENERAL_SETTINGS_ATTRIBUTES", ex);
                result = false;
            }
            return result;
        }
        #endregion

    }
}
