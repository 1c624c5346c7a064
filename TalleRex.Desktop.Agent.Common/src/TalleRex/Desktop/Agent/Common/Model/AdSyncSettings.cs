/*
 * Plain settings holder with an enable flag, a login and password pair, and an LDAPS switch.
 */
namespace TalleRex.Desktop.Agent.Common.Model
{
	public class AdSyncSettings
    {
        public bool IsEnabled { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public bool IsLdapsEnabled { get; set; }
    }
}
