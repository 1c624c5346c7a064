/*
 * Edits which distribution groups a mailbox belongs to. On the first request Page_Load loads the
 * mailbox's current groups and all distribution groups of the item, then offers every group as a
 * choice in the editable table with the current ones preselected. The original membership is kept
 * in ViewState. Save sends that stored list together with the table's current values, so the
 * helper receives both the before and the after membership.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Portal.ExchangeOnline.UserControls.Tools;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.Portal.ExchangeOnline
{
    public partial class ExchangeOnlineMailboxMemberOf : ExchangeOnlineModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Loaded only on the first request. The original membership must survive in ViewState
            // until Save.
            if (!IsPostBack)
            {
                string accountName = PanelRequest.Name;
                int itemId = PanelRequest.ItemID;
                var eoHelper = new ExchangeOnlineHelper(this);
                var memberOf = eoHelper.GetMailboxMemberOf(itemId, accountName);
                var allDistributions = eoHelper.GetExchangeAllOnlineDistributionGroups(itemId);

                ViewState["GroupList"] = allDistributions.Select(item => item.Name).ToList();
                // Save casts this entry back to List<string>, so it must hold that type. A missing
                // entry comes back as null.
                ViewState["DistributionGroups"] = memberOf.DistributionGroups;

                // Each group appears in the table by display name and is identified by Name.
                MemberOfTable.Items = allDistributions.Select(item => new UserNameItem { DisplayName = item.DisplayName, Name = item.Name}).ToList();
                // A copy of the current membership is passed, so the table does not hold the list
                // stored in ViewState.
                MemberOfTable.SetValues(memberOf.DistributionGroups.ToList());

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
                var accountName = PanelRequest.Name;
                int itemId = PanelRequest.ItemID;

                // The original list is the one captured at first load and is not fetched again, so
                // membership changes made elsewhere since then are not reflected here.
                var memberOf = new ExchangeOnlineMailboxMemberOfUpdate
                                          {
                                              DistributionGroups = (List<string>)ViewState["DistributionGroups"],
                                              NewDistributionGroups = MemberOfTable.GetValues()
                                          };

                var eoHelper = new ExchangeOnlineHelper(this);
                eoHelper.SaveMailboxMemberOf(itemId, accountName, memberOf);

                messageBox.ShowSuccessMessage("EO_MAILBOX_MEMBER_OF");
                result = true;
            }
            catch(Exception ex)
            {
                result = false;
                messageBox.ShowErrorMessage("EO_MAILBOX_MEMBER_OF", ex);
            }
            return result;
        }
        #endregion
    }
}
