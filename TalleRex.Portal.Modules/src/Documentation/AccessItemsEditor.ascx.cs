/*
 * Edits an in-memory list of per-user access entries for one linked item and keeps that list in
 * ViewState between postbacks. DataBind fills the period dropdown and the list view, and each
 * button handler reads DataSource, changes it, stores it back and rebinds the list view. Entries
 * are keyed by AccessUserId: adding a user who is already listed updates that entry instead of
 * adding a second one. Nothing here saves the list elsewhere; the page that hosts the control
 * reads DataSource when it needs the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.Portal.Code.Helpers;

namespace TalleRex.Portal.Documentation
{
    public partial class AccessItemsEditor : System.Web.UI.UserControl
    {
        public AccessItemsEditor()
        {
            // Starts each new control instance with an empty list, so the handlers below can read
            // DataSource before anything else has set it.
            DataSource = new List<AccessItem>();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every load, so the tag selector learns each request whether the logged user
            // is an administrator.
            peerWithAccess.IsLoadForAdmin = PanelSecurity.LoggedUser.Role == UserRole.Administrator;
        }

        public bool ReadOnly
        {
            get
            {
                // A value that was never set reads as false, so the control is editable by
                // default.
                return ViewState["ReadOnly"] != null && (bool)ViewState["ReadOnly"];
            }
            set
            {
                ViewState["ReadOnly"] = value;
            }
        }

        public int LinkedItemId
        {
            get
            {
                return ViewState["LinkedItemId"] == null ? 0 : (int)ViewState["LinkedItemId"];
            }
            set
            {
                ViewState["LinkedItemId"] = value;
            }
        }

        public LinkedItemType LinkedItemType
        {
            get
            {
                // A value that was never set reads as the enum value 0.
                return ViewState["LinkedItemType"] == null ? 0 : (LinkedItemType)ViewState["LinkedItemType"];
            }
            set
            {
                ViewState["LinkedItemType"] = value;
            }
        }

        public List<AccessItem> DataSource
        {
            get
            {
                // The list lives in ViewState, so it has to survive ViewState serialization, and
                // the handlers' changes last only because each one assigns the list back.
                return ViewState["DataSource"] as List<AccessItem>;
            }
            set
            {
                ViewState["DataSource"] = value;
            }
        }

        public override void DataBind()
        {
            BindPeriod();
            BindItems();

            // In read-only mode the selector is told not to load, and the action column, buttons,
            // select-all cell and tag panel are all hidden.
            peerWithAccess.PrevenLoad = ReadOnly;
            cellActions.Visible = pnlButtons.Visible = cellSelectAll.Visible = pnlTagSelector.Visible = !ReadOnly;
        }

        private void BindItems()
        {
            lvItems.DataSource = DataSource.Select(o =>
            {
                var userId = o.AccessUserId;
                // Entries whose user lookup returns null or a blank name are dropped by the Where
                // below; they stay in DataSource but are not shown.
                var userName = ES.Services.Users.GetUserById(o.AccessUserId)?.GetFullName();
                var hours = o.ViewAvaialbleHours;
                // A value of -1 (set by AddLoggedUser) is shown as DateTime.MaxValue. Otherwise
                // the base time is SettedAccessAvailable, or UpdatedDate when that is null, plus
                // the hours (0 when null), converted to local time. For example, 10:00 UTC plus 24
                // hours gives 10:00 UTC the next day.
                var dt = hours == -1 ? DateTime.MaxValue : ((o.SettedAccessAvailable ?? o.UpdatedDate).AddHours(o.ViewAvaialbleHours ?? 0)).ToLocalTime();
                return new { userId, UserName = userName, dt };
            }).Where(o => !string.IsNullOrEmpty(o.UserName));
            lvItems.DataBind();
        }

        private void BindPeriod()
        {
            ddlPeriod.DataTextField = "Text";
            ddlPeriod.DataValueField = "Hours";
            // Each dictionary key becomes the item value and each dictionary value becomes the
            // item text. The handlers later parse the selected key with int.Parse.
            ddlPeriod.DataSource = DocumentationHelper.GetAvailableHoursDictionary().Select(o => new { Text = o.Value, Hours = o.Key });
            ddlPeriod.DataBind();
            ddlPeriod.SelectedValue = DocumentationHelper.GetAvailableHours().ToString();
        }

        protected void lvItems_ItemCommand(object sender, ListViewCommandEventArgs e)
        {
            if (e.CommandName == "DeleteItem")
            {
                var ds = this.DataSource;
                // First throws when no entry has this user id, so the command argument must be the
                // id of a listed entry.
                ds.Remove(ds.First(o => o.AccessUserId == int.Parse(e.CommandArgument?.ToString())));
                DataSource = ds;
                BindItems();
            }
        }

        public void AddLoggedUser()
        {
            // When the logged user id is 1, the method returns without adding an entry.
            if (PanelSecurity.LoggedUserId == 1)
                return;

            var ds = this.DataSource ?? new List<AccessItem>();

            ds.Add(new AccessItem
            {
                AccessUserId = PanelSecurity.LoggedUserId,
                AccessStatus = AccessStatus.Accepted,
                CreatedDate = DateTime.UtcNow,
                LinkedItemId = LinkedItemId,
                LinkedItemType = LinkedItemType,
                UpdatedDate = DateTime.UtcNow,
                UpdatedBy = PanelSecurity.LoggedUserId,
                ViewAvaialbleHours = -1,
                SettedAccessAvailable = DateTime.UtcNow
            });

            DataSource = ds;
            BindItems();
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            var ds = this.DataSource;

            foreach (var item in peerWithAccess.GetSelectedTagItemModels)
            {
                var exists = ds.FirstOrDefault(o => o.AccessUserId == item.Id);
                // When the user is already listed, that entry's status, period and timestamps are
                // refreshed, so there is still only one entry per user.
                if (exists != null)
                {
                    exists.AccessStatus = AccessStatus.Accepted;
                    exists.UpdatedDate = DateTime.UtcNow;
                    exists.UpdatedBy = PanelSecurity.LoggedUserId;
                    exists.ViewAvaialbleHours = int.Parse(ddlPeriod.SelectedValue);
                    exists.SettedAccessAvailable = DateTime.UtcNow;
                }
                else
                {
                    ds.Add(new AccessItem
                    {
                        AccessUserId = item.Id,
                        AccessStatus = AccessStatus.Accepted,
                        CreatedDate = DateTime.UtcNow,
                        LinkedItemId = LinkedItemId,
                        LinkedItemType = LinkedItemType,
                        UpdatedDate = DateTime.UtcNow,
                        UpdatedBy = PanelSecurity.LoggedUserId,
                        ViewAvaialbleHours = int.Parse(ddlPeriod.SelectedValue),
                        SettedAccessAvailable = DateTime.UtcNow
                    });
                }
            }

            // Clears the selector's selection after adding, so pressing the button again does not
            // add the same users.
            peerWithAccess.SetSelectedTagItemModels(new List<string>());

            DataSource = ds;
            BindItems();

        }

        protected void bntDeleteSelected_Click(object sender, EventArgs e)
        {
            var ds = this.DataSource;
            // Ids come from each row's hidden field, and only rows whose checkbox is ticked are
            // used. Each id must still be present in DataSource, or First throws.
            foreach (var id in lvItems.Items.Where(i => ((CheckBox)i.FindControl("chkSelectItem")).Checked).Select(o => int.Parse(((HiddenField)o.FindControl("hdnId")).Value)))
            {
                ds.Remove(ds.First(o => o.AccessUserId == id));
            }
            DataSource = ds;
            BindItems();
        }

        protected void btnUpdateSelected_Click(object sender, EventArgs e)
        {
            var ds = this.DataSource;
            foreach (var id in lvItems.Items.Where(i => ((CheckBox)i.FindControl("chkSelectItem")).Checked).Select(o => int.Parse(((HiddenField)o.FindControl("hdnId")).Value)))
            {
                var item = ds.First(o => o.AccessUserId == id);
                item.AccessStatus = AccessStatus.Accepted;
                item.UpdatedDate = DateTime.UtcNow;
                item.UpdatedBy = PanelSecurity.LoggedUserId;
                // Applies the currently selected period to each ticked entry and restarts its
                // window from now.
                item.ViewAvaialbleHours = int.Parse(ddlPeriod.SelectedValue);
                item.SettedAccessAvailable = DateTime.UtcNow;
            }
            DataSource = ds;
            BindItems();
        }

        protected void chkSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            foreach (var chk in lvItems.Items.Select(i => ((CheckBox)i.FindControl("chkSelectItem"))))
            {
                // Only changes the checkboxes of the rows shown now; DataSource is not touched.
                chk.Checked = chkSelectAll.Checked;
            }
        }
    }
}
