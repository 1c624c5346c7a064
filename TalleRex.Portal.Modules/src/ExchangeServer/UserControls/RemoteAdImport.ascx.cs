/*
 * Shows a modal list of remote Active Directory users from one device and imports the ticked ones
 * through the WindowsAgent service. The host must set SelectedDevice before the import button is
 * used and MainPage before an import finishes. After each import, the outcome is written to a
 * sibling "messageBox" control and MainPage is rebound.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public class RemoteAdImport : TalleRexModuleBase
    {
        protected Button btnImport;
        protected ModalPopupExtender Modal;
        protected Button btnImportUsersFake;
        protected Panel UsersImportPanel;
        protected Localize headerImportUsers;
        protected GridView gvImport;
        protected Button btnModalImport;
        protected Button btnModalCancel;

        private string AllOuLocalized => GetSharedLocalizedString("OuFilter.All");
        /// <summary>
        /// Page rebound after each import; RefershPage throws while it is null.
        /// </summary>
        public DevicesRemoteUsers MainPage { get; set; }
        /// <summary>
        /// Device whose users are listed and imported; LoadImportDialog rejects zero or negative
        /// values.
        /// </summary>
        public int SelectedDevice { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
        protected void btnImport_Click(object sender, EventArgs e)
        {
            LoadImportDialog();
        }

        private void LoadImportDialog(string ouFilter = null)
        {
            if(SelectedDevice <= 0)
            {
                throw new Exception($"Please set {nameof(SelectedDevice)} (now {SelectedDevice}) prior call {nameof(LoadImportDialog)}");
            }

            // One page starting at 0 with int.MaxValue rows, so every user of the device is loaded
            // at once.
            var usersPaged = ES.Services.WindowsAgent.GetRemoteAdUsersPaged(SelectedDevice, false, null, 
                null, null, 0, int.MaxValue, false);
            gvImport.DataSource = usersPaged.Items;
            gvImport.DataBind();

            // The grid is bound first, so the popup opens on the fresh list.
            Modal.Show();
        }

        private static string GetCorrectOuPath(string incorrectPath)
        {
            if (incorrectPath == null)
            {
                return "";
            }

            var reverse = incorrectPath.Split(',').Where(s => s.StartsWith("OU=")).Select(s => s.Substring("OU=".Length)).Reverse();
            var array = reverse.ToArray();
            return string.Join("/", array);
        }

        protected void btnModalImport_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                // Reopens the popup so the user can correct the input.
                Modal.Show();
                return;
            }
            // Expects a SimpleMessageBox with ID "messageBox" among the parent's controls; the
            // cast fails on any other type.
            var msg = (SimpleMessageBox)Parent.FindControl("messageBox");

            // Unlike ExchangeImport, an empty selection is still sent to the service.
            var selection = GetGridViewAccounts(SelectedState.Selected);

            try
            {
                ES.Services.WindowsAgent.ImportRemoteAdUsers(SelectedDevice, selection.ToArray());
            }
            catch (Exception ex)
            {
                // Both outcomes rebind MainPage so its list reflects the state after the attempt.
                msg.ShowErrorMessage("DEVICES_REMOTE_AD_IMPORT", ex);
                RefershPage();
                return;
            }

            msg.ShowSuccessMessage("DEVICES_REMOTE_AD_IMPORT");
            RefershPage();
        }

        /// <summary>
        /// Collects the integer first data key of each row whose "chkSelect" box matches state,
        /// skipping rows without that checkbox; no server lookup follows.
        /// </summary>
        private System.Collections.Generic.List<int> GetGridViewAccounts(SelectedState state)
        {
            var idSelection = new System.Collections.Generic.List<int>();
            for (int i = 0; i < gvImport.Rows.Count; i++)
            {
                var checkbox = (CheckBox)gvImport.Rows[i].FindControl("chkSelect");
                if (checkbox != null)
                {
                    var id = (int)gvImport.DataKeys[i][0];
                    if (state == SelectedState.All ||
                        (state == SelectedState.Selected && checkbox.Checked) ||
                        (state == SelectedState.Unselected && !checkbox.Checked))
                    {
                        idSelection.Add(id);
                    }
                }
            }

            return idSelection;
        }

        private void RefershPage()
        {
            if (MainPage == null)
            {
                throw new Exception($"Set {nameof(MainPage)} prior to use control");
            }
            MainPage.Rebind();
        }

        protected void btnModalCancel_OnClick(object sender, EventArgs e)
        {
            Modal.Hide();
        }
    }
}
