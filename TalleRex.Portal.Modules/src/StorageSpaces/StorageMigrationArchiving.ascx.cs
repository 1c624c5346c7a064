/*
 * A two-step wizard that moves organizations' archive folders onto a chosen storage space. The
 * page lists the storage spaces, and BindWizards points the data table at GetArchiveWizardOrgs
 * with the selected space id in the query string. The table then loads its rows through that
 * static method, which reads the id back from the request. Each step button sends the checked
 * organization ids and the space id to an Organizations service call: step 1 creates new archive
 * folders and step 2 rewrites the folder paths.
 */
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.OfficeServicesCommon;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Providers;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.StorageSpaces;
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.StorageSpaces;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.StorageSpaces
{
    public partial class StorageMigrationArchiving : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Every space is fetched in one page (start 0, count int.MaxValue) and ordered by
                // name for the list.
                var storageSpaces = ES.Services.StorageSpaces.GetStorageSpacesPaged(null, null, null, 0, int.MaxValue, false).Spaces
                    .OrderBy(s => s.Name)
                    .ToArray();

                ddlStorageSpace.DataSource = storageSpaces;
                ddlStorageSpace.DataTextField = "Name";
                ddlStorageSpace.DataValueField = "Id";
                ddlStorageSpace.DataBind();

                BindWizards();
            }
        }

        private int SpaceId => Utils.ParseInt(ddlStorageSpace.SelectedValue);

        protected void ddlStorageSpace_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            BindWizards();
        }

        /// <summary>
        /// Recomputed on each access from the posted checkbox values named "SelectedIds", the same
        /// name used for the row checkboxes below.
        /// </summary>
        private int[] _ids => Utils.GetCheckboxValuesFromRequestCollection<int>(Request.Form, "SelectedIds").ToArray();

        private void BindWizards()
        {
            // The space id has to travel in the URL because the static row method cannot see this
            // page's controls.
            Table.ApiUrl = string.Format("DataTableHandler.ashx?" +
                                         "callMethod=StorageSpaces.GetArchiveWizardOrgs" + "&StorageSpaceId={0}", SpaceId);
        }

        protected void btnStep1_Click(object sender, EventArgs e)
        {
            try
            {
                ES.Services.Organizations.CreateNewArchiveFolders(SpaceId, _ids);
                WizardMessageBox.ShowSuccessMessage("Step1ArchiveMoved");
            }
            catch (Exception ex)
            {
                WizardMessageBox.ShowErrorMessage("Can't do Step 1. Please see Audit Log for details.", ex);
            }
        }

        protected void btnStep2_Click(object sender, EventArgs e)
        {
            try
            {
                ES.Services.Organizations.RewriteArchiveFolderPaths(SpaceId, _ids);
                WizardMessageBox.ShowSuccessMessage("Step2ArchiveMoved");
            }
            catch (Exception ex)
            {
                WizardMessageBox.ShowErrorMessage("Error on migrating one or more folders. Please see Audit Log for details. " + ex.Message);
            }
        }

        public static PageDataTableModel GetArchiveWizardOrgs(HttpContext arg)
        {
            var filter = PageDataTableFilter.Bind<MigrationWizardFilter>(arg).RestorePageSize();
            // The search text is wrapped in '%' on both sides. A null query gives "%%".
            var items = ES.Services.Organizations.GetOrgsWithArchiving(PanelRequest.StorageSpaceId, '%' + filter.Query + '%', filter.SortColumnWay);

            // The count is taken before paging so the table knows the full number of rows.
            var totalRowsCount = items.Length;

            // Paging is done in memory over the full result for this space.
            var itemsPage = items
                .Skip(filter.StartRowIndex)
                .Take(filter.PageSize.Value)
                .ToArray();

            return new PageDataTableModel(
                filter,
                totalRowsCount,
                itemsPage.Select(item =>
                {
                    // Each row holds a checkbox, a link to the owner's Home page and a step label.
                    // The checkbox is re-ticked when its id is in filter.SelectedIds, so a
                    // selection survives paging. StepsDone 0 reads "Step 0", 1 reads "Step 1", and
                    // any other value reads "Step 2".
                    return new PageDataTableRowModel
                    {
                        Cells = new[]
                            {
                                new DataTableHelper().AddInput("SelectedIds", item.ItemId.ToString(), x =>
                                    x.WithInputType("checkbox")
                                        .IsChecked(filter.SelectedIds != null && filter.SelectedIds.Contains(item.ItemId.ToString())))
                                    .Build(),
                                new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(PortalUtils.NavigatePageURL("Home", "UserID", item.UserId.ToString())), x => x.WithText(item.OrganizationName).WithCssClass("text-break-word")).Build(),
                                new DataTableHelper().AddText(item.StepsDone == 0 ? "Step 0: On Other Space" : item.StepsDone == 1 ? "Step 1: New Archives On This Space" : "Step 2: On This Space", isTruncated: true).Build()
                            }
                            .Where(o => o != null)
                            .ToList()
                    };
                }));
        }
    }
}
