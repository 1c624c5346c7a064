/*
 * Builds one page of site groups for a Belnetia site. GetSiteGroupsPaged resolves the page size,
 * fetches groups for the filter's space and GSMSiteId, and maps each group to a five-cell row
 * through Map. A null service result is not mapped; GetTableWithError turns it into an empty table
 * carrying a localized error message. Each group name links to a details page whose URL
 * GetGroupDetailsUrl builds from the current package, the filter's Pid and Mid, the group id and
 * the site id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.Belnetia;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal;
using TalleRex.Portal.Code.DataTableData.Helpers;
using TalleRex.WebPortal.Models.Filters.Belnetia;

namespace TalleRex.Portal.Code.DataTableData
{
    public class BelnetiaSiteGroupsDataTable : PageControlDataTable
    {
        public PageDataTableModel GetSiteGroupsPaged(BelnetiaSiteGroupsFilter filter)
        {
            filter.PageSize = this.UserPageSize(filter.PageSize);
            
            var list = ES.Services.Belnetia.GetSiteGroups(filter.SpaceID, filter.GSMSiteId, filter.FilterColumn, filter.Query, filter.SortColumnWay, filter.StartRowIndex, filter.PageSize.Value);

            // Checking here avoids reading Groups from a null result. The error table has a zeroed
            // paging model and no rows.
            if (list == null)
                return GetTableWithError("Belnetia_ErrorOnGettingGroups");

            var rows = list.Groups.Select(x => this.Map(x, filter)).ToList();
            // TotalItems comes from the service's TotalCount, so paging spans every matching group
            // rather than just this page.
            var pagingModel = new PageDataTabelPagingModel
            {
                TotalItems = list.TotalCount,
                Page = filter.Page,
                PageSize = filter.PageSize.Value
            };

            var tableModel = new PageDataTableModel(pagingModel, rows);
            tableModel.ColumnConfigurations.Add(new PageDataTableColumnConfiguration
            {
                ColumnName = "Delete",
                Visible = true
            });
            return tableModel;
        }

        private PageDataTableRowModel Map(SiteGroup group, BelnetiaSiteGroupsFilter filter)
        {
            var model = new PageDataTableRowModel { Cells = new List<PageDataTableCellModel>() };
            // The relative edit URL is turned into an absolute path before it becomes the link
            // target.
            var viewCell = new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(GetGroupDetailsUrl(group.GroupId, filter)),
                x => x.WithText(group.GroupName)).Build();

            model.Cells.Add(viewCell);

            var groupCodeCell = new DataTableHelper().AddText(group.GroupCode).Build();
            model.Cells.Add(groupCodeCell);

            var groupPolicyNameCell = new DataTableHelper().AddText(group.GroupPolicyName).Build();
            model.Cells.Add(groupPolicyNameCell);

            var endPointsCount = new DataTableHelper().AddText(group.Endpoints.ToString()).Build();
            model.Cells.Add(endPointsCount);

            // A group whose id equals the empty-GUID string gets a blank text cell instead of a
            // delete command, so every row still has five cells. Other groups get a confirmed
            // DeleteItem command whose argument is groupId;siteId.
            if (group.GroupId != Guid.Empty.ToString())
            {
                var deleteCell = new DataTableHelper().AddRowCommand("DeleteItem", group.GroupId + ";" + filter.GSMSiteId, 
                x => x.WithConfirmation("Are you sure you want to delete the group?").WithImage(OrganizationUsersHelper.GetThemedImage("Exchange/delete.gif"))).Build();

                model.Cells.Add(deleteCell);
            }
            else
            {
                var noDeleteCell = new DataTableHelper().AddText(string.Empty).Build();
                model.Cells.Add(noDeleteCell);
            }

            return model;
        }

        public string GetGroupDetailsUrl(string itemId, BelnetiaSiteGroupsFilter filter)
        {
            // The group id and site id are passed as RecordID= and SiteID= parts, alongside the
            // belnetia_edit_group_site key and the current package id.
            return EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), "belnetia_edit_group_site",
                filter.Pid, filter.Mid, "RecordID=" + itemId, "SiteID=" + filter.GSMSiteId);
        }

        static PageDataTableModel GetTableWithError(string errorResourceKey)
        {
            var table = new PageDataTableModel(new PageDataTabelPagingModel { TotalItems = 0, Page = 0, PageSize = 0 }, new PageDataTableRowModel[0]);

            // The message text is looked up by key in the shared TalleRex resources.
            var errorMessage = PortalUtils.GetSharedLocalizedString("TalleRex", errorResourceKey);
            table.MessageBox = new MessageBox
            {
                Description = errorMessage,
                Type = global::TalleRex.WebPortal.Models.MessageBoxType.Error
            };

            return table;
        }
    }
}
