/*
 * Applies one bulk action, picked from a drop-down, to the documentation items whose checkboxes
 * are ticked in a grid or in the posted form, on behalf of the logged-in user. On first load,
 * Page_Load trims the action list, points the three tag selectors at either the user or the
 * current organization, and fills the access-period list. On execution, DoAction() collects the
 * ticked ids, drops those the user can't view, and passes the rest to DoAction(List<int>). That
 * method dispatches to a tag, peer-access or authorization helper. Every helper works on
 * LinkedItemType, which is kept in view state, and outcomes are reported through the message box.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Code.Models.Documentation;
using TalleRex.Portal.UserControls;
using TalleRex.Portal.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Access;

namespace TalleRex.Portal.Documentation
{
    public partial class DocActions : ActionListControlBase<DocActionTypes, int>
    {
        public LinkedItemType LinkedItemType
        {
            // Kept in view state so the kind of item being acted on survives postbacks; if the
            // host never sets it, items are treated as passwords.
            get { return ViewState["LinkedItemType"] != null ? (LinkedItemType) ViewState["LinkedItemType"] : LinkedItemType.Password;}
            set { ViewState["LinkedItemType"] = value; }
        }

        public string MessageBoxId { get; set; }

        /// <summary>
        /// Searched for on every access: first among the parent's controls, then on the control
        /// four levels up, so the box can sit outside the immediate container. It is null if
        /// neither holds a SimpleMessageBox with that id.
        /// </summary>
        protected SimpleMessageBox MessageBox => Parent.FindControl(MessageBoxId) as SimpleMessageBox ??
                                                 Parent.Parent.Parent.Parent.FindControl(MessageBoxId) as SimpleMessageBox;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // When the selected user has id 1, the device and location tag actions are removed
                // and both selectors are told to skip loading tags. This runs in the parent's
                // Load, which ASP.NET raises before the child selectors' Load, so PrevenLoad is
                // already set before they would call InitTags.
                if (PanelSecurity.SelectedUserId == 1)
                {
                    RemoveActionItem(DocActionTypes.AddDevicesTag);
                    RemoveActionItem(DocActionTypes.AddLocationsTag);

                    RemoveActionItem(DocActionTypes.DeleteDevicesTag);
                    RemoveActionItem(DocActionTypes.DeleteLocationsTag);

                    tagDevicesTag.PrevenLoad = true;
                    tagLocationsTag.PrevenLoad = true;
                }

                tagPeersWithAccess.IsLoadForAdmin = PanelSecurity.LoggedUser.Role == UserRole.Administrator;

                // When acting on your own account, each selector gets item id 0; when acting on
                // another user, each selector is scoped to the current organization through its
                // ItemId and IsOrg.
                if (PanelSecurity.LoggedUserId == PanelSecurity.SelectedUserId)
                {
                    tagUsersTags.ItemId = 0;
                    tagLocationsTag.ItemId = 0;
                    tagDevicesTag.ItemId = 0;
                }
                else
                {
                    int orgId;
                    tagUsersTags.ItemId = Utils.GetCurrentOrgId(out orgId);
                    tagUsersTags.IsOrg = true;

                    int orgId2;
                    tagLocationsTag.ItemId = Utils.GetCurrentOrgId(out orgId2);
                    tagLocationsTag.IsOrg = true;

                    int orgId3;
                    tagDevicesTag.ItemId = Utils.GetCurrentOrgId(out orgId3);
                    tagDevicesTag.IsOrg = true;

                }

                ddlPeriod.DataTextField = "Text";
                ddlPeriod.DataValueField = "Hours";
                // Options are built from the hours dictionary: the value is the shown text and the
                // key (hours) is the posted value. The default selection is the configured
                // available hours, which is expected to match one of the keys.
                ddlPeriod.DataSource = DocumentationHelper.GetAvailableHoursDictionary().Select(o => new {Text = o.Value, Hours = o.Key});
                ddlPeriod.DataBind();
                ddlPeriod.SelectedValue = DocumentationHelper.GetAvailableHours().ToString();
            }
        }

        /// <summary>
        /// Convert.ToInt32 gives 0 when the query string has no tagTypeId, and throws on a
        /// non-numeric value.
        /// </summary>
        protected int TagTypeId => Convert.ToInt32(Request.QueryString["tagTypeId"]);

        protected TagType TagType
        {
            get
            {
                TagType tagType;
                // A missing or unparsable tagType leaves the enum at its default value instead of
                // throwing.
                Enum.TryParse(Request.QueryString["tagType"], out tagType);
                return tagType;
            }
        }

        protected override ListItemCollection Items => ddlActions.Items;

        protected override string SelectedValue => ddlActions.SelectedValue;

        public override void ResetSelection()
        {
            ddlActions.ClearSelection();
        }

        protected bool IsSelectedUserServerAdmin => PanelSecurity.SelectedUser.Role == UserRole.Administrator;

        /// <summary>
        /// Asks the server whether the logged-in user may view the item with this id within the
        /// given hours window, using the tag type and tag type id from the query string and the
        /// current LinkedItemType.
        /// </summary>
        private bool CanView(int id, int hours)
        {
            return ES.Services.AccessItems.CanViewItem(PanelSecurity.LoggedUserId, TagType, TagTypeId, id, hours, LinkedItemType, false);
        }

        /// <summary>
        /// Dispatches on SelectedAction. The tag actions differ only in which selector supplies the
        /// tags, and each selector's current selection is read here at call time. An unlisted
        /// action returns 0 without doing anything.
        /// </summary>
        protected override int DoAction(List<int> identities)
        {
            switch (SelectedAction)
            {
                case DocActionTypes.SetRequiresAuthorization:
                    return SetRequiresAuthorization(identities);
                case DocActionTypes.AddLocationsTag:
                    return AddTags(identities, tagLocationsTag.GetSelectedTagItemModels);
                case DocActionTypes.AddDevicesTag:
                    return AddTags(identities, tagDevicesTag.GetSelectedTagItemModels);
                case DocActionTypes.AddPeersWithAccess:
                    return AddPeersWithAccess(identities);
                case DocActionTypes.AddUsersTag:
                    return AddTags(identities, tagUsersTags.GetSelectedTagItemModels);
                case DocActionTypes.DeleteDevicesTag:
                    return DeleteTags(identities, tagDevicesTag.GetSelectedTagItemModels);
                case DocActionTypes.DeleteLocationsTag:
                    return DeleteTags(identities, tagLocationsTag.GetSelectedTagItemModels);
                case DocActionTypes.DeletePeersWithAccess:
                    return DeletePeersWithAccess(identities);
                case DocActionTypes.DeleteUsersTag:
                    return DeleteTags(identities, tagUsersTags.GetSelectedTagItemModels);
                default:
                    return 0;
            }
        }

        private int DeletePeersWithAccess(List<int> identities)
        {
            // The selected peers are turned into access models (id and display text) once, and the
            // same array is then removed from every item.
            var accessItemModels = tagPeersWithAccess.GetSelectedTagItemModels.Select(s => new AccessItemModel
            {
                AccessUserId = s.Id,
                AccessUserName = s.Text

            }).ToArray();

            foreach (var noteId in identities)
                ES.Services.AccessItems.DeleteAccessItemByUserId(
                    PanelSecurity.LoggedUserId,
                    accessItemModels,
                    LinkedItemType,
                    noteId);

            return 0;
        }

        private int AddTags(List<int> identities, List<TagItemModel> tags)
        {
            // Makes one server call per item and tag pair, so 3 notes and 2 selected tags give 6
            // calls; each is stamped with local time and carries the tag text.
            foreach (var noteId in identities)
                foreach (var tag in tags)
                    ES.Services.TaggedItems.AddTaggedItemIfNotExists(
                        PanelSecurity.LoggedUserId,
                        tag.TagType,
                        tag.Id,
                        LinkedItemType,
                        noteId,
                        DateTime.Now,
                        tag.Text);

            return 0;
        }

        private int DeleteTags(List<int> identities, List<TagItemModel> tags)
        {
            // Removes each selected tag from each item with one server call per pair, keyed by tag
            // type, tag id, LinkedItemType and item id.
            foreach (var noteId in identities)
                foreach (var tag in tags)
                    ES.Services.TaggedItems.DeleteTaggedItems(
                        tag.TagType,
                        tag.Id,
                        LinkedItemType,
                        noteId);

            return 0;
        }

        private int AddPeersWithAccess(List<int> identities)
        {
            var accessItemModels = tagPeersWithAccess.GetSelectedTagItemModels.Select(s => new AccessItemModel
            {
                AccessUserId = s.Id,
                AccessUserName = s.Text

            }).ToArray();

            // Grants the selected peers approved access to each item, with every timestamp set to
            // the current UTC time and the period taken as whole hours from ddlPeriod. int.Parse
            // throws on an empty or non-numeric value, and the caller's catch turns that into an
            // error message.
            foreach (var noteId in identities)
                ES.Services.AccessItems.AddAccessItemIfNotExists(AccessStatus.Approved,
                    accessItemModels,
                    LinkedItemType,
                    noteId,
                    DateTime.UtcNow,
                    string.Empty,
                    PanelSecurity.LoggedUserId,
                    DateTime.UtcNow,
                    DateTime.UtcNow,
                    int.Parse(ddlPeriod.SelectedValue));

            return 0;
        }

        private int SetRequiresAuthorization(List<int> identities)
        {
            // Only password, note and certificate items are handled, each with one batched call
            // carrying all ids and the checkbox state; any other LinkedItemType leaves the items
            // unchanged.
            if (LinkedItemType == LinkedItemType.Password)
                ES.Services.Passwords.SetRequiresAuthorization(identities.ToArray(), chkSetRequiresAuthorization.Checked);

            if (LinkedItemType == LinkedItemType.Note)
                ES.Services.Notes.SetRequiresAuthorization(identities.ToArray(), chkSetRequiresAuthorization.Checked);

            if (LinkedItemType == LinkedItemType.Certificate)
                ES.Services.Certificates.SetRequiresAuthorization(identities.ToArray(), chkSetRequiresAuthorization.Checked);

            return 0;
        }

        protected override void DoAction()
        {
            // With neither a grid nor a checkbox name there is nowhere to read ids from.
            if (GridView == null && string.IsNullOrWhiteSpace(CheckboxesName))
                return;

            // Without a grid, the ticked values are read from the posted form by checkbox name and
            // storage field; otherwise they come from the grid's checkboxes.
            var identities = GridView == null
                ? Utils.GetCheckboxValuesFromRequestCollection<int>(Request.Form, CheckboxesName, StorageFieldName)
                : Utils.GetCheckboxValuesFromGrid<int>(GridView, CheckboxesName);

            if (SelectedAction == DocActionTypes.None)
                return;

            if (identities.Count > 0)
            {
                try
                {
                    MessageBox.HideMessage();

                    var availableHours = DocumentationHelper.GetAvailableHours();               
             
                    // Only ids the user can view within the configured hours are acted on.
                    // Example: with 5 ticked and 3 viewable, the action runs on 3 and the warning
                    // reports 3 done and 2 inaccessible.
                    var availableItemIdenties = identities.Where(o=>CanView(o, availableHours)).ToList();

                    var resultCode = DoAction(availableItemIdenties);

                    // A negative code is shown by the host module and ends processing, which skips
                    // the grid rebind; the helpers in this class all return 0.
                    if (resultCode < 0)
                    {
                        HostModule.ShowResultMessage(resultCode);
                        return;
                    }
                    if (availableItemIdenties.Count != identities.Count)
                    {
                        MessageBox.ShowWarningMessage("DocActionsCantAccess", availableItemIdenties.Count, identities.Count - availableItemIdenties.Count);
                    }
                    else
                    {
                        MessageBox.ShowSuccessMessage(Message);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.ShowErrorMessage(Message, ex);
                }

                // Rebinding after either success or a caught failure refreshes the grid with the
                // current data.
                if (GridView != null) GridView.DataBind();
            }
            else
            {
                // With no ticked items, only a warning is shown and nothing is sent to the server.
                MessageBox.ShowWarningMessage(Message);
            }
        }

        protected void btnApply_Click(object sender, EventArgs e)
        {
            // The actions listed here do nothing on Apply and run only when btnModalOk_Click calls
            // FireExecuteAction; any other action executes straight away.
            switch (SelectedAction)
            {
                case DocActionTypes.SetRequiresAuthorization:
                case DocActionTypes.AddLocationsTag:
                case DocActionTypes.AddDevicesTag:
                case DocActionTypes.AddUsersTag:
                case DocActionTypes.DeleteDevicesTag:
                case DocActionTypes.DeleteLocationsTag:
                case DocActionTypes.DeleteUsersTag:
                case DocActionTypes.AddPeersWithAccess:
                case DocActionTypes.DeletePeersWithAccess:
                    break;
                default:
                    FireExecuteAction();
                    break;
            }
        }

        protected void btnModalOk_Click(object sender, EventArgs e)
        {
            FireExecuteAction();
        }
    }
}
