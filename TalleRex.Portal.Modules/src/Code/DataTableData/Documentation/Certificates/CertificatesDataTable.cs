/*
 * Builds one page of the certificates documentation table. GetCertificatesPage normalizes the page
 * size and works out which user's certificates to query. It then fetches the page and the total
 * count through DocumentationHelper and maps each certificate to a row whose cells come from
 * DataTableRowCertificate.
 */
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Portal.Code.Models.Documentation.Certificates;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.Documentation.Certificates;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Portal.Code.DataTableData.Documentation.Certificates
{
    public class CertificatesDataTable : PageControlDataTable
    {
        private readonly DocumentationHelper _helper;

        public CertificatesDataTable()
        {
            _helper = new DocumentationHelper();
        }

        public PageDataTableModel GetCertificatesPage(CertificatesFilter filter)
        {
            // The filter's page size is replaced by UserPageSize's result, and everything below
            // reads .Value from it, including the paging model.
            filter.PageSize = UserPageSize(filter.PageSize);

            var pageSize = filter.PageSize.Value;
            var startRowIndex = filter.StartRowIndex;
            // UserID 0 means the logged-in user.
            var userId = filter.UserID == 0 ? PanelSecurity.LoggedUserId : filter.UserID;

            // A tag filter with a TagTypeId other than 1 drops the user restriction: TagType 2
            // with TagTypeId 3 queries user 0, while TagType -1 keeps the user id.
            if (filter.TagType != -1 && filter.TagTypeId != 1)
                userId = 0;

            var certificates = _helper.GetCertificatesPaged(userId, filter.FilterColumn, filter.Query, filter.SortColumnWay,
                pageSize, startRowIndex, filter.GetUsersPeersFilter(), filter.GetLocationsFilter(), filter.GetDevicesFilter(),
                filter.TagType, filter.TagTypeId, filter.ShowDeleted
            );
            // Read after the page fetch and passed to the pager as TotalItems.
            var rowsCount = _helper.GetCertificatesPagedCount();

            // True when the selected user is neither Administrator nor Reseller; computed once and
            // passed into every row.
            var isNotAdminAndReseller = PanelSecurity.SelectedUser.Role != UserRole.Administrator &&
                PanelSecurity.SelectedUser.Role != UserRole.Reseller;

            // Read once per page rather than per row, and handed to each row builder.
            var availableHours = DocumentationHelper.GetAvailableHours();

            var certificateDataTableRows = certificates.Select(x => Map(x, filter, isNotAdminAndReseller, availableHours))
                .ToList();

            return new PageDataTableModel(new PageDataTabelPagingModel
            {
                TotalItems = rowsCount,
                Page = filter.Page,
                PageSize = filter.PageSize.Value
            }, certificateDataTableRows);
        }

        /// <summary>
        /// Each cell comes from the row object. The list below fixes the cell order, with expires
        /// placed before actions even though it is built after them.
        /// </summary>
        private PageDataTableRowModel Map(Certificate Certificate, CertificatesFilter filter, bool isNotAdminOrResseler, int availableHours)
        {
            var dataTableRowModel = new PageDataTableRowModel();

            var row = new DataTableRowCertificate(filter, Certificate, isNotAdminOrResseler, filter.SpaceID, filter.OrgReturnUrl,
                filter.CancelUrl, availableHours, filter.SelectedIds);

            var checkBox = row.GetCheckBox();
            var textCell = row.GetTextCell(filter);
            var subject = row.GetSubject();
            var subjectAlternativeName = row.GetSubjectAlternativeName();
            var tags = row.GetTags();
            var createdDate = row.GetCreatedDate();
            var updatedDate = row.GetUpdatedDate();
            var isPrivate = row.GetIsPrivate();
            var isDisabled = row.GetIsDisabled();
            var actions = row.GetActions(filter);
            var expires = row.GetExpires();

            dataTableRowModel.Cells = new List<PageDataTableCellModel>
            {
                checkBox,
                textCell,
                subject,
                subjectAlternativeName,
                tags,
                createdDate,
                updatedDate,
                isPrivate,
                isDisabled,
                expires,
                actions
            };

            return dataTableRowModel;
        }
    }
}
