/*
 * Runs bulk actions (journaling or location) on items chosen by checkbox in a grid or in the
 * posted form. The user picks an action in ddlUserActions, and btnApply_Click calls ApplyAction,
 * which opens that action's modal panel and warns when nothing is checked. The modal OK button
 * hands control to the base class through FireExecuteAction. DoAction is the override that runs
 * the chosen action over the checked ids. Each request starts with every panel hidden, and an
 * async postback reopens the panel for the posted action. The base class sees the dropdown through
 * SelectedValue and Items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.ExchangeServer;
using TalleRex.Portal.UserControls;


namespace TalleRex.Portal
{
    public partial class DistributionListActions : TalleRex.Portal.UserControls.ActionListControlBase<DistributionListActionsActionTypes, int>
    {
        public bool ShowSetMailboxPlan { get; set; }
        /// <summary>
        /// ScriptManager of the hosting page; Page_Load uses it to tell an async postback from a
        /// normal request.
        /// </summary>
        public ScriptManager PageScripManager => ScriptManager.GetCurrent(this.Page);

        protected void Page_Load(object sender, EventArgs e)
        {
            // Hidden on every request so that at most the panel ApplyAction reopens is shown
            // afterwards.
            HideModalPopupAllPanels();

            if (!PageScripManager.IsInAsyncPostBack)
            {
                // On a normal request the location entry is taken out of the action list when
                // locationSelector disallows locations.
                if (!locationSelector.IsLocationAllowed) RemoveActionItem(UserActionTypes.SetLocation);
            }
            else
            {
                // On an async postback, the action is read back from the posted form key that
                // matches the dropdown's unique id. The action is reapplied so its panel reopens, and
                // then tblActions is refreshed.
                var postData = Request.Form.AllKeys.FirstOrDefault(x => x == ddlUserActions.UniqueID);
                // FirstOrDefault yields null when the dropdown was not posted, so nothing is
                // reapplied in that case.
                if (!string.IsNullOrEmpty(postData))
                {
                    this.ddlUserActions.SelectedValue = Request.Form[postData];
                    this.ApplyAction();
                    this.tblActions.Update();
                }
            }
        }

        protected override string SelectedValue
        {
            get
            {
                return ddlUserActions.SelectedValue;
            }
        }

        public override void ResetSelection()
        {
            this.ddlUserActions.ClearSelection();
        }

        protected override ListItemCollection Items
        {
            get
            {
                return ddlUserActions.Items;
            }
        }

        /// <summary>
        /// Returns 0 for any action other than Journaling or Location; otherwise it returns the
        /// helper's result, where a negative value is the first failing call's code.
        /// </summary>
        protected override int DoAction(List<int> userIds)
        {
            switch (SelectedAction)
            {
                case DistributionListActionsActionTypes.Journaling:
                    return SetJournaling(userIds);
                case DistributionListActionsActionTypes.Location:
                    return SetLocation(userIds);
                default:
                    return 0;
            }
        }


        /// <summary>
        /// Saves journaling for each id in order and stops at the first negative result. For ids
        /// [5, 7, 9], a -3 for 7 returns -3, leaves 5 saved and never touches 9.
        /// </summary>
        private int SetJournaling(List<int> ids)
        {
            foreach (var id in ids)
            {
                int result = wspJournalingSelect.SaveJournaling(id, null);
                if (result < 0)
                {
                    return result;
                }
            }
            return 0;
        }


        protected int SetLocation(List<int> userIds)
        {
            // A negative LocationIdInt means no location is picked, so no service call is made and
            // 0 is returned.
            if (locationSelector.LocationIdInt < 0) return 0;

            foreach (var id in userIds)
            {
                // Each account id goes with the request's ItemID, and the loop stops on the first
                // negative result as SetJournaling does.
                var result = ES.Services.Organizations.SetExchangeAccountLocationId(PanelRequest.ItemID, id, locationSelector.LocationIdInt);
                if (result < 0) return result;
            }
            return 0;
        }

        protected void btnModalOk_Click(object sender, EventArgs e)
        {
            FireExecuteAction();
        }

        /// <summary>
        /// Hide all modal popup panel child control.
        /// </summary>
        private void HideModalPopupAllPanels()
        {
            JournalingPanel.Visible = false;
            LocationPanel.Visible = false;
        }

        /// <summary>
        /// Null when CheckboxesName is blank; otherwise ids are read from GridView when one is set,
        /// else from the posted form under CheckboxesName and StorageFieldName.
        /// </summary>
        public List<int> UserIds
        {
            get
            {
                List<int> checkedUsers = null;
                if (!string.IsNullOrWhiteSpace(CheckboxesName))
                {
                    checkedUsers = GridView == null ? Utils.GetCheckboxValuesFromRequestCollection<int>(Request.Form, CheckboxesName, StorageFieldName) : Utils.GetCheckboxValuesFromGrid<int>(GridView, CheckboxesName);
                }
                return checkedUsers;
            }
        }

        private void WarningMessage(Panel panel)
        {
            // Matches on the base type, so the child is a type derived from SimpleMessageBox;
            // First throws if the panel holds none.
            var warning = (SimpleMessageBox)panel.Controls.Cast<Control>().ToList().First(x => x.GetType().BaseType == typeof(SimpleMessageBox));
            // With no checked ids the panel shows this.Message as a warning; otherwise an earlier
            // warning is cleared.
            if (!UserIds.Any()) warning.ShowWarningMessage(this.Message);
            else warning.HideMessage();
        }

        protected void btnApply_Click(object sender, EventArgs e)
        {
            ApplyAction();
        }

        private void ApplyAction()
        {
            switch (SelectedAction)
            {
                case DistributionListActionsActionTypes.Journaling:
                    JournalingPanel.Visible = true;
                    // Only the journaling panel refreshes GeneralUpdatePanel before its warning
                    // check.
                    GeneralUpdatePanel.Update();
                    WarningMessage(JournalingPanel);
                    break;
                case DistributionListActionsActionTypes.Location:
                    LocationPanel.Visible = true;
                    WarningMessage(LocationPanel);
                    break;
            }
        }
    }
}
