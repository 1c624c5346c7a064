/*
 * Fetches the raw DNS records for one service, server or package and converts them into a
 * data-table model for the portal. GetRawDnsRecords calls BindDnsRecords to choose the source from
 * the filter and load a DataSet. It then passes every row of the first table to Map, which builds
 * four cells per row. The row count becomes the total item count.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mobile;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;
using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Providers.RemoteDesktopServices;
using TalleRex.Providers.Web.Logon;
using TalleRex.Providers.OS;
using TalleRex.Providers.ResultObjects;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.TalleRex;

namespace TalleRex.Portal.Code.DataTableData.TalleRex
{
    public class DnsRecordsDataTable : PageControlDataTable
    {
        /// <summary>
        /// Picks one source in a fixed order: service id, then server id, then package id. For
        /// example, when both ServiceIdValue and ServerIdValue are set, only the service lookup
        /// runs. When all three are empty, no call is made and null is returned. A non-numeric id
        /// is parsed with ParseInt and a fallback of 0, and that 0 is what gets sent.
        /// </summary>
        private DataSet BindDnsRecords(DnsRecordsFilter filter)
        {
            DataSet rowRecords = null;
            if (!String.IsNullOrEmpty(filter.ServiceIdValue))
            {
                rowRecords = ES.Services.Servers.GetRawDnsRecordsByService(Utils.ParseInt(filter.ServiceIdValue, 0));
            } else 
            if (!String.IsNullOrEmpty(filter.ServerIdValue))
            {
                rowRecords = ES.Services.Servers.GetRawDnsRecordsByServer(Utils.ParseInt(filter.ServerIdValue, 0));
            }else 
                if (!String.IsNullOrEmpty(filter.PackageIdValue))
                {
                    rowRecords = ES.Services.Servers.GetRawDnsRecordsByPackage(Utils.ParseInt(filter.PackageIdValue, 0));
                }
            return rowRecords;
        }

        public PageDataTableModel GetRawDnsRecords(DnsRecordsFilter filter)
        {
            DataSet rowRecords = BindDnsRecords(filter);
            // A null DataSet gives a total of 0 and an empty item list. Otherwise the total is
            // every row of the first table, with no paging applied here.
            int totalItems = rowRecords != null ? rowRecords.Tables[0].Rows.Count : 0;

            List<PageDataTableRowModel> items = new List<PageDataTableRowModel>();
            if (rowRecords != null)
            {
                foreach (DataRow row in rowRecords.Tables[0].Rows)
                {
                    items.Add(Map(row, filter));
                }
            }

            return new PageDataTableModel(
                new PageDataTabelPagingModel { TotalItems = totalItems},
                items
            );
        }

        /// <summary>
        /// Builds the cells in a fixed order: edit command with record name, record type, full
        /// record data, then delete command. Both commands carry RecordID as their argument.
        /// </summary>
        private PageDataTableRowModel Map(DataRow model, DnsRecordsFilter filter)
        {
            PageDataTableRowModel resultModel = new PageDataTableRowModel();
            resultModel.Cells = new List<PageDataTableCellModel>();

            String recordName = model.FieldString("RecordName", "");
            // The value shown in the second column is RecordType, even though the variable is
            // named serverName.
            String serverName = model.FieldString("RecordType", "");
            String fullRecordData = model.FieldString("FullRecordData", "");
            String recordId = model.FieldString("RecordID", "");

            PageDataTableCellModel EditCell = new DataTableHelper()
                .AddRowCommand("edit", recordId, x =>
                {
                    x.WithImage("App_Themes/Default/Images/pencil_16.png");
                })
                .AddText(recordName).Build();
            resultModel.Cells.Add(EditCell);

            PageDataTableCellModel ServerNameCell = new DataTableHelper()
                .AddText(serverName).Build();
            resultModel.Cells.Add(ServerNameCell);

            PageDataTableCellModel FullRecordDataCell = new DataTableHelper()
                .AddText(fullRecordData).Build();
            resultModel.Cells.Add(FullRecordDataCell);

            // The delete command shows a "Delete?" confirmation before it runs.
            PageDataTableCellModel DeleteCell = new DataTableHelper()
                .AddRowCommand("delete", recordId, x =>
                {
                    x.WithConfirmation("Delete?").WithImage(OrganizationUsersHelper.GetThemedImage(@"Exchange/delete.gif"));
                }).Build();
            resultModel.Cells.Add(DeleteCell);

            return resultModel;
        }
    }
}
