/*
 * Builds one page of the Exchange Online mailbox table for the current package. The constructor
 * loads the support service levels and the cached package context once, and every row reuses them
 * to decide whether a service-level marker is shown. GetMailboxesPaged turns the filter's
 * mailbox-type checkboxes into a code list via GetAccounts, fetches the page through
 * ExchangeOnlineHelper and maps each item to a five-cell row. The icon and URL helpers below fill
 * those cells, and some of them make a service call per row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.Portal.Code.Consts;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.ExchangeOnline;
using TalleRex.Portal.Helpers;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Account;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;
using ServiceLevel = TalleRex.EnterpriseServer.Base.HostedSolution.ServiceLevel;

namespace TalleRex.Portal.Code.DataTableData.ExchangeOnline
{
    public class ExchangeOnlineMailBoxesDataTable : PageControlDataTable
    {
        private PackageContext _cntx;
        /// <summary>
        /// Filled once in the constructor by a service call; GetServiceLevel searches it by LevelId
        /// for each row.
        /// </summary>
        public ServiceLevel[] ServiceLevels { get; private set; }
        private readonly ExchangeOnlineHelper _helper;
        private IconsHelper _iconsHelper;

        public ExchangeOnlineMailBoxesDataTable()
        {
            _helper = new ExchangeOnlineHelper();
            ServiceLevels = ES.Services.Organizations.GetSupportServiceLevels();
            // Package context for the panel's current package; Map reads its Groups and
            // GetServiceLevel reads its Quotas.
            _cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
            _iconsHelper = new IconsHelper(new ExchangeOnlineMailBoxes());
        }

        /// <summary>
        /// Joins the type codes of the checked mailbox kinds with commas. Nothing checked yields
        /// "0", the same as Mailbox alone. Shared plus Resource yields "1,2,3", and all three
        /// checked yield "0,1,2,3".
        /// </summary>
        protected string GetAccounts(ExchangeOnlineMailBoxesFilter filter)
        {
            var list = new List<string>();

            if (!filter.Mailbox && !filter.SharedMailboxes && !filter.ResourceMailboxes)
                list.Add("0");

            if (filter.Mailbox) list.Add("0");
            if (filter.SharedMailboxes) list.Add("1");
            if (filter.ResourceMailboxes)
            {
                list.AddRange(
                    new[]
                    {
                        "2",
                        "3"
                    });
            }

            return string.Join(",", list);
        }

        public PageDataTableModel GetMailboxesPaged(ExchangeOnlineMailBoxesFilter filter)
        {
            filter.PageSize = UserPageSize(filter.PageSize);
            // The sort direction is upper-cased before it is passed on. Any item whose mapping
            // throws is dropped, so fewer rows than the page size can come back while the total
            // count is still the helper's.
            var mailboxList = _helper
                        .GetMailboxesPaged(filter.ItemID, GetAccounts(filter), filter.FilterColumn, filter.Query, filter.PageSize.Value, filter.StartRowIndex, filter.SortColumnWay.ToUpper(), true)
                        .Select(x =>
                        {
                            try
                            {
                                return Map(x, filter);
                            }
                            catch (Exception)
                            {
                                return null;
                            }
                        }).Where(o => o != null).ToList();

            return new PageDataTableModel(
                     new PageDataTabelPagingModel { TotalItems = _helper.GetMailboxesTotalCount(), Page = filter.Page, PageSize = filter.PageSize.Value }, mailboxList);
        }

        private PageDataTableRowModel Map(ExchangeOnlineMailboxTableItem model, ExchangeOnlineMailBoxesFilter filter)
        {
            var row = new PageDataTableRowModel();

            try
            {
                // The checkbox value is the user principal name, so selected rows are identified
                // by UPN.
                var checkbox = new DataTableHelper()
                    .AddInput("chkSelectedUsersIds",
                              model.UserPrincipalName,
                              x => x.WithInputType("checkbox"))
                    .Build();

                row.Cells.Add(checkbox);

                // The display-name link is resolved per row, and resolving it calls the server for
                // the account id (see GetOrganizationUserEditUrl).
                var displayName = new DataTableHelper()
                    .AddImage(GetAccountImage((int)model.AccountType))
                    .AddLink(VirtualPathUtility.ToAbsolute(GetOrganizationUserEditUrl(model.PrimaryEmailAddress, model.UserPrincipalName, filter)),
                        x => x.WithText(model.DisplayName))
                    .Build();

                row.Cells.Add(displayName);

                var userPrincipalName = new DataTableHelper()
                    .AddText(model.UserPrincipalName)
                    .Build();

                row.Cells.Add(userPrincipalName);

                var displayNameHelper = new DataTableHelper()
                    .AddText(model.PrimaryEmailAddress)
                    .AddText("&nbsp;", null, false);

                // A service-level marker is added only when three things hold: the package has the
                // Service Levels group, the user has a nonzero LevelId, and GetServiceLevel leaves
                // a name after its quota check.
                var serviceLevelExits = _cntx.Groups.ContainsKey("Service Levels");
                var org = model.OrganizationUser;
                if (org.LevelId != 0 && serviceLevelExits)
                {
                    var serviceLevel = GetServiceLevel(org.LevelId);

                    if (!string.IsNullOrEmpty(serviceLevel.LevelName))
                    {
                        // An empty color or white FFFFFF gives a transparent dot; any other value
                        // is taken as hex, so FF0000 becomes #FF0000.
                        var markerColor = string.IsNullOrEmpty(serviceLevel.Color) || serviceLevel.Color == "FFFFFF" ? "transparent" : "#" + serviceLevel.Color;
                        displayNameHelper.AddParagraf(x => x.WithChilds(ch => ch
                                                            .AddIcon("fa fa-circle", markerColor)
                                                            .AddText(serviceLevel.LevelName, c => c.WithTooltip(serviceLevel.LevelDescription))));
                    }
                }
                row.Cells.Add(displayNameHelper.Build());


                // Blank placeholder used when the security or journal icons are off, so those icon
                // slots stay in place.
                string upnImg = OrganizationUsersHelper.GetThemedImage("Exchange/blank16.gif");
                var activateHelper = new DataTableHelper()
                    .AddImage(GetEoLitigationHoldImage(model.LitigationHoldEnabled), x => x.WithTooltip("Litigation Hold Enabled"))
                    .AddImage(GetEoArchiveImage(model.ArchiveEnabled), x => x.WithTooltip("Archive Enabled"))
                    .AddImage(GetEoForwardingImage(model.ForwardingEnabled), x => x.WithTooltip("Forwarding Enabled"));

                // With email security on, the icon is a clickable row command carrying the
                // organization user's primary email address; otherwise a blank image takes the
                // slot.
                if (model.EmailSecurityEnabled)
                    activateHelper.AddRowCommand("SecurityClick", org.PrimaryEmailAddress, x => x.WithImage(OrganizationUsersHelper.GetAccountSecurityImage(model.EmailSecurityEnabled),
                        img => img.HideEmptySet(true, "primary-email")).WithTooltip("Email Security User Enabled").WithCssClass("small-image"));
                else
                    activateHelper.AddImage(upnImg, x => x.HideEmptySet(true, "primary-email").WithCssClass("small-image"));

                if (model.DailyJournalEmailEnabled)
                    activateHelper.AddImage(OrganizationUsersHelper.GetDailyJournalEmailImage(), x => x.HideEmptySet(true, "daily-journal-email").WithTooltip("Email Protection Report Enabled").WithCssClass("small-image"));
                else
                    activateHelper.AddImage(upnImg, x => x.HideEmptySet(true, "email-security-daily-journal").WithCssClass("small-image"));


                activateHelper.AddImage(GetO365Image(model.AccountId, model.OrganizationUser.IsO365Account, model.OrganizationUser.IsO365PasswordSynced, model.OrganizationUser.O365WrongAccount),
                    x => x.WithTooltip(GetO365ImageTooltip(model.AccountId, model.OrganizationUser.IsO365PasswordSynced, model.OrganizationUser.O365WrongAccount)));

                activateHelper.AddImage(GetLocationImage(model.OrganizationLocationId), x => x.WithTooltip(GetLocationTooltip(model.OrganizationLocationId)));

                // The status cell is the fifth and last cell of a normal row.
                row.Cells.Add(activateHelper.Build());

            }
            catch (Exception)
            {
                // On failure the row shows a generic error text and is padded with empty cells up to
                // five, matching the column count of a normal row.
                row.Cells.Add(new DataTableHelper().AddText("Error loading mailbox").Build());
                // Cells built before the failure are kept. If it happened after two cells, the
                // error text is the third cell and two blanks follow; after four cells, no padding
                // is added.
                while (row.Cells.Count < 5)
                {
                    row.Cells.Add(new DataTableHelper().AddText("").Build());
                }
            }

            return row;
        }

        public string GetAccountImage(int accountTypeId)
        {
            return _iconsHelper.GetAccountTypeImage(accountTypeId);
        }

        /// <summary>
        /// Looks up the account id through a service call keyed by PanelRequest.ItemID and the UPN,
        /// then builds the eo_mailbox_edit_features URL for the current package. The identity
        /// argument becomes the Name parameter.
        /// </summary>
        public string GetOrganizationUserEditUrl(string identity, string upn, ExchangeOnlineMailBoxesFilter filter)
        {
            var accountId = ES.Services.ExchangeOnline.GetAccountIdByEoIdentity(PanelRequest.ItemID, upn);
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), "eo_mailbox_edit_features", filter.Pid, filter.Mid,
                 "Name=" + identity,
                 "ItemID=" + PanelRequest.ItemID.ToString(),
                 "AccountId=" + accountId,
                 "Context=EO");
        }

        /// <summary>
        /// Returns an empty string for level 0 or for a level that GetServiceLevel blanks;
        /// otherwise returns a div whose span shows the name, with the description as its title.
        /// </summary>
        public string GetServiceLevelHtml(int levelId)
        {
            if (levelId == 0)
            {
                return "";
            }

            var serviceLevel = GetServiceLevel(levelId);

            if (string.IsNullOrEmpty(serviceLevel.LevelName))
            {
                return "";
            }

            return "<div style = \"margin-top: 10px; font-weight: 500;\"><span title = \"" + serviceLevel.LevelDescription + "\">" + serviceLevel.LevelName + "</span></div>";
        }

        /// <summary>
        /// Takes the first level with a matching id, or a placeholder with an empty name and
        /// description. The name and description are then cleared unless the package has a quota
        /// named ServiceLevel. plus the name with a nonzero allocated value. For example, a level
        /// named Gold whose quota ServiceLevel.Gold is allocated 0 is hidden.
        /// </summary>
        private ServiceLevel GetServiceLevel(int levelId)
        {
            var serviceLevel = ServiceLevels.Where(x => x.LevelId == levelId)
                                   .DefaultIfEmpty(new ServiceLevel { LevelName = "", LevelDescription = "" })
                                   .FirstOrDefault();

            if (!(!string.IsNullOrEmpty(serviceLevel.LevelName) && _cntx.Quotas.ContainsKey("ServiceLevel." + serviceLevel.LevelName) && _cntx.Quotas["ServiceLevel." + serviceLevel.LevelName].QuotaAllocatedValue != 0))
            {
                serviceLevel.LevelName = "";
                serviceLevel.LevelDescription = "";
            }

            return serviceLevel;
        }

        /// <summary>
        /// These icon and tooltip methods hand their flags straight to the IconsHelper created for
        /// ExchangeOnlineMailBoxes.
        /// </summary>
        public string GetO365Image(int accountId, bool isO365User, bool isPasswordSynced, bool isO365Cracked)
        {
            return _iconsHelper.GetO365Image(accountId, isO365User, isPasswordSynced, isO365Cracked);
        }

        public string GetO365ImageTooltip(int accountId, bool isPasswordSynced, bool isO365Cracked)
        {
            return _iconsHelper.GetO365ImageTooltip(accountId, isPasswordSynced, isO365Cracked);
        }

        public string GetEoArchiveImage(bool isArchiveEnabled)
        {
            return _iconsHelper.GetEoArchiveImage(isArchiveEnabled);
        }

        public string GetEoLitigationHoldImage(bool isLitigationEnabled)
        {
            return _iconsHelper.GetEoLitigationHoldImage(isLitigationEnabled);
        }

        public string GetEoForwardingImage(bool isForwardingEnabled)
        {
            return _iconsHelper.GetEoForwardingImage(isForwardingEnabled);
        }

        /// <summary>
        /// Only positive ids are looked up. Zero or a negative id gives an empty string, and a null
        /// location from the server gives null.
        /// </summary>
        public string GetLocationTooltip(int locationId)
        {
            var tooltip = "";
            if (locationId > 0)
            {
                var org = ES.Services.Organizations.GetOrganizationLocationFast(locationId);
                tooltip = org?.LocationName;
            }

            return tooltip;
        }

        /// <summary>
        /// Positive location ids get the location icon and all others the blank one, both under the
        /// theme's Exchange folder.
        /// </summary>
        public string GetLocationImage(int locationId)
        {
            var img = "blank16.gif";
            if (locationId > 0)
            {
                img = "location16.png";
            }
            return GetThemedImage("Exchange/" + img);
        }

        public string GetThemedImage(string imageUrl)
        {
            return PortalUtils.GetThemedImage(imageUrl);
        }

    }
}
