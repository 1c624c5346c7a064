/*
 * AD sync settings made of an enable flag, an LDAPS flag, login, password and a password-sync
 * flag. The explicit false initialisers match bool's default, so flags left out stay off.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
    public class SetAdSyncSettingsCommand
    {
        public bool IsEnabled { get; set; }
        public bool IsLdapsEnabled { get; set; } = false;
        public string Login { get; set; }
        public string Password { get; set; }
        public bool SyncPasswords { get; set; } = false;
    }
}
