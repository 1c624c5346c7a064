/*
 * Builds the table of domain pointers for the current web site. The site's own name is added as an
 * extra row when it is not already among the pointers. The pointers, the site and its certificates
 * are fetched, and the first installed certificate decides whether an SSL column appears and what
 * it says for each domain. All rows go out on a single page.
 */
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Providers.Web;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Portal.Code.DataTableData.TalleRex
{
    public class WebSitesEditSiteDataTable : PageControlDataTable
    {
        public PageDataTableModel GetWebSitePointers(WebSitesEditSiteFilter filter)
        {
            var domains = ES.Services.WebServers.GetWebSitePointers(PanelRequest.ItemID);
            var webSite = ES.Services.WebServers.GetWebSite(PanelRequest.ItemID);
            var certificates = ES.Services.WebServers.GetCertificatesForSite(PanelRequest.ItemID);
            // The certificate list may be null. The chosen certificate is null when none is
            // installed, and in that case the SSL column is left out of every row.
            var certificate = certificates?.FirstOrDefault(o => o.Installed);

            var tableBodyModel = new List<PageDataTableRowModel>();

            // When there are no pointers, or none matches the site name, a DomainInfo for the site
            // name is built with IsInstantAlias set to true and placed first. Its row gets no
            // delete command.
            if (domains == null || !domains.Any(o => o.DomainName == webSite.Name))
            {
                var pointerModel = new EnterpriseServer.Base.Servers.DomainInfo
                {
                    DomainName = webSite.Name,
                    IsInstantAlias = true
                };

                tableBodyModel.Add(Map(pointerModel, certificate, filter));
            }

            if (domains != null)
            {
                foreach (var domain in domains)
                {
                    tableBodyModel.Add(Map(domain, certificate, filter));
                }
            }

            // PageSize is set to the total, so the whole list is a single page.
            var totalItems = tableBodyModel.Count;
            return new PageDataTableModel(
                new PageDataTabelPagingModel
                {
                    TotalItems = totalItems,
                    Page = filter.Page,
                    PageSize = totalItems
                },
                tableBodyModel);
        }

        private PageDataTableRowModel Map(EnterpriseServer.Base.Servers.DomainInfo model, SSLCertificate cert, WebSitesEditSiteFilter filter)
        {
            var result = new PageDataTableRowModel();

            result.Cells = new List<PageDataTableCellModel>();

            // The domain links to its plain http address and opens in a new window.
            var setDomainCell = new WebPortal.Code.DataTableHelper().AddLink("http://" + model.DomainName, x => x.OpenInNewWindow(true).WithText(model.DomainName)).Build();
            result.Cells.Add(setDomainCell);

            // The delete command carries the DomainId as a string, and a confirmation prompt runs
            // before it fires.
            var setRowCommandCell = new WebPortal.Code.DataTableHelper()
                .AddRowCommand("delete", model.DomainId.ToString(), x => x.WithConfirmation("Remove pointer?").WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))).Build();

            // The answer is "Yes" when the certificate hostname equals the domain, or when the
            // domain is an exact entry of the comma-split SAN list. For example, a SAN of
            // "a.com,b.com" gives "Yes" for "b.com".
            if (cert != null)
                result.Cells.Add(new WebPortal.Code.DataTableHelper().AddText((cert?.Hostname == model.DomainName || cert?.SAN?.Split(',')?.Contains(model.DomainName) == true) ? "Yes" : "No").Build());

            // Instant-alias rows get an empty cell where the delete command would go, so every row
            // keeps the same number of columns.
            if (!model.IsInstantAlias)
                result.Cells.Add(setRowCommandCell);
            else
                result.Cells.Add(new WebPortal.Code.DataTableHelper().AddText(string.Empty).Build());

            return result;
        }
    }
}
