/*
 * Builds the cells of one row in a documentation passwords table from a Password record and the
 * current panel user's context. The constructor copies the record's fields, then works out the
 * pending-request, ownership and peer-availability flags. The pending and peer checks can load the
 * password's access items from the enterprise server through a lazy list, so each row fetches that
 * list at most once. The same list is shared with the lazy view-permission check. Each public Get
 * method returns one built cell model, and the text and actions cells branch on view permission,
 * ownership and whether the record is disabled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Documentation;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Code.Models.Organizations;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Documentation.Passwords;
using Access = TalleRex.EnterpriseServer.Base.Documentation.Access;

namespace TalleRex.Portal.Code.Models.Documentation.Passwords
{
    public class DataTableRowPassword
    {
        private           int       Id              { get; set; }
        private           int       UserId          { get; set; }
        private           string    UserName        { get; set; }
        private           string    Description     { get; set; }
        private           DateTime  CreatedDate     { get; set; }
        private           DateTime  UpdatedDate     { get; set; }
        private           int       CreatedBy       { get; set; }
        private           int       UpdatedBy       { get; set; }
        private           bool      IsPrivate       { get; set; }
        private           bool      IsNotAdminOrResseler { get; set; }
        private           bool      AlreadySendRequest { get; set; }
        private           bool      IsOwner         { get; set; }
        private           bool      AvailaleForPeer { get; set; }
        private           int       SpaceId         { get; set; }
        private           string    OrgReturnUrl    { get; set; }
        private           string    CancelUrl { get; set; }
        private           int       AvailableHours  { get; set; }
        public            int[]     SelectedIds     { get; }
        private DateTime? DeletedAt { get; set; }

        /// <summary>
        /// Evaluated on first use by GetActions or GetPasswordTextCell. It combines privacy,
        /// AvailableHours, the access items and the owner's authorizers, so reading it can trigger
        /// both server lookups.
        /// </summary>
        private readonly Lazy<bool> CanView;
        /// <summary>
        /// Read when the lambda first runs, not when it is created, so it picks up the Id assigned
        /// later in the constructor.
        /// </summary>
        private readonly Lazy<List<Access.AccessItem>> AccessItems;
        /// <summary>
        /// Looks up authorizers for the password's owner through the captured constructor argument
        /// rather than the UserId property.
        /// </summary>
        private readonly Lazy<List<int>> Authorizers;

        public DataTableRowPassword(PasswordsFilter filter, Password password, bool isNotAdminOrResseler, int filterSpaceId, string orgReturnUrl, string cancelUrl, int availableHours, int[] selectedIds)
        {
            CanView = new Lazy<bool>(() =>
            {
                return DocumentationHelper.CanViewItem(false, IsPrivate, AvailableHours, AccessItems.Value, Authorizers.Value);
            });
            AccessItems = new Lazy<List<Access.AccessItem>>(() =>
            {
                return ES.Services.AccessItems.GetAccessItemsByLinkedItemIdAndLinkedItemType(Id, (int)LinkedItemType.Password).ToList();
            });
            Authorizers = new Lazy<List<int>>(() =>
            {
                return ES.Services.AccessItems.GetAuthorizers(password.UserId).ToList();
            });

            // These assignments must come before the flag calls below, because IsExistPending and
            // IsAvailableForPeer read IsPrivate, and the AccessItems factory reads Id when it
            // first runs.
            Id = password.Id;
            UserId = password.UserId;
            UserName = password.UserName;
            Description = password.Description;
            CreatedDate = password.CreatedDate;
            UpdatedDate = password.UpdatedDate;
            IsPrivate = password.IsPrivate;
            CreatedBy = password.CreatedBy;
            UpdatedBy = password.UpdatedBy;
            IsNotAdminOrResseler = isNotAdminOrResseler;
            SpaceId = filterSpaceId;
            OrgReturnUrl = orgReturnUrl;
            AvailableHours = availableHours;
            SelectedIds = selectedIds;
            CancelUrl = cancelUrl;
            AlreadySendRequest = IsExistPending();
            IsOwner = GetIsOwner();
            AvailaleForPeer = IsAvailableForPeer();
            DeletedAt = password.DeletedAt;
        }
        
        /// <summary>
        /// Returns true when the logged user is also the selected user who owns the password, or is
        /// an Administrator. Otherwise it depends only on who created the record. For example, with
        /// UserId 7, selected user 7 and logged user 2 (not an admin), the result is true only when
        /// CreatedBy is 2.
        /// </summary>
        private bool GetIsOwner()
        {
            if ((UserId != PanelSecurity.SelectedUserId || PanelSecurity.LoggedUserId != PanelSecurity.SelectedUserId) && PanelSecurity.LoggedUser.Role != UserRole.Administrator)
            {
                return CreatedBy == PanelSecurity.LoggedUserId;
            }
            
            return true;
        }

        /// <summary>
        /// The input is named SelectedVmIds and carries Id as its value. It is checked only when
        /// SelectedIds is non-null and contains this Id.
        /// </summary>
        public PageDataTableCellModel GetCheckBox()
        {
            return new DataTableHelper()
                .AddInput("SelectedVmIds", Id.ToString(), x =>
                {
                    x.WithInputType("checkbox")
                        .IsChecked(SelectedIds != null && SelectedIds.Contains(Id));
                })
                .Build();
        }

        public PageDataTableCellModel GetUserNameCell()
        {
            // A null UserName is rendered as empty text.
            return new DataTableHelper()
                .AddText(string.IsNullOrEmpty(UserName) ? "" : UserName, wrap: true)
                .Build();
        }
        
        public PageDataTableCellModel GetTextCell(PasswordsFilter filter)
        {
            return GetPasswordTextCell(filter);
        }
        
        /// <summary>
        /// Tags are not loaded here. The cell carries a loading image plus linkedItemId and
        /// linkedItemType data values for the page to fetch the tags later.
        /// </summary>
        public PageDataTableCellModel GetTags()
        {
            return new DataTableHelper()
                .AddAsyncTags(OrganizationUsersHelper.GetThemedImage("loading.gif"), x =>
                {
                    x.WithData("linkedItemId", Id.ToString())
                        .WithData("linkedItemType", LinkedItemType.Password.ToString());
                })
                .Build();
        }
        
        /// <summary>
        /// ToLocalTime uses the server's time zone, and a value of Unspecified kind is treated as
        /// UTC. Formatting follows the current culture.
        /// </summary>
        public PageDataTableCellModel GetCreatedDate()
        {
            return new DataTableHelper()
                .AddText(CreatedDate.ToLocalTime().ToString(CultureInfo.CurrentCulture), wrap: true)
                .Build();
        }
        
        public PageDataTableCellModel GetUpdatedDate()
        {
            return new DataTableHelper()
                .AddText(UpdatedDate.ToLocalTime().ToString(CultureInfo.CurrentCulture), wrap: true)
                .Build();
        }
        
        public PageDataTableCellModel GetIsPrivate()
        {
            return new DataTableHelper()
                .AddText(IsPrivate ? "Yes" : "No", wrap: true)
                .Build();
        }
        
        /// <summary>
        /// A record counts as disabled whenever DeletedAt has a value.
        /// </summary>
        public PageDataTableCellModel GetIsDisabled()
        {
            return new DataTableHelper()
                .AddText(DeletedAt.HasValue ? "Yes" : "No", wrap: true)
                .Build();
        }
        
        /// <summary>
        /// Icons are appended in a fixed order: request access, edit, disable or enable, then
        /// delete. Apart from request access, every action needs the row to be viewable and the
        /// user to be an admin/reseller or the owner.
        /// </summary>
        public PageDataTableCellModel GetActions(PasswordsFilter filter)
        {
            var action = new DataTableHelper();
            // The filter stores the tag type as a number, and it is cast here for the URL
            // builders.
            var tagType = (TagType)filter.TagType;
            var isNotViewable = !CanView.Value;
            
            // Only private rows the user cannot view offer a request-access key. A non-private row
            // that fails the view check gets no actions at all.
            if (IsPrivate && isNotViewable)
            {
                action.AddImage(OrganizationUsersHelper.GetThemedImage("key_16.png"), x => x
                    .OnClick($"requestAccess('{Id}')")
                    .WithTooltip("Request access")
                    .WithCssClass("pointer"));
            }
            
            if (!isNotViewable)
            {
                if (!IsNotAdminOrResseler || IsOwner)
                {
                    // Tab view links to the inline view/edit control, keeping the tag context and
                    // space. Other views link to the standalone edit page for PanelRequest.UserID.
                    if (filter.ViewType is "tabView")
                    {
                        // Disabled records cannot be edited, so the pencil is hidden until they
                        // are enabled again.
                        if (DeletedAt is null)
                        {
                            action.AddLink(DocumentationHelper.GetViewEditPasswordsControlUrl(Id, tagType, filter.TagTypeId, filter.ItemID, PanelSecurity.SelectedUserId, SpaceId),
                                x => x.WithImage(OrganizationUsersHelper.GetThemedImage("pencil_16.png"))
                                    .WithTooltip("Edit")
                                    .WithCssClass("view-edit-password"));
                        }
                    }
                    else
                    { 
                        if (DeletedAt is null)
                        {
                            action.AddLink(DocumentationHelper.GetEditItemPageUrl(DocumentationHelper.Page.DocumentationPasswords, Id, PanelRequest.UserID),
                                x => x.WithImage(OrganizationUsersHelper.GetThemedImage("pencil_16.png")).WithTooltip("Edit"));
                        }
                    }
                }
            }
            
            if (!isNotViewable)
            {
                if (!IsNotAdminOrResseler || IsOwner)
                {
                    // Acts as a toggle: an active record offers Disable, and a disabled one offers
                    // Enable, each through its own client-side function.
                    if (DeletedAt is null)
                    {
                        action.AddImage(OrganizationUsersHelper.GetThemedImage("stop_16.png"),
                            x => x.OnClick($"disablePassword('{Id}')")
                                .WithTooltip("Disable")
                                .WithCssClass("pointer"));
                    }
                    else
                    {
                        action.AddImage(OrganizationUsersHelper.GetThemedImage("play_16.png"),
                            x => x.OnClick($"enablePassword('{Id}')")
                                .WithTooltip("Enable")
                                .WithCssClass("pointer"));
                    }
                    // Delete is offered whether or not the record is disabled.
                    action.AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"), x => x
                        .OnClick($"removePassword('{Id}')")
                        .WithTooltip("Delete")
                        .WithCssClass("pointer"));
                }
            }
            
            return action.Build();
        }

        /// <summary>
        /// A private row the user cannot view shows its description greyed out behind a warning
        /// icon. The tooltip says whether a request is already pending. Every other row links to
        /// the password's view page.
        /// </summary>
        private PageDataTableCellModel GetPasswordTextCell(PasswordsFilter filter)
        {
            var tagType = (TagType)filter.TagType;
            var isNotViewable = !CanView.Value;
            
            // Shares the same CanView value as GetActions, so both cells agree on visibility.
            if (IsPrivate && isNotViewable)
            {
                if (AlreadySendRequest)
                {
                    var pending = new DataTableHelper()
                        .AddImage(OrganizationUsersHelper.GetThemedImage("Warning_18.png"))
                        .AddText(GetPreviewPassword(Description),
                            x => x.WithTooltip("Access request has been sent.").WithCssClass("gray"),
                            wrap: true);
                    
                    return pending.Build();
                }
                else
                {
                    var privatePass = new DataTableHelper()
                        .AddImage(OrganizationUsersHelper.GetThemedImage("warning_icon_small.gif"))
                        .AddText(GetPreviewPassword(Description),
                            x => x.WithTooltip("This password is private.").WithCssClass("gray"),
                            wrap: true);
                    
                    return privatePass.Build();
                }
            }
            
            // Both branches build the same link, and only the non-tab view adds the
            // passwordDescription class to the cell.
            if (filter.ViewType is "tabView")
            {
                return new DataTableHelper()
                    .AddLink(DocumentationHelper.GetLinkedItemViewWithReturnUrl(DocumentationHelper.Page.DocumentationPasswords, tagType, filter.TagTypeId, Id, PanelSecurity.SelectedUserId),
                        x => x.WithText(GetPreviewPassword(Description)))
                    .Build();
            }
            else
            {
                return new DataTableHelper().WithCssClass("passwordDescription")
                    .AddLink(DocumentationHelper.GetLinkedItemViewWithReturnUrl(DocumentationHelper.Page.DocumentationPasswords, tagType, filter.TagTypeId, Id, PanelSecurity.SelectedUserId),
                        x => x.WithText(GetPreviewPassword(Description)))
                    .Build();
            }
        }
        
        /// <summary>
        /// Returns the text unchanged, turning null into an empty string.
        /// </summary>
        private string GetPreviewPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return string.Empty;
            }

            return password;
        }
        
        /// <summary>
        /// True only for private passwords that have a Pending access item for the logged user.
        /// Non-private passwords return false without loading access items.
        /// </summary>
        private bool IsExistPending()
        {
            if (IsPrivate)
            {
                // The null-conditional means a missing logged user compares against null and
                // matches no item.
                var isExistRequest = AccessItems.Value.Exists(ai =>
                    ai.AccessStatus == Access.AccessStatus.Pending && ai.AccessUserId == PanelSecurity.LoggedUser?.Id);
                
                if (isExistRequest)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only peers can get true. A peer whose RoleId is User and whose PeerRoleId is 0 passes
        /// without any lookup. Other peers pass for non-private passwords, or for private ones that
        /// have an Approved access item for the logged user.
        /// </summary>
        private bool IsAvailableForPeer()
        {
            if (PanelSecurity.LoggedUser.IsPeer)
            {
                if (PanelSecurity.LoggedUser.RoleId == (int)UserRole.User && PanelSecurity.LoggedUser.PeerRoleId == 0)
                    return true;
                
                if (IsPrivate)
                {
                    var isExistAllow = AccessItems.Value.Exists(ai =>
                        ai.AccessStatus == Access.AccessStatus.Approved && ai.AccessUserId == PanelSecurity.LoggedUserId);
                    if (isExistAllow)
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
    }
}
