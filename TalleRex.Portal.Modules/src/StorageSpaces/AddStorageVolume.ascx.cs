/*
 * Lets a user create a storage volume on a chosen storage service. On first load, Page_Load fills
 * the service and file-system lists. RefreshSizeBlock then limits the storage-type choices to what
 * the service supports, and RefreshGauges fills the capacity gauge and sets the size validators'
 * bounds. Changing the service repeats both refreshes, and changing the type only toggles the size
 * panels. On save, SaveVolume turns the entered sizes from gigabytes into bytes, calls
 * CreateStorageVolume and reports the result, and the button handlers redirect only when it
 * succeeded.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.StorageSpaces;
using TalleRex.Portal.Code.Helpers;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.StorageSpaces.S2D;
using TalleRex.WebPortal;

namespace TalleRex.Portal.StorageSpaces
{
    public partial class AddStorageVolume : TalleRexModuleBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // The delete button appears only when the request carries a positive
                // StorageVolumeId.
                buttonPanel.ButtonDeleteVisible = PanelRequest.StorageVolumeId > 0;

                var serviceWithSupportedVolume = ES.Services.StorageSpaces.GetStorageVolumesSupportedServices();
                ddlStorageService.DataSource = serviceWithSupportedVolume;
                ddlStorageService.DataTextField = "ServiceName";
                ddlStorageService.DataValueField = "ServiceId";
                ddlStorageService.DataBind();

                BindFileSystem();

                // After DataBind the list's selected value is whichever service ended up selected,
                // normally the first one bound, so the initial refresh uses that service.
                var selectedServiceId = Utils.ParseInt(ddlStorageService.SelectedValue);
                RefreshSizeBlock(selectedServiceId);
                RefreshGauges(selectedServiceId);
            }
        }

        /// <summary>
        /// Reads the service's space figures and tier figures, then fills the gauge, the free-size
        /// labels and both range validators. Any exception from these calls, including a tier info
        /// that is still null, lands in the catch; the warning is shown and controls set before the
        /// failure keep their new values.
        /// </summary>
        private void RefreshGauges(int serviceId)
        {
            try
            {
                var info = ES.Services.StorageSpaces.GetStorageSpaceDirectInfo(serviceId);
                gauTotalSize.Total = ConvertBytesToGbInt(info.PhysicalTotalSize);
                gauTotalSize.Progress = ConvertBytesToGbInt(info.VolumesUsedSize);
                // The second gauge segment is allocated space minus used space. For example, total
                // 1000, used 200 and allocated 500 (all in GB) gives Progress 200 and ProgressTwo
                // 300.
                gauTotalSize.ProgressTwo = ConvertBytesToGbInt(info.PhysicalAllocatedSize) - gauTotalSize.Progress;
                locTotalText.Text = string.Format(GetLocalizedString("TotalSizePattern"),
                    UiHelper.BytesSizeToString(info.PhysicalAllocatedSize),
                    UiHelper.BytesSizeToString(info.PhysicalTotalSize),
                    UiHelper.BytesSizeToString(info.VolumesUsedSize));

                var tiersInfo = ES.Services.StorageSpaces.GetStorageTiersInfo(serviceId);
                if (!ES.Services.StorageSpaces.IsParityResiliencySupported(serviceId))
                {
                    // Without parity support only the Performance type can be chosen (see
                    // RefreshSizeBlock). A missing performance tier therefore falls back to the
                    // capacity tier, so the lines below still have figures to read.
                    tiersInfo.PerformanceTierInfo = tiersInfo.PerformanceTierInfo ?? tiersInfo.CapacityTierInfo;
                }
                labCapacityFreeSize.Text = string.Format(GetLocalizedString("FreeSizePattern"), UiHelper.BytesSizeToString(tiersInfo.CapacityTierInfo.PhysicalFreeSize));
                labPerformanceFreeSize.Text = string.Format(GetLocalizedString("FreeSizePattern"), UiHelper.BytesSizeToString(tiersInfo.PerformanceTierInfo.PhysicalFreeSize));

                // The entered capacity size must lie between the tier's divisor size and its free
                // size, both in GB. The bounds are kept as decimals so fractional gigabytes are
                // not lost.
                rangeCapacitySize.MaximumValue = ConvertBytesToGbDecimal(tiersInfo.CapacityTierInfo.PhysicalFreeSize).ToString();
                rangeCapacitySize.MinimumValue = ConvertBytesToGbDecimal(tiersInfo.CapacityTierInfo.PhysicalDivisorSize).ToString();
                // The same localized message serves as the validator's inline text and as its
                // error message.
                rangeCapacitySize.Text = rangeCapacitySize.ErrorMessage = string.Format(GetLocalizedString("WrongSizePattern"),
                                                                            UiHelper.BytesSizeToString(tiersInfo.CapacityTierInfo.PhysicalDivisorSize),
                                                                            UiHelper.BytesSizeToString(tiersInfo.CapacityTierInfo.PhysicalFreeSize));

                rangePerformanceSize.MaximumValue = ConvertBytesToGbDecimal(tiersInfo.PerformanceTierInfo.PhysicalFreeSize).ToString();
                rangePerformanceSize.MinimumValue = ConvertBytesToGbDecimal(tiersInfo.PerformanceTierInfo.PhysicalDivisorSize).ToString();
                rangePerformanceSize.Text = rangePerformanceSize.ErrorMessage = string.Format(GetLocalizedString("WrongSizePattern"),
                                                                            UiHelper.BytesSizeToString(tiersInfo.PerformanceTierInfo.PhysicalDivisorSize),
                                                                            UiHelper.BytesSizeToString(tiersInfo.PerformanceTierInfo.PhysicalFreeSize));
            }
            catch (Exception)
            {
                ShowWarningMessage("STORAGE_SPACE_DIRECT_INFO");
            }
        }

        /// <summary>
        /// Integer form of the shared bytes-to-GB conversion, used for the gauge values.
        /// </summary>
        private static int ConvertBytesToGbInt(long value)
        {
            return Convert.ToInt32(EditStorageVolume.ConvertBytesToGB(value));
        }

        /// <summary>
        /// Decimal form of the same conversion, used for the validator bounds so fractions survive.
        /// </summary>
        private static decimal ConvertBytesToGbDecimal(long value)
        {
            return Convert.ToDecimal(EditStorageVolume.ConvertBytesToGB(value));
        }

        /// <summary>
        /// Only the size fields for the selected storage type are set; the other size keeps its
        /// default. volumeId is taken from the service result even when the call fails, and the
        /// message box shows the outcome either way.
        /// </summary>
        private bool SaveVolume(out int volumeId)
        {
            var volume = new StorageVolume
            {
                Name = txtName.Text,
                FileSystem = ddlFileSystem.SelectedValue,
                ServiceId = Utils.ParseInt(ddlStorageService.SelectedValue)
            };

            switch (radGroup.SelectedValue)
            {
                case "Capacity":
                    volume.SizeBytesCapacity = GetSizeInBytes(txtCapacitySize.Text);
                    break;
                case "Mixed":
                    volume.SizeBytesCapacity = GetSizeInBytes(txtCapacitySize.Text);
                    volume.SizeBytesPerformance = GetSizeInBytes(txtPerformanceSize.Text);
                    break;
                case "Performance":
                    volume.SizeBytesPerformance = GetSizeInBytes(txtPerformanceSize.Text);
                    break;
                default:
                    // An empty or unknown selection in radGroup stops the save with an exception
                    // before the service is called.
                    throw new KeyNotFoundException();
            }

            var result = ES.Services.StorageSpaces.CreateStorageVolume(volume);
            volumeId = result.Value;
            messageBox.ShowMessage(result, "STORAGE_VOLUME_SAVE", null);
            return result.IsSuccess;
        }

        private long GetSizeInBytes(string size)
        {
            // The text is parsed as a decimal and scaled by 1024³, and the cast drops any
            // fractional byte. For example, "1.5" becomes 1.5 × 1073741824 = 1610612736. Invalid
            // text makes decimal.Parse throw, so the validators must pass first.
            return (long)(decimal.Parse(size) * 1024 * 1024 * 1024);
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            int volumeId;
            if (SaveVolume(out volumeId))
            {
                // After a successful save, the user goes to the edit view of the new volume.
                Response.Redirect(EditUrl("StorageVolumeId", volumeId.ToString(), "edit_storage_volume"));
            }
        }

        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            int volumeId;
            if (SaveVolume(out volumeId))
            {
                // Leaves through EditUrl(null) instead of opening the new volume.
                Response.Redirect(EditUrl(null));
            }
        }

        protected void ddlStorageService_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedServiceId = Utils.ParseInt(ddlStorageService.SelectedValue);
            // Skips refreshing when no service is selected. The gauges and size limits are
            // refreshed on a change, so they show the newly selected service.
            if (selectedServiceId > 0)
            {
                RefreshSizeBlock(selectedServiceId);
                RefreshGauges(selectedServiceId);
            }
        }

        /// <summary>
        /// Enables the first two storage-type items only when parity resiliency is supported.
        /// Otherwise it shows the explanatory text and forces Performance, so a disabled item
        /// cannot stay selected.
        /// </summary>
        private void RefreshSizeBlock(int serviceId)
        {
            var isParityResiliencySupported = ES.Services.StorageSpaces.IsParityResiliencySupported(serviceId);
            radGroup.Items[0].Enabled = radGroup.Items[1].Enabled = isParityResiliencySupported;

            locStoragTypeVariantsInfo.Visible = !isParityResiliencySupported;
            if (!isParityResiliencySupported)
            {
                radGroup.SelectedValue = "Performance";
            }
            // The panels are refreshed after the possible forced selection so they match it.
            RefreshStorageSizeGroup();
        }

        protected void radGroup_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshStorageSizeGroup();
        }

        /// <summary>
        /// Shows only the size panels for the chosen type. Validators inside a hidden panel are not
        /// visible, so Page.IsValid does not check them. An empty selection throws.
        /// </summary>
        private void RefreshStorageSizeGroup()
        {
            switch (radGroup.SelectedValue)
            {
                case "Capacity":
                    panCapacity.Visible = true;
                    panPerformance.Visible = false;
                    break;
                case "Mixed":
                    panCapacity.Visible = true;
                    panPerformance.Visible = true;
                    break;
                case "Performance":
                    panCapacity.Visible = false;
                    panPerformance.Visible = true;
                    break;
                default:
                    throw new KeyNotFoundException();
            }
        }

        private void BindFileSystem()
        {
            // The list is cleared first so that repeated calls do not duplicate the items.
            ddlFileSystem.Items.Clear();
            ddlFileSystem.Items.Add(new ListItem("NTFS", "NTFS", true));
            ddlFileSystem.Items.Add(new ListItem("CSVFS_NTFS", "CSVFS_NTFS"));
            ddlFileSystem.Items.Add(new ListItem("CSVFS_ReFS", "CSVFS_ReFS"));
        }
    }
}
