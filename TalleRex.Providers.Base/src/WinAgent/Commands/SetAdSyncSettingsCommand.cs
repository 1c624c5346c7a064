/*
 * A plain settings holder: enable flags for sync and LDAPS, a login, a password, and whether
 * passwords are synced.
 */
namespace TalleRex.Providers.WinAgent.Commands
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
