/*
 * Exposes the risk detection and risky sign-in filters stored in a user's settings. It
 * deserializes the JSON arrays and parses the day counts on every property read, with nothing
 * cached. RiskDetectionSettings carries the same values as plain settable properties.
 */
using TalleRex.EnterpriseServer.Base.Users;
using Newtonsoft.Json;
using System;

namespace TalleRex.EnterpriseServer.Base.Azure.AzureSecurity;

public class RiskDetectionPolicy
{
    private readonly UserSettings _userSetting;

    public RiskDetectionPolicy(UserSettings userSetting)
    {
        _userSetting = userSetting;
    }

    /// <summary>
    /// A missing setting deserializes "[]", which gives an empty array rather than null.
    /// </summary>
    public RiskDetail[] RiskDetectionDetails => JsonConvert.DeserializeObject<RiskDetail[]>(_userSetting[UserSettings.RISK_DETECTION_DETAILS] ?? "[]");
    public RiskEventType[] RiskDetectionEventTypes => JsonConvert.DeserializeObject<RiskEventType[]>(_userSetting[UserSettings.RISK_DETECTION_EVENT_TYPES] ?? "[]");
    public RiskLevel[] RiskDetectionLevels => JsonConvert.DeserializeObject<RiskLevel[]>(_userSetting[UserSettings.RISK_DETECTION_LEVELS] ?? "[]");
    public RiskState[] RiskDetectionStates => JsonConvert.DeserializeObject<RiskState[]>(_userSetting[UserSettings.RISK_DETECTION_STATES] ?? "[]");
    /// <summary>
    /// Defaults to 7 when the setting is missing; a non-numeric value makes Convert.ToInt32 throw
    /// FormatException.
    /// </summary>
    public int RiskDetectionDays => Convert.ToInt32(_userSetting[UserSettings.RISK_DETECTION_DAYS] ?? "7");

    public int RiskSigninDays => Convert.ToInt32(_userSetting[UserSettings.RISK_DETECTION_DAYS] ?? "7");
    public RiskState[] RiskSigninStates => JsonConvert.DeserializeObject<RiskState[]>(_userSetting[UserSettings.RISK_SIGNIN_STATES] ?? "[]");
}

/// <summary>
/// Holds the risk filters as plain settable values, with no reads from settings and no defaults.
/// </summary>
public class RiskDetectionSettings
{
    public RiskDetail[] RiskDetectionDetails { get; set; }
    public RiskEventType[] RiskDetectionEventTypes { get; set; }
    public RiskLevel[] RiskDetectionLevels { get; set; }
    public RiskState[] RiskDetectionStates { get; set; }

    public int RiskDetectionDays { get; set; }

    public int RiskSigninDays { get; set; }
    public RiskState[] RiskSigninStates { get; set; }
}
