/*
 * Builds one page of an organization's RDS collections as a portal data table.
 * GetRDSCollectonsPaged gets the page and the count through RDSHelper, and Map turns each
 * collection into a row. Each row holds a link to the collection's edit screen, the name of a
 * server in the collection, and a Remove command. The edit link is built by GetCollectionEditUrl
 * through EditUrl and EditUrlStat. The server name comes from a separate enterprise-server call
 * for each row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.Providers.RemoteDesktopServices;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.EnterpriseServer;


namespace TalleRex.Portal.Code.DataTableData
{
    public class RDSCollectionsDataTable : PageControlDataTable
    {
        #region Constructors

        private readonly RDSHelper _helper;

        public RDSCollectionsDataTable()
        {
            _helper = new RDSHelper();
        }

        #endregion

        #region Public Methods

        public PageDataTableModel GetRDSCollectonsPaged(RDSCollectionsFilter filter)
        {
            #region Parameters
            filter.PageSize = UserPageSize(filter.PageSize);

            var pageSize = filter.PageSize.Value;
            var startRow = filter.StartRowIndex;
            var sortBy = filter.SortColumnWay;
            // The query is wrapped in % characters for the paged fetch, so "abc" becomes "%abc%",
            // and a null or empty query becomes "%%". The count call below receives filter.Query
            // without the added characters.
            var query = "%" + filter.Query + "%";
            var organizationId = filter.ItemID;
            #endregion


            var rdsCollections = _helper.GetRDSCollectonsPaged(organizationId,
                pageSize,
                startRow,
                sortBy,
                query);


            var count = _helper.GetRDSCollectonsPagedCount(organizationId, filter.Query);

            var rows = rdsCollections.Select(x => Map(x, filter)).ToList();

            var model = new PageDataTableModel(
                new PageDataTabelPagingModel
                {
                    TotalItems = count,
                    Page = filter.Page,
                    PageSize = filter.PageSize.Value,
                }, rows);


            return model;
        }

        private PageDataTableRowModel Map(RdsCollection model,
            RDSCollectionsFilter filter)
        {
            var row = new PageDataTableRowModel
            {
                Cells = new List<PageDataTableCellModel>()
            };
            // The display name links to the collection's edit page. The URL from
            // GetCollectionEditUrl is converted to an absolute virtual path.
            var nameColumn = new DataTableHelper()
                .AddLink(VirtualPathUtility.ToAbsolute(GetCollectionEditUrl(model.Id.ToString(), filter)),
                    x => x.WithText(
                    model.DisplayName)
                    ).Build();

            row.Cells.Add(nameColumn);

            var serverNameColumn = new DataTableHelper()
                .AddText(
                    GetServerName(model.Id.ToString())
                )
                .Build();

            row.Cells.Add(serverNameColumn);


            var deleteColumn = new DataTableHelper()
                .AddRowCommand("DeleteItem", model.Id.ToString(),
                x => x.WithConfirmation(
                    "Are you sure you want to remove selected rds collection?")
                    .WithText(
                        "<a>Remove</a>")
                        ).Build();

            row.Cells.Add(deleteColumn);


            return row;
        }
        public string GetServerName(string collectionId)
        {
            // Map turned the ID into a string with ToString, and it is parsed back to a number
            // here. A non-numeric string makes Int32.Parse throw.
            var collId = Int32.Parse(collectionId);

            var servers = ES.Services.RDS.GetCollectionRdsServers(collId);


            // Only the first returned server is shown. With no servers, FirstOrDefault yields null
            // and the null-conditional operator returns null as the cell text.
            RdsServer server = servers.FirstOrDefault();

            return server?.FqdName;
        }


        public string GetCollectionEditUrl(string collectionId, RDSCollectionsFilter filter)
        {
            // Produces the link for the control key rds_collection_edit_users, keyed by SpaceID
            // set to the current package. It appends CollectionId and the request's ItemID, so
            // collection 7 adds "CollectionId=7" and "ItemID=" followed by the current item.
            return EditUrl(
                                     filter, "SpaceID", PanelSecurity.PackageId.ToString(),
                                     "rds_collection_edit_users",
                                     new string[] { "CollectionId=" + collectionId, "ItemID=" + PanelRequest.ItemID });
        }

        public string
                EditUrl(RDSCollectionsFilter filter, string keyName, string keyValue, string controlKey, params string[] additionalParams)
        {
            // Passes the filter's Pid and Mid to EditUrlStat, together with the key, the control
            // key and the extra parameters.
            return EditUrlStat(
                        filter.Pid,
                        filter.Mid,
                        keyName, keyValue, controlKey, additionalParams);
        }



        #endregion
    }
}
