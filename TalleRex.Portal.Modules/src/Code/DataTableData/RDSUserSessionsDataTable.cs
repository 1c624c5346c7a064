/*
 * Builds one page of an organization's user sessions as a portal data table. The constructor
 * creates an RDSHelper and caches the package context for the current space.
 * GetRDSUserSessionsPage gets a page of sessions filtered by column and query, reads the total
 * from a separate count call, and maps each session to a row. Each row shows account, host server
 * and session state, followed by four command cells. Their arguments pack the host server, the
 * session ID and, for messages, the user name.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using TalleRex.EnterpriseServer;
using TalleRex.WebPortal;
using TalleRex.Providers.RemoteDesktopServices;

namespace TalleRex.Portal.Code.DataTableData
{
    public class RDSUserSessionsDataTable : ExchangeDataTable
    {
        #region Constructors

        private readonly RDSHelper _helper;

        public RDSUserSessionsDataTable()
        {
            _helper = new RDSHelper();
            // Stores the cached context for PanelSecurity.PackageId in the inherited _cntx field
            // when the table is created.
            _cntx = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
        }

        #endregion

        #region Public Methods

        public PageDataTableModel GetRDSUserSessionsPage(RDSUserSessionsFilter filter)
        {
            #region Arguments
            filter.PageSize = UserPageSize(filter.PageSize);

            int pageSize = filter.PageSize.Value;
            int startRow = filter.StartRowIndex;
            int orgId = filter.ItemID;

            var source = "0";
            #endregion

            var rdsUserSessions = _helper.GetRDSUserSessionsPaged(
                orgId,
                filter.FilterColumn,
                filter.Query,
                filter.SortColumnWay,
                pageSize,
                startRow,
                source
                );

            // The count call takes no organization, filter or query arguments. It runs after the
            // paged fetch, and its value becomes TotalItems.
            var rdsUserSessionsCount = _helper.GetRDSUserSessionsPagedCount();

            var rows = rdsUserSessions.Select(x => Map(x, filter)).ToList();

            return new PageDataTableModel(
                new PageDataTabelPagingModel
                {
                    TotalItems = rdsUserSessionsCount,
                    Page = filter.Page,
                    PageSize = filter.PageSize.Value,
                }, rows);
        }

        private PageDataTableRowModel Map(RdsUserSession rdsUserSession,
            RDSUserSessionsFilter filter)
        {
            var row = new PageDataTableRowModel();

            // Null or empty user names, host servers and session states are replaced by
            // placeholder tokens such as NO_USER_NAME, so every text cell has content.
            var accountColumn = new DataTableHelper()
                .AddImage(GetAccountImage(rdsUserSession.IsVip))
                .AddText(
                   string.IsNullOrEmpty(rdsUserSession.UserName)
                        ? "NO_USER_NAME"
                        : rdsUserSession.UserName).Build();

            var hostServerColumn = new DataTableHelper()
                .AddText(
                    string.IsNullOrEmpty(rdsUserSession.HostServer)
                  ? "NO_HOSTSERVER_NAME"
                   : rdsUserSession.HostServer).Build();

            var sessionStateColumn = new DataTableHelper()
                .AddText(
                    string.IsNullOrEmpty(rdsUserSession.SessionState)
                        ? "NO_SESSIONSTATE"
                        : rdsUserSession.SessionState
                ).Build();


            // The command arguments differ in field order and separator, and their handlers must
            // split them to match. For host srv1, session 5 and user bob, View and Control send
            // "srv1;5", LogOff sends "5;srv1" and SendMessage sends "srv1:bob:5".
            var viewColumn = new DataTableHelper()
              .AddRowCommand("View", rdsUserSession.HostServer + ";" + rdsUserSession.UnifiedSessionId,
              x => x.WithText("View")).Build();

            var controlColumn = new DataTableHelper()
              .AddRowCommand("Control", rdsUserSession.HostServer + ";" + rdsUserSession.UnifiedSessionId,
              x => x.WithText("Control")).Build();

            var logOffColumn = new DataTableHelper()
              .AddRowCommand("LogOff", rdsUserSession.UnifiedSessionId + ";" + rdsUserSession.HostServer,
              x => x.WithText("Log Off")).Build();

            var sendMessageColumn = new DataTableHelper()
             .AddRowCommand("SendMessage", rdsUserSession.HostServer + ":" + rdsUserSession.UserName + ":" + rdsUserSession.UnifiedSessionId.ToString(),
             x => x.WithText("Send Message")).Build();

            // The order of this list sets the row's column order: account, host, state, then the
            // four commands.
            row.Cells = new List<PageDataTableCellModel>
            {
                accountColumn,
                hostServerColumn,
                sessionStateColumn,
				viewColumn,
                controlColumn,
                logOffColumn,
                sendMessageColumn
            };

            return row;
        }

        public string GetAccountImage(bool vip)
        {
            // VIP sessions get the VIP icon, and all other sessions get the standard account icon.
            if (vip)
            {
                return RDSHelper.GetThemedImage("Exchange/vip_user_16.png");
            }
            else
            {
                return RDSHelper.GetThemedImage("Exchange/accounting_mail_16.png");
            }
        }

        #endregion
    }
}
