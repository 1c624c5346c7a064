/*
 * Lists Remote Desktop user sessions for an organization item as data table rows. The page comes
 * from RDSHelper.GetRDSUserSessionsPaged. The total comes from a separate parameterless
 * GetRDSUserSessionsPagedCount call on the same helper instance, made right after it. Map shows
 * user, host and session state, with text placeholders for empty values, and adds four row
 * commands. Their arguments identify the session by host and unified session id.
 */
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Providers.RemoteDesktopServices;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Portal.Code.DataTableData
{
    public class SettingsRDSUsersDataTable : PageControlDataTable
    {
        private RDSHelper _helper;

        public SettingsRDSUsersDataTable()
        {
            this._helper = new RDSHelper();
        }

        public PageDataTableModel GetRDSUsersPaged(SettingsRDSUsersFilter filter)
        {
            filter.PageSize = this.UserPageSize(filter.PageSize);
            var pageSize = filter.PageSize.Value;
            var startIndex = filter.StartRowIndex;
            // This helper takes the page size before the start index, the reverse of the filter's
            // order. The final argument is passed as the string 0.
            var rdsSessions = _helper.GetRDSUserSessionsPaged(filter.ItemID, filter.FilterColumn, filter.Query, filter.SortColumnWay, pageSize, startIndex, "0");
            var returnedCount = _helper.GetRDSUserSessionsPagedCount();

            // Each session maps to one row. TotalItems uses the helper's count rather than the
            // number of rows, so paging covers all sessions.
            var rows = rdsSessions.Select(x => this.Map(x, filter)).ToList();
            var pagingModel = new PageDataTabelPagingModel
            {
                TotalItems = returnedCount,
                Page = filter.Page,
                PageSize = filter.PageSize.Value
            };

            return new PageDataTableModel(pagingModel, rows);
        }

        private PageDataTableRowModel Map(RdsUserSession rdsUserSession, SettingsRDSUsersFilter filter)
        {
            var model = new PageDataTableRowModel();

            // An empty user name shows only the placeholder.
            var userNameCell = new DataTableHelper().AddImage(this.GetAccountImage(rdsUserSession.IsVip))
                .AddText(string.IsNullOrEmpty(rdsUserSession.UserName) ? "NO_USER_NAME" : rdsUserSession.UserName).Build();

            // Host and state fall back to fixed placeholder strings when null or empty.
            var hoatNameCell = new DataTableHelper().AddText(string.IsNullOrEmpty(rdsUserSession.HostServer) ? "NO_HOSTSERVER_NAME" : rdsUserSession.HostServer).Build();
            var sessionState = new DataTableHelper().AddText(string.IsNullOrEmpty(rdsUserSession.SessionState) ? "NO_SESSIONSTATE" : rdsUserSession.SessionState).Build();

            // Command arguments use the raw HostServer, not the placeholder, and their layouts
            // differ. With host rds01, user user1 and session 4, View and Control get rds01;4,
            // LogOff gets 4;rds01 and SendMessage gets rds01:user1:4.
            var viewCell = new DataTableHelper().AddRowCommand("View", rdsUserSession.HostServer + ";" + rdsUserSession.UnifiedSessionId, x => x.WithText("View")).Build();
            var controlCell = new DataTableHelper().AddRowCommand("Control", rdsUserSession.HostServer + ";" + rdsUserSession.UnifiedSessionId, x => x.WithText("Control")).Build();
            var logOffCell = new DataTableHelper().AddRowCommand("LogOff", rdsUserSession.UnifiedSessionId + ";" + rdsUserSession.HostServer,
                x => x.WithText("Log Off")).Build();
            var sendMessageCell = new DataTableHelper().AddRowCommand("SendMessage", rdsUserSession.HostServer + ":" + rdsUserSession.UserName + ":" + rdsUserSession.UnifiedSessionId.ToString(),
                x => x.WithText("Send Message")).Build();
            model.Cells = new List<PageDataTableCellModel>
            {
                userNameCell,
                hoatNameCell,
                sessionState,
                viewCell,
                controlCell,
                logOffCell,
                sendMessageCell
            };
            return model;
        }


        /// <summary>
        /// VIP sessions get the VIP user icon and all others get the standard account icon, both
        /// resolved through the theme.
        /// </summary>
        public string GetAccountImage(bool vip)
        {
            if (vip)
                return RDSHelper.GetThemedImage("Exchange/vip_user_16.png");

            return RDSHelper.GetThemedImage("Exchange/accounting_mail_16.png");
        }
    }
}
