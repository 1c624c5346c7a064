/*
 * A wizard page moves a user's websites to a destination storage space or web service. On first
 * load it fills the user, space and service lists, then points the data table at a handler URL
 * that carries the chosen ids. The static GetMigrationWizardWebsites reads those ids back from the
 * request and builds one row per website, each with a "SelectedIds" checkbox. Each action button
 * reads the ticked ids from the posted form, checks that a destination is chosen, calls one
 * EnterpriseStorage operation and shows the outcome in WizardMessageBox.
 */
namespace TalleRex.Portal.StorageSpaces
{
    using System.Web;
    using TalleRex.EnterpriseServer;
    using System;
    using System.Linq;
    using TalleRex.Portal.Code.Extensions;
    using TalleRex.WebPortal;
    using TalleRex.WebPortal.Code;
    using TalleRex.WebPortal.Models;
    using TalleRex.WebPortal.Models.Filters.StorageSpaces;

    using TalleRex.EnterpriseServer.Base.HostedSolution;
    // The listed websites are the served StorageSpaces model (HostedSolution's copy of the statuses is another).
    using SpaceMigrationWebsite = TalleRex.EnterpriseServer.Base.StorageSpaces.SpaceMigrationWebsite;
    using WebsiteMigrationStorageStatus = TalleRex.EnterpriseServer.Base.StorageSpaces.WebsiteMigrationStorageStatus;
    using WebsiteMigrationServiceStatus = TalleRex.EnterpriseServer.Base.StorageSpaces.WebsiteMigrationServiceStatus;

    public class StorageMigrationWebsites : TalleRexModuleBase
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected TalleRex.Portal.StorageSpaces.UserControls.StorageMigrationTabs tabs;
        protected System.Web.UI.WebControls.Label lblUser;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlUser;
        protected System.Web.UI.WebControls.Label lblStorageSpace;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlDestinationSpace;
        protected System.Web.UI.WebControls.Label lblDestinationService;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlDestinationServices;
        protected TalleRex.Portal.UserControls.SimpleMessageBox WizardMessageBox;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ArchivesPanel;
        protected System.Web.UI.WebControls.Localize descriptionArchiveWizard;
        protected TalleRex.Portal.SkinControls.CynedexDataTable Table;
        protected System.Web.UI.WebControls.Localize locOrgFolders;
        protected TalleRex.Portal.SkinControls.SimpleButton btnCreateStruct;
        protected TalleRex.Portal.SkinControls.SimpleButton btnCopyContent;
        protected TalleRex.Portal.SkinControls.SimpleButton btnCopyData;
        protected TalleRex.Portal.SkinControls.SimpleButton btnCopyLogs;
        protected TalleRex.Portal.SkinControls.SimpleButton btnSwitchUp;
        protected TalleRex.Portal.SkinControls.SimpleButton btnMoveOnNewService;

        #region Protected

        /// <summary>
        /// The lists and table URL are built only on the first request. On postbacks the drop-downs
        /// keep their state, and the change handlers rebind what depends on them.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (IsPostBack) return;
            BindDropDowns();
            BindWizard();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Zero stands for "no user chosen". BindServices and GetMigrationWizardWebsites both test
        /// for a value above zero before calling the server.
        /// </summary>
        private int UserId => !string.IsNullOrEmpty(ddlUser.SelectedValue) ? Utils.ParseInt(ddlUser.SelectedValue) : 0;

        private int DestinationSpaceId => !string.IsNullOrEmpty(ddlDestinationSpace.SelectedValue) ? Utils.ParseInt(ddlDestinationSpace.SelectedValue) : 0;

        /// <summary>
        /// The service list values are "ServiceID|PackageId", as built in BindServices, so "12|7"
        /// gives service 12 here and package 7 in DestinationPackageId. A value without '|' makes
        /// both properties parse the whole string.
        /// </summary>
        private int DestinationServiceId => !string.IsNullOrEmpty(ddlDestinationServices.SelectedValue) ? Utils.ParseInt(ddlDestinationServices.SelectedValue.Split('|').First()) : 0;

        private int DestinationPackageId => !string.IsNullOrEmpty(ddlDestinationServices.SelectedValue) ? Utils.ParseInt(ddlDestinationServices.SelectedValue.Split('|').Last()) : 0;

        /// <summary>
        /// The form is parsed again on every access. The values are those of the row checkboxes
        /// named "SelectedIds" in GetMigrationWizardWebsites.
        /// </summary>
        private int[] _ids => Utils.GetCheckboxValuesFromRequestCollection<int>(Request.Form, "SelectedIds").ToArray();

        #endregion

        #region Methods

        private void BindWizard()
        {
            // The table reads its filter from this query string, so the URL must be rebuilt after
            // every selection change. For example, user 5 with nothing else chosen gives
            // "&UserId=5&DestinationSpaceId=0&DestinationServiceId=0".
            Table.ApiUrl =
                               "DataTableHandler.ashx?callMethod=StorageSpaces.GetMigrationWizardWebsites" +
                               string.Format("&UserId={0}&DestinationSpaceId={1}&DestinationServiceId={2}", UserId, DestinationSpaceId, DestinationServiceId);
        }

        private void BindDropDowns()
        {
            ddlUser.DataSource = ES.Services.Users.GetUsers(1, true).OrderBy(o => o.UserName).Select(o => new { Id = o.UserId, Text = $"{o.UserName}" }).ToArray();
            ddlUser.DataBind();

            // Services are bound after the user list because BindServices reads UserId from
            // ddlUser's selection.
            BindServices();

            // Start 0 with a count of int.MaxValue requests every storage space in a single page,
            // which is then sorted by name.
            ddlDestinationSpace.DataSource = ES.Services.StorageSpaces.GetStorageSpacesPaged(null, null, null, 0, int.MaxValue, false).Spaces.OrderBy(s => s.Name).ToArray();
            ddlDestinationSpace.DataBind();
        }

        private void BindServices()
        {
            // With no user chosen, no services are requested. Each value joins service and package
            // ids with '|' so that one selection carries both.
            ddlDestinationServices.DataSource = UserId > 0 ? ES.Services.EnterpriseStorage.GetUserWebServices(UserId).OrderBy(o => o.ServerName).Select(o => new { Id = $"{o.ServiceID}|{o.PackageId}", Text = $"{o.ServiceName} ({o.PackageName} - {o.ServerName})" }).ToArray() : null;
            ddlDestinationServices.DataBind();
        }

        #endregion

        public static PageDataTableModel GetMigrationWizardWebsites(HttpContext arg)
        {
            // The filter supplies the search text and the already selected ids, and
            // RestorePageSize brings back the stored page size.
            var filter = PageDataTableFilter.Bind<MigrationWizardFilter>(arg)
                .RestorePageSize();

            // The ids come from the query string that BindWizard writes. A UserId of 0 yields an
            // empty list without a server call.
            var query = PanelRequest.GetInt("UserId") > 0 ? ES.Services.EnterpriseStorage.GetMigrationWebsites(PanelRequest.GetInt("UserId"), PanelRequest.GetInt("DestinationSpaceId"), PanelRequest.GetInt("DestinationServiceId")) : new SpaceMigrationWebsite[0];

            // The predicate keeps items whose Name contains the search text in any case, so "shop"
            // matches "MyShop". An empty query keeps every item, and a null Name is dropped
            // whenever a query is given, because null >= 0 is false.
            return query.Apply(filter, item =>
            {
                var row = new PageDataTableRowModel();

                // There are six cells: the checkbox, a link to the site's edit page in its own
                // package, the content, logs and data paths (blank shows "Default"), and a status
                // such as "On Other Storage Space / On Destination Service". The checkbox starts
                // ticked when the filter lists the id as selected.
                row.Cells = new[]
                {
                    new DataTableHelper().AddInput("SelectedIds", item.Id.ToString(), x => x
                        .WithInputType("checkbox")
                        .IsChecked(filter.SelectedIds!= null && filter.SelectedIds.Contains(item.Id.ToString()))).Build(),

                    new DataTableHelper().AddLink(VirtualPathUtility.ToAbsolute(
                            PortalUtils.NavigatePageURL(
                                "SpaceWebSites",
                                "SpaceID", item.PackageId.ToString(),

                                "ctl=edit_item" +
                                "&mid=" + PortalConfiguration.Site.GetModuleId("WebSites") +
                                $"&ItemId={item.Id}")), x => x
                        .WithText(item.Name).WithCssClass("text-break-word")).Build(),

                    new DataTableHelper().AddText(string.IsNullOrEmpty(item.ContentPath) ? "Default" : item.ContentPath).Build(),
                    new DataTableHelper().AddText(string.IsNullOrEmpty(item.LogsPath) ? "Default" : item.LogsPath).Build(),
                    new DataTableHelper().AddText(string.IsNullOrEmpty(item.DataPath) ? "Default" : item.DataPath).Build(),

                    new DataTableHelper().AddText((item.StorageStatus == WebsiteMigrationStorageStatus.DifferentStorageSpace ?
                        "On Other Storage Space" :
                        "On Destination Storage Space") + " / " + (item.ServiceStatus == WebsiteMigrationServiceStatus.DifferentService ?
                        "On Other Service" : "On Destination Service")).Build(),
                }.Where(o => o != null).ToList();
                return row;
            }, o => string.IsNullOrEmpty(filter.Query) || o.Name?.IndexOf(filter.Query, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// The service list depends on the user, so it is rebound before the table URL picks up the
        /// new ids.
        /// </summary>
        protected void ddlUser_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            BindServices();
            BindWizard();
        }

        /// <summary>
        /// Only the table URL depends on the space, so only it is rebuilt.
        /// </summary>
        protected void ddlDestinationSpace_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            BindWizard();
        }

        protected void ddlDestinationServices_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            BindWizard();
        }

        /// <summary>
        /// Both checks run before any server call. DestinationPackageId is passed as read and is 0
        /// when no service is chosen.
        /// </summary>
        protected void btnCreateStruct_Click(object sender, EventArgs e)
        {
            try
            {
                if (DestinationSpaceId == 0)
                {
                    WizardMessageBox.ShowWarningMessage("Please select Destination Space.");
                    return;
                }

                // A missing form field and an empty selection both count as zero ids.
                if ((_ids?.Length ?? 0) == 0)
                {
                    WizardMessageBox.ShowWarningMessage("Please select at least one website.");
                    return;
                }

                ES.Services.EnterpriseStorage.MigrationWebSiteCreateStructure(_ids, DestinationSpaceId, DestinationPackageId);
                WizardMessageBox.ShowSuccessMessage("REQUEST_COMPLETE");
            }
            catch (Exception ex)
            {
                // Any server exception ends up here and is shown together with the exception.
                WizardMessageBox.ShowErrorMessage("Can't create structure. Please see Audit Log for details.", ex);
            }
        }

        /// <summary>
        /// This handler uses the same checks and arguments as btnCreateStruct_Click but calls the
        /// switch operation.
        /// </summary>
        protected void btnSwitchUp_Click(object sender, EventArgs e)
        {
            try
            {
                if (DestinationSpaceId == 0)
                {
                    WizardMessageBox.ShowWarningMessage("Please select Destination Space.");
                    return;
                }

                if ((_ids?.Length ?? 0) == 0)
                {
                    WizardMessageBox.ShowWarningMessage("Please select at least one website.");
                    return;
                }

                ES.Services.EnterpriseStorage.MigrationWebSiteSwitchUp(_ids, DestinationSpaceId, DestinationPackageId);
                WizardMessageBox.ShowSuccessMessage("REQUEST_COMPLETE");
            }
            catch (Exception ex)
            {
                WizardMessageBox.ShowErrorMessage("Can't switch. Please see Audit Log for details.", ex);
            }
        }

        /// <summary>
        /// The data, content and logs copies each take the same space, ids and package arguments
        /// and need the same two checks.
        /// </summary>
        protected void btnCopyData_OnClick(object sender, EventArgs e)
        {
            try
            {
                if (DestinationSpaceId == 0)
                {
                    WizardMessageBox.ShowWarningMessage("Please select Destination Space.");
                    return;
                }

                if ((_ids?.Length ?? 0) == 0)
                {
                    WizardMessageBox.ShowWarningMessage("Please select at least one website.");
                    return;
                }

                ES.Services.EnterpriseStorage.MigrationWebSiteCopyData(_ids, DestinationSpaceId, DestinationPackageId);
                WizardMessageBox.ShowSuccessMessage("REQUEST_COMPLETE");
            }
            catch (Exception ex)
            {
                WizardMessageBox.ShowErrorMessage("Can't copy data. Please see Audit Log for details.", ex);
            }
        }

        protected void btnCopyContent_OnClick(object sender, EventArgs e)
        {
            try
            {
                if (DestinationSpaceId == 0)
                {
                    WizardMessageBox.ShowWarningMessage("Please select Destination Space.");
                    return;
                }

                if ((_ids?.Length ?? 0) == 0)
                {
                    WizardMessageBox.ShowWarningMessage("Please select at least one website.");
                    return;
                }

                ES.Services.EnterpriseStorage.MigrationWebSiteCopyContent(_ids, DestinationSpaceId, DestinationPackageId);
                WizardMessageBox.ShowSuccessMessage("REQUEST_COMPLETE");
            }
            catch (Exception ex)
            {
                WizardMessageBox.ShowErrorMessage("Can't copy content. Please see Audit Log for details.", ex);
            }
        }

        protected void btnCopyLogs_OnClick(object sender, EventArgs e)
        {
            try
            {
                if (DestinationSpaceId == 0)
                {
                    WizardMessageBox.ShowWarningMessage("Please select Destination Space.");
                    return;
                }

                if ((_ids?.Length ?? 0) == 0)
                {
                    WizardMessageBox.ShowWarningMessage("Please select at least one website.");
                    return;
                }

                ES.Services.EnterpriseStorage.MigrationWebSiteCopyLogs(_ids, DestinationSpaceId, DestinationPackageId);
                WizardMessageBox.ShowSuccessMessage("REQUEST_COMPLETE");
            }
            catch (Exception ex)
            {
                WizardMessageBox.ShowErrorMessage("Can't copy logs. Please see Audit Log for details.", ex);
            }
        }

        /// <summary>
        /// Unlike the other actions, this one needs a destination service rather than a space. It
        /// passes the package id before the service id.
        /// </summary>
        protected void btnMoveOnNewService_Click(object sender, EventArgs e)
        {
            try
            {
                if (DestinationServiceId == 0)
                {
                    WizardMessageBox.ShowWarningMessage("Please select Destination Service.");
                    return;
                }

                if ((_ids?.Length ?? 0) == 0)
                {
                    WizardMessageBox.ShowWarningMessage("Please select at least one website.");
                    return;
                }

                // The package and service both come from the same selected service value.
                ES.Services.EnterpriseStorage.MoveWebsiteOnNewService(_ids, DestinationPackageId, DestinationServiceId);
                WizardMessageBox.ShowSuccessMessage("REQUEST_COMPLETE");
            }
            catch (Exception ex)
            {
                WizardMessageBox.ShowErrorMessage("Can't change service. Please see Audit Log for details.", ex);
            }
        }
    }
}
