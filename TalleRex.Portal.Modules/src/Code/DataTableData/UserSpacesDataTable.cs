/*
 * Lists all of the current user's packages as a single unpaged grid page. The data comes from
 * PackagesHelper's cached result set, and only its first table is read. Page is 1, and TotalItems
 * and PageSize both equal the row count. Column settings keep the e-commerce column visible and
 * show the server name only to administrators. The class does not extend PageControlDataTable, so
 * no page-size preference is read or stored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;

namespace TalleRex.Portal.Code.DataTableData
{
    public class UserSpacesDataTable
    {
        #region Ctor
        private readonly PackagesHelper _helper;
        /// <summary>
        /// Used only to look up the localized "Text.Unknown" label.
        /// </summary>
        private readonly WebPortalControlBase _control;
        public UserSpacesDataTable()
        {
            _helper = new PackagesHelper();
            _control = new WebPortalControlBase();
        }
        #endregion

        public PageDataTableModel GetMyPackages()
        {
            var myPackages = _helper.GetCachedMyPackages();
            // A null cached result makes Map receive null and return an empty list, giving a page
            // with zero items and a page size of 0.
            var rows = Map(myPackages?.Tables[0]);
            var paging = new PageDataTabelPagingModel();
            paging.TotalItems = rows.Count();
            paging.Page = 1;
            paging.PageSize = rows.Count();
            var result = new PageDataTableModel(paging, rows);
            result.ColumnConfigurations.Add(new PageDataTableColumnConfiguration { ColumnName = "IsEcommerceManaged", Visible = true });
            // ServerName is visible only when the effective user's role is Administrator.
            result.ColumnConfigurations.Add(new PageDataTableColumnConfiguration { ColumnName = "ServerName", Visible = PanelSecurity.EffectiveUser.Role == UserRole.Administrator });
            return result;
        }

        #region Private
        IEnumerable<PageDataTableRowModel> Map(DataTable table)
        {
            var rows = new List<PageDataTableRowModel>();
            if (table == null)
            {
                return rows;
            }
            foreach (DataRow dr in table.Rows)
            {
                var row = new PageDataTableRowModel();

                var packageId = dr.FieldInt("PackageID");
                var packageName = dr.FieldString("PackageName");
                var serverName = dr.FieldString("ServerName");
                // PurchaseDate defaults to null; "{0:d}" formats a date in the current culture's
                // short date form and formats null as an empty string.
                var purchaseDateObj = dr.FieldObject("PurchaseDate", null);
                var statusId = dr.FieldInt("StatusID");
                var isEcommerceManaged = dr.FieldBool("IsEcommerceManaged", false);
                var comments = dr.FieldString("Comments");

                // The package name is encoded with PortalAntiXSS.EncodeOld before becoming the
                // link text to the space's home page.
                var packageNameCell = new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(PortalUtils.GetSpaceHomePageUrl(packageId)),
                                x => x.WithText(PortalAntiXSS.EncodeOld(packageName))).Build();

                row.Cells.Add(packageNameCell);

                // An empty or null server name is shown as the localized "Text.Unknown" label.
                var serverNameCell =
                    new DataTableHelper().AddText(string.IsNullOrEmpty(serverName)
                                                      ? _control.GetLocalizedString("Text.Unknown")
                                                      : serverName).Build();
                row.Cells.Add(serverNameCell);

                var purchaseDateCell =
                    new DataTableHelper().AddText(string.Format("{0:d}", purchaseDateObj)).Build();
                row.Cells.Add(purchaseDateCell);

                // StatusID is cast to PackageStatus, and its name forms the resource key
                // "PackageStatus.<name>" in the shared TalleRex resources. A value with no enum
                // member formats as its number.
                var statusNameCell = new DataTableHelper().AddText(PortalUtils.GetSharedLocalizedString("TalleRex", "PackageStatus." + ((PackageStatus) statusId)));

                // The same escaping as in the users grid applies: comments are encoded first, then
                // line breaks become <br/>.
                if (!string.IsNullOrEmpty(comments))
                {
                    statusNameCell.AddPopover(HttpUtility.HtmlEncode(comments).Replace(Environment.NewLine, "<br/>")
                                                    .Replace("\n", "<br/>"),
                                            x => x.WithImage(PortalUtils.GetThemedImage("notes_16.png"),
                                                             img=>img.WithAlt("notes")).WithCssClass("pull-right"));
                }

                var statusNameCellHelper = statusNameCell.Build();

                row.Cells.Add(statusNameCellHelper);

                // The e-commerce cell stays empty text unless the flag is true, when it becomes a
                // checked read-only checkbox; either way the row gets this fifth cell.
                var isEcommerceManagedCell = new DataTableHelper().AddText(string.Empty);
                if (isEcommerceManaged)
                    isEcommerceManagedCell = new DataTableHelper().AddInput(string.Empty, string.Empty,
                        x => x.WithInputType("checkbox").IsChecked(isEcommerceManaged).Readonly(true));

                row.Cells.Add(isEcommerceManagedCell.Build());

                rows.Add(row);
            }

            return rows;
        }
        #endregion
    }
}
