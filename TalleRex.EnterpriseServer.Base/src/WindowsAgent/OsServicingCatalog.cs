namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

// Wire contracts for the OS-Servicing aggregated .audit/v1 read RPCs:
// GetServicingCatalog (install selector),
// ListOsServicingFamilies (tile + grid), GetDashboardFacets. These are the stored
// OsServicingLifecycle* lookup tables folded over the fleet's distinct OS captions — not a
// per-OS or per-device dump.

// One Server OS family available to install, in the shape entry/editor dropdowns consume.
public class OsServicingFamilyInfo
{
    public int Major { get; set; }
    public string DisplayVersion { get; set; }
    /// <summary>
    /// Null means no end-of-servicing date is stored for that channel, so no lifecycle edge is
    /// reported for it.
    /// </summary>
    public global::System.DateTime? EndOfServicingConsumer { get; set; }
    public global::System.DateTime? EndOfServicingEnterprise { get; set; }
    public global::System.DateTime? EndOfServicingLtsc { get; set; }
    // Fleet size of this family (consumed by the "end of servicing (N devices)" caption).
    public int DeviceCount { get; set; }
};

// A Server OS name with its lifecycle-known families.
public class OsServicingCatalogEntry
{
    /// <summary>
    /// Names here match stored catalog OS names; captions that match none go to UnmatchedOsCaptions
    /// instead.
    /// </summary>
    public string Name { get; set; }
    public OsServicingFamilyInfo[] Families { get; set; }
};

// A distinct managed OS caption that no stored catalog OS name matches, with its device count.
public class OsCaptionCount
{
    public string OsCaption { get; set; }
    public int DeviceCount { get; set; }
};

// The GetServicingCatalog response: absent families vs unknown OS names are disjoint.
public class OsServicingCatalog
{
    public global::System.DateTime EvaluatedOnUtc { get; set; }
    public OsServicingCatalogEntry[] OperatingSystems { get; set; }
    /// <summary>
    /// A caption listed here is never also counted under OperatingSystems, so summing both device
    /// counts never double-counts.
    /// </summary>
    public OsCaptionCount[] UnmatchedOsCaptions { get; set; }
};

// One stored row for the bulk OS-servicing family PUT (administrator-only).
public class OsServicingFamilyUpdate
{
    /// <summary>
    /// Together with Major and DisplayVersion this identifies one stored family row; the three
    /// dates are written as given, nulls included.
    /// </summary>
    public string OsName { get; set; }
    public int Major { get; set; }
    public string DisplayVersion { get; set; }
    public global::System.DateTime? EndOfServicingConsumer { get; set; }
    public global::System.DateTime? EndOfServicingEnterprise { get; set; }
    public global::System.DateTime? EndOfServicingLtsc { get; set; }
};

// Outcome of one lifecycle-refresh pass: per-device edges (Serviced flips both ways).
public class OsServicingRefreshResult
{
    public int Evaluated { get; set; }
    /// <summary>
    /// Devices without OS information are skipped, not evaluated, so they never add to either
    /// change counter.
    /// </summary>
    public int SkippedNoOsInfo { get; set; }
    /// <summary>
    /// Counts only devices whose state flipped in this pass; devices already in the target state
    /// add nothing.
    /// </summary>
    public int ChangedToServiced { get; set; }
    public int ChangedToEndOfServicing { get; set; }
};
