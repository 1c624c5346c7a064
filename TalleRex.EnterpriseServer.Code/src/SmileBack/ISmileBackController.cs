using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.SmileBack;

/// <summary>
/// Controller interface for SmileBack operations.
/// </summary>
public interface ISmileBackController
{
    /// <summary>
    /// Saves the SmileBack info to key vault.
    /// </summary>
    /// <param name="userId">userId of the current user</param>
    /// <param name="value">value</param>
    /// <param name="setting">setting name</param>
    void SaveSmileBackInfoToKeyVault(int userId, string value, string setting);

    /// <summary>
    /// Gets the report data for SmileBack.
    /// </summary>
    /// <param name="startDate">Start of the report period.</param>
    /// <param name="endDate">End of the report period.</param>
    /// <param name="company">Company to report on.</param>
    /// <returns>SmileBackReportData</returns>
    Task<SmileBackReportData> GetReportData(DateTimeOffset startDate, DateTimeOffset endDate, string company);

    /// <summary>
    /// Check if SmileBack integration is enabled in system settings
    /// </summary>
    /// <returns>True if SmileBack integration is enabled, false otherwise</returns>
    bool IsIntegrationEnabled();

    /// <summary>
    /// Get the number of currently active background tasks
    /// </summary>
    /// <returns>Number of active tasks</returns>
    int GetActiveTasksCount();

    /// <summary>
    /// Clear all active tasks (for debugging purposes)
    /// </summary>
    void ClearActiveTasks();

    /// <summary>
    /// Cleanup old records from the database
    /// </summary>
    /// <param name="daysToKeep">Number of days to keep (default: 7)</param>
    /// <returns>Number of records deleted</returns>
    Task<int> CleanupOldRecordsAsync(int daysToKeep = 7);
}
