using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.DefenderTriage;

/// <summary>
/// The fixed catalog of Advanced Hunting tables the triage toolset queries.
/// </summary>
public static class DefenderHuntingCatalog
{
    /// <summary>
    /// The lookback window, in days, of the table probe.
    /// </summary>
    public const int LookbackDays = 30;

    /// <summary>
    /// A table's canonical name, looked up case-insensitively; a name outside the catalog is rejected.
    /// </summary>
    public static string CanonicalTable(string table)
    {
        // A null or blank name matches no entry and is rejected like any other unknown name; the
        // surrounding whitespace is ignored.
        string canonical = Tables
            .FirstOrDefault(t => t.Name.Equals(table?.Trim(), global::System.StringComparison.OrdinalIgnoreCase))?.Name
            ?? throw DefenderTriageErrors.Invalid(
                $"'{table}' is not a Defender Advanced Hunting table. Use one of: {string.Join(", ", Tables.Select(t => t.Name))}.", nameof(table));
        // Returns the catalog's spelling, so the query always names the table exactly as listed.
        return canonical;
    }

    /// <summary>
    /// Order sets the order of FromProbe and Unchecked results, and ProbeQuery is built from this
    /// list once, at type initialisation.
    /// </summary>
    public static readonly IReadOnlyList<Entry> Tables =
    [
        new("AlertInfo", "Alerts", "Alerts from Defender for Endpoint, Office 365, Identity and Cloud Apps: title, severity, category, MITRE techniques."),
        new("AlertEvidence", "Alerts", "Entities (files, IPs, URLs, users, devices) attached to each alert; join to AlertInfo on AlertId."),

        new("DeviceInfo", "Devices", "Device inventory: OS, domain, public IP, onboarding and sensor health, logged-on users."),
        new("DeviceNetworkInfo", "Devices", "Network adapters, IP and MAC addresses, connected networks of each device."),
        new("DeviceProcessEvents", "Devices", "Process creation with command line, parent process, account and file hashes."),
        new("DeviceNetworkEvents", "Devices", "Network connections and related events: remote IP / URL / port, initiating process."),
        new("DeviceFileEvents", "Devices", "File creation, modification, rename and deletion with hashes and initiating process."),
        new("DeviceRegistryEvents", "Devices", "Registry key and value creation, modification and deletion."),
        new("DeviceLogonEvents", "Devices", "Sign-ins and other authentication events on devices (logon type, account, remote IP)."),
        new("DeviceImageLoadEvents", "Devices", "DLL loads, with the loading process."),
        new("DeviceEvents", "Devices", "Other device events: Defender AV detections, exploit protection, ASR, firewall, USB, and more (see ActionType)."),
        new("DeviceFileCertificateInfo", "Devices", "Signer and certificate details of files seen on devices."),
        new("DeviceTvmSoftwareInventory", "Devices", "Installed software inventory (vulnerability management).", false),
        new("DeviceTvmSoftwareVulnerabilities", "Devices", "Known vulnerabilities (CVEs) of installed software.", false),
        new("DeviceTvmSecureConfigurationAssessment", "Devices", "Security configuration assessment results per device.", false),

        new("EmailEvents", "Email", "Delivered, blocked and junked messages: sender, recipient, subject, threat verdicts, delivery action."),
        new("EmailAttachmentInfo", "Email", "Attachments of each message, with file hashes."),
        new("EmailUrlInfo", "Email", "URLs inside each message."),
        new("EmailPostDeliveryEvents", "Email", "What happened after delivery: ZAP, admin remediation, user moves."),
        new("UrlClickEvents", "Email", "Safe Links clicks on URLs in email, Teams and Office apps."),

        new("EntraIdSignInEvents", "Identity", "Entra ID interactive and non-interactive user sign-ins."),
        new("EntraIdSpnSignInEvents", "Identity", "Entra ID service principal and managed identity sign-ins."),
        new("IdentityLogonEvents", "Identity", "Authentication against on-premises Active Directory (Defender for Identity) and Microsoft online services."),
        new("IdentityDirectoryEvents", "Identity", "Active Directory changes: account, group, password and permission changes."),
        new("IdentityQueryEvents", "Identity", "LDAP, DNS and SAMR queries against domain controllers."),
        new("IdentityInfo", "Identity", "Account information from Entra ID and Active Directory (department, job title, manager)."),

        new("CloudAppEvents", "Cloud apps", "Activity in Microsoft 365 and other cloud apps (Defender for Cloud Apps): admin, file and mailbox operations."),
    ];

    /// <summary>
    /// A catalog table; tables with <see cref="Probed"/> false are left out of the row-count probe.
    /// </summary>
    public sealed record Entry(string Name, string Category, string Description, bool Probed = true);

    /// <summary>
    /// Every probed table in one Advanced Hunting request, counting each table's rows in the lookback window.
    /// </summary>
    public static string ProbeQuery { get; } =
        "union isfuzzy=true withsource=TableName "
        + string.Join(", ", Tables.Where(t => t.Probed).Select(t => t.Name))
        + $" | where Timestamp > ago({LookbackDays.ToString(CultureInfo.InvariantCulture)}d)"
        + " | summarize Rows = count() by TableName";

    /// <summary>Row counts by table from a probe result, in the form <see cref="FromProbe"/> takes.</summary>
    public static Dictionary<string, long> ParseProbe(string json)
    {
        // Case-insensitive, so a TableName that comes back in another casing still matches the
        // catalog lookup in FromProbe.
        Dictionary<string, long> rows = new(global::System.StringComparer.OrdinalIgnoreCase);
        foreach (JObject row in DefenderTriageJson.HuntingRows(json))
        {
            // Rows without a table name are skipped rather than stored under an empty key.
            string name = DefenderTriageJson.Cell(row, "TableName");
            if (string.IsNullOrWhiteSpace(name)) { continue; }
            // A missing or non-numeric Rows cell leaves count at zero, so the table reads as empty
            // rather than failing the whole parse.
            long.TryParse(
                DefenderTriageJson.Cell(row, "Rows"),
                global::System.Globalization.NumberStyles.Integer,
                CultureInfo.InvariantCulture,
                out long count);
            // A repeated table name keeps the last row's count.
            rows[name.Trim()] = count;
        }
        return rows;
    }

    /// <summary>True when the server rejected the union for having no tables to read.</summary>
    public static bool IsNoTableError(string? message)
        => message != null && message.IndexOf("must have at least one operand", global::System.StringComparison.OrdinalIgnoreCase) >= 0;

    /// <summary>Every probed table with its row count in the lookback window - zero included, so a quiet table
    /// reads as empty rather than unchecked. Unprobed tables never get a figure.</summary>
    public static List<DefenderHuntingTable> FromProbe(IReadOnlyDictionary<string, long> rowsByTable)
        => Tables.Select(t =>
        {
            // Unprobed tables keep the defaults for Available and RowsLast30Days, so they show no
            // figure.
            DefenderHuntingTable table = new() { Name = t.Name, Category = t.Category, Description = t.Description };
            if (t.Probed)
            {
                // The probe's summarize emits no row for a table with nothing in the window, so an
                // absent key means zero rows: for example, { "DeviceInfo": 12 } gives DeviceInfo
                // 12 and Available true, and every other probed table 0 and Available false.
                long rows = rowsByTable.TryGetValue(t.Name, out long count) ? count : 0;
                table.Available = rows > 0;
                // The figure covers LookbackDays, which this property name assumes to be 30.
                table.RowsLast30Days = rows;
            }
            return table;
        }).ToList();

    /// <summary>Every table in the catalog, without probe figures.</summary>
    public static List<DefenderHuntingTable> Unchecked()
        => Tables.Select(t => new DefenderHuntingTable
        {
            Name = t.Name,
            Category = t.Category,
            Description = t.Description
        }).ToList();

    /// <summary>A getschema result as name/type pairs.</summary>
    public static List<DefenderHuntingColumn> ParseColumns(string json)
        => DefenderTriageJson.HuntingRows(json)
            .Select(r => new DefenderHuntingColumn
            {
                Name = DefenderTriageJson.Cell(r, "ColumnName"),
                Type = DefenderTriageJson.Cell(r, "ColumnType")
            })
            .Where(c => !string.IsNullOrEmpty(c.Name))
            .ToList();

    /// <summary>KQL for a table's columns. getschema describes the table without scanning its rows.</summary>
    public static string ColumnsQuery(string table) => CanonicalTable(table) + " | getschema | project ColumnName, ColumnType";

    /// <summary>A zero-row query of the table, which still returns its columns.</summary>
    public static string SchemaFallbackQuery(string table) => CanonicalTable(table) + " | take 0";
}
