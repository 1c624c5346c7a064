/*
 * Carries a URL, a login and a password as plain strings; no validation attributes are applied.
 */
using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Commands
{
    public class SetVeeamO365SettingsCommand
    {
        public string Url { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
    }
}
