/*
 * Directory sync settings: switches for sync, LDAPS and password sync, plus login and password;
 * every flag defaults to false.
 */
namespace TalleRex.Core.Common.Providers.Base.WinAgent.Commands
{
    public class SetAdSyncSettingsCommand
    {
        public bool IsEnabled { get; set; }

        public bool IsLdapsEnabled { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public bool SyncPasswords { get; set; }
    }
}
