/*
 * Builds one page of service items for a hosting space as data table rows, together with a
 * visibility setting for each optional column. GetServiceItemsPaged fills filter defaults, fetches
 * the page and the total count with the same criteria, maps each DataRow through Map, then
 * switches optional columns on according to the quota name and the selected user's role. Map emits
 * cells in a fixed order: checkbox, name link, six asynchronously loaded status cells, view link,
 * space, user and server links, then administrator commands. The URL helpers at the end build the
 * links Map uses, delegating to PortalUtils.
 */
using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.UserControls;
using System.Collections.Generic;
using System.Data;
using System.Web;

namespace TalleRex.Portal.Code.DataTableData.UserControls
{
    public class SpaceServiceItemsDataTable : PageControlDataTable
    {
        private ServiceItemsHelper _helper;
        public SpaceServiceItemsDataTable()
        {
            _helper = new ServiceItemsHelper();
        }
        public PageDataTableModel GetServiceItemsPaged(SpaceServiceItemsFilter filter)
        {
            // A null ServerID becomes 0 so .Value below cannot fail.
            filter.ServerID = filter.ServerID ?? 0;
            // A SpaceID of 0 is replaced by -1; any other value is kept.
            filter.SpaceID = filter.SpaceID != 0 ? filter.SpaceID : filter.SpaceID = -1;
            // A missing page size falls back to the user's items-per-page setting.
            filter.PageSize = filter.PageSize ?? UsersHelper.GetDisplayItemsPerPage();
            // The query is wrapped in % on both sides, e.g. "mail" becomes "%mail%"; an empty
            // query becomes "%%".
            var data = _helper.GetServiceItemsPaged(filter.SpaceID, filter.GroupNameValue, filter.TypeNameValue, filter.ServerID.Value, 
                filter.Recursive, filter.FilterColumn, "%" + filter.Query + "%", filter.PageSize.Value, filter.StartRowIndex, filter.SortColumnWay);
            // Same filter criteria as the fetch but without paging and sort, so the total spans
            // all pages.
            int totalNumber = _helper.GetServiceItemsPagedCount(filter.SpaceID, filter.GroupNameValue, filter.TypeNameValue, filter.ServerID.Value,
                filter.Recursive, filter.FilterColumn, "%" + filter.Query + "%");
            var items = new List<PageDataTableRowModel>();
            // With null data the row list stays empty while the total count is still reported.
            if (data != null)
            {
                foreach (DataRow row in data.Rows)
                {
                    items.Add(Map(row, filter));
                }
            }
            var model = new PageDataTableModel(new PageDataTabelPagingModel()
            {
                TotalItems = totalNumber,
                Page = filter.Page,
                PageSize = filter.PageSize.Value
            },
            items);

            // Every optional column starts hidden; only the two quota names below switch any of
            // them on.
            var sslEnabled = false;
            var antiVirusEnabled = false;
            var selectAllEnabled = false;

            switch (filter.QuotaNameValue)
            {
                case "Web.Sites":
                    sslEnabled = true;
                    selectAllEnabled = true;
                    // For web sites the SSL-related and select-all columns are shown, and the
                    // infection column depends on ClamAV being enabled for the current
                    // PanelSecurity package rather than the filter's SpaceID.
                    antiVirusEnabled = ES.Services.WebServers.IsClamAVEnabled(PanelSecurity.PackageId);
                    break;
                case "Mail.Accounts":
                    // For mail accounts only the select-all column can be enabled, and only when
                    // the package's mail provider uses the SmarterMail100 editor control.
                    var serviceInfo = ES.Services.Servers.GetPackageServiceProvider(PanelSecurity.PackageId, "Mail");

                    if (serviceInfo.EditorControl == "SmarterMail100")
                    {
                        selectAllEnabled = true;
                    }
                    break;
            }

            model.ColumnConfigurations.Add(new PageDataTableColumnConfiguration()
            {
                ColumnName = "selectAll",
                Visible = selectAllEnabled
            });
            model.ColumnConfigurations.Add(new PageDataTableColumnConfiguration()
            {
                ColumnName = "SiteInfected",
                Visible = antiVirusEnabled
            });
            // The five SSL and site status columns all follow the single sslEnabled flag.
            model.ColumnConfigurations.Add(new PageDataTableColumnConfiguration()
            {
                ColumnName = "SSLEnabled",
                Visible = sslEnabled
            });
            model.ColumnConfigurations.Add(new PageDataTableColumnConfiguration()
            {
                ColumnName = "SSLExpirationDate",
                Visible = sslEnabled
            });
            model.ColumnConfigurations.Add(new PageDataTableColumnConfiguration()
            {
                ColumnName = "Redirection",
                Visible = sslEnabled
            });
            model.ColumnConfigurations.Add(new PageDataTableColumnConfiguration()
            {
                ColumnName = "WebSiteStatus",
                Visible = sslEnabled
            });
            model.ColumnConfigurations.Add(new PageDataTableColumnConfiguration()
            {
                ColumnName = "AppPoolStatus",
                Visible = sslEnabled
            });
            // Visible whenever a view text is set; Map still writes an empty cell here for rows
            // without a view URL.
            model.ColumnConfigurations.Add(new PageDataTableColumnConfiguration()
            {
                ColumnName = "gvItemsView",
                Visible = !string.IsNullOrEmpty(filter.ViewTextLinkValue)
            });
            // Package and user columns need both a non-User selected user and a recursive listing.
            model.ColumnConfigurations.Add(new PageDataTableColumnConfiguration()
            {
                ColumnName = "PackageName",
                Visible = PanelSecurity.SelectedUser.Role != UserRole.User
                && filter.Recursive
            });
            model.ColumnConfigurations.Add(new PageDataTableColumnConfiguration()
            {
                ColumnName = "Username",
                Visible = PanelSecurity.SelectedUser.Role != UserRole.User
                && filter.Recursive
            });
            // The server column is shown only when the selected user is an Administrator.
            model.ColumnConfigurations.Add(new PageDataTableColumnConfiguration()
            {
                ColumnName = "ServerName",
                Visible = PanelSecurity.SelectedUser.Role == UserRole.Administrator
            });

            return model;
        }
        /// <summary>
        /// Reads the row's fields once; UserID defaults to 0 and the user and server fields default
        /// to empty strings when absent.
        /// </summary>
        private PageDataTableRowModel Map(DataRow model, SpaceServiceItemsFilter filter)
        {
            var item = new PageDataTableRowModel();
            item.Cells = new List<PageDataTableCellModel>();
            // PackageID is read twice: as an object for the URL builders and as an int for the
            // space link.
            var id = model.FieldObject("PackageID");
            var packageId = model.FieldInt("PackageID");
            var packageName = model.FieldString("PackageName");
            var itemId = model.FieldObject("ItemID");
            var strItem = model.FieldString("ItemID");
            var itemName = model.FieldString("ItemName");

            var userId = model.FieldInt("UserID", 0);
            var userName = model.FieldString("Username", "");

            var serverId = model.FieldString("ServerID", "");
            var serverName = model.FieldString("ServerName", "");
            var security = model.FieldBool("Security");

            // Placeholder shown in each async cell until its value is loaded.
            var loadingGif = GetThemedImage("loading.gif");

            new DataTableHelper().AddText(string.Empty).Build();
            // The checkbox value is the item's ID, so selected rows are identified by ItemID.
            var chk = new DataTableHelper().AddInput("chkSelectedIds", itemId.ToString(), x =>
            {
                x.WithInputType("checkbox")
                .WithCssClass("select-id text-center");
            })
            .Build();
            item.Cells.Add(chk);

            var link = new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(GetItemEditUrl(id, itemId, filter)), x =>
            {
                x.WithText(itemName);
            })
            .Build();
            item.Cells.Add(link);

            // Each async cell names a method and the item ID; the infection and web site status
            // cells pass onlyColumnLoad false, the SSL and redirection cells pass true.
            var img = new DataTableHelper().AddAsyncImage(loadingGif, x =>
            {
                x.WithData("method", "IsSiteInfected")
                .WithData("itemid", strItem)
                .WithCssClass("small-image");
            }, onlyColumnLoad: false)
            .Build();
            item.Cells.Add(img);

            var img2 = new DataTableHelper().AddAsyncImage(loadingGif, x =>
            {
                x.WithData("method", "IsSSLEnabled")
                .WithData("itemid", strItem)
                .WithCssClass("BootstrapAsyncImage small-image");
            }, onlyColumnLoad: true)
            .Build();
            item.Cells.Add(img2);

            var txt = new DataTableHelper().AddAsyncText(loadingGif, x =>
            {
                x.WithData("method", "GetSSLExpDate")
                .WithData("itemid", strItem)
                .WithCssClass("text-center");
            }, onlyColumnLoad: true)
             .Build();
            item.Cells.Add(txt);

            var img3 = new DataTableHelper().AddAsyncImage(loadingGif, x =>
            {
                x.WithData("method", "IsRedirection")
               .WithData("itemid", strItem)
               .WithCssClass("BootstrapAsyncImage small-image");
            }, onlyColumnLoad: true)
            .Build();
            item.Cells.Add(img3);

            var img4 = new DataTableHelper().AddAsyncImage(loadingGif, x =>
            {
                x.WithData("method", "WebSiteStatus")
               .WithData("itemid", strItem)
               .WithCssClass("small-image");
            }, onlyColumnLoad: false)
            .Build();
            item.Cells.Add(img4);

            var img5 = new DataTableHelper().AddAsyncImage(loadingGif, x =>
            {
                // Same ItemID as strItem, converted from the raw field object instead.
                x.WithData("method", "AppPoolStatus")
               .WithData("itemid", itemId.ToString())
               .WithCssClass("small-image");
            }, onlyColumnLoad: false)
            .Build();
            item.Cells.Add(img5);

            // The view link needs both a view text and a non-empty view URL; otherwise an empty
            // text cell keeps the cell count and order unchanged so later cells stay under their
            // columns.
            if (!string.IsNullOrEmpty(filter.ViewTextLinkValue) && !string.IsNullOrEmpty(GetUrlNormalized(id, itemId, filter)))
            {
                var linkView = new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(GetUrlNormalized(id, itemId, filter)), x =>
                {
                    x.OpenInNewWindow(true)
                    .WithText(filter.ViewTextLinkValue)
                    .WithCssClass("blank");
                })
                .Build();

                item.Cells.Add(linkView);
            }
            else
            {
                item.Cells.Add(new DataTableHelper().AddText(string.Empty).Build());
            }
            var link3 = new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(GetSpaceHomePageUrl(packageId)), x =>
            {
                x.WithText(packageName);
            })
            .Build();
            item.Cells.Add(link3);

            var link4 = new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(GetUserHomePageUrl(userId)), x =>
            {
                x.WithText(userName);
            })
              .Build();
            item.Cells.Add(link4);

            // Links to the current package's item list filtered by this row's ServerID.
            var link5 = new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(GetItemsPageUrl("ServerID", serverId)), x =>
            {
                x.WithText(serverName);
            })
              .Build();
            item.Cells.Add(link5);

            // The shield is shown only when the row's Security flag and the filter's
            // ShowEmailSecurityValue are both true.
            var showEmailSecurity = security && filter.ShowEmailSecurityValue;

            var securityLink = new DataTableHelper();

            // This check uses the effective user, while column visibility above uses the selected
            // user.
            if (PanelSecurity.EffectiveUser.Role == UserRole.Administrator)
            {
                // The command argument is the item name when security is shown, otherwise the
                // literal "not-enabled".
                securityLink.AddRowCommand("SecurityClick", showEmailSecurity ? itemName : "not-enabled", x =>
                {
                    ((DataTableRowCommandConfigurationBuilder)x.WithImage(GetAccountSecurityImage(showEmailSecurity)))
                    .WithCssClass("small-image");
                });

                securityLink.AddRowCommand("Detach", itemId.ToString(), x =>
                {
                    x.WithConfirmation("Remove this item?")
                    .WithText("<a>Detach</a>");
                });

            }
            // Added for every user, so the last cell is always present; non-administrators get
            // only this empty text.
            securityLink.AddText(string.Empty);

            item.Cells.Add(securityLink.Build());

            return item;
        }

        /// <summary>
        /// False yields a blank 16-pixel image, true a shield; either path goes through the theme
        /// lookup.
        /// </summary>
        public string GetAccountSecurityImage(bool security)
        {
            string icon = "Exchange/blank16.gif";

            if (security)
            {
                icon = "shield_16.png";
            }

            return GetThemedImage(icon);
        }

        /// <summary>
        /// Appends Mode=View to the edit URL, drops its first character, prefixes a fixed base
        /// address, path-encodes it and wraps it in a javascript window.open call for a 400 by 300
        /// resizable window.
        /// </summary>
        public string GetUrl(object param1, object param2, SpaceServiceItemsFilter filter)
        {
            var url = GetItemEditUrl(param1, param2, filter) + "&Mode=View";
            url = "http://localhost:8080/Portal" + url.Remove(0, 1);

            string href = HttpUtility.UrlPathEncode(url);
            return string.Format("javascript:void(window.open('{0}','{1}','{2}'))", href, "window", "width=400,height=300,scrollbars,resizable");
        }
        /// <summary>
        /// Same edit URL with Mode=View, path-encoded; Map uses this for the view link and to
        /// decide whether to show it.
        /// </summary>
        public string GetUrlNormalized(object param1, object param2, SpaceServiceItemsFilter filter)
        {
            return HttpUtility.UrlPathEncode(GetItemEditUrl(param1, param2, filter) + "&Mode=View");
        }

        /// <summary>
        /// Builds an edit_item URL keyed by ItemID for the filter's page and module IDs, with
        /// SpaceID added as an extra parameter.
        /// </summary>
        public string GetItemEditUrl(object packageId, object itemId, SpaceServiceItemsFilter filter)
        {
            return EditUrl("ItemID", itemId.ToString(), "edit_item", filter.Pid, filter.Mid, "SpaceID=" + packageId.ToString());
        }
        public string GetUserHomePageUrl(int userId)
        {
            return PortalUtils.GetUserHomePageUrl(userId);
        }
        public string GetSpaceHomePageUrl(int spaceId)
        {
            return NavigateURL("SpaceID", spaceId.ToString());
        }
        /// <summary>
        /// E.g. ("ServerID", "5") navigates with SpaceID set to the current package and the extra
        /// parameter "ServerID=5".
        /// </summary>
        public string GetItemsPageUrl(string parameterName, string parameterValue)
        {
            return NavigateURL("SpaceID", PanelSecurity.PackageId.ToString(), "" + parameterName + "=" + parameterValue + "");
        }
        public string NavigateURL(string keyName, string keyValue, params string[] additionalParams)
        {
            return PortalUtils.NavigateURL(keyName, keyValue, additionalParams);
        }
        public string GetThemedImage(string imageUrl)
        {
            return PortalUtils.GetThemedImage(imageUrl);
        }
    }
}
