/*
 * Form for adding, editing and deleting one peer role, with create mode chosen when the request
 * carries peer role id 0. On first load BindPeerRole fills the name, the inheritance box and the
 * module tree. GetIsAllowEdit then decides whether the user may change the role, and ShowControls
 * hides or disables inputs to match. Saving runs a fixed chain: save the role, clear its modules,
 * add the selected modules, reset the cache, then redirect. The chain stops at the first step that
 * reports a failure. IsAllowEdit is an ordinary property, so it holds a value only within the
 * request that bound it.
 */
using System;
using System.Linq;
using System.Web.UI;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;

namespace TalleRex.Portal
{
    public partial class PeerRolesEdit : TalleRexModuleBase
    {
        #region Properties

        /// <summary>
        /// PanelRequest.PeerRoleId is 0 when no role is requested, which selects create mode across
        /// the page.
        /// </summary>
        private bool IsCreateMode
        {
            get
            {
                return PanelRequest.PeerRoleId == 0;
            }
        }
        
        private bool IsAllowEdit { get; set; }

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on first load keeps posted-back form values intact for the button
            // handlers.
            if (!IsPostBack)
            {
                BindPeerRole();
            }
        }

        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            SavePeerRole();
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectBack();
        }

        protected void btnDelete_Click(object sender, EventArgs e)
        {
            DeletePeerRole();
        }

        private void BindPeerRole()
        {
            try
            {
                if (IsCreateMode)
                {
                    // Module groups for id 0 give a tree with nothing assigned; a new role is
                    // always editable and starts inheritable.
                    peerRoleModules.BindModules(PeerRoleHelper.GetModuleGroups(0));

                    IsAllowEdit = true;
                    chkInheritence.Checked = true;
                }
                else
                {
                    var role = ES.Services.Users.GetUserPeerRole(PanelRequest.PeerRoleId, PanelSecurity.SelectedUserId);

                    // A role that cannot be loaded for the selected user sends the browser back to
                    // the list instead of showing an empty form.
                    if (role == null)
                    {
                        RedirectBack();
                        return;
                    }

                    IsAllowEdit = GetIsAllowEdit(role);
                    chkInheritence.Checked = role.Inheritable;

                    txtName.Text = role.Name;

                    peerRoleModules.BindModules(PeerRoleHelper.GetModuleGroups(role.Id));
                }

                ShowControls();
            }
            catch (Exception ex)
            {
                ShowErrorMessage("PEERROLE_GET", ex);
            }
        }

        /// <summary>
        /// A user may edit only roles it owns, and a reseller may edit its own roles or roles owned
        /// by any user that GetUsers returns for it. An administrator may edit every role, and any
        /// other role may edit none.
        /// </summary>
        private static bool GetIsAllowEdit(PeerRole role)
        {
            switch (PanelSecurity.SelectedUser.Role)
            {
                case UserRole.User:
                    return PanelSecurity.SelectedUser.UserId == role.OwnerUserId;
                case UserRole.Reseller:
                    // The owner check runs first, so GetUsers is called only when the reseller is
                    // not the owner.
                    return PanelSecurity.SelectedUser.UserId == role.OwnerUserId || 
                           ES.Services.Users.GetUsers(PanelSecurity.SelectedUser.UserId, true).Any(u => u.UserId == role.OwnerUserId);
                case UserRole.Administrator:
                    return true;
                default:
                    return false;
            }
        }

        private void ShowControls()
        {
            // Delete appears only for an existing, editable role; the update button reads "Add" or
            // "Update" by mode, and it and the panel are hidden or disabled when editing is not
            // allowed.
            btnDelete.Visible = !IsCreateMode && IsAllowEdit;

            btnUpdate.Text = IsCreateMode
                                ? GetLocalizedString("Text.Add")
                                : GetLocalizedString("Text.Update");

            btnUpdate.Visible = IsAllowEdit;
            pnlPeerRoles.Enabled = IsAllowEdit;
        }

        private void SavePeerRole()
        {
            // Stops when validators such as the required name check fail.
            if (!Page.IsValid)
            {
                return;
            }

            var user = PanelSecurity.SelectedUser;

            // The role is built from the form, not loaded, so it carries the requested id (0 when
            // creating), the selected user as owner and the typed name.
            var role = new PeerRole
                {
                    Id = PanelRequest.PeerRoleId,
                    OwnerUserId = user.UserId,
                    Name = txtName.Text
                };

            // Each step shows its own message on failure and returns false, so later steps never
            // run after a failed save.
            if (!SavePeerRole(ref role))
            {
                return;
            }

            // Modules are replaced wholesale: every stored entry is cleared and the current tree
            // selection is added back, so an unchecked module disappears.
            if (!ClearPeerRoleModules(role))
            {
                return;
            }

            if (!SavePeerRoleModules(role))
            {
                return;
            }

            // Reset after each successful save.
            PeerRoleHelper.ResetCache();

            RedirectBack();
        }

        /// <summary>
        /// Takes the role by ref so that in create mode the new server-assigned id reaches
        /// ClearPeerRoleModules and SavePeerRoleModules.
        /// </summary>
        private bool SavePeerRole(ref PeerRole role)
        {
            if (IsCreateMode)
            {
                try
                {
                    var roleId = ES.Services.Users.AddPeerRole(role);

                    // AddPeerRole returns the new id, or a negative result code on failure.
                    if (roleId < 0)
                    {
                        ShowResultMessage(roleId);
                        return false;
                    }

                    // The inheritance flag is written by a follow-up UpdatePeerRole once the new
                    // id is known.
                    role.Id = roleId;
                    role.Inheritable = chkInheritence.Checked;

                    ES.Services.Users.UpdatePeerRole(role);

                }
                catch (Exception ex)
                {
                    ShowErrorMessage("PEERROLE_ADD", ex);
                    return false;
                }
            }
            else
            {
                try
                {
                    role.Inheritable = chkInheritence.Checked;
                    int updateRoleResult = ES.Services.Users.UpdatePeerRole(role);

                    // A negative return is a result code; it is shown and the save stops.
                    if (updateRoleResult < 0)
                    {
                        ShowResultMessage(updateRoleResult);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    ShowErrorMessage("PEERROLE_UPDATE", ex);
                    return false;
                }
            }

            return true;
        }

        private bool ClearPeerRoleModules(PeerRole role)
        {
            try
            {
                var result = ES.Services.Users.ClearPeerRoleModules(role.Id);

                if (result < 0)
                {
                    ShowResultMessage(result);
                    return false;
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage("PEERROLE_MODULE_CLEAR", ex);
                return false;
            }

            return true;
        }

        private bool SavePeerRoleModules(PeerRole role)
        {
            try
            {
                // Turns the tree selection into module records for the role id and adds them in
                // order, stopping at the first negative result; modules already added stay.
                var modules = PeerRoleHelper.CreateModules(role.Id, peerRoleModules.GetModules());

                foreach (var peerRoleModule in modules)
                {
                    var result = ES.Services.Users.AddPeerRoleModule(peerRoleModule);

                    if (result < 0)
                    {
                        ShowResultMessage(result);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage("PEERROLE_MODULE_ADD", ex);
                return false;
            }

            return true;
        }

        private void DeletePeerRole()
        {
            try
            {
                // Deletes by the requested id; the user stays on the form with a message unless
                // the delete succeeds.
                var result = ES.Services.Users.DeletePeerRole(PanelRequest.PeerRoleId);

                if (result < 0)
                {
                    ShowResultMessage(result);
                    return;
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage("PEERROLE_DELETE", ex);
                return;
            }

            RedirectBack();
        }

        private void RedirectBack()
        {
            Response.Redirect(NavigateURL("UserID", PanelSecurity.SelectedUserId.ToString()));
        }
    }
}
