/*
 * Holds one zone's logon option; null leaves it unset.
 */
namespace TalleRex.Providers.WinAgent
{
	public class InternetZoneSettingsValue
	{
		public InternetZoneSettingsLogon? Logon { get; set; }
	}
}
