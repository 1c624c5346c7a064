/*
 * Builds one page of the change log for one certificate. The log entries for filter.CertificateId
 * are fetched through DocumentationHelper, and each becomes a row of user name, created date and
 * comment cells built with DataTableHelper.
 */
using TalleRex.Portal.Code.Helpers;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Documentation.Certificates;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Portal.Code.DataTableData.Documentation.Certificates
{
    public class CertificatesLogDataTable : PageControlDataTable
    {
        private readonly DocumentationHelper _helper;

        public CertificatesLogDataTable()
        {
            _helper = new DocumentationHelper();
        }

        public PageDataTableModel GetCertificatesLogPage(CertificatesLogFilter filter)
        {
            // Replaced by UserPageSize's result; .Value is read from it below and in the paging
            // model.
            filter.PageSize = UserPageSize(filter.PageSize);

            var pageSize = filter.PageSize.Value;
            var startRowIndex = filter.StartRowIndex;

            var certificates = _helper.GetCertificatesLogPaged(filter.CertificateId, filter.FilterColumn, filter.Query,
                filter.SortColumnWay, pageSize, startRowIndex
            );
            // The total count is read after the page fetch and becomes the pager's TotalItems.
            var rowsCount = _helper.GetCertificatesLogPagedCount();

            var certificateLogDataTableRows = certificates.Select(x => Map(x, filter))
                .ToList();

            return new PageDataTableModel(new PageDataTabelPagingModel
            {
                TotalItems = rowsCount,
                Page = filter.Page,
                PageSize = filter.PageSize.Value
            }, certificateLogDataTableRows);
        }

        /// <summary>
        /// Each cell is built by a fresh DataTableHelper and added to Cells. The final assignment
        /// then sets Cells to exactly these three cells, in this order.
        /// </summary>
        private PageDataTableRowModel Map(EnterpriseServer.Base.Documentation.Certificates.CertificatesLog CertificateLog, CertificatesLogFilter filter)
        {
            var dataTableRowModel = new PageDataTableRowModel();

            var userName = new DataTableHelper()
                .AddText(CertificateLog.UserName)
                .Build();

            dataTableRowModel.Cells.Add(userName);

            // The date is formatted with the current culture's default DateTime format, without
            // conversion to local time.
            var createdDate = new DataTableHelper()
                .AddText(CertificateLog.CreatedDate.ToString())
                .Build();

            dataTableRowModel.Cells.Add(createdDate);

            var comment = new DataTableHelper()
                .AddText(CertificateLog.Comment, x => x.WithCssClass("comment"))
                .Build();

            dataTableRowModel.Cells.Add(comment);

            dataTableRowModel.Cells = new List<PageDataTableCellModel>
            {
                userName,
                createdDate,
                comment
            };

            return dataTableRowModel;
        }
    }
}
