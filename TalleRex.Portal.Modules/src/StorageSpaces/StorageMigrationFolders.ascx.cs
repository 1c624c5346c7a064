/*
 * A two-step wizard that migrates an organization's enterprise storage folders to a destination
 * service and storage space. Three drop-downs pick the organization, the destination service and
 * the destination space. Any change to one of them rebuilds the data table URL with all three ids,
 * and GetWizardFolders reads those ids back from the request to list the folders. The step buttons
 * pass the checked folder ids with the destination ids to the EnterpriseStorage migration calls:
 * step 1 builds the folder structure and step 2 relinks the shares and the web app.
 */
using TalleRex.EnterpriseServer;
using TalleRex.ExchangeServer;
using TalleRex.OfficeServicesCommon;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Providers;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.OfficeServicesCommon;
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
    public partial class StorageMigrationFolders : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                BindWizard();
                BindDropDowns();
            }
        }

        private int OrganizationId => Utils.ParseInt(ddlOrganization.SelectedValue);

        private int DestinationServiceId => Utils.ParseInt(ddlDestinationServices.SelectedValue);

        private int DestinationSpaceId => Utils.ParseInt(ddlDestinationSpace.SelectedValue);

        /// <summary>
        /// Read fresh from the posted checkboxes named "SelectedIds" on each access.
        /// </summary>
        private int[] _ids => Utils.GetCheckboxValuesFromRequestCollection<int>(Request.Form, "SelectedIds").ToArray();

        private void BindWizard()
        {
            Table.ApiUrl = "DataTableHandler.ashx?callMethod=StorageSpaces.GetWizardFolders" +
                            string.Format("&OrganizationId={0}&DestinationServiceId={1}&DestinationSpaceId={2}", OrganizationId, DestinationServiceId, DestinationSpaceId);
        }

        private void BindDropDowns()
        {
            // Services come back as a data set, and only its first table is bound to the
            // destination list.
            var enterpriseStorageProviderServices = ES.Services.Servers.GetRawServicesByGroupName("EnterpriseStorage");

            // Organizations with an empty OrganizationId are left out, and the rest are sorted by
            // name.
            var organizations = ES.Services.Organizations
                .GetOrganizations(1, true)
                .Where(o => !string.IsNullOrEmpty(o.OrganizationId))
                .OrderBy(o => o.Name)
                .ToArray();

            ddlOrganization.DataSource = organizations;
            ddlOrganization.DataBind();

            ddlDestinationServices.DataSource = enterpriseStorageProviderServices.Tables[0];
            ddlDestinationServices.DataBind();

            // All storage spaces are loaded in one page and sorted by name.
            var storageSpaces = ES.Services.StorageSpaces.GetStorageSpacesPaged(null, null, null, 0, int.MaxValue, false).Spaces
                .OrderBy(s => s.Name)
                .ToArray();

            ddlDestinationSpace.DataSource = storageSpaces;
            ddlDestinationSpace.DataBind();
        }

        protected void btnStep1_Click(object sender, EventArgs e)
        {
            try
            {
                ES.Services.EnterpriseStorage.MigrationStep1FileStructure(_ids, DestinationServiceId, DestinationSpaceId);
                WizardMessageBox.ShowSuccessMessage("Step1FolderStructureCreated");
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
                ES.Services.EnterpriseStorage.MigrationStep2ShareAndWebapp(_ids, DestinationServiceId, DestinationSpaceId);
                WizardMessageBox.ShowSuccessMessage("Step2FoldersRelinked");
            }
            catch (Exception ex)
            {
                WizardMessageBox.ShowErrorMessage("Can't do Step 2. Please see Audit Log for details.", ex);
            }
        }

        public static PageDataTableModel GetWizardFolders(HttpContext arg)
        {
            var filter = PageDataTableFilter.Bind<MigrationWizardFilter>(arg).RestorePageSize();
            // The organization id is kept in a local because both the query and the folder link
            // use it.
            int orgId = PanelRequest.GetInt("OrganizationId");
            var items = ES.Services.EnterpriseStorage.GetMigrationFolders(orgId, PanelRequest.GetInt("DestinationServiceId"),
                PanelRequest.GetInt("DestinationSpaceId"), filter.Query, filter.SortColumnWay);

            // The total is counted before in-memory paging so the pager sees every folder.
            var totalRowsCount = items.Length;

            var itemsPage = items
                .Skip(filter.StartRowIndex)
                .Take(filter.PageSize.Value)
                .ToArray();

            return new PageDataTableModel(
                filter,
                totalRowsCount,
                itemsPage.Select(item =>
                {
                    // The link opens the folder settings under the ExchangeServer module, with
                    // ItemId set to the organization and FolderId set to the folder name. For the
                    // step text, StepsDone 0, 1 and 2 map to the "Step 0" variants and 10 maps to
                    // "Step 1". Any other value, such as 3, reads "Step 2".
                    return new PageDataTableRowModel
                    {
                        Cells = new[]
                            {
                                new DataTableHelper().AddInput("SelectedIds", item.Id.ToString(), x =>
                                    x.WithInputType("checkbox")
                                        .IsChecked(filter.SelectedIds != null && filter.SelectedIds.Contains(item.Id.ToString())))
                                    .Build(),
                                new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(PortalUtils.NavigatePageURL("SpaceExchangeServer",
                                    "SpaceID", item.PackageId.ToString(),
                                    "ctl=enterprisestorage_folder_settings" + string.Format("&mid={0}", PortalConfiguration.Site.GetModuleId("ExchangeServer")) +
                                    string.Format("&ItemId={0}&FolderId={1}", orgId, item.Name))), x => x.WithText(item.Name).WithCssClass("text-break-word")).Build(),
                                new DataTableHelper().AddText(item.UncPath, isTruncated: true).Build(),
                                new DataTableHelper().AddText(item.StepsDone == 0 ? "Step 0: On Other Cloud Service and Storage Space" :
                                                              item.StepsDone == 1 ? "Step 0: On Other Cloud Service" :
                                                              item.StepsDone == 2 ? "Step 0: On Other Storage Space" :
                                                              item.StepsDone == 10 ? "Step 1: Folder Structures Are Created" : "Step 2: On Destination Service and Space", isTruncated: true).Build(),
                            }
                            .Where(o => o != null)
                            .ToList()
                    };
                }));
        }

        /// <summary>
        /// Each drop-down change only rebuilds the table URL, so the rows reload with the new ids.
        /// </summary>
        protected void ddlOrganization_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            BindWizard();
        }

        protected void ddlDestinationServices_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            BindWizard();
        }

        protected void ddlDestinationSpace_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            BindWizard();
        }
    }
}
