/*
 * Builds the cells of one row in a notes data table from a Note, deciding per cell what the
 * signed-in user may see and do. The constructor copies the note's fields and sets up three lazily
 * loaded lookups: the access items for the note, the authorizers of the note's owner, and the view
 * check built from both. It then evaluates the pending-request, ownership and peer flags once.
 * Each Get method returns a PageDataTableCellModel built with DataTableHelper. The text and action
 * cells share the same view check, so a note the user cannot view shows a placeholder and a key
 * icon instead of links.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Notes;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Documentation.Notes;

namespace TalleRex.Portal.Code.Models.Documentation.Notes
{
    public class DataTableRowNote
    {
        /// <summary>
        /// Result of DocumentationHelper.CanViewItem over the note's privacy, AvailableHours,
        /// access items and authorizers. It is evaluated on first use by the text and action cells,
        /// and at most once per row.
        /// </summary>
        private readonly Lazy<bool> CanView;
        /// <summary>
        /// Access items linked to this note, fetched from the service on first use. They are shared
        /// by the view check and by the pending and approved lookups.
        /// </summary>
        private readonly Lazy<List<AccessItem>> AccessItems;
        /// <summary>
        /// Ids the service returns as authorizers of the note's owner, fetched only if the view
        /// check is evaluated.
        /// </summary>
        private readonly Lazy<List<int>> Authorizers;
        private int Id { get; set; }
        private int UserId { get; set; }
        private string UserName { get; set; }
        private string NoteText { get; set; }
        private DateTime CreatedDate { get; set; }
        private DateTime UpdatedDate { get; set; }
        private int CreatedBy { get; set; }
        private int UpdatedBy { get; set; }
        private bool IsPrivate { get; set; }
        private bool IsNotAdminOrResseler { get; set; }
        private bool AlreadySendRequest { get; set; }
        private bool IsOwner { get; set; }
        private bool AvailaleForPeer { get; set; }
        private int SpaceId { get; set; }
        private string OrgReturnUrl { get; set; }
        private string CancelUrl { get; set; }
        private int AvailableHours { get; set; }
        /// <summary>
        /// Row ids the page has already selected; GetCheckBox marks this row checked when its Id is
        /// in the array.
        /// </summary>
        public int[] SelectedIds { get; }

        public DataTableRowNote(NotesFilter filter, Note note, bool isNotAdminOrResseler,
            int filterSpaceId, string orgReturnUrl, string cancelUrl, int availableHours, int[] selectedIds)
        {
            // These lambdas may reference AccessItems and Id before they are assigned, because
            // nothing runs until a Value is first read.
            CanView = new Lazy<bool>(() => DocumentationHelper.CanViewItem(false, IsPrivate, AvailableHours,
                AccessItems.Value, Authorizers.Value));
            AccessItems = new Lazy<List<AccessItem>>(() =>
                ES.Services.AccessItems.GetAccessItemsByLinkedItemIdAndLinkedItemType(Id,
                    LinkedItemType.Note).ToList());
            Authorizers = new Lazy<List<int>>(() =>
                ES.Services.AccessItems.GetAuthorizers(note.UserId).ToList());


            Id = note.Id;
            UserId = note.UserId;
            UserName = note.UserName;
            NoteText = note.NoteText;
            CreatedDate = note.CreatedDate;
            UpdatedDate = note.UpdatedDate;
            IsPrivate = note.IsPrivate;
            CreatedBy = note.CreatedBy;
            UpdatedBy = note.UpdatedBy;
            IsNotAdminOrResseler = isNotAdminOrResseler;
            SpaceId = filterSpaceId;
            OrgReturnUrl = orgReturnUrl;
            AvailableHours = availableHours;
            CancelUrl = cancelUrl;
            // These calls can read AccessItems.Value, whose query uses Id, so they must stay after
            // Id is assigned. For a private note, this is where the access items are first loaded.
            AlreadySendRequest = IsExistPending();
            IsOwner = GetIsOwner();
            AvailaleForPeer = IsAvailableForPeer();
            SelectedIds = selectedIds;
        }

        /// <summary>
        /// True when the note's owner, the selected user and the logged-in user are all the same,
        /// or when the logged-in user is an Administrator. Otherwise it is true only if the
        /// logged-in user created the note. Example: a non-administrator viewing another user's
        /// note they did not create gets false.
        /// </summary>
        bool GetIsOwner()
        {
            if (UserId != PanelSecurity.SelectedUserId || PanelSecurity.LoggedUserId != PanelSecurity.SelectedUserId)
            {
                if (PanelSecurity.LoggedUser.Role != UserRole.Administrator)
                {
                    return CreatedBy == PanelSecurity.LoggedUserId;
                }
            }

            return true;
        }

        public PageDataTableCellModel GetUserNameCell()
        {
            return new DataTableHelper()
                .AddText(string.IsNullOrEmpty(UserName) ? "" : UserName)
                .Build();
        }

        public PageDataTableCellModel GetTextCell(NotesFilter filter)
        {
            return GetNoteTextCell(filter);
        }

        public PageDataTableCellModel GetTags()
        {
            // No tag lookup happens in this class. The cell holds only a loading image, with the
            // note's id and LinkedItemType as data values.
            return new DataTableHelper()
                .AddAsyncTags(OrganizationUsersHelper.GetThemedImage("loading.gif"), x => x
                    .WithData("linkedItemId", Id.ToString())
                    .WithData("linkedItemType", LinkedItemType.Note.ToString()))
                .Build();
        }

        public PageDataTableCellModel GetCreatedDate()
        {
            // Invariant culture gives the same date text whatever the server's culture settings
            // are.
            return new DataTableHelper()
                .AddText(CreatedDate.ToString(CultureInfo.InvariantCulture))
                .Build();
        }

        public PageDataTableCellModel GetUpdatedDate()
        {
            return new DataTableHelper()
                .AddText(UpdatedDate.ToString(CultureInfo.InvariantCulture))
                .Build();
        }

        public PageDataTableCellModel GetIsPrivate()
        {
            return new DataTableHelper()
                .AddText(IsPrivate ? "Yes" : "No")
                .Build();
        }

        public PageDataTableCellModel GetActions(NotesFilter filter)
        {
            DataTableHelper cell = new DataTableHelper();
            var tagType = (TagType) filter.TagType;
            // Named for the private case, but true whenever the view check fails, whatever
            // IsPrivate is.
            bool isPrivateNoCanView = !CanView.Value;

            // A private note the user cannot view gets a key icon whose click calls requestAccess
            // with the note id.
            if (IsPrivate && isPrivateNoCanView)
            {
                cell.AddImage(OrganizationUsersHelper.GetThemedImage("key_16.png"), x => x.OnClick($"requestAccess('{Id}')")
                    .WithCssClass("pointer"));
            }

            // Editing needs view rights plus either IsNotAdminOrResseler being false or IsOwner
            // being true. The delete icon below uses the same condition.
            if (!isPrivateNoCanView && (!IsNotAdminOrResseler || IsOwner))
            {
                // Tab views link to the view/edit notes control, passing tag context and the space
                // id. Other views link to the notes edit page for PanelRequest.UserID.
                if (filter.ViewType == "tabView")
                {
                    cell.AddLink(DocumentationHelper.GetViewEditNotesControlUrl(Id,
                            tagType,
                            filter.TagTypeId, filter.ItemID, PanelSecurity.SelectedUserId, SpaceId),
                        x => x
                            .WithImage(OrganizationUsersHelper.GetThemedImage("pencil_16.png"))
                            .WithCssClass("view-edit-note"));
                }
                else
                {
                    cell.AddLink(DocumentationHelper.GetEditItemPageUrl(DocumentationHelper.Page.DocumentationNotes, Id,
                            PanelRequest.UserID),
                        x => x
                            .WithImage(OrganizationUsersHelper.GetThemedImage("pencil_16.png")));
                }

            }

            if (!isPrivateNoCanView && (!IsNotAdminOrResseler || IsOwner))
                cell.AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"),
                    x => x.OnClick($"removeNote('{Id}')")
                        .WithCssClass("pointer"));

            // For an administrator who is a peer, the note owner's AuthorizerPolicy setting can
            // blank the whole cell, discarding every icon added above.
            if (PanelSecurity.LoggedUser.Role == UserRole.Administrator && PanelSecurity.LoggedUser.IsPeer)
            {
                var isDisabled = Convert.ToBoolean(ES.Services.Users.GetSettingsFromOtherUser(UserId, "AuthorizerPolicy")[
                    "DocumentationDisableSendingAuthorizationMessage"]);
                if (isDisabled)
                    cell = new DataTableHelper()
                        .AddText("");
            }

            return cell.Build();
        }

        /// <summary>
        /// A private note the user cannot view shows only a "Private note" label. Its icon and
        /// tooltip change once the user has a pending access request. Otherwise the cell is a link
        /// to the note view, showing a preview of the text.
        /// </summary>
        private PageDataTableCellModel GetNoteTextCell(NotesFilter filter)
        {
            var tagType = (TagType) filter.TagType;
            bool isPrivateNoCanView = !CanView.Value;
            if (IsPrivate && isPrivateNoCanView)
            {
                if (AlreadySendRequest)
                {
                    return new DataTableHelper()
                        .AddImage(OrganizationUsersHelper.GetThemedImage("Warning_18.png"))
                        .AddText("Private note", x => x
                            .WithTooltip("Access request has been sent.")
                            .WithCssClass("gray"))
                        .Build();
                }

                return new DataTableHelper()
                    .AddImage(OrganizationUsersHelper.GetThemedImage("warning_icon_small.gif"))
                    .AddText("Private note", x => x
                        .WithTooltip("This note is private.")
                        .WithCssClass("gray"))
                    .Build();
            }

            if (filter.ViewType == "tabView")
            {
                return new DataTableHelper()
                    .AddLink(DocumentationHelper.GetLinkedItemViewWithReturnUrl(DocumentationHelper.Page.DocumentationNotes, tagType,
                            filter.TagTypeId, Id, PanelSecurity.SelectedUserId),
                        x => x
                            .WithText(GetPreviewNote(NoteText)))
                    .Build();
            }

            return new DataTableHelper()
                .AddLink(DocumentationHelper.GetLinkedItemViewWithReturnUrl(DocumentationHelper.Page.DocumentationNotes, tagType,
                        filter.TagTypeId, Id, PanelSecurity.SelectedUserId),
                    x => x
                        .WithText(GetPreviewNote(NoteText)))
                .Build();
        }

        /// <summary>
        /// Notes of 40 or more characters are cut to their first 40 plus " ...". A 45-character
        /// note becomes 40 characters plus the suffix, and an exactly 40-character note also gets
        /// the suffix. Null or empty input gives an empty string.
        /// </summary>
        private string GetPreviewNote(string note)
        {
            if (string.IsNullOrEmpty(note))
            {
                return string.Empty;
            }

            if (note.Length >= 40)
            {
                return note.Substring(0, 40) + " ...";
            }

            return note;
        }

        /// <summary>
        /// True only for a private note that has a Pending access item for the logged-in user. For
        /// public notes, the access items are never queried here.
        /// </summary>
        bool IsExistPending()
        {
            if (IsPrivate)
            {
                if (AccessItems.Value.Exists(ai =>
                    ai.AccessStatus == AccessStatus.Pending && ai.AccessUserId == PanelSecurity.LoggedUser?.Id))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Non-peers always get false. A peer whose RoleId is User and PeerRoleId is 0 gets true
        /// for any note. Other peers get true for public notes, and for private notes only when
        /// they hold an Approved access item of their own.
        /// </summary>
        bool IsAvailableForPeer()
        {
            if (PanelSecurity.LoggedUser.IsPeer)
            {
                if (PanelSecurity.LoggedUser.RoleId == (int) UserRole.User &&
                    PanelSecurity.LoggedUser.PeerRoleId == 0)
                {
                    return true;
                }

                if (IsPrivate)
                {
                    if (AccessItems.Value.Exists(ai =>
                        ai.AccessStatus == AccessStatus.Approved && ai.AccessUserId == PanelSecurity.LoggedUserId))
                    {
                        return true;
                    }
                }


                if (!IsPrivate)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        public PageDataTableCellModel GetCheckBox()
        {
            // Every row's checkbox is named SelectedVmIds and uses the note Id as its value. A
            // null SelectedIds leaves the box unchecked.
            return new DataTableHelper()
                .AddInput("SelectedVmIds", Id.ToString(), x => x.WithInputType("checkbox")
                .IsChecked(SelectedIds != null && SelectedIds.Contains(Id)))
                .Build();
        }
    }
}
