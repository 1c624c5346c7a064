using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using TalleRex.Desktop.Agent.Common;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Desktop.Agent.Common.User.Services;
using TalleRex.Desktop.Agent.Common.User.Setting;
using TalleRex.Desktop.Agent.Configuration.Properties;

namespace TalleRex.Desktop.Agent.Configuration
{
    /// <summary>
    /// The configuration program's side of what the agent's service signals to the user's session: the events
    /// Global\CredentialsChanged.{pid} and Global\MissingUpdates.{pid} under this process's id (the service finds the
    /// process by its ConfigurationProcessName). On a credentials change it collects the new credentials of the
    /// signed-in user from the service (GetCredentialsForChange), stores them, the password decrypted with the
    /// server's agent scheme, and shows the balloon; on missing updates it shows that balloon.
    /// </summary>
    public sealed class SessionEventsListener : IDisposable
    {
        private static NLog.ILogger Log => Common.Log.ForType(typeof(SessionEventsListener));

        private readonly Control _ui;
        private readonly NotifyIcon _notifyIcon;
        private volatile bool _stopped;

        public SessionEventsListener(Control ui)
        {
            _ui = ui;
            _notifyIcon = new NotifyIcon { Icon = SystemIcons.Information, Text = ui.Text, Visible = true };
            var pid = Process.GetCurrentProcess().Id;
            Listen(NamedEvent.Create($@"Global\CredentialsChanged.{pid}"), OnCredentialsChanged);
            Listen(NamedEvent.Create($@"Global\MissingUpdates.{pid}"), () => ShowBalloon(Resources.WarningText, Resources.MissingUpdatesBalloonTipText, ToolTipIcon.Warning));
            Log.Info($"Listening for the service's events of process {pid}");
        }

        /// <summary>Each event is waited for on a thread of its own, which removes it when the listener stops.</summary>
        private void Listen(NamedEvent namedEvent, Action onSet)
        {
            new Thread(() =>
            {
                using (namedEvent)
                {
                    while (!_stopped)
                    {
                        if (!namedEvent.WaitOne(TimeSpan.FromSeconds(1)) || _stopped)
                            continue;
                        try
                        {
                            onSet();
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex, "Service event");
                        }
                    }
                }
            }) { IsBackground = true }.Start();
        }

        private void OnCredentialsChanged()
        {
            var username = UserSettingsHelper.GetCredentials(UserSettings.Inst, UserSettingKeys.TalleRexCredentias)?.Username;
            Log.Info($"Credentials changed; collecting those of '{username}'");
            var changed = string.IsNullOrEmpty(username) ? null : Singleton<ServiceManagerProvider>.Inst.GetServiceManager().GetCredentialsForChange(username);
            if (changed == null)
                return;

            UserSettingsHelper.SetCredentials(UserSettings.Inst, UserSettingKeys.TalleRexCredentias, changed.Username, Singleton<CryptoService>.Inst.DecryptForAgent(changed.Password));
            Log.Info($"Credentials of '{changed.Username}' stored");
            ShowBalloon(Resources.CredentialsChangedBalloonTipTitle, Resources.CredentialsChangedBalloonTipText, ToolTipIcon.Info);
        }

        private void ShowBalloon(string title, string text, ToolTipIcon icon)
        {
            Log.Info($"Balloon: {title}: {text}");
            _ui.BeginInvoke((Action)(() => _notifyIcon.ShowBalloonTip(10000, title, text, icon)));
        }

        public void Dispose()
        {
            _stopped = true;
            _notifyIcon.Dispose();
        }
    }
}
