using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using TalleRex.Desktop.Agent.Common;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Desktop.Agent.Common.User.Services;
using TalleRex.Desktop.Agent.Configuration.Branding;
using TalleRex.Desktop.Agent.Configuration.Helpers;
using TalleRex.Desktop.Agent.Configuration.Properties;
using TalleRex.Desktop.Agent.Configuration.Theme;

namespace TalleRex.Desktop.Agent.Configuration
{
    /// <summary>
    /// The agent's configuration window in the user's session: the connection status the local
    /// service reports, sign-in to the drive mapping (MapDriveForm), reconnecting the network
    /// drives, setting the configuration back to the organization's defaults, and the WebDAV
    /// upload size limit. Each action runs off the UI thread behind a spinner text.
    /// </summary>
    public class ConfigurationForm : Form
    {
        private static NLog.ILogger Log => Common.Log.ForType(typeof(ConfigurationForm));

        private readonly IBrandingProvider _brandingProvider;
        private readonly PictureBox logoPicture;
        private readonly Label lblStatus;
        private readonly Label lblPoweredBy;
        private readonly Label lblSpinner;
        private readonly Button btnSignIn;
        private readonly Button btnReconnect;
        private readonly Button btnSetToDefault;
        private readonly DarkModeGroupBox grpUploadSize;
        private readonly TextBox txtUploadSize;
        private readonly Button btnSaveUploadSize;

        public ConfigurationForm()
        {
            _brandingProvider = Program.IsSytera
                ? (IBrandingProvider)new SyteraBrandingProvider()
                : new TalleRexBrandingProvider();

            SuspendLayout();
            Name = "ConfigurationForm";
            Text = _brandingProvider.FormText;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 300);
            BackColor = ThemeColors.FormBackground;
            ForeColor = ThemeColors.FormForeground;

            logoPicture = new PictureBox { Location = new Point(12, 12), Size = new Size(48, 48), SizeMode = PictureBoxSizeMode.Zoom, Image = _brandingProvider.Logo };
            lblStatus = new Label { Name = "lblStatus", Location = new Point(72, 12), Size = new Size(336, 22), Text = Resources.NotConnectedStatusText };
            lblPoweredBy = new Label { Name = "lblPoweredBy", Location = new Point(72, 38), Size = new Size(336, 22) };
            btnSignIn = new Button { Name = "btnSignIn", Location = new Point(12, 72), Size = new Size(128, 28), Text = Resources.MapDriveForm_MapDriveForm_Map_Drive_Client };
            btnReconnect = new Button { Name = "btnReconnect", Location = new Point(146, 72), Size = new Size(128, 28), Text = "Reconnect drives", Visible = false };
            btnSetToDefault = new Button { Name = "btnSetToDefault", Location = new Point(280, 72), Size = new Size(128, 28), Text = "Set to default" };
            grpUploadSize = new DarkModeGroupBox { Location = new Point(12, 112), Size = new Size(396, 64), Text = "Max upload file size (MB)" };
            txtUploadSize = new TextBox { Name = "txtUploadSize", Location = new Point(12, 26), Size = new Size(240, 22) };
            btnSaveUploadSize = new Button { Name = "btnSaveUploadSize", Location = new Point(262, 24), Size = new Size(120, 26), Text = "Save" };
            lblSpinner = new Label { Name = "lblSpinner", Location = new Point(12, 190), Size = new Size(396, 22) };

            grpUploadSize.Controls.Add(txtUploadSize);
            grpUploadSize.Controls.Add(btnSaveUploadSize);
            Controls.AddRange(new Control[] { logoPicture, lblStatus, lblPoweredBy, btnSignIn, btnReconnect, btnSetToDefault, grpUploadSize, lblSpinner });

            btnSignIn.Click += btnSignIn_Click;
            btnReconnect.Click += btnReconnect_Click;
            btnSetToDefault.Click += btnSetToDefault_Click;
            btnSaveUploadSize.Click += btnSaveUploadSize_Click;
            Load += ConfigurationForm_Load;
            ResumeLayout(false);
        }

        private async void ConfigurationForm_Load(object sender, EventArgs e)
        {
            txtUploadSize.Text = GetUploadFileSize();
            await RefreshStatusAsync();
        }

        /// <summary>
        /// Asks the local service whether the device is connected (its API key is set), whether
        /// drive mapping is on for the organization, and the "powered by" text. An unreachable
        /// service shows as such; the buttons stay usable.
        /// </summary>
        private async Task RefreshStatusAsync()
        {
            using (ShowSpinner(Resources.SpinnerReceivingConnectionStatus))
            {
                try
                {
                    var status = await Task.Run(() =>
                    {
                        var serviceManager = Singleton<ServiceManagerProvider>.Inst.GetServiceManager();
                        return new
                        {
                            Connected = serviceManager.ApiKeyIsSet(),
                            Remap = serviceManager.RemapDrivesButtonVisible(),
                            PoweredBy = serviceManager.GetPoweredByText()
                        };
                    });
                    lblStatus.Text = status.Connected ? Resources.ConnectedStatusText : Resources.NotConnectedStatusText;
                    btnReconnect.Visible = status.Remap;
                    lblPoweredBy.Text = status.PoweredBy;
                }
                catch (Exception ex)
                {
                    Log.Warn(ex, "Service status");
                    lblStatus.Text = Resources.ServiceIsUnavailable;
                }
            }
        }

        private async void btnSignIn_Click(object sender, EventArgs e)
        {
            using (var mapDriveForm = new MapDriveForm())
            {
                if (mapDriveForm.ShowDialog(this) == DialogResult.OK)
                {
                    await RefreshStatusAsync();
                }
            }
        }

        private async void btnReconnect_Click(object sender, EventArgs e)
        {
            using (ShowSpinner(Resources.SpinnerDrivesMapping))
            {
                try
                {
                    await Task.Run(() => Singleton<MapDriveService>.Inst.Remap());
                    MessageBox.Show(this, Resources.ConfigurationForm_btnReconnect_Click_Network_drives_recconnected_successfully, Text);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Reconnect drives");
                    MessageBox.Show(this, string.Format(Resources.ConfigurationForm_btnReconnect_Click_Network_drives_recconnected_error, ex.Message), Resources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private async void btnSetToDefault_Click(object sender, EventArgs e)
        {
            using (ShowSpinner(Resources.SpinnerRepairingSettings))
            {
                try
                {
                    await Task.Run(() => Singleton<RepairService>.Inst.Run(forced: true));
                    MessageBox.Show(this, Resources.ConfigurationForm_btnSetToDefault_Click_Configuration_settings_set_to_default_successfully, Resources.RepairSettingsCaption);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Set to default");
                    MessageBox.Show(this, Resources.ConfigurationForm_btnSetToDefault_Click_Configuration_settings_set_to_default_error, Resources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// The WebDAV client's upload limit is kept in bytes under the machine's WebClient
        /// parameters; the form shows and takes it in megabytes.
        /// </summary>
        private void btnSaveUploadSize_Click(object sender, EventArgs e)
        {
            if (!FormDataValidator.IsUploadSizeValid(txtUploadSize.Text, out var errorMessage))
            {
                MessageBox.Show(this, errorMessage, Resources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            using (ShowSpinner(Resources.SpinnerUpdatingSettings))
            {
                try
                {
                    var bytes = long.Parse(txtUploadSize.Text) * 1000000;
                    Singleton<RegistryService>.Inst.SetHklmKey(Resources.FileSizeRegistryPath, Resources.FileSizeRegistryName, unchecked((int)(uint)bytes), RegistryValueKind.DWord);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Save upload file size");
                    MessageBox.Show(this, Resources.SaveUploadFileSizeErrorText, Resources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private string GetUploadFileSize()
        {
            try
            {
                var value = Singleton<RegistryService>.Inst.GetHklmKey(Resources.FileSizeRegistryPath, Resources.FileSizeRegistryName);
                return value == null ? string.Empty : ((long)(uint)Convert.ToInt32(value) / 1000000).ToString();
            }
            catch (Exception ex)
            {
                Log.Warn(ex, Resources.GetUploadFileSizeErrorText);
                return string.Empty;
            }
        }

        /// <summary>
        /// Shows the text and disables the actions until the returned spinner is disposed.
        /// </summary>
        private Spinner ShowSpinner(string text)
        {
            lblSpinner.Text = text;
            UseWaitCursor = true;
            btnSignIn.Enabled = btnReconnect.Enabled = btnSetToDefault.Enabled = btnSaveUploadSize.Enabled = false;
            return new Spinner(text, spinner =>
            {
                lblSpinner.Text = string.Empty;
                UseWaitCursor = false;
                btnSignIn.Enabled = btnReconnect.Enabled = btnSetToDefault.Enabled = btnSaveUploadSize.Enabled = true;
            });
        }
    }
}
