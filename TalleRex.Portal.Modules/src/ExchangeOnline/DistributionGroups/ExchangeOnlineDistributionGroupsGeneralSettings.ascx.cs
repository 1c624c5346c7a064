/*
 * Edits a distribution group's display name, notes, address-book visibility, managers and members.
 * On the first request Page_Load loads the account list once and gives the same list to both the
 * manager selector and the member list's selector. It also fetches the group settings and passes
 * them to Members. Filling the remaining fields is left to OnPreRender, which runs after Page_Load
 * has set GroupGeneralSettings. Save builds a new settings object from the controls and requires a
 * valid page, including at least one manager.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.Code.Helpers.Urls;
using TalleRex.Portal.ExchangeOnline.DistributionGroups.UserControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Portal.ExchangeOnline.UserControls;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Portal.ExchangeOnline.DistributionGroups
{
    public partial class ExchangeOnlineDistributionGroupsGeneralSettings : ExchangeOnline.UserControls.Tools.EoDistributionGroupsModuleBase
    {
        /// <summary>
        /// This is set only on a first-request Page_Load; nothing shown keeps it across postbacks.
        /// </summary>
        public ExchangeOnlineDistributionGroupGeneralSettings GroupGeneralSettings { get; set; }

        #region events

        protected void Page_Init(object sender, EventArgs e)
        {
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The account list is materialised once so both selectors receive the same list
                // instance.
                var accounts = ES.Services.ExchangeOnline.GetExchangeOnlineAccounts(PanelRequest.ItemID, string.Empty).ToList<ExchangeAccount>();
                eoManager.ExchangeOnlineMailboxes = accounts;
                Members.ExchangeOnlineAccountSelector.ExchangeOnlineMailboxes = accounts;

                var helper = new ExchangeOnlineHelper(this);
                GroupGeneralSettings = helper.GetDistributionGroupGeneralSettings(PanelRequest.ItemID, PanelRequest.Name);
                Members.GroupGeneralSettings = GroupGeneralSettings;
            }
        }

        /// <summary>
        /// Binding happens here, after Page_Load has fetched the settings, and only on the first
        /// request, so values typed in on a postback are not overwritten.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (!IsPostBack)
            {
                BindSettings();
            }
        }

        #endregion

        #region private methods


        private void BindSettings()
        {
            // Any exception while binding is shown as an error, and the fields after the failing
            // line are left unset.
            try
            {
                var settings = GroupGeneralSettings;

                litDisplayName.Text = settings.DisplayName;

                txtDisplayName.Text = settings.DisplayName;
                txtNotes.Text = settings.Notes;

                chkHideAddressBook.Checked = settings.HiddenFromAddressBook;

                eoManager.SetSelectedItems(settings.ManagedBy.ToArray());
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessageWithExtractingFromServerException("EXCHANGE_GET_DLIST_SETTINGS", ex);
            }
        }

        protected override bool Save()
        {
            // Page.IsValid covers the required display name and valManager, so an empty name or no
            // manager stops the save before any service call.
            if (!Page.IsValid)
                return false;

            try
            {
                // A fresh object is built rather than editing GroupGeneralSettings, which is not
                // available on this postback; only the fields set below are sent.
                var settings = new ExchangeOnlineDistributionGroupGeneralSettings();

                settings.Name = PanelRequest.Name;

                settings.DisplayName = txtDisplayName.Text;
                settings.Notes = txtNotes.Text;

                settings.HiddenFromAddressBook = chkHideAddressBook.Checked;
                settings.ManagedBy = eoManager.SelectedItems;
                // All member rows are sent regardless of their checkboxes.
                settings.Members = Members.GetItems(SelectedState.All);

                var helper = new ExchangeOnlineHelper(this);
                helper.SetDistributionGroupGeneralSettings(PanelRequest.ItemID, settings);

                messageBox.ShowSuccessMessage("EXCHANGE_UPDATE_DLIST_SETTINGS");

                // The header name changes only after the helper call has succeeded.
                litDisplayName.Text = settings.DisplayName;
            }
            catch (Exception ex)
            {
                messageBox.ShowErrorMessageWithExtractingFromServerException("EXCHANGE_UPDATE_DLIST_SETTINGS", ex);
                return false;
            }

            return true;
        }

        #endregion

        protected void valManager_ServerValidate(object source, ServerValidateEventArgs args)
        {
            // At least one manager must be selected; an empty selection makes the page invalid.
            args.IsValid = eoManager.SelectedItems.Any();
        }
    }
}
