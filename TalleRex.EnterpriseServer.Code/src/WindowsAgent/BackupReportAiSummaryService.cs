/*
 * Builds an AI-written summary of backup failures for a customer report email. The public method
 * copies the failures into a list and returns null if there are none. Otherwise it reads a
 * per-user prompt hint from a setting chosen by category, falling back to a built-in hint, and
 * assembles the prompt. It then returns the completion service's reply for that user unchanged.
 * Azure is the one category treated specially; every other category is handled as device backup.
 */
using System.Text;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.AgentModels.Services;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

public class BackupReportAiSummaryService : IBackupReportAiSummaryService
{
    private readonly IAzureOpenAiCompletionService _completionService;
    /// <summary>
    /// Resolved through Value only inside GetPromptHint, so summaries for an empty failure list
    /// never touch the user controller.
    /// </summary>
    private readonly Defer<IUserController> _userController;

    public BackupReportAiSummaryService(IAzureOpenAiCompletionService completionService, Defer<IUserController> userController)
    {
        _completionService = completionService;
        _userController = userController;
    }

    public async Task<string?> BuildBackupFailureSummaryAsync(int userId, BackupFailureCategory category, IEnumerable<BackupReportFailureItem> failures)
    {
        // Copied once so the emptiness check and the prompt loop share one enumeration of the
        // caller's sequence.
        List<BackupReportFailureItem> failureList = failures.ToList();
        if (failureList.Count == 0)
        {
            // No items means no completion request is sent and the caller receives null rather
            // than an empty summary.
            return null;
        }

        // The hint is fetched first because BuildPrompt places it right after the opening line.
        string? hint = GetPromptHint(userId, category);
        string prompt = BuildPrompt(category, failureList, hint);
        return await _completionService.CompleteAsync(userId, prompt);
    }

    /// <summary>
    /// Any category other than Azure takes the device report setting, hint key and default.
    /// </summary>
    private string? GetPromptHint(int userId, BackupFailureCategory category)
    {
        (string settingName, string valueKey, string defaultHint) = category == BackupFailureCategory.Azure
            ? (UserSettings.AZURE_BACKUP_REPORT_POLICY, UserSettings.AZURE_BACKUP_REPORT_POLICY_AI_SUMMARY_PROMPT_HINT,
               """
               Reply in plain text only - no markdown, no HTML tags (no #, *, backticks, <, >).
               Structure the reply as:
               1. First, a list of the affected machines/objects, one line per group. Group together machines
                  that share the same (or a very similar) failure reason, e.g.:
                  "SQL01, SQL02, SQL03: backup failed - disk full"
                  "WEB01, WEB02: backup failed - agent unreachable"
                  Every item given below must appear in exactly one group; do not omit or invent any.
               2. Then a blank line, followed by a short (2-4 sentence) plain-language story a non-technical
                  reader can understand, grouping similar issues together instead of repeating every name.
               Be concise and professional. Call out any machines that have been failing for several days in a row
               as higher priority than one-off/transient failures.
               """)
            : (UserSettings.DEVICE_BACKUP_REPORT_POLICY, UserSettings.DEVICE_BACKUP_REPORT_POLICY_AI_SUMMARY_PROMPT_HINT,
               """
               Reply in plain text only - no markdown, no HTML tags (no #, *, backticks, <, >).
               Structure the reply as:
               1. First, a list of the affected machines/objects, one line per group. Group together machines
                  that share the same (or a very similar) failure reason, e.g.:
                  "SQL01, SQL02, SQL03: backup failed - disk full"
                  "WEB01, WEB02: backup failed - agent unreachable"
                  Every item given below must appear in exactly one group; do not omit or invent any.
               2. Then a blank line, followed by a short (2-4 sentence) plain-language story a non-technical
                  reader can understand, grouping similar issues together instead of repeating every name.
               Be concise and professional. Call out any machines that have been failing for several days in a row
               as higher priority than one-off/transient failures.
               """);
        UserSettings? settings = _userController.Value.GetUserSettingsBehalfOfUser(userId, settingName);
        // Only a null stored value falls back to the default; a stored empty or blank string is
        // returned and then omitted by BuildPrompt, leaving no formatting instructions.
        return settings[valueKey] ?? defaultHint;
    }

    private static string BuildPrompt(BackupFailureCategory category, List<BackupReportFailureItem> failures, string? promptHint)
    {
        // For example, Azure yields "Azure Backup"; any other category yields "Veeam".
        string categoryName = category == BackupFailureCategory.Azure ? "Azure Backup" : "Veeam";

        StringBuilder sb = new();
        sb.AppendLine($"You are summarizing {categoryName} backup failures/warnings for an BRILALIN customer report email.");
        if (!string.IsNullOrWhiteSpace(promptHint))
        {
            sb.AppendLine(promptHint);
        }
        sb.AppendLine();
        sb.AppendLine("Failed/warning items:");
        foreach (BackupReportFailureItem failure in failures)
        {
            // An item named SQL01 of type VM with result Failed and reason disk full becomes the
            // line "- SQL01 (VM): Failed - disk full".
            sb.AppendLine($"- {failure.ObjectName} ({failure.ObjectType}): {failure.Result} - {failure.Reason}");
        }

        return sb.ToString();
    }
}
