/*
 * Shows a mailbox's email addresses in the eoAddresses list and saves them back. The first request
 * reads the addresses and the mailbox's display name from the service, setting the view filter on
 * the list before its items. Save sends the list's full contents in one SaveMailBoxAddresses call
 * and reports success or error.
 */
using System;
using System.Web.UI.WebControls;
using TalleRex.Portal.ExchangeOnline.DistributionGroups.UserControls;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools.Filters;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeOnline
{
    public partial class ExchangeOnlineMailboxEmailAddresses : ExchangeOnlineModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                var accountName = PanelRequest.Name;
                var itemId = PanelRequest.ItemID;

                var eoHelper = new ExchangeOnlineHelper(this);

                var addresses = ES.Services.ExchangeOnline.GetMailboxEmailAddress(itemId, accountName);

                eoAddresses.SetViewFilter(new EoEmailAddressViewFilter());
                eoAddresses.SetItems(addresses);

                var account = eoHelper.GetMailBoxGeneralData(itemId, accountName);
                litDisplayName.Text = account.DisplayName;                
            }
        }

        protected override bool Save()
        {
            bool changesAreSaved = false;
            try
            {
                // SelectedState.All takes every item, not only selected ones, so the array sent
                // holds the whole list as currently edited.
                var addresses = eoAddresses.GetItems(SelectedState.All);

                ES.Services.ExchangeOnline.SaveMailBoxAddresses(PanelRequest.ItemID, PanelRequest.Name, addresses.ToArray(), PanelRequest.AccountID);
                messageBox.ShowSuccessMessage("EO_MAILBOX_EMAIL_ADDRESSES");
                changesAreSaved = true;
            }
            catch (Exception ex)
            {
                changesAreSaved = false;
                messageBox.ShowErrorMessage("EO_MAILBOX_EMAIL_ADDRESSES", ex);
            }
            // False when the service throws, so a caller of Save can tell the addresses were not
            // stored.
            return changesAreSaved;
        }
    }
}
