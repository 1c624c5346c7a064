/*
 * Builds the rows of two domain tables for one organization: an Exchange view and an organization
 * view. Each table is one page that holds every domain. Both public methods pass their own row
 * mapper to GetDomainNames. That method stores the organization's Azure AD domain service in a
 * field when Azure settings exist, then loads the domains and hands them to the mapper. The
 * mappers read that field to mark the matching domain, so the lookup must run before mapping. The
 * cell helpers append to the row in call order, so the order of calls inside a mapper is the
 * column order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.EmailSecurity;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;

namespace TalleRex.Portal.Code.DataTableData
{
    public class ExchangeDomainNamesDataTable
    {
        /// <summary>
        /// Set only by GetDomainNames, and read by both mappers through AddEditLink. When it is
        /// null the mappers pass a null name, and no row gets the Azure image.
        /// </summary>
        AzureResource _azureADDomainService;
        public PageDataTableModel GetExchangeDomainNames()
        {
            return GetDomainNames(MapExchangeDomains);
        }

        public PageDataTableModel GetOrganizationDomainNames()
        {
            return GetDomainNames(MapOrganizationDomains);
        }
        /// <summary>
        /// The map decides the columns; both maps return an empty list for a null array, and the
        /// count is zero for it.
        /// </summary>
        private PageDataTableModel GetDomainNames(Func<OrganizationDomainName[], IEnumerable<PageDataTableRowModel>> map)
        {
            // Only a non-null OrganizationAzureSettings leads to loading the Azure AD domain
            // service.
            if (ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID).OrganizationAzureSettings != null)
            {
                _azureADDomainService = ES.Services.MicrosoftOnline.GetAzureADDomainService(PanelRequest.ItemID);
            }
            var items = ES.Services.Organizations.GetOrganizationDomains(PanelRequest.ItemID);
            // The count is taken before mapping and serves as both the total and the page size, so
            // the table is a single page with every domain. With 3 domains it reports TotalItems
            // 3, Page 1 and PageSize 3.
            var rowsCount = items?.Length ?? 0;
            var rows = map(items);

            return new PageDataTableModel(new PageDataTabelPagingModel
            {
                TotalItems = rowsCount,
                Page = 1,
                PageSize = rowsCount
            }, rows);
        }

        /// <summary>
        /// Adds the first cell: a link to the domain's records edit page, labelled with the domain
        /// name. It also adds an Azure AD DS image when the name equals the Azure service name
        /// ignoring case, so "Example.COM" matches "example.com". A null or empty service name
        /// skips the comparison, so no image is added.
        /// </summary>
        private void AddEditLink(OrganizationDomainName tableRow, PageDataTableRowModel row, string azureDomainServiceDomain)
        {
            var domainLink = OrganizationUsersHelper.GetThemedImage("Exchange/aadds_16.png");

            var link = new DataTableHelper()
                .AddLink(OrganizationUsersHelper.GetDomainRecordsEditUrl(tableRow.DomainId), x =>
                {
                    x.WithText(tableRow.DomainName);
                });

            if (!string.IsNullOrEmpty(azureDomainServiceDomain) && tableRow.DomainName.Equals(azureDomainServiceDomain, StringComparison.OrdinalIgnoreCase))
            {
                link.AddImage(domainLink, x =>
                {
                    x
                    .WithAlt("Azure AD DS")
                    .WithTooltip("Azure AD Domain Service")
                    .WithCssClass("small-image");
                });
            }

            row.Cells.Add(link
                .Build());
        }

        /// <summary>
        /// Adds a radio input with the same name "DefaultDomain" on every row and the row's
        /// DomainId as value. It is checked only for the domain flagged IsDefault.
        /// </summary>
        private void AddDefaultRadioButton(OrganizationDomainName tableRow, PageDataTableRowModel row)
        {
            row.Cells.Add(
                new DataTableHelper()
                .AddInput("DefaultDomain", tableRow.DomainId.ToString(), x =>
                {
                    x
                    .IsChecked(tableRow.IsDefault)
                    .WithInputType("radio")
                    .WithCssClass("center-block text-center");
                })
                .Build());
        }

        private void AddOfficeCell(OrganizationDomainName tableRow, PageDataTableRowModel row)
        {
            var domainDataHelper = new DataTableHelper();
            // The resource key is built from the enum's name, so Unknown looks up
            // "MosDomainTypes.Unknown". A missing or empty text adds no paragraph.
            var officeText = OrganizationUsersHelper.GetSharedLocalizedString("TalleRex", "MosDomainTypes." + tableRow.MosDomainType);
            if (!string.IsNullOrEmpty(officeText))
            {
                domainDataHelper.AddParagraf(x =>
                {
                    x.WithChilds(ch =>
                    {
                        ch.AddText(officeText);
                    });
                });
            }
            // The not-verified note appears only for an unverified domain with a known Office 365
            // type; Unknown domains never get it.
            if (!tableRow.MosIsVerified && tableRow.MosDomainType != MosDomainTypes.Unknown)
            {
                domainDataHelper.AddParagraf(x =>
                {
                    x.WithChilds(ch =>
                    {
                        ch.AddText(OrganizationUsersHelper.GetLocalizedString("lblNotVerified.Text", "exchangeserver", PanelRequest.Ctl));
                    });
                });
            }
            // The cell is added even when both paragraphs were skipped, so the row keeps its cell
            // count.
            row.Cells.Add(
                domainDataHelper
                .Build());
        }

        /// <summary>
        /// Adds a pencil command named "EditO365Settings" that carries the DomainId as its
        /// argument.
        /// </summary>
        private void AddOfficeSettingsCell(OrganizationDomainName tableRow, PageDataTableRowModel row)
        {
            row.Cells.Add(new DataTableHelper()
                .AddRowCommand("EditO365Settings", tableRow.DomainId.ToString(), x =>
                {
                    x
                    .WithImage(OrganizationUsersHelper.GetThemedImage("pencil_16.png"))
                    .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdEditO365Settings.ToolTip", "exchangeserver", PanelRequest.Ctl))
                    .WithCssClass("center-block text-center btn btn-link");
                })
                .Build());
        }

        private void AddDnsEnableIcon(OrganizationDomainName tableRow, PageDataTableRowModel row)
        {
            // A non-zero ZoneItemID shows the ok glyph. Zero gives an empty class, but a cell is
            // still added so the column stays in place.
            row.Cells.Add(new DataTableHelper()
                .AddIcon(tableRow.ZoneItemID != 0 ? "glyphicon glyphicon-ok" : "")
                .Build());
        }

        /// <summary>
        /// Unlike the other helpers, this appends to the caller's action helper rather than the
        /// row, so the caller decides when the actions cell is built.
        /// </summary>
        protected void AddDeleteRowAction(OrganizationDomainName tableRow, DataTableHelper rowActions)
        {
            rowActions.AddRowCommand("DeleteItem", tableRow.DomainId.ToString(), x =>
            {
                x
                .WithConfirmation("Are you sure you want to delete selected domain?")
                .WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))
                .WithTooltip(OrganizationUsersHelper.GetLocalizedString("cmdDelete.ToolTip", "exchangeserver", PanelRequest.Ctl));
            });
        }

        /// <summary>
        /// Office 365 columns need both the package's "MicrosoftOnlineServices" group and a tenant
        /// id. The tenant id comes from organization settings fetched by a separate service call.
        /// </summary>
        private bool GetMosEnabled()
        {
            var settings = ES.Services.Organizations.GetOrganizationO365Settings(PanelRequest.ItemID);
            return PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId).Groups.ContainsKey("MicrosoftOnlineServices") && settings.TenantId != null;
        }

        /// <summary>
        /// Asks the server whether a hosted organization uses the domain. The mappers call this
        /// once for each row.
        /// </summary>
        private bool CheckDomainUsedByHostedOrganization(int domainId)
        {
            return ES.Services.Organizations.CheckDomainUsedByHostedOrganization(PanelRequest.ItemID, domainId);
        }
        /// <summary>
        /// Builds the Exchange rows in this column order: edit link, optional route dropdown,
        /// accepted domain type dropdown, Change button, default radio, DNS icon, Office 365 type,
        /// Office 365 settings, and actions.
        /// </summary>
        private IEnumerable<PageDataTableRowModel> MapExchangeDomains(OrganizationDomainName[] table)
        {
            var rows = new List<PageDataTableRowModel>();
            // The quota check runs before the null check, so it is made even with no domains. When
            // the quota is off, every row leaves out the route column.
            var mailRouting = PackagesHelper.IsQuotaAllowed(PanelSecurity.PackageId, "Exchange2013.SenderBasedRoutingDomains");
            if (table == null)
            {
                return rows;
            }

            foreach (var tableRow in table)
            {
                var row = new PageDataTableRowModel();

                AddEditLink(tableRow, row, _azureADDomainService?.Name);
                // The route list is fetched again for each domain and keeps only entries of type
                // Route.
                var routes = ES.Services.EmailSecurity.GetEmailSecurityRoutesByPackageId(PanelSecurity.PackageId)
                                                      .Where(r => r.RouteType == EmailSecurityType.Route)
                                                      .ToList();

                var defaultRoute = new EmailSecurityRoute { ID = 0, Name = "Default" };
                // Inserting "Default" with ID 0 at index 0 makes it the first choice in the
                // dropdown.
                routes.Insert(0, defaultRoute);
                if (mailRouting)
                {
                    row.Cells.Add(new DataTableHelper()
                  .AddDropdown(string.Format("SbrRoute[{0}]", tableRow.DomainId), x =>
                  {
                      // FirstOrDefault reaches the inserted default first for RouteId 0. A RouteId
                      // that matches no route also falls back to "Default".
                      var item = routes.FirstOrDefault(r => r.ID == tableRow.RouteId) ?? defaultRoute;
                      x
                          .WithCurrentState(item.Name, item.ID.ToString());

                      routes.ForEach(r =>
                      {
                          x.WithItem(r.Name, r.ID.ToString());
                      });
                  })
                  .Build());
                }

                // Labels for the three accepted domain types; the item values are the enum's
                // integer values as strings. DomainType must be one of these keys, because the
                // indexer throws KeyNotFoundException for any other value.
                var domains = new Dictionary<ExchangeAcceptedDomainType, string> { { ExchangeAcceptedDomainType.Authoritative, "Authoritative" },
                                                                                  { ExchangeAcceptedDomainType.InternalRelay, "Internal Relay" },
                                                                                  { ExchangeAcceptedDomainType.ExternalRelay, "External Relay" } };

                // The dropdown name carries the DomainId, so domain 42 gets "DomainType[42]" and
                // posted values stay separate per row. The route dropdown uses the same pattern.
                row.Cells.Add(new DataTableHelper()
              .AddDropdown(string.Format("DomainType[{0}]", tableRow.DomainId), x =>
              {
                  x
                       .WithCurrentState(domains[tableRow.DomainType], ((int)tableRow.DomainType).ToString())
                       .WithItem(domains[ExchangeAcceptedDomainType.Authoritative], ((int)ExchangeAcceptedDomainType.Authoritative).ToString())
                       .WithItem(domains[ExchangeAcceptedDomainType.InternalRelay], ((int)ExchangeAcceptedDomainType.InternalRelay).ToString())
                       .WithItem(domains[ExchangeAcceptedDomainType.ExternalRelay], ((int)ExchangeAcceptedDomainType.ExternalRelay).ToString());
              })
              .Build());

                // The Change command carries the DomainId as its argument.
                row.Cells.Add(new DataTableHelper()
                    .AddRowCommand("Change", tableRow.DomainId.ToString(), x =>
                    {
                        x
                        .WithText("Change", c => c.WithCssClass("btn btn-primary Button1"))
                        .WithTooltip(OrganizationUsersHelper.GetLocalizedString("btnChangeDomain.ToolTip", "exchangeserver", PanelRequest.Ctl))
                        .WithCssClass("center-block");
                    })
                    .Build());

                AddDefaultRadioButton(tableRow, row);

                AddDnsEnableIcon(tableRow, row);

                AddOfficeCell(tableRow, row);

                AddOfficeSettingsCell(tableRow, row);

                var rowActions = new DataTableHelper();
                var domainUsed = CheckDomainUsedByHostedOrganization(tableRow.DomainId);
                // The actions cell has four cases. An unused, non-default domain of Unknown type
                // can be deleted. An unused, non-default domain with a known Office 365 type shows
                // "Connected to o365". A used domain shows only View Usage. A default, unused
                // domain gets an empty actions cell.
                if (!tableRow.IsDefault && !domainUsed)
                {
                    if (tableRow.MosDomainType == MosDomainTypes.Unknown)
                    {
                        AddDeleteRowAction(tableRow, rowActions);
                    }
                    else
                    {
                        rowActions.AddText("Connected to o365");
                    }
                }

                if (domainUsed)
                {
                    rowActions.AddRowCommand("ViewUsage", tableRow.DomainId.ToString(), x =>
                    {
                        x.WithText("View Usage");
                    });
                }

                row.Cells.Add(rowActions
                                .Build());
                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// Builds the organization rows: edit link, default radio, DNS icon, the two Office 365
        /// cells only when GetMosEnabled is true, and the same actions cell as the Exchange view.
        /// </summary>
        private IEnumerable<PageDataTableRowModel> MapOrganizationDomains(OrganizationDomainName[] table)
        {
            var rows = new List<PageDataTableRowModel>();

            if (table == null)
            {
                return rows;
            }

            // Evaluated once, after the null check, so every row gets the same columns and an
            // empty table makes no settings call.
            var mosEnabled = GetMosEnabled();
            foreach (var tableRow in table)
            {
                var row = new PageDataTableRowModel();

                AddEditLink(tableRow, row, _azureADDomainService?.Name);

                AddDefaultRadioButton(tableRow, row);

                AddDnsEnableIcon(tableRow, row);

                if (mosEnabled)
                {
                    AddOfficeCell(tableRow, row);

                    AddOfficeSettingsCell(tableRow, row);
                }

                var rowActions = new DataTableHelper();
                var domainUsed = CheckDomainUsedByHostedOrganization(tableRow.DomainId);
                if (!tableRow.IsDefault && !domainUsed)
                {
                    if (tableRow.MosDomainType == MosDomainTypes.Unknown)
                    {
                        AddDeleteRowAction(tableRow, rowActions);
                    }
                    else
                    {
                        rowActions.AddText("Connected to o365");
                    }
                }

                if (domainUsed)
                {
                    rowActions.AddRowCommand("ViewUsage", tableRow.DomainId.ToString(), x =>
                    {
                        x.WithText("View Usage");
                    });
                }

                row.Cells.Add(rowActions
                                .Build());

                rows.Add(row);

            }
            return rows;
        }


    }
}
