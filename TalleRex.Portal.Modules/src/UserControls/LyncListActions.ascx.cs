/*
 * Action list for Lync users. It reads the chosen action from ddlUserActions and, for Delete,
 * removes each selected user through the enterprise server Lync service. DoAction receives the
 * selected user IDs and shows a warning when there are none. The modal OK button hands control to
 * the base class's FireExecuteAction, and Cancel clears the dropdown selection. Results use 0 for
 * success and -1 for failure.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.Common;

namespace TalleRex.Portal.UserControls
{
    /// <summary>
    /// Provides list actions for Lync user list.
    /// </summary>
    public partial class LyncListActions : ActionListControlBase<LyncListActionsActionTypes, int>
    {
        #region Page Events

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        #endregion

        #region IActionListControl Members

        protected override string SelectedValue
        {
            get { return ddlUserActions.SelectedValue; }
        }

        #endregion
        public override void ResetSelection()
        {
            ddlUserActions.ClearSelection();
        }
        #region Item Management

        protected override ListItemCollection Items
        {
            get { return ddlUserActions.Items; }
        }

        #endregion
        #region Actions

        /// <summary>
        /// Returns 0 both when no IDs are given and when the selected action is not Delete.
        /// </summary>
        protected override int DoAction(List<int> userIds)
        {
            if (userIds.Count > 0)
            {
                switch (SelectedAction)
                {
                    case LyncListActionsActionTypes.Delete:
                        return DeleteUsers(userIds);
                }
            }
            else
            {
                HostModule.ShowWarningMessage(Message);
            }
            return 0;
        }

        /// <summary>
        /// Stops at the first failure: for IDs 5, 7, 9 where 7 fails, 5 is already deleted, -1 is
        /// returned and 9 is never tried.
        /// </summary>
        private int DeleteUsers(IEnumerable<int> ids)
        {
            foreach (var id in ids)
            {
                var res = DeleteUser(id);
                if (res < 0)
                {
                    return res;
                }
            }
            return 0;
        }

        #endregion

        #region Modal Events

        protected void btnModalOk_Click(object sender, EventArgs e)
        {
            FireExecuteAction();
        }

        protected void btnModalCancel_OnClick(object sender, EventArgs e)
        {
            ResetSelection();
        }

        #endregion


        protected void btnApply_Click(object sender, EventArgs e)
        {
            switch (SelectedAction)
            {
            }
        }


        #region Actions

        protected int DeleteUser(int id)
        {
            try
            {
                // Passes the current request's ItemID together with the user ID.
                ResultObject delResult = ES.Services.Lync.DeleteLyncUser(PanelRequest.ItemID, id);

                if (!delResult.IsSuccess)
                {
                    return -1;
                }
                else
                {
                    // A successful result still counts as a failure if it carries any error codes.
                    return (delResult.ErrorCodes.Count == 0) ? 0 : -1;
                }
            }
            catch (Exception)
            {
                // Any exception is turned into -1, the same code a service failure gives.
                return -1;
            }
        }

        #endregion
    }
}
