using System;
using System.Drawing;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalleRex.Desktop.Agent.Common;
using TalleRex.Desktop.Agent.Common.User.Services;
using TalleRex.Desktop.Agent.Common.User.Setting;
using TalleRex.Desktop.Agent.Configuration.Properties;
using TalleRex.Desktop.Agent.Configuration.Theme;

namespace TalleRex.Desktop.Agent.Configuration
{
    /// <summary>
    /// Sign-in of the drive mapping client: the API address is found from the user name's domain,
    /// the server validates the credentials, and valid ones are stored with the address in the
    /// user's settings before the drives are mapped.
    /// </summary>
    public class MapDriveForm : Form
    {
        private static NLog.ILogger Log => Common.Log.ForType(typeof(MapDriveForm));

        private readonly TextBox txtUsername;
        private readonly TextBox txtPassword;
        private readonly Button btnLogin;
        private readonly Label lblMessage;

        public MapDriveForm()
        {
            SuspendLayout();
            Name = "MapDriveForm";
            Text = Resources.MapDriveForm_MapDriveForm_Map_Drive_Client;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(340, 150);
            BackColor = ThemeColors.FormBackground;
            ForeColor = ThemeColors.FormForeground;

            var lblUsername = new Label { Location = new Point(12, 15), Size = new Size(90, 20), Text = "User name" };
            var lblPassword = new Label { Location = new Point(12, 47), Size = new Size(90, 20), Text = "Password" };
            txtUsername = new TextBox { Name = "txtUsername", Location = new Point(108, 12), Size = new Size(220, 22) };
            txtPassword = new TextBox { Name = "txtPassword", Location = new Point(108, 44), Size = new Size(220, 22), UseSystemPasswordChar = true };
            lblMessage = new Label { Name = "lblMessage", Location = new Point(12, 78), Size = new Size(316, 28) };
            btnLogin = new Button { Name = "btnLogin", Location = new Point(228, 112), Size = new Size(100, 28), Text = "Sign in" };
            Controls.AddRange(new Control[] { lblUsername, lblPassword, txtUsername, txtPassword, lblMessage, btnLogin });
            AcceptButton = btnLogin;
            btnLogin.Click += btnLogin_Click;
            ResumeLayout(false);
        }

        private async void btnLogin_Click(object sender, EventArgs e)
        {
            var username = txtUsername.Text.Trim();
            var password = txtPassword.Text;
            if (string.IsNullOrEmpty(username))
            {
                lblMessage.Text = Resources.UsernameRequired;
                return;
            }
            if (string.IsNullOrEmpty(password))
            {
                lblMessage.Text = Resources.PasswordRequired;
                return;
            }

            btnLogin.Enabled = false;
            lblMessage.Text = Resources.SpinnerValidatingCredentials;
            try
            {
                var userApiService = Singleton<UserApiService>.Inst;
                var apiUrl = await Task.Run(() => userApiService.GetApiByUsername(username));
                if (string.IsNullOrEmpty(apiUrl))
                {
                    lblMessage.Text = Resources.UnableToGetApi;
                    return;
                }

                if (!await userApiService.ValidateAsync(apiUrl, username, password, false))
                {
                    lblMessage.Text = Resources.LoginInvalidError;
                    return;
                }

                lblMessage.Text = Resources.SpinnerSavingCredentials;
                UserSettings.Inst[UserSettingKeys.TalleRexApi] = apiUrl;
                UserSettingsHelper.SetCredentials(UserSettings.Inst, UserSettingKeys.TalleRexCredentias, username, password);

                lblMessage.Text = Resources.SpinnerDrivesMapping;
                await Task.Run(() => Singleton<MapDriveService>.Inst.Remap());

                MessageBox.Show(this, Resources.MapDriveForm_MapDriveForm_Login_Success, Text);
                DialogResult = DialogResult.OK;
            }
            catch (WebException ex)
            {
                Log.Error(ex, "Sign in");
                lblMessage.Text = Resources.MapDriveForm_MapDriveForm_Server_Error;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Sign in");
                lblMessage.Text = Resources.SaveCredentialsError;
            }
            finally
            {
                btnLogin.Enabled = true;
            }
        }
    }
}
