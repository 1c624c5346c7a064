/*
 * Shows one storage volume, chosen by the StorageVolumeId in the request, for editing, and saves a
 * changed name or size through the StorageSpaces service. The page fills its controls only on
 * first load; each successful Save fetches the volume again and refills them, so the labels, the
 * validator minimums and the delete button follow the server's current state. Saving loads a fresh
 * copy of the volume and compares it with the form, so a service call is made only for a field
 * that changed. Sizes appear in GB to two decimals and are sent back in bytes.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Portal.ExchangeServer.UserControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.ResultObjects;
using TalleRex.Portal.SkinControls;
using TalleRex.Providers.Common;

namespace TalleRex.Portal.StorageSpaces
{
    public class EditStorageVolume : TalleRexModuleBase
    {
        protected EnableAsyncTasksSupport asyncTasks;
        protected SimpleMessageBox messageBox;
		protected Panel panelStorageSpaceGeneralSettings;
        protected Localize locName;
        protected TextBox txtName;
        protected RequiredFieldValidator valReqTxtName;
        protected Panel panPath;
        protected Localize locPath;
        protected Label lblPath;
        protected Localize locStorageService;
        protected Label lblStorageService;
        protected Localize locCSV;
        protected Label lblCSV;
        protected Localize locDriveLetter;
        protected Label lblDriveLetter;
        protected Localize locFileSystem;
        protected Label lblFileSystem;
        protected Localize locStorageType;
        protected Label lblStorageType;
        protected Panel panCapacity;
        protected Localize locCapacitySize;
        protected TextBox txtCapacitySize;
        protected RequiredFieldValidator valRequireCapacitySize;
        protected RangeValidator rangeCapacitySize;
        protected Panel panPerformance;
        protected Localize locPerformanceSize;
        protected TextBox txtPerformanceSize;
        protected RequiredFieldValidator valRequirePerformanceSize;
        protected RangeValidator rangePerformanceSize;
        protected ItemButtonPanel buttonPanel;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                BindSettings();
            }
        }

        /// <summary>
        /// Fetches the volume and copies it into the controls; when it is not found, it shows an
        /// error and hides the settings and buttons so nothing can be edited.
        /// </summary>
        private void BindSettings()
        {
            var storageVolume = ES.Services.StorageSpaces.GetStorageVolumeById(PanelRequest.StorageVolumeId);

            if (storageVolume == null)
            {
                messageBox.ShowErrorMessage(string.Format("Can't find the volume id {0}.", PanelRequest.StorageVolumeId));
                buttonPanel.Visible = panelStorageSpaceGeneralSettings.Visible = false;
                return;
            }

			// Name
			txtName.Text = storageVolume.Name;

            // Capacity Setting
            rangeCapacitySize.MinimumValue = txtCapacitySize.Text = ConvertBytesToGB(storageVolume.SizeBytesCapacity).ToString();
            // Each size's current GB value also becomes its range validator's minimum, so the form
            // cannot shrink a tier: 5368709120 capacity bytes show as 5 and set the minimum to
            // "5".
            rangePerformanceSize.MinimumValue = txtPerformanceSize.Text = ConvertBytesToGB(storageVolume.SizeBytesPerformance).ToString();

            // Path setting
            lblPath.Text = storageVolume.Path;
            lblFileSystem.Text = storageVolume.FileSystem;
            // Cluster shared volumes show a localized label instead of a file server name.
            lblCSV.Text = storageVolume.IsCsv ? GetLocalizedString("ClusterSharedVolume") : storageVolume.FileServer;
            lblDriveLetter.Text = storageVolume.DriveLetter;

            // Type
            if (storageVolume.SizeBytesCapacity > 0 && storageVolume.SizeBytesPerformance > 0)
            {
                lblStorageType.Text = GetLocalizedString("radMixed.Text");
                panCapacity.Visible = true;
                panPerformance.Visible = true;
            }
            else if (storageVolume.SizeBytesCapacity > 0)
            {
                lblStorageType.Text = GetLocalizedString("radCapacity.Text");
                panCapacity.Visible = true;
                panPerformance.Visible = false;
            }
            else if (storageVolume.SizeBytesPerformance > 0)
            {
                lblStorageType.Text = GetLocalizedString("radPerformance.Text");
                panCapacity.Visible = false;
                panPerformance.Visible = true;
            }

            // Storage Service
            var supportedServices = ES.Services.StorageSpaces.GetStorageVolumesSupportedServices();
            // When no supported service matches the volume's ServiceId, the null-conditional
            // yields null and the label shows nothing.
            lblStorageService.Text = supportedServices.FirstOrDefault(s => s.ServiceId == storageVolume.ServiceId)?.ServiceName;

            // Delete is offered only while the volume uses no space.
            buttonPanel.ButtonDeleteVisible = storageVolume.UsedSizeBytes == 0;
        }

        /// <summary>
        /// Returns true only when every needed change succeeded. The rename runs first and a
        /// failure there stops the resize. Each call's result is shown with the same message key.
        /// </summary>
        private bool SaveStorageSpace()
        {
            var volume = ES.Services.StorageSpaces.GetStorageVolumeById(PanelRequest.StorageVolumeId);
            if (volume == null)
            {
                messageBox.ShowErrorMessage(string.Format("Can't find the volume id {0}.", PanelRequest.StorageVolumeId));
                return false;
            }

            // Update the storage space name if it's changed
            if (volume.Name != txtName.Text)
            {
                var renameResult = ES.Services.StorageSpaces.RenameStorageVolume(volume.Id, txtName.Text);
                messageBox.ShowMessage(renameResult, "STORAGE_VOLUME_SAVE");
                if (renameResult.IsSuccess == false)
                {
                    return false;
                }
            }

            // Update the storage space size if it's changed
            var newCapacitySizeBytes = decimal.Parse(txtCapacitySize.Text) == ConvertBytesToGB(volume.SizeBytesCapacity) ? volume.SizeBytesCapacity : GetSizeInBytes(txtCapacitySize.Text);
            var newPerformanceSizeBytes = decimal.Parse(txtPerformanceSize.Text) == ConvertBytesToGB(volume.SizeBytesPerformance) ? volume.SizeBytesPerformance : GetSizeInBytes(txtPerformanceSize.Text);
            if (volume.SizeBytesCapacity != newCapacitySizeBytes || volume.SizeBytesPerformance != newPerformanceSizeBytes)
            {
                // The service takes the performance size before the capacity size.
                var resizeResult = ES.Services.StorageSpaces.ResizeStorageVolume(volume.Id, newPerformanceSizeBytes, newCapacitySizeBytes);
                messageBox.ShowMessage(resizeResult, "STORAGE_VOLUME_SAVE");
                if (resizeResult.IsSuccess == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Converts a GB string to bytes with decimal.Parse in the current culture and truncates
        /// any fractional byte in the cast: "1.5" gives 1610612736.
        /// </summary>
        private long GetSizeInBytes(string size)
        {
            return (long)(decimal.Parse(size) * 1024 * 1024 * 1024);
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            // Refilling after a successful save shows the new values and raises the validator
            // minimums to the new sizes.
            if (SaveStorageSpace())
            {
                BindSettings();
            }
        }

        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            if (SaveStorageSpace())
            {
                Response.Redirect(EditUrl(null));
            }
        }

        private void EditStorageSpaceRedirect(int id)
        {
            Response.Redirect(EditUrl("StorageSpaceId", id.ToString(), "edit_storage_space"));
        }

        /// <summary>
        /// Divides by 1073741824 and rounds to two places with Math.Round's default
        /// midpoint-to-even rule: 1610612736 bytes give 1.5.
        /// </summary>
        public static decimal ConvertBytesToGB(object size)
        {
            return Math.Round((Convert.ToDecimal(size) / 1073741824), 2); // 1GB = 1024 * 1024 * 1024 B = 1073741824 B
        }

        protected void buttonPanel_OnDeleteClick(object sender, EventArgs e)
        {
            // Shows the removal result and stays on the page.
            messageBox.ShowMessage(ES.Services.StorageSpaces.RemoveStorageVolume(PanelRequest.StorageVolumeId), "STORAGE_VOLUME_REMOVE");
        }
    }
}
