/*
 * Drives an administrator-only dialog that imports storage volumes into the portal. A postback
 * with __EVENTARGUMENT import_volumes_from_s2d fills ddlStorageService and lists the selected
 * service's volumes in gvVolumes; changing the service reloads the list. The import button sends
 * the checked volume ids to ImportStorageVolumes and reports each outcome through ImportFinished,
 * leaving the display to the subscriber, while hdUpdateError marks a validation failure.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.WebPortal;
using TalleRex.Core.Web.UI;

namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public partial class StorageVolumeImport : TalleRex.Portal.TalleRexControlBase
    {
        /// <summary>
        /// Holds the ID of a GridView in the parent control; the attributes let designers offer
        /// control IDs, and RefershPage looks it up in Parent.
        /// </summary>
        [IDReferenceProperty]
        [TypeConverter(typeof(ControlIDConverter))]
        public string GridControlId { get; set; }

        public event MessageEventHandler ImportFinished;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (PanelSecurity.EffectiveUser.Role == UserRole.Administrator)
            {
                var action = Request["__EVENTARGUMENT"];
                if (action == "import_volumes_from_s2d")
                {
                    BindServices();
                    LoadImportDialog();
                }
            }
            else
            {
                // Non-administrators get the import button hidden on every request.
                btnImport.Visible = false;
            }
            hdUpdateError.Value = "";
        }

        private int GetSelectedService()
        {
            // No selection yields service id 0; a non-numeric value makes Convert.ToInt32 throw.
            return string.IsNullOrEmpty(ddlStorageService.SelectedValue) ? 0 : Convert.ToInt32(ddlStorageService.SelectedValue);
        }

        private void BindServices()
        {
            // The DataTable filter keeps rows with ProviderID of at least 701 from the services of
            // group 49; names and ids are then projected and sorted by name.
            var rawServicesResult = ES.Services.Servers.GetRawServicesByGroupId(49).Tables[0].Select("ProviderID >= 701");
            var services = rawServicesResult.Select(s => new {ServiceName = s["ServiceName"], ServiceID = s["ServiceID"]}).OrderBy(s => s.ServiceName).ToArray();
            ddlStorageService.Items.Clear();
            ddlStorageService.DataSource = services;
            ddlStorageService.DataTextField = "ServiceName";
            ddlStorageService.DataValueField = "ServiceID";
            ddlStorageService.DataBind();
        }

        private void LoadImportDialog()
        {
            var result = ES.Services.StorageSpaces.GetStorageVolumeForImport(GetSelectedService());
            // Fetches every volume already in the database by paging from 0 to int.MaxValue.
            var dbVolumes = ES.Services.StorageSpaces.GetStorageVolumesPaged(null, null, null, 0, int.MaxValue, false).Volumes;
            // Keeps only CSV volumes whose FriendlyName matches no database volume Name ignoring
            // case: with database volume "Vol1" and provider volumes "VOL1" and "Vol2", only
            // "Vol2" is listed.
            var volumes = result.Where(v => dbVolumes.All(dbv => dbv.Name?.ToLower() != v.FriendlyName?.ToLower()) && v.DriveType == TalleRex.Providers.Base.StorageSpaces.S2D.VolumeDriveType.CSV).OrderBy(v => v.FriendlyName).ToArray();
            gvVolumes.DataSource = volumes;
            gvVolumes.DataBind();
        }

        protected void btnModalImport_Click(object sender, EventArgs e)
        {
            // Sets the flag and returns before the grid is read.
            if (!Page.IsValid)
            {
                hdUpdateError.Value = "error";
                return;
            }

            hdUpdateError.Value = "";
            var volumes = GetGridViewVolumes(SelectedState.Selected);
            // An empty selection raises a warning without calling the import service.
            if (!volumes.Any())
            {
                ImportFinished?.Invoke(this, new MessageEventArgs()
                                             {
                                                 Message = "No one Volume was selected.",
                                                 Type = MessageBoxType.Warning
                                             });
                return;
            }
            try
            {
                var result = ES.Services.StorageSpaces.ImportStorageVolumes(GetSelectedService(), volumes.ToArray());
                // A failed result is reported with a localized prefix followed by result.Value;
                // each path raises ImportFinished once and returns, so only success reaches the
                // information message.
                if (!result.IsSuccess)
                {
                    var prefix = PortalUtils.GetSharedLocalizedString("TalleRex", "STORAGE_VOLUME_IMPORT");
                    ImportFinished?.Invoke(this, new MessageEventArgs()
                                                 {
                                                     Message = prefix + result.Value,
                                                     Type = MessageBoxType.Error
                                                 });
                    return;
                }
            }
            catch (Exception ex)
            {
                ImportFinished?.Invoke(this, new MessageEventArgs()
                                             {
                                                 Exception = ex,
                                                 Message = "STORAGE_VOLUME_IMPORT",
                                                 Type = MessageBoxType.Error
                                             });
                return;
            }
            ImportFinished?.Invoke(this, new MessageEventArgs()
                                         {
                                             Message = "STORAGE_VOLUME_IMPORT",
                                             Type = MessageBoxType.Information
                                         });
        }

        /// <summary>
        /// Collects the first data key of each row whose checkbox matches state: All takes every
        /// row, Selected only checked rows, Unselected only unchecked ones. Rows without chkSelect
        /// are skipped, and DataKeys is indexed in step with Rows.
        /// </summary>
        private System.Collections.Generic.List<string> GetGridViewVolumes(SelectedState state)
        {
            var volumes = new System.Collections.Generic.List<string>();
            for (var i = 0; i < gvVolumes.Rows.Count; i++)
            {
                var chk = (CheckBox)gvVolumes.Rows[i].FindControl("chkSelect");
                if (chk == null)
                    continue;

                var id = (string)gvVolumes.DataKeys[i][0];
                if (state == SelectedState.All
                    ||
                    (state == SelectedState.Selected && chk.Checked
                     || state == SelectedState.Unselected && !chk.Checked
                    )
                   )
                {
                    volumes.Add(id);
                }
            }
            return volumes;
        }

        private void RefershPage()
        {
            // Without a GridControlId nothing is rebound; otherwise the grid is found in Parent
            // and data-bound again.
            if (string.IsNullOrEmpty(GridControlId))
            {
                return;
            }

            var grid = (GridView) Parent.FindControl(GridControlId);
            grid.DataBind();
        }

        protected void ddlStorageService_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // A new service choice reloads the volume list for that service.
            LoadImportDialog();
        }
    }
}
