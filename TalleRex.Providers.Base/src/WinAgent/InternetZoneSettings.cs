/*
 * Holds logon settings for the Intranet, Trusted, Internet and Restricted zones; each zone starts
 * as a new empty value, so Logon can be read without a null check unless a zone is replaced.
 */
namespace TalleRex.Providers.WinAgent
{
	public class InternetZoneSettings
	{
		public InternetZoneSettingsValue Intranet { get; set; } = new InternetZoneSettingsValue();

		public InternetZoneSettingsValue Trusted { get; set; } = new InternetZoneSettingsValue();

		public InternetZoneSettingsValue Internet { get; set; } = new InternetZoneSettingsValue();

		public InternetZoneSettingsValue Restricted { get; set; } = new InternetZoneSettingsValue();
	}
}
