using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

// One agent-settings value change. `Value` is used when Inherit is false (scalar-serialized
// by the caller); `Inherit` clears the override back to the parent-scope value; a text key
// sends its text in `Value` (text keys are single overrides). AllowUserControl is the optional
// policy-key flag (agent environment-settings.cs:485/500/532).
public class WinAgentSettingsValueChange
{
    public string Key { get; set; }
    /// <summary>
    /// Ignored when Inherit is true, since the override is cleared rather than set.
    /// </summary>
    public string Value { get; set; }
    public bool Inherit { get; set; }
    /// <summary>
    /// Null leaves the policy-key flag unsent, distinct from an explicit false.
    /// </summary>
    public bool? AllowUserControl { get; set; }
};

// One non-secret, operator-editable agent-settings key (a curated subset).
public class WinAgentSettingsKeyInfo
{
    public string Name { get; set; }
    /// <summary>
    /// Callers parse DefaultValue and change values according to this type string.
    /// </summary>
    public string Type { get; set; }          // "Boolean" | "Integer" | "Text"
    public bool IsInheritable { get; set; }
    public string DefaultValue { get; set; }
    // AI settings assistant: AI disclosure.
    // NO default value is disclosed for credential keys (PropertyKey.cs:24 — a secret's
    // default IS its value); allowlisted (non-credential) keys may set EditableByAi.
    public bool EditableByAi { get; set; }
    // Non-editable keys return their reason constant; a value-type
    // boundary rejection in an AI batch uses the distinct reason "not-editable-by-ai-type".
    public string NotEditableReason { get; set; }
};

// One individually edited Intune setting (GP Extension Settings Extract sub-editor entry).
// `Value` is used when Remove is false. A list/dictionary element definition carries the FULL
// value patch set (every GP sub-key of its kind); a policy (Boolean Enabled/Disabled) setting
// patches its GP sub-keys with this same model (Name Value / Text / Boolean to the agent).
public class IntuneSettingValueChange
{
    public int SettingId { get; set; }
    public string Value { get; set; }
    /// <summary>
    /// When true, Value is ignored and the setting's entry is removed.
    /// </summary>
    public bool Remove { get; set; }
};

// Outcome of the profile-settings sub-editors (the wire scalar ProfileResult):
// which GP extension settings changed, which the operator asked for but the profile shape /
// data model cannot express (the "could not be applied" lines), and the non-error notes. Id is
// the edited profile id.
public class ProfileSettingsEditResult
{
    public int Id { get; set; }
    /// <summary>
    /// Arrays start empty, not null, so a result with nothing changed serializes as empty lists.
    /// </summary>
    public string[] Changed { get; set; } = global::System.Array.Empty<string>();
    public ProfileSettingNotApplied[] NotApplied { get; set; } = global::System.Array.Empty<ProfileSettingNotApplied>();
    public string[] Notes { get; set; } = global::System.Array.Empty<string>();

    // The results TalleRex.EnterpriseServer.Code's WindowsAgentController.ComplianceSettingEditsAndApplications returns: no such profile, and a save with the settings it did not apply.
    public static ProfileSettingsEditResult Missing => new ProfileSettingsEditResult { Notes = new[] { "No such profile." } };

    public static ProfileSettingsEditResult Ok(global::System.Collections.Generic.IEnumerable<ProfileSettingNotApplied> notApplied = null) =>
        new ProfileSettingsEditResult { NotApplied = notApplied == null ? global::System.Array.Empty<ProfileSettingNotApplied>() : global::System.Linq.Enumerable.ToArray(notApplied) };
};

// A named patch setting the profile + data model cannot apply, with its reason text.
public class ProfileSettingNotApplied
{
    public string Setting { get; set; }
    public string Reason { get; set; }
};

// "Edit device settings" composite (one REST dialog instead
// of five per-field RPCs): Id is the device (except BatchUpdate, where it is the org item id).
// All fields optional; explicit nulls inside strings are normalized to "" by the caller.
public class DeviceSettingsEdit
{
    /// <summary>
    /// Every field is nullable; null means leave that setting untouched, so only the fields sent
    /// are applied.
    /// </summary>
    public bool? AdEnabled { get; set; }
    public bool? AdLdapsEnabled { get; set; }
    public bool? AdSyncPass { get; set; }
    public string AdDomainSuffixForNewUsers { get; set; }
    public bool? VeeamEnabled { get; set; }
    public string VeeamDb { get; set; }
    public bool? VeeamTrusted { get; set; }
    public bool? VeeamO365Enabled { get; set; }
    public int? VeeamMaxLastSeenDaysCount { get; set; }
    public int? VeeamMinRestorePointsCount { get; set; }
    public int? VeeamMinCopiesCount { get; set; }
    public int? VeeamMinRpoDaysAllowed { get; set; }
    public bool? AutoDeepDiveEnabled { get; set; }
    public ProcessRingMode? DiagnosticsProcessRing { get; set; }
    public bool? AutoDiagnosisExcluded { get; set; }
    public string AutoDiagnosisExclusionReason { get; set; }
    public O365Version? InstallO365 { get; set; }
    /// <summary>
    /// An empty string is a real value here, because the caller turns explicit nulls into "" before
    /// applying.
    /// </summary>
    public string ExcludedLowSpaceDrives { get; set; }
    public bool? AzureIotDisabled { get; set; }
    public DeviceOwnerTypeEnum? IntuneDeviceOwnership { get; set; }
    // Keys to clear back to the parent's value (PUT /api/devices/{id}/inherit); the caller
    // merges them (deduplicated) into InheritSetting().
    public string[] Inherit { get; set; }
};
