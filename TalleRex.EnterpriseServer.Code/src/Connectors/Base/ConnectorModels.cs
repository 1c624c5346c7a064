namespace TalleRex.Connectors.Base.Models;

/// <summary>What a connector can do; the panel checks a flag before each call.</summary>
[Flags]
public enum ConnectorCapabilities
{
    None = 0,
    LicenseInventory = 1,
    AssignLicense = 2,
    RevokeLicense = 4,
    CreateUser = 8,
    DisableUser = 16,
    EnableUser = 32,
    ResetPassword = 64,
    RemoveAccount = 128,
    DeleteAccount = 256,
    Storage = 512,
    SsoStatus = 1024,
    SsoProvision = 2048,
    /// <summary>The platform reports its single sign-on state (the health check reads it).</summary>
    Sso = SsoStatus
}

/// <summary>How a leaver's vendor account goes: removed from the organization, or deleted.</summary>
public enum ConnectorAccountRemoval
{
    RemovedFromOrganization,
    Deleted
}

/// <summary>The kind of a connection setting or credential field.</summary>
public enum ConnectorSettingKind
{
    Text,
    Secret,
    Choice,
    Boolean,
    Number,
    /// <summary>An address on this portal the vendor calls back (shown, not entered).</summary>
    Callback
}

/// <summary>Whom a setting concerns.</summary>
public enum ConnectorSettingScope
{
    Connection,
    User
}

/// <summary>
/// The single sign-on verdict, stored as an integer (ConnectorSsoState.Health, ConnectorSsoInfo.Health).
/// </summary>
public static class ConnectorSsoHealth
{
    public const int Healthy = 1;
    public const int Warning = 2;
    public const int Expired = 3;
    public const int Failed = 4;
    public const int NotConfigured = 5;
}

/// <summary>The states of a stored check that carry no vendor verdict, on the same integer scale.</summary>
public static class ConnectorStatusHealth
{
    public const int Unknown = 0;
    public const int NotChecked = -1;
    public const int Error = -2;
}

/// <summary>One choice of a choice setting.</summary>
public class ConnectorSettingChoice
{
    public string Value { get; set; }
    public string Label { get; set; }
}

/// <summary>A non-secret setting of a connection.</summary>
public class ConnectorSettingDescriptor
{
    public string Key { get; set; }
    public string Label { get; set; }
    public ConnectorSettingKind Kind { get; set; }
    public ConnectorSettingScope Scope { get; set; }
    public string HelpText { get; set; }
    public string DefaultValue { get; set; }
    public bool Required { get; set; }
    public List<ConnectorSettingChoice> Choices { get; set; } = new();
}

/// <summary>A credential field of a connection (stored in the vault).</summary>
public class ConnectorCredentialDescriptor
{
    public string Key { get; set; }
    public string Label { get; set; }
    public ConnectorSettingKind Kind { get; set; }
    public string HelpText { get; set; }
    public bool Required { get; set; }
    public bool IsSecret { get; set; }
    public List<ConnectorSettingChoice> Choices { get; set; } = new();
}

/// <summary>
/// The runtime view of one connection a connector runs against: the stored row, its vault credentials
/// and its settings (defaults under the stored values).
/// </summary>
public class ConnectorConnection
{
    public int ConnectionId { get; set; }
    public int OrgItemId { get; set; }
    public string ConnectorKey { get; set; }
    public string DisplayName { get; set; }
    public string ExternalOrgId { get; set; }
    public bool IsEnabled { get; set; }
    public Dictionary<string, string> Secrets { get; set; } = new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, string> Settings { get; set; } = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>The portal's externally reachable address, for callback settings.</summary>
    public string PortalBaseUrl { get; set; }

    /// <summary>The setting's value, or <paramref name="defaultValue"/> when it is missing or blank.</summary>
    public string Setting(string key, string defaultValue = null) =>
        Settings != null && Settings.TryGetValue(key, out string value) && !string.IsNullOrWhiteSpace(value) ? value : defaultValue;
}

/// <summary>The outcome of one connector call; a failure is a result, not an exception.</summary>
public class ConnectorActionResult
{
    public bool Success { get; set; }
    public string Message { get; set; }
    /// <summary>The vendor's id of the user the call concerned, when it names one.</summary>
    public string ExternalUserId { get; set; }
    /// <summary>The connector's own trace of what it asked and what came back.</summary>
    public List<string> Diagnostics { get; set; } = new();

    public static ConnectorActionResult Ok(string message = null, string externalUserId = null) =>
        new() { Success = true, Message = message, ExternalUserId = externalUserId };

    public static ConnectorActionResult Fail(string message, string externalUserId = null) =>
        new() { Success = false, Message = message, ExternalUserId = externalUserId };

    /// <summary>This result with the given trace lines added to its diagnostics.</summary>
    public ConnectorActionResult WithDiagnostics(IEnumerable<string> diagnostics)
    {
        if (diagnostics != null)
            Diagnostics.AddRange(diagnostics);
        return this;
    }
}

/// <summary>A new vendor account: who, and the SKUs to give them.</summary>
public class ProvisionRequest
{
    public string Email { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public List<string> Skus { get; set; } = new();
}

/// <summary>One licence (SKU) of the vendor's inventory.</summary>
public class ConnectorLicense
{
    public string Sku { get; set; }
    public string Name { get; set; }
    public int? Total { get; set; }
    public int Assigned { get; set; }
    public decimal? UnitCostMonthly { get; set; }
    public string Currency { get; set; }
}

/// <summary>One SKU assigned to one vendor user.</summary>
public class ConnectorUserLicense
{
    public string ExternalUserId { get; set; }
    public string Email { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Sku { get; set; }
    public DateTime? AssignedDate { get; set; }
    public DateTime? LastActivityDate { get; set; }
    public string Status { get; set; }
}

/// <summary>One vendor user's storage use.</summary>
public class ConnectorUserStorage
{
    public string ExternalUserId { get; set; }
    public string Email { get; set; }
    public long? TotalBytes { get; set; }
    public long? FilesBytes { get; set; }
    public long? MailBytes { get; set; }
    public long? PhotosBytes { get; set; }
    public DateTime AsOf { get; set; }
}

/// <summary>One shared storage area (a shared drive, a team space).</summary>
public class ConnectorSharedStorage
{
    public string ExternalId { get; set; }
    public string Name { get; set; }
    public DateTime? CreatedDate { get; set; }
    public string AdministratorEmails { get; set; }
    public int? MemberCount { get; set; }
    public int? ActiveMemberCount { get; set; }
    public long? SizeBytes { get; set; }
    public bool IsOrphaned { get; set; }
}

/// <summary>The tenant's pooled storage: how much there is, how much is used.</summary>
public class ConnectorStoragePosition
{
    public long? TotalBytes { get; set; }
    public long? UsedBytes { get; set; }
    public int? UserCount { get; set; }
    public DateTime AsOf { get; set; }
}

/// <summary>
/// What a storage read returned. UsersIncluded / SharedAreasIncluded say whether the scope was read at
/// all, so an empty list of a scope not read keeps the earlier figures.
/// </summary>
public class ConnectorStorageReport
{
    public static ConnectorStorageReport Empty => new();

    public List<ConnectorUserStorage> Users { get; set; } = new();
    public bool UsersIncluded { get; set; }
    public List<ConnectorSharedStorage> SharedAreas { get; set; } = new();
    public bool SharedAreasIncluded { get; set; }
    public ConnectorStoragePosition Position { get; set; }
    public List<string> Notes { get; set; } = new();

    public bool IsEmpty => Users.Count == 0 && SharedAreas.Count == 0 && Position == null;
}

/// <summary>A signing certificate of the single sign-on set-up.</summary>
public class ConnectorSsoCertificate
{
    public string Subject { get; set; }
    public string Thumbprint { get; set; }
    public DateTime? NotAfter { get; set; }
}

/// <summary>The vendor's single sign-on set-up and its verdict (a <see cref="ConnectorSsoHealth"/> value).</summary>
public class ConnectorSsoStatus
{
    public int Health { get; set; }
    public string Protocol { get; set; }
    public string DisplayName { get; set; }
    public string IdentityProviderEntityId { get; set; }
    public string SignInUrl { get; set; }
    public List<ConnectorSsoCertificate> Certificates { get; set; } = new();
    public List<string> AppliesTo { get; set; } = new();
    public List<string> BypassedBy { get; set; } = new();
    public List<string> Findings { get; set; } = new();

    /// <summary>The expiry of the certificate that expires first, the one that decides the health.</summary>
    public DateTime? GoverningExpiry => Certificates.Where(c => c.NotAfter.HasValue).Select(c => c.NotAfter).Min();

    /// <summary>Whole days from today to <see cref="GoverningExpiry"/> (negative once expired).</summary>
    public int? DaysUntilExpiry => GoverningExpiry is { } expiry ? (int)Math.Floor((expiry - DateTime.UtcNow).TotalDays) : null;
}

/// <summary>The identity provider a single sign-on set-up points the vendor at.</summary>
public class ConnectorSsoProvisionRequest
{
    public string DisplayName { get; set; }
    public string IdentityProviderEntityId { get; set; }
    public string SignInUrl { get; set; }
    public string SignOutUrl { get; set; }
}
