/*
 * Groups settings for four zones: intranet, trusted, internet and restricted. Each property starts
 * with its own separate value object, so none is null unless a caller assigns null.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

public class InternetZoneSettings
{
    public InternetZoneSettingsValue Intranet { get; set; } = new InternetZoneSettingsValue();

    public InternetZoneSettingsValue Trusted { get; set; } = new InternetZoneSettingsValue();

    public InternetZoneSettingsValue Internet { get; set; } = new InternetZoneSettingsValue();

    public InternetZoneSettingsValue Restricted { get; set; } = new InternetZoneSettingsValue();
}

public class InternetZoneSettingsValue
{
    public bool AllowUserControl { get; set; }

    /// <summary>
    /// Starts as null, unlike the zone objects, which are created up front.
    /// </summary>
    public InternetZoneSettingsLogon? Logon { get; set; }
}
