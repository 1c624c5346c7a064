/*
 * Manages the list of peer roles for the selected user. Page_Load shows or hides table columns and
 * actions based on the selected user's role. The add button opens the edit control. The
 * inheritance button applies checkbox choices sent back in two hidden fields. The row "Copy"
 * command clones a role and its modules under a name that no other role of that user has. All role
 * lookups and updates run against PanelSecurity.SelectedUserId.
 */
using System;
using System.Linq;
using TalleRex.Portal.SkinControls;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal
{
    public partial class PeerRoles : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only administrators and resellers see the users-count column; every other role has
            // it hidden.
            if (PanelSecurity.SelectedUser.Role != UserRole.Administrator && PanelSecurity.SelectedUser.Role != UserRole.Reseller)
            {
                TablePeerRoles.Template.Columns
                    .First(x => x.ID == "ColumnRolesListUsersCount").Visible = false;
            }

            // The inheritance column and the set-inheritance action are switched together, so only
            // an administrator sees either one.
            if (PanelSecurity.SelectedUser.Role == UserRole.Administrator)
            {
                TablePeerRoles.Template.Actions
                    .First(x => x.ID == "ActionBtnSetInheritance").Visible = true;
                TablePeerRoles.Template.Columns
                    .First(x => x.ID == "ColumngGvInheritable").Visible = true;
            }
            else
            {
                TablePeerRoles.Template.Columns
                    .First(x => x.ID == "ColumngGvInheritable").Visible = false;
                TablePeerRoles.Template.Actions
                    .First(x => x.ID == "ActionBtnSetInheritance").Visible = false;
            }
        }       

        protected void btnAddItem_Click(object sender, EventArgs e)
        {
            // Passes the selected user's id so the edit control opens under the "add_peerrole" key
            // for that user.
            Response.Redirect(EditUrl("UserID", PanelSecurity.SelectedUserId.ToString(), "add_peerrole"));
        }

        protected void btnSetInheritance_Click(object sender, EventArgs e)
        {
            // Each hidden field holds dash-separated role ids, so "3-7" becomes [3, 7]; an empty
            // field splits into one empty string, which the next lines turn into an empty array.
            var yes = YesSelectedID.Value.Split('-');
            var no = NonSelectedID.Value.Split('-');

            int[] yesID = yes.Length == 1 && yes[0] == "" ? new int[0] : Array.ConvertAll(yes, int.Parse);
            int[] noID = no.Length == 1 && no[0] == "" ? new int[0] : Array.ConvertAll(no, int.Parse);
            try
            {
                // Checked ids are set inheritable first, then unchecked ones are cleared, and the
                // page reloads only after both loops finish.
                SetInheritance(yesID, true);
                SetInheritance(noID, false);
                Response.Redirect("Default.aspx?pid=PeerRoles&UserID=" + Request["UserID"]);

            }
            catch (Exception ex)
            {
                ShowErrorMessage("SET_INHERITANCE_PEER_ROLES", ex);
            }


        }
        /// <summary>
        /// Each id costs one fetch and one update; the stored role is read back so that only its
        /// Inheritable flag changes.
        /// </summary>
        private void SetInheritance(int[] idRoles, bool value)
        {
            foreach (int id in idRoles)
            {
                var role = ES.Services.Users.GetUserPeerRole(id, PanelSecurity.SelectedUserId);
                role.Inheritable = value;
                ES.Services.Users.UpdatePeerRole(role);
            }
        }

        protected void rolesList_OnRowCommand(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            // Any command other than "Copy" is ignored.
            if (e.CommandName != "Copy") return;

            try
            {
                var id = Convert.ToInt32(e.CommandArgument);
                var role = ES.Services.Users.GetUserPeerRole(id, PanelSecurity.SelectedUserId);
                // The copy is owned by the selected user, whoever owned the source role.
                role.OwnerUserId = PanelSecurity.SelectedUser.UserId;

                var existedRoles = ES.Services.Users.GetPeerRoles(PanelSecurity.SelectedUser.UserId);
                // The localized suffix is appended at least once, and again while any existing
                // role has the same name; with suffix S, "Sales" becomes "SalesS", or "SalesSS" if
                // "SalesS" is taken.
                do
                {
                    role.Name += GetSharedLocalizedString("CopySuffix");
                } while (!existedRoles.All(r => r.Name != role.Name));

                var roleId = ES.Services.Users.AddPeerRole(role);

                // A negative id is a result code, which is shown, and no modules are copied.
                if (roleId < 0)
                {
                    ShowResultMessage(roleId);
                    return;
                }

                // Modules are read from the source role id and re-added one by one with PeerRoleId
                // set to the new role.
                var modules = ES.Services.Users.GetPeerRoleModules(id);

                foreach (var module in modules)
                {
                    module.PeerRoleId = roleId;
                    ES.Services.Users.AddPeerRoleModule(module);
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage("PEERROLE_ADD", ex);
            }
        }

    }
}
