/*
 * Builds one page of Azure alert templates for a data table. GetAzureAlertTemplatesPage resolves
 * the page size, fetches the matching slice from the MicrosoftOnline service and turns each
 * template into a row through Map. Map also receives the filter because ownership shapes the row.
 * When filter.UserID equals the template's UserId, the row gets a rule activation link, a Customer
 * label and a delete link. Otherwise it gets blank images and a System label, so every row still
 * has eleven cells.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.Portal.Code.DataTableData.Wrappers;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.Portal.Code.DataTableData
{
    public class AzureAlertTemplatesDataTable : PageControlDataTable
    {
        public PageDataTableModel GetAzureAlertTemplatesPage(AzureAlertTemplatesFilter filter)
        {
            // The resolved size is written back into the filter so the service call and the paging
            // model both read the same non-null value.
            filter.PageSize = this.UserPageSize(filter.PageSize);
            var pageSize = filter.PageSize.Value;
            var startIndex = filter.StartRowIndex;

            var alertTemplatesPaged = ES.Services.MicrosoftOnline.GetAzureAlertTemplatesPaged(filter.UserID, filter.ItemID, filter.FilterColumn, filter.Query, filter.SortColumnWay, startIndex, pageSize);

            var rows = alertTemplatesPaged.AlertTemplatesPage.Select(x => this.Map(x, filter)).ToList();
            // TotalItems is the service's RecordsCount for all matches, not the number of rows on
            // this page, so the pager can reach later pages.
            var pagingModel = new PageDataTabelPagingModel
            {
                TotalItems = alertTemplatesPaged.RecordsCount,
                Page = filter.Page,
                PageSize = filter.PageSize.Value
            };

            return new PageDataTableModel(pagingModel, rows);
        }

        private PageDataTableRowModel Map(AlertTemplate alertTemplate, AzureAlertTemplatesFilter filter)
        {
            var folderImage = OrganizationUsersHelper.GetThemedImage("Exchange/blank16.gif");

            var model = new PageDataTableRowModel();
            var alertTemplateNameCell = new DataTableHelper().AddText(alertTemplate.Name);
            var alertTemplateDescriptionCell = new DataTableHelper().AddText(alertTemplate.Description);
            var alertTemplateResourceTypeCell = new DataTableHelper().AddText(alertTemplate.ResourceType);
            // Comparing with true makes any value other than true show No.
            var isAlertTemplateEnabled = new DataTableHelper().AddText(alertTemplate.Enabled == true ? "Yes" : "No");
            var customerAlertActivation = new DataTableHelper().AddText(alertTemplate.DisablingOnCustomerLevel == true ? "Yes" : "No");
            var classifiction = new DataTableHelper().AddText(alertTemplate.AlertType.ToString());

            DataTableHelper activateTemplateCell = null;

            if (filter.UserID == alertTemplate.UserId)
            {
                // The JS argument joins five fields with pipes. A null ResourceGroup becomes an
                // empty string so the fifth field is still present: Id 7, Name Cpu, ItemID 3,
                // UserID 12 and no group give 7|Cpu|3|12|.
                activateTemplateCell = new DataTableHelper()
                    .AddJsLink(x => x
                    .WithJsFunc("CreateOrUpdateRule", $"{alertTemplate.Id}|{alertTemplate.Name}|{filter.ItemID}|{filter.UserID}|{alertTemplate.ResourceGroup ?? ""}")
                    .WithImage(OrganizationUsersHelper.GetThemedImage("play_16.png")).WithTooltip("Create or Update Alert Rule(s) for Customer(s)"))
                    .AddImage(folderImage);
            }

            // Rows the viewer does not own start from a new helper, so every row gets the state
            // cell, while owned rows get it after the activation link and blank image. The cell
            // shows a loading image and carries the method name and the user, template and item
            // ids as data for a later state lookup.
            activateTemplateCell = (activateTemplateCell ?? new DataTableHelper()).AddAsyncText(OrganizationUsersHelper.GetThemedImage("loading.gif"), x => x
                    .WithData("method", "AzureAlertTemplateState")
                    .WithData("UserId", filter.UserID.ToString())
                    .WithData("AlertTemplateId", alertTemplate.Id.ToString())
                    .WithData("OrganizationItemId", filter.ItemID.ToString())
                    .HideEmptySet(true, "alert-template-state"), false);

            var emails = new DataTableHelper().AddText(alertTemplate.EmailAddresses);

            // The label is Customer only when the viewer owns the template and is not user 1. User
            // 5 owning it gives Customer, while user 1 owning it, or user 5 viewing another
            // owner's template, gives System.
            var type = filter.UserID == alertTemplate.UserId && filter.UserID != 1 ? "Customer" : "System";
            var typeCell = new DataTableHelper().AddText(type);

            // List order sets column order. The final cell is a delete link only for owned
            // templates and a blank image otherwise, which keeps the cell count equal across rows.
            model.Cells = new List<PageDataTableCellModel>
            {
                new DataTableHelper().AddJsLink(x => x.WithJsFunc("EditTemplate", alertTemplate.Id.ToString()).WithImage(OrganizationUsersHelper.GetThemedImage("pencil_16.png")).WithTooltip("Edit Alert Template")).Build(),
                typeCell.Build(),
                alertTemplateNameCell.Build(),
                alertTemplateDescriptionCell.Build(),
                alertTemplateResourceTypeCell.Build(),
                classifiction.Build(),
                emails.Build(),
                isAlertTemplateEnabled.Build(),
                customerAlertActivation.Build(),
                activateTemplateCell.Build(),
                filter.UserID == alertTemplate.UserId ? new DataTableHelper().AddJsLink(x => x.WithJsFunc("DeleteTemplate", $"{alertTemplate.Id}|{alertTemplate.Name}").WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif")).WithTooltip("Delete Alert Template")).Build()
                : new DataTableHelper().AddImage(folderImage).Build()
            };
            return model;
        }
    }
}
