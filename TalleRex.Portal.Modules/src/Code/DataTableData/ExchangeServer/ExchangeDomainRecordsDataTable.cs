/*
 * Builds the DNS records table for one domain from the DataSet that ServersHelper returns. Every
 * row of the first table becomes a table row with the name, the type, the formatted record data,
 * and edit and delete commands. There is no paging: the page size is set to the record count, so
 * all records appear together. Each command's argument packs record fields into one pipe-separated
 * string, so the handler must split it in the same field order.
 */
using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal;
using System.Collections.Generic;
using System.Data;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Providers.HostedSolution;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeServer;

namespace TalleRex.Portal.Code.DataTableData.ExchangeServer
{
    public class ExchangeDomainRecordsDataTable : PageControlDataTable
    {
        /// <summary>
        /// Created once in the constructor and reused for every call on this instance.
        /// </summary>
        private readonly ServersHelper _helper;

        public ExchangeDomainRecordsDataTable()
        {
            _helper = new ServersHelper();
        }

        public PageDataTableModel GetRawDnsZoneRecords(ExchangeDomainRecordsFilter filter)
        {
            var dataSet = _helper.GetRawDnsZoneRecords(filter.DomainID, false);

            var rows = new List<PageDataTableRowModel>();
            int count = 0;
            // When the DataSet or its first table is null, the result is an empty row list with a
            // count of 0.
            if (dataSet != null && dataSet.Tables[0] != null)
            {
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    rows.Add(Map(row, filter));
                }
                count = dataSet.Tables[0].Rows.Count;
            }

            // PageSize equals the total so one page holds everything; for example, 12 records give
            // TotalItems 12 and PageSize 12.
            return new PageDataTableModel(pagin: new PageDataTabelPagingModel() { TotalItems = count, Page = filter.Page, PageSize = count }, rows: rows);
        }

        private PageDataTableRowModel Map(DataRow model, ExchangeDomainRecordsFilter filter)
        {
            var tableRow = new PageDataTableRowModel();
            tableRow.Cells = new List<PageDataTableCellModel>();
            // SrvPort and MxPriority are each read twice: as strings for the command argument and
            // as ints for the displayed data.
            var r_servicePort = model.FieldString("SrvPort");
            var r_service_port = model.FieldInt("SrvPort");
            var r_serviceWeight = model.FieldString("SrvWeight");
            var r_servicePriority = model.FieldString("SrvPriority");
            var r_mxpriority = model.FieldString("MxPriority");
            var r_mx_priority = model.FieldInt("MxPriority");
            var r_recordName = model.FieldString("RecordName");
            var r_recordType = model.FieldString("RecordType");
            var r_recordData = model.FieldString("RecordData");

            
            var cell = new DataTableHelper().AddText(r_recordName).Build();
            tableRow.Cells.Add(cell);

            var cell2 = new DataTableHelper().AddText(r_recordType).Build();
            tableRow.Cells.Add(cell2);

            var cell3 = new DataTableHelper().AddText(GetRecordFullData(r_recordType, r_recordData, r_mx_priority, r_service_port)).Build();
            tableRow.Cells.Add(cell3);


            // The edit argument holds seven fields in fixed order: port, weight, SRV priority, MX
            // priority, name, type, data. The delete argument below carries only name, type and
            // data.
            string rowVal = r_servicePort + "|" + r_serviceWeight + "|" + r_servicePriority + "|" + r_mxpriority + "|" + r_recordName + "|" + r_recordType + "|" + r_recordData;

            PageDataTableCellModel cell5 = new DataTableHelper()
                .AddRowCommand("edit", rowVal, x => x.WithImage(OrganizationUsersHelper.GetThemedImage("pencil_16.png")))
                .AddText("&nbsp;", null, false)
                .AddRowCommand("delete", r_recordName + "|" + r_recordType + "|" + r_recordData, x => x.WithConfirmation("Delete record?").WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif")))
                .Build();
            tableRow.Cells.Add(cell5);

            return tableRow;
        }


        /// <summary>
        /// Prefixes MX data with its priority and SRV data with its port, in brackets; for example,
        /// MX with priority 10 and data "mail.example.com" gives "[10], mail.example.com". The type
        /// match is exact and case-sensitive. Every other type returns the raw data.
        /// </summary>
        public string GetRecordFullData(string recordType, string recordData, int mxPriority, int port)
        {
            switch (recordType)
            {
                case "MX":
                    return $"[{mxPriority}], {recordData}";
                case "SRV":
                    return $"[{port}], {recordData}";
                default:
                    return recordData;
            }
        }
    }
}
