/*
 * Builds the cells of one certificate row in a documentation data table from a certificate record
 * and the current page context. The constructor copies the record and then derives the
 * pending-request, ownership and peer flags. Access items and authorizers are fetched from the
 * enterprise server only on first use, through Lazy fields shared by every check that needs them.
 * CanView combines privacy, available hours, access items and authorizers. Together with
 * IsNotAdminOrResseler and IsOwner, it decides which link, text and action icons GetTextCell and
 * GetActions produce.
 */
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Portal.Code.Models.Documentation.Certificates
{
    public class DataTableRowCertificate
    {
        /// <summary>
        /// Evaluated at most once per row. When false, GetActions and the text cell replace the
        /// normal output with access-request output.
        /// </summary>
        private readonly Lazy<bool> CanView;

        /// <summary>
        /// Access items of this certificate, loaded on first use. CanView, IsExistPending and
        /// IsAvailableForPeer all reuse them, so the service is called once per row.
        /// </summary>
        private readonly Lazy<List<EnterpriseServer.Base.Documentation.Access.AccessItem>> AccessItems;

        /// <summary>
        /// Authorizers of the certificate's owner, loaded only when CanView is first evaluated.
        /// </summary>
        private readonly Lazy<List<int>> Authorizers;

        private int Id { get; set; }

        private int UserId { get; set; }

        private string UserName { get; set; }

        private string Description { get; set; }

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

        private DateTime? DeletedAt { get; set; }

        /// <summary>
        /// Ids ticked in the table, used by GetCheckBox to restore each checkbox.
        /// </summary>
        public int[] SelectedIds { get; }

        private DateTime? Expires { get; set; }

        private string Subject { get; set; }

        private string SubjectAlternativeName { get; set; }

        public DataTableRowCertificate(TalleRex.WebPortal.Models.Filters.Documentation.Certificates.CertificatesFilter filter, TalleRex.EnterpriseServer.Base.Documentation.Certificates.Certificate cert, bool isNotAdminOrResseler, int filterSpaceId, string orgReturnUrl, string cancelUrl, int availableHours, int[] selectedIds)
        {
            // Lazy objects
            this.CanView = new Lazy<bool>(() =>
            {
                // Runs on the first read of CanView, not here. By then IsPrivate, AvailableHours
                // and the other Lazy fields have been assigned, which is why this lambda can refer
                // to AccessItems before its assignment line.
                return DocumentationHelper.CanViewItem(false, this.IsPrivate, this.AvailableHours, this.AccessItems.Value, this.Authorizers.Value);
            });
            this.AccessItems = new Lazy<List<EnterpriseServer.Base.Documentation.Access.AccessItem>>(() =>
            {
                return ES.Services.AccessItems.GetAccessItemsByLinkedItemIdAndLinkedItemType(this.Id, EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Certificate).ToList();
            });
            this.Authorizers = new Lazy<List<int>>(() =>
            {
                // Uses the constructor argument directly rather than the UserId property, so it
                // does not depend on assignment order.
                return ES.Services.AccessItems.GetAuthorizers(cert.UserId).ToList();
            });

            // Set members
            this.Id = cert.Id;
            this.UserId = cert.UserId;
            this.UserName = cert.UserName;
            this.Description = cert.Description;
            this.CreatedDate = cert.CreatedDate;
            this.UpdatedDate = cert.UpdatedDate;
            this.IsPrivate = cert.IsPrivate;
            this.CreatedBy = cert.CreatedBy;
            this.UpdatedBy = cert.UpdatedBy;
            this.IsNotAdminOrResseler = isNotAdminOrResseler;
            this.SpaceId = filterSpaceId;
            this.OrgReturnUrl = orgReturnUrl;
            this.AvailableHours = availableHours;
            this.CancelUrl = cancelUrl;
            // Must stay after Id and IsPrivate are set. For a private certificate it forces
            // AccessItems, which queries by this.Id.
            this.AlreadySendRequest = this.IsExistPending();
            this.IsOwner = this.GetIsOwner();
            // May also force AccessItems, so it too depends on IsPrivate and Id being set first.
            this.AvailaleForPeer = this.IsAvailableForPeer();
            this.DeletedAt = cert.DeletedAt;
            this.SelectedIds = selectedIds;
            this.Expires = cert.Expires;
            this.Subject = cert.Subject;
            this.SubjectAlternativeName = cert.SubjectAlternativeNames;
        }

        public PageDataTableCellModel GetSubjectAlternativeName()
        {
            return new DataTableHelper()
                .AddText(this.SubjectAlternativeName ?? "")
                .Build();
        }

        public PageDataTableCellModel GetSubject()
        {
            return new DataTableHelper()
                .AddText(this.Subject ?? "")
                .Build();
        }

        /// <summary>
        /// Returns true when the certificate belongs to the selected user and the logged user is
        /// that same user, or when the logged user is an administrator. Otherwise it is true only
        /// if the logged user created the certificate. For example, a non-administrator with id 7
        /// viewing another user's certificate with CreatedBy 7 gets true.
        /// </summary>
        private bool GetIsOwner()
        {
            var result = false;

            if (this.UserId != PanelSecurity.SelectedUserId
                || PanelSecurity.LoggedUserId != PanelSecurity.SelectedUserId)
            {
                if (PanelSecurity.LoggedUser.Role != UserRole.Administrator)
                {
                    result = this.CreatedBy == PanelSecurity.LoggedUserId;
                }
                else
                {
                    result = true;
                }
            }
            else
            {
                result = true;
            }

            return result;
        }

        public PageDataTableCellModel GetUserNameCell()
        {
            return new DataTableHelper()
                .AddText(string.IsNullOrEmpty(this.UserName) ? "" : this.UserName)
                .Build();
        }

        public PageDataTableCellModel GetTextCell(TalleRex.WebPortal.Models.Filters.Documentation.Certificates.CertificatesFilter filter)
        {
            return this.GetCertificateTextCell(filter);
        }

        /// <summary>
        /// Renders a loading image that carries linkedItemId and linkedItemType data values, the
        /// same parameter names DocumentationTagsHandler reads. The type is sent as the enum name.
        /// </summary>
        public PageDataTableCellModel GetTags()
        {
            var model = new DataTableHelper()
                .AddAsyncTags(OrganizationUsersHelper.GetThemedImage("loading.gif"), x =>
                {
                    x
                        .WithData("linkedItemId", this.Id.ToString())
                        .WithData("linkedItemType", EnterpriseServer.Base.Documentation.TaggedItems.LinkedItemType.Certificate.ToString());
                })
                .Build();

            return model;
        }

        public PageDataTableCellModel GetCreatedDate()
        {
            // Invariant culture gives the same month/day/year text whatever the request culture
            // is.
            return new DataTableHelper()
                .AddText(this.CreatedDate.ToString(System.Globalization.CultureInfo.InvariantCulture))
                .Build();
        }

        public PageDataTableCellModel GetUpdatedDate()
        {
            return new DataTableHelper()
                .AddText(this.UpdatedDate.ToString(System.Globalization.CultureInfo.InvariantCulture))
                .Build();
        }

        public PageDataTableCellModel GetIsPrivate()
        {
            return new DataTableHelper()
                .AddText(this.IsPrivate ? "Yes" : "No")
                .Build();
        }

        /// <summary>
        /// A set DeletedAt is what marks a certificate as disabled.
        /// </summary>
        public PageDataTableCellModel GetIsDisabled()
        {
            return new DataTableHelper()
                .AddText(this.DeletedAt.HasValue ? "Yes" : "No")
                .Build();
        }

        public PageDataTableCellModel GetExpires()
        {
            // A missing expiry gives an empty cell, because a Nullable<DateTime> without a value
            // formats as an empty string. Unlike the created and updated dates, this uses the
            // current culture.
            return new DataTableHelper()
                .AddText(this.Expires.ToString()?? "")
                .Build();
        }

        /// <summary>
        /// Adds action icons in a fixed order: the request-access key, the edit link, the disable
        /// or enable toggle, then delete.
        /// </summary>
        public PageDataTableCellModel GetActions(TalleRex.WebPortal.Models.Filters.Documentation.Certificates.CertificatesFilter filter)
        {
            var tableHelper = new DataTableHelper();

            var tagType = (EnterpriseServer.Base.Documentation.Tags.TagType)filter.TagType;

            var blockAccessModifiers = !CanView.Value;

            // A private certificate the user cannot view gets only the request-access key. A
            // public one that cannot be viewed gets no icons at all.
            if (this.IsPrivate && blockAccessModifiers)
            {
                tableHelper
                    .AddImage(OrganizationUsersHelper.GetThemedImage("key_16.png"), x =>
                    {
                        x
                            .OnClick($"requestAccess('{this.Id}')")
                            .WithTooltip("Request access")
                            .WithCssClass("pointer");
                    });
            }

            if (!blockAccessModifiers)
            {
                // Edit and state actions need IsNotAdminOrResseler to be false or IsOwner to be
                // true.
                if (!this.IsNotAdminOrResseler || this.IsOwner)
                {
                    // In the tab view, the edit link opens the view/edit control for the current
                    // tag and item; elsewhere it opens the certificate edit page. A disabled
                    // certificate gets no edit link in either view.
                    if (filter.ViewType == "tabView")
                    {
                        if (!this.DeletedAt.HasValue)
                        {
                            tableHelper
                                .AddLink(DocumentationHelper.GetViewEditCertificatesControlUrl(this.Id, tagType, filter.TagTypeId, filter.ItemID,
                                    PanelSecurity.SelectedUserId, this.SpaceId), x =>
                                    {
                                        x
                                            .WithImage(OrganizationUsersHelper.GetThemedImage("pencil_16.png"))
                                            .WithTooltip("Edit")
                                            .WithCssClass("view-edit-password");
                                    });
                        }
                    }
                    else
                    {
                        if (!this.DeletedAt.HasValue)
                        {
                            tableHelper
                                .AddLink(DocumentationHelper.GetEditItemPageUrl(DocumentationHelper.Page.DocumentationCertificates, this.Id, PanelRequest.UserID), x =>
                                {
                                    x
                                        .WithImage(OrganizationUsersHelper.GetThemedImage("pencil_16.png"))
                                        .WithTooltip("Edit");
                                });
                        }
                    }
                }
            }

            if (!blockAccessModifiers)
            {
                if (!this.IsNotAdminOrResseler || this.IsOwner)
                {
                    // A disabled certificate gets an Enable icon and any other certificate a
                    // Disable icon. Delete is offered in both states.
                    if (!this.DeletedAt.HasValue)
                    {
                        tableHelper
                            .AddImage(OrganizationUsersHelper.GetThemedImage("stop_16.png"), x =>
                            {
                                x
                                    .OnClick($"disableCertificate('{this.Id}')")
                                    .WithTooltip("Disable")
                                    .WithCssClass("pointer");
                            });
                    }
                    else
                    {
                        tableHelper
                            .AddImage(OrganizationUsersHelper.GetThemedImage("play_16.png"), x =>
                            {
                                x
                                    .OnClick($"enableCertificate('{this.Id}')")
                                    .WithTooltip("Enable")
                                    .WithCssClass("pointer");
                            });
                    }

                    tableHelper
                    .AddImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"), x =>
                    {
                        x
                            .OnClick($"removeCertificate('{this.Id}')")
                            .WithTooltip("Delete")
                            .WithCssClass("pointer");
                    });
                }
            }

            return tableHelper.Build();
        }

        private PageDataTableCellModel GetCertificateTextCell(TalleRex.WebPortal.Models.Filters.Documentation.Certificates.CertificatesFilter filter)
        {
            var tagType = (EnterpriseServer.Base.Documentation.Tags.TagType)filter.TagType;

            var blockAccessModifiers = !CanView.Value;

            // A private row the user cannot view shows its description as grey, unlinked text with
            // a warning icon. The tooltip tells whether this user already has a pending access
            // request.
            if (this.IsPrivate && blockAccessModifiers)
            {
                if (this.AlreadySendRequest)
                {
                    return new DataTableHelper()
                        .AddImage(OrganizationUsersHelper.GetThemedImage("Warning_18.png"))
                        .AddText(GetPreviewCertificate(this.Description), x =>
                            x
                                .WithTooltip("Access request has been sent.")
                                .WithCssClass("gray")
                        )
                        .Build();
                }

                return new DataTableHelper()
                    .AddImage(OrganizationUsersHelper.GetThemedImage("warning_icon_small.gif"))
                    .AddText(GetPreviewCertificate(this.Description), x =>
                        x
                            .WithTooltip("This password is private.")
                            .WithCssClass("gray")
                    )
                    .Build();
            }

            // A viewable row links to the item view with a return URL. Only the non-tab view adds
            // the passwordDescription CSS class.
            if (filter.ViewType == "tabView")
            {
                return new DataTableHelper()
                    .AddLink(DocumentationHelper.GetLinkedItemViewWithReturnUrl(DocumentationHelper.Page.DocumentationCertificates, tagType, filter.TagTypeId, this.Id,
                        PanelSecurity.SelectedUserId), x =>
                        {
                            x
                                .WithText(GetPreviewCertificate(this.Description));
                        })
                    .Build();
            }

            return new DataTableHelper()
                .WithCssClass("passwordDescription")
                .AddLink(DocumentationHelper.GetLinkedItemViewWithReturnUrl(DocumentationHelper.Page.DocumentationCertificates, tagType, filter.TagTypeId, this.Id,
                    PanelSecurity.SelectedUserId), x =>
                    {
                        x
                            .WithText(GetPreviewCertificate(this.Description));
                    }
                )
                .Build();
        }

        /// <summary>
        /// Maps null to an empty string and returns any other description unchanged.
        /// </summary>
        private string GetPreviewCertificate(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return string.Empty;
            }

            return password;
        }

        /// <summary>
        /// Only private certificates read access items, so public rows do not trigger the service
        /// call here. The result is true when an access item is Pending for the logged user.
        /// </summary>
        private bool IsExistPending()
        {
            if (this.IsPrivate)
            {
                var isExist = this.AccessItems.Value.Exists(ai => ai.AccessStatus == EnterpriseServer.Base.Documentation.Access.AccessStatus.Pending
                    && ai.AccessUserId == PanelSecurity.LoggedUser?.Id);

                if (isExist)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// For a peer user, RoleId 3 with PeerRoleId 0 makes every certificate available. Otherwise
        /// a public certificate is available, and a private one only with an InProgress access item
        /// for the logged user. A user who is not a peer always gets false.
        /// </summary>
        private bool IsAvailableForPeer()
        {
            var loggedUser = PanelSecurity.LoggedUser;

            if (loggedUser.IsPeer)
            {
                if (loggedUser.RoleId == 3 && loggedUser.PeerRoleId == 0)
                {
                    return true;
                }

                if (this.IsPrivate)
                {
                    var access = this.AccessItems.Value.Exists(ai => ai.AccessStatus == EnterpriseServer.Base.Documentation.Access.AccessStatus.InProgress
                        && ai.AccessUserId == PanelSecurity.LoggedUserId);

                    if (access)
                    {
                        return true;
                    }
                }

                if (!this.IsPrivate)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// The checkbox is named SelectedVmIds and carries the certificate id as its value. A null
        /// SelectedIds leaves every box unchecked.
        /// </summary>
        public PageDataTableCellModel GetCheckBox()
        {
            var model = new DataTableHelper()
                .AddInput("SelectedVmIds", this.Id.ToString(), x =>
                {
                    x
                        .WithInputType("checkbox")
                        .IsChecked(this.SelectedIds != null && this.SelectedIds.Contains(this.Id));
                })
                .Build();

            return model;
        }
    }
}
