namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

// Wire contracts for the .audit/v1 update dashboard. Classification rides as ints
// where legality matters (the proto enums) and as plain strings where the browser only
// round-trips the display values.

public class UpdateDashboardFilter
{
    /// <summary>
    /// A device counts as Quality current up to this many days behind, and as exposed up to
    /// QualityExposedMaxDaysDefault; e.g. 10 days lands in exposed, 20 in critical.
    /// </summary>
    public const int QualityCurrentMaxDaysDefault = 7;
    public const int QualityExposedMaxDaysDefault = 15;

    public int OrgItemId { get; set; }
    public int? SettingId { get; set; }
    public int UserId { get; set; }
    public string[] OsTypes { get; set; }
    public string[] OsEditions { get; set; }
    public string[] OsDisplayVersions { get; set; }
    public string[] Locations { get; set; }
    public string NameSearch { get; set; }
    public WindowsUpdateDashboardStatus? StatusFilter { get; set; }
    /// <summary>
    /// Keep CurrentMaxDays no greater than ExposedMaxDays, or the exposed band becomes empty.
    /// </summary>
    public int QualityCurrentMaxDays { get; set; } = QualityCurrentMaxDaysDefault;
    public int QualityExposedMaxDays { get; set; } = QualityExposedMaxDaysDefault;
    /// <summary>
    /// PageIndex starts at zero and is used with PageSize, which defaults to 25 rows.
    /// </summary>
    public int PageIndex { get; set; }
    public int PageSize { get; set; } = 25;
    public string OrderBy { get; set; }
};

// Per RPC-refactor/06 the aggregates are server-side and classification-faithful; the
// option lists are computed from a per-device attribute pass at this (~25-device) scale —
// documented in user-manual/06.
public class UpdateDashboardAggregates
{
    public int TotalDevices { get; set; }
    public int FeatureCurrent { get; set; }
    public int FeatureExposed { get; set; }
    public int FeatureCritical { get; set; }
    public int FeatureUnknown { get; set; }
    /// <summary>
    /// Each Quality count and QualityUnknown partition TotalDevices, so the four add up to it; the
    /// Feature and Overall groups follow the same rule.
    /// </summary>
    public int QualityCurrent { get; set; }
    public int QualityExposed { get; set; }
    public int QualityCritical { get; set; }
    public int QualityUnknown { get; set; }
    public int OverallCritical { get; set; }
    public int OverallExposed { get; set; }
    public int OverallCurrent { get; set; }
    public int OverallUnknown { get; set; }
    // Cloud-update readiness buckets: the
    // device counts per WindowsActiveCloudUpdateStatus ordinal (0..12) that back the cloud
    // readiness donut; ordinals absent from the map (BatchUpdate org scope) count as zero.
    public int CloudUpdateNotEvaluated { get; set; }
    public int CloudUpdateNotReady { get; set; }
    public int CloudUpdateReadyForWufb { get; set; }
    public int CloudUpdateReadyForWufbAndAutopatch { get; set; }
    public int CloudUpdateNotEntraJoined { get; set; }
    public int CloudUpdateNotIntuneEnrolled { get; set; }
    public int CloudUpdateUnsupportedOsBuild { get; set; }
    public int CloudUpdateGpoManaged { get; set; }
    public int CloudUpdateNoQualifyingLicense { get; set; }
    public int CloudUpdateNoResolvableUser { get; set; }
    public int CloudUpdateTransitionPending { get; set; }
    public int CloudUpdateTransitionCompleted { get; set; }
    public int CloudUpdateTransitionError { get; set; }
    /// <summary>
    /// Starts empty rather than null so the browser can bind an option list even when no devices
    /// match.
    /// </summary>
    public string[] OsEditionOptions { get; set; } = new string[0];
    public string[] OsDisplayVersionOptions { get; set; } = new string[0];
    public string[] LocationOptions { get; set; } = new string[0];
};

// Dashboard quality-segment thresholds: the agent-fixed default for a
// Quality=Current scope (no Quality settings row); CurrentMaxDays/ExposedMaxDays default
// to UpdateDashboardFilter.QualityCurrentMaxDaysDefault/ExposedMaxDaysDefault.
public class UpdateDashboardQualityThresholds
{
    public int CurrentMaxDays { get; set; } = UpdateDashboardFilter.QualityCurrentMaxDaysDefault;
    public int ExposedMaxDays { get; set; } = UpdateDashboardFilter.QualityExposedMaxDaysDefault;
};
