namespace TalleRex.EnterpriseServer.Code.Log;

/// <summary>
/// The resource names of the audit log's Excel export (AuditLogDataPresentationHelper reads them through
/// IStringLocalizer&lt;AuditLogXlsxLocalization&gt;). No resource file ships with them, so the localizer gives each
/// name as its own text: the column headers read "Started", "Finished" ...
/// </summary>
public class AuditLogXlsxLocalization
{
    public const string Started = nameof(Started);
    public const string Finished = nameof(Finished);
    public const string Severity = nameof(Severity);
    public const string Source = nameof(Source);
    public const string Task = nameof(Task);
    public const string Username = nameof(Username);
    public const string UsernameCustomerOrganization = nameof(UsernameCustomerOrganization);
}

/// <summary>
/// The resources that give a task activity's Information key its text (IStringLocalizer&lt;TaskActivityLocalization&gt;);
/// without a resource file the key is shown as it is stored.
/// </summary>
public class TaskActivityLocalization
{
}
