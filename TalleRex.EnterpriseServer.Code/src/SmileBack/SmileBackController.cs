using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.SmileBack;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.SmileBack;

public class SmileBackController : ISmileBackController
{
    private readonly ITaskManager _taskManager;
    private readonly Defer<IPasswordsController> _passwordsController;
    private readonly Defer<IUserController> _userController;
    private readonly Defer<System.ISystemController> _systemController;
    private readonly IDbContextFactory _dbContextFactory;
    private const string SmileBackTaskName = "SMILE_BACK";

    private const string PositiveRating = "1";
    private const string NegativeRating = "-1";
    private const double PercentMultiplier = 100.0;

    /// <summary>
    /// One in-flight fetch per cache key, shared by all controller instances because the field is
    /// static. ExecuteDataFetchTask removes its own entry in a finally block, so a finished or
    /// failed fetch never stays here and the next miss starts a new one.
    /// </summary>
    private static readonly ConcurrentDictionary<string, Task<SmileBackReportData>> _activeDataFetchTasks = new ConcurrentDictionary<string, Task<SmileBackReportData>>();

    public SmileBackController(ITaskManager taskManager, Defer<IPasswordsController> passwordsController, Defer<IUserController> userController, 
        Defer<System.ISystemController> systemController, IDbContextFactory dbContextFactory)
    {
        _taskManager = taskManager;
        _passwordsController = passwordsController;
        _userController = userController;
        _systemController = systemController;
        _dbContextFactory = dbContextFactory;
    }

    public void SaveSmileBackInfoToKeyVault(int userId, string value, string setting)
    {
        _taskManager.RunActionInsideTask(SmileBackTaskName, "SAVE_CLIENT_SECRET_TO_KEY_VAULT", () =>
        {
            _taskManager.WriteParameter("userId", userId);
            var vaultKey = GetKeyVaultKey(setting, userId);
            
            _passwordsController.Value.SaveValueToVaultByKey(vaultKey, value);
        });
    }
    /// <summary>
    /// Gets SmileBack report data with caching. If data for the specified period doesn't exist in database,
    /// it fetches new data from SmileBack API. Concurrent requests for the same period will wait for
    /// the first request to complete instead of making duplicate API calls.
    /// </summary>
    /// <param name="startDate">Start date of the report period</param>
    /// <param name="endDate">End date of the report period</param>
    /// <param name="company">Optional company name filter. If specified, returns data only for that company.</param>
    /// <returns>SmileBack report data containing rated reviews count, total reviews count, rated percentage, and score</returns>
    public async Task<SmileBackReportData> GetReportData(DateTimeOffset startDate, DateTimeOffset endDate, string company)
    {
        // Dates are keyed by calendar day only, so two ranges that differ only in time of day
        // share a key and one in-flight fetch, while the database lookup still compares full
        // timestamps. A null company becomes "all"; an empty string does not, so "" and null get
        // separate keys. Example: 2024-03-01..2024-03-31 with no company gives
        // "20240301_20240331_all".
        var cacheKey = $"{startDate:yyyyMMdd}_{endDate:yyyyMMdd}_{company ?? "all"}";
        // First, try to get data from database
        var cachedData = await GetCachedDataFromDatabase(startDate, endDate, company);
        if (cachedData != null) return cachedData;
        
        // Use GetOrAdd to atomically check if a task exists for this cache key
        // This ensures only one task is created even when multiple requests arrive simultaneously
        var fetchTask = _activeDataFetchTasks.GetOrAdd(cacheKey, _ => ExecuteDataFetchTask(startDate, endDate, company, cacheKey));
        // A task that finished before it was stored could not remove its own entry
        if (fetchTask.IsCompleted)
            _activeDataFetchTasks.TryRemove(KeyValuePair.Create(cacheKey, fetchTask));
        
        // Track task count and log task information
        if (_activeDataFetchTasks.Count > 1)
        {
            using (_taskManager.StartTask(SmileBackTaskName, "WAIT_FOR_EXISTING_TASK"))
            {
                _taskManager.Write($"Waiting for task with key: {cacheKey}. Active tasks: {_activeDataFetchTasks.Count}");
            }
        }
            
        // Wait for the task to complete and return result
        return await fetchTask;
    }

    public bool IsIntegrationEnabled()
    {
        // Policy settings are always read as user 1, and the credentials in GetSmileBackSettings
        // also use vault keys for user 1. A missing settings object makes the value null, which
        // counts as disabled.
        var smileBackSettings = _userController.Value.GetUserSettingsBehalfOfUser(1, UserSettings.SMILE_BACK_POLICY);
        var policyIsEnabled = GetPolicyBoolValue(UserSettings.SMILE_BACK_POLICY_INTEGRATION_ENABLED, smileBackSettings?[UserSettings.SMILE_BACK_POLICY_INTEGRATION_ENABLED]);

        return policyIsEnabled;
    }

    public SmileBackPoliceSettingsModel GetSmileBackSettings()
    {
        try
        {
            var smileBackSettings = _userController.Value.GetUserSettingsBehalfOfUser(1, UserSettings.SMILE_BACK_POLICY);
            if (smileBackSettings == null)
            {
                _taskManager.WriteWarning("SmileBack policy settings not found.");
                return new SmileBackPoliceSettingsModel() { IntegrationEnabled = false};
            }
            var policyIsEnabled = GetPolicyBoolValue(UserSettings.SMILE_BACK_POLICY_INTEGRATION_ENABLED, smileBackSettings[UserSettings.SMILE_BACK_POLICY_INTEGRATION_ENABLED]);

            if (policyIsEnabled)
            {
                var smilebackPoliceSettings = new SmileBackPoliceSettingsModel
                {                    
                    ClientId = GetSmileBackSecretFromKeyVault(1, UserSettings.SMILE_BACK_POLICY_CLIENT_ID),
                    ClientSecret = GetSmileBackSecretFromKeyVault(1, UserSettings.SMILE_BACK_POLICY_CLIENT_SECRET),
                    Password = GetSmileBackSecretFromKeyVault(1, UserSettings.SMILE_BACK_POLICY_PASSWORD),
                    UserName = smileBackSettings[UserSettings.SMILE_BACK_POLICY_USER_NAME],
                    IntegrationEnabled = true
                };
                return smilebackPoliceSettings;
            }
            else
            {
                return new SmileBackPoliceSettingsModel() { IntegrationEnabled = false };
            }
        }
        catch (Exception ex)
        {
            using (_taskManager.StartTask(SmileBackTaskName, "GET_POLICY_SETTINGS"))
            {
                _taskManager.WriteError(ex);
                return new SmileBackPoliceSettingsModel() { IntegrationEnabled = false};
            }
        }
    }

    public string GetSmileBackSecretFromKeyVault(int userId, string secretName)
    {
        var result = string.Empty;
        _taskManager.RunActionInsideTask(SmileBackTaskName, "GET_PRIVATE_KEY_FROM_KEY_VAULT", () =>
        {
            _taskManager.WriteParameter("userId", userId);
            _taskManager.WriteParameter("secretName", secretName);
            var vaultKey = GetKeyVaultKey(secretName, userId);
            result = _passwordsController.Value.GetValueFromVaultByKey(vaultKey);
        });
        
        return result;
    }
    private static string GetKeyVaultKey(string setting, int userId)
    {
        if (setting == UserSettings.SMILE_BACK_POLICY_CLIENT_SECRET)
        {
            return GetVaultKey_SmileBackSecret(userId);
        }
        if (setting == UserSettings.SMILE_BACK_POLICY_CLIENT_ID)
        {
            return GetVaultKey_SmileBackId(userId);
        }
        if (setting == UserSettings.SMILE_BACK_POLICY_PASSWORD)
        {
            return GetVaultKey_SmileBackPassword(userId);
        }

        // Only the three credential settings have vault keys, so any other setting name fails
        // here, inside the task wrapper of the caller.
        throw new ArgumentException("Unknown SmileBack setting key requested: " + setting, nameof(setting));
    }

    private static string GetVaultKey_SmileBackSecret(int userId)
    {
        return $"SmileBack-ClientSecret-{userId}";
    }
    
    private static string GetVaultKey_SmileBackId(int userId)
    {
        return $"SmileBack-ClientId-{userId}";
    }
    
    private static string GetVaultKey_SmileBackPassword(int userId)
    {
        return $"SmileBack-Password-{userId}";
    }
    
    private bool GetPolicyBoolValue(string settingName, string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return false;
        
        var result = bool.TryParse(value, out var boolValue);
        if (!result)
        {
            _taskManager.WriteWarning($"Setting with name '{settingName}' cannot be parsed as bool. Make sure you setup it correctly at Policy.");
        }
        // An unparsable value logs a warning and yields false, because TryParse leaves the out
        // value false on failure.
        return boolValue;
    }

    /// <summary>
    /// Attempts to retrieve SmileBack report data from cache (database).
    /// Checks for existing data matching the exact date range and company filter.
    /// </summary>
    /// <param name="startDate">Start date of the report period</param>
    /// <param name="endDate">End date of the report period</param>
    /// <param name="company">Optional company name filter</param>
    /// <returns>Cached report data if found; otherwise, null.</returns>
    private async Task<SmileBackReportData> GetCachedDataFromDatabase(DateTimeOffset startDate, DateTimeOffset endDate, string company)
    {
        try
        {
            using (var db = _dbContextFactory.Create())
            {
                // Clean up stale records (Records that IsDataComplete==false and FetchedDate older than 30 minutes)
                var staleThreshold = DateTimeOffset.UtcNow.AddMinutes(-30);
                // Placeholders are written with IsDataComplete false before the API call. If the
                // process dies mid-fetch, nothing deletes them. After 30 minutes this sweep
                // removes them so that range can be fetched again. A newer incomplete row is left
                // alone, and ExecuteDataFetchTask will keep returning null for that range until
                // then.
                var staleRecords = await db.SmileBackDataHistory
                    .Where(h => (h.IsDataComplete == false || h.IsDataComplete == null) && h.FetchedDate < staleThreshold)
                    .ToListAsync();
                
                if (staleRecords.Any())
                {
                    using (_taskManager.StartTask(SmileBackTaskName, "CLEANUP_STALE_RECORDS"))
                    {
                        _taskManager.Write($"Removing {staleRecords.Count} stale in-progress records");
                        db.SmileBackDataHistory.RemoveRange(staleRecords);
                        await db.SaveChangesAsync();
                    }
                }
                
                // Get the latest complete data from database
                var cachedData = await db.SmileBackDataHistory
                    .Where(h => h.StartDate == startDate && h.EndDate == endDate && (h.IsDataComplete == true) &&
                                (string.IsNullOrEmpty(company) ? string.IsNullOrEmpty(h.CompanyName) : h.CompanyName == company))
                    .OrderByDescending(h => h.FetchedDate)
                    .FirstOrDefaultAsync();
                
                if (cachedData != null)
                {
                    using (_taskManager.StartTask(SmileBackTaskName, "GET_CACHED_DATA"))
                    {
                        _taskManager.Write($"Retrieved SmileBack data from cache");
                        
                        return new SmileBackReportData
                        {
                            RatedReviewsCount = cachedData.RatedReviewsCount,
                            TotalReviewsCount = cachedData.TotalReviewsCount,
                            RatedPercentage = cachedData.RatedPercentage,
                            Score = cachedData.Score
                        };
                    }
                }
            }
        }
        catch (Exception ex)
        {
            using (_taskManager.StartTask(SmileBackTaskName, "GET_CACHED_DATA_ERROR"))
            {                
                _taskManager.WriteError(ex, "Error retrieving cached SmileBack data");
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Executes the data fetch task with proper cleanup of task tracking.
    /// Creates a placeholder record (IsDataComplete=false) immediately to prevent race conditions,
    /// fetches data from API, and updates the record with results.
    /// </summary>
    private async Task<SmileBackReportData> ExecuteDataFetchTask(DateTimeOffset startDate, DateTimeOffset endDate, string company, string cacheKey)
    {
        using (_taskManager.StartTask(SmileBackTaskName, "GET_REPORT_DATA"))
        {
            _taskManager.WriteParameter("StartDate", startDate);
            _taskManager.WriteParameter("EndDate", endDate);
            _taskManager.WriteParameter("Company", company);
            _taskManager.WriteParameter("CacheKey", cacheKey);
            _taskManager.WriteParameter("ActiveTasksCount", _activeDataFetchTasks.Count);
            
            int? placeholderId = null;
            
            try
            {
                _taskManager.Write($"Starting new data fetch task. Active tasks: {_activeDataFetchTasks.Count}");
                
                // Create placeholder record with IsDataComplete=false and return 0s
                _taskManager.Write("Creating placeholder record in database");

                // A second instance without the shared dictionary may still pass this check at the
                // same moment, unless the database enforces uniqueness. The check narrows
                // duplicates rather than ruling them out.
                using (var db = _dbContextFactory.Create())
                {
                    // Check if record already exists (race condition - another request created it in the meantime)
                    // This handles the case where a task completes and removes itself from _activeDataFetchTasks,
                    // but the database record hasn't been checked yet by a new request
                    var existingRecord = await db.SmileBackDataHistory
                        .Where(h => h.StartDate == startDate &&
                                    h.EndDate == endDate &&
                                    (string.IsNullOrEmpty(company) ? string.IsNullOrEmpty(h.CompanyName) : h.CompanyName == company)
                        ).FirstOrDefaultAsync();

                    if (existingRecord != null)
                    {
                        // Another request already created the record, abort
                        _taskManager.Write($"Record already exists (created by another request). Aborting fetch.");
                        // A record for this range can exist while still incomplete, which is
                        // another fetch's placeholder, so the caller gets null rather than zeros.
                        // Any caller awaiting this shared task gets the same null.
                        return existingRecord.IsDataComplete == true? new SmileBackReportData
                        {
                            RatedReviewsCount = existingRecord.RatedReviewsCount,
                            TotalReviewsCount = existingRecord.TotalReviewsCount,
                            RatedPercentage = existingRecord.RatedPercentage,
                            Score = existingRecord.Score
                        }:null;
                    }
                    
                    var placeholder = new SmileBackDataHistoryEntity
                    {
                        StartDate = startDate,
                        EndDate = endDate,
                        CompanyName = company,
                        FetchedDate = DateTimeOffset.UtcNow,
                        RatedReviewsCount = 0,
                        TotalReviewsCount = 0,
                        RatedPercentage = 0,
                        Score = 0,
                        IsDataComplete = false
                    };
                    db.SmileBackDataHistory.Add(placeholder);
                    await db.SaveChangesAsync();
                    placeholderId = placeholder.Id;
                    
                    _taskManager.Write($"Placeholder record created with ID: {placeholderId}");
                    
                    _taskManager.Write("Data not found in history. Fetching from API.");
                    // The placeholder must be saved before the API call. It is the row that
                    // concurrent callers and other servers see through the existence check above.
                    // Its generated Id is how FetchAndSaveSmileBackDataAsync later finds the row
                    // to update or delete.
                    var reportData = await FetchAndSaveSmileBackDataAsync(startDate, endDate, company, placeholderId.Value);
                    _taskManager.Write("Data fetch task completed successfully.");
                    return reportData;
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                
                // Clean up: remove the placeholder record if it exists and an error occurred
                if (placeholderId.HasValue)
                {
                    try
                    {
                        using (var db = _dbContextFactory.Create())
                        {
                            var recordToRemove = await db.SmileBackDataHistory.FindAsync(placeholderId.Value);
                            if (recordToRemove != null)
                            {
                                db.SmileBackDataHistory.Remove(recordToRemove);
                                await db.SaveChangesAsync();
                                _taskManager.Write($"Removed placeholder record {placeholderId.Value} due to error");
                            }
                        }
                    }
                    catch (Exception cleanupEx)
                    {
                        _taskManager.WriteError(cleanupEx, "Error cleaning up placeholder record");
                    }
                }
                
                throw;
            }
            finally
            {
                // Remove task from dictionary when complete, whether successful or failed
                var removed = _activeDataFetchTasks.TryRemove(cacheKey, out _);
                _taskManager.Write($"Task removed from active tasks: {removed}. Remaining active tasks: {_activeDataFetchTasks.Count}");
            }
        }
    }

    /// <summary>
    /// Gets the count of currently active data fetch tasks.
    /// Useful for monitoring and debugging concurrent request behavior.
    /// </summary>
    public int GetActiveTasksCount()
    {
        return _activeDataFetchTasks.Count;
    }

    /// <summary>
    /// Clears all active data fetch tasks from memory.
    /// Warning: This should only be used for testing/debugging purposes.
    /// </summary>
    public void ClearActiveTasks()
    {
        using (_taskManager.StartTask(SmileBackTaskName, "CLEAR_ACTIVE_TASKS"))
        {
            var count = _activeDataFetchTasks.Count;
            // This only forgets the in-flight tasks. Running fetches keep going, and their
            // placeholders stay in the database, so new requests can start duplicate fetches whose
            // existence check then returns null.
            _activeDataFetchTasks.Clear();
            _taskManager.Write($"Cleared {count} active tasks");
        }
    }

    /// <summary>
    /// Deletes old SmileBack history records from the database.
    /// Records older than the specified number of days will be permanently removed.
    /// </summary>
    /// <param name="daysToKeep">Number of days to keep records. Default is 7 days.</param>
    /// <returns>The number of records deleted</returns>
    public async Task<int> CleanupOldRecordsAsync(int daysToKeep = 7)
    {
        try
        {
            using (var db = _dbContextFactory.Create())
            {
                // Age is measured from FetchedDate, which completion resets. This deletes cached
                // results and placeholders of any status. A non-positive daysToKeep puts the
                // cutoff at or after now, which removes every row.
                var cutoffDate = DateTimeOffset.UtcNow.AddDays(-daysToKeep);
                
                var oldRecords = await db.SmileBackDataHistory
                    .Where(h => h.FetchedDate < cutoffDate)
                    .ToListAsync();
                
                if (oldRecords.Any())
                {
                    db.SmileBackDataHistory.RemoveRange(oldRecords);
                    await db.SaveChangesAsync();
                    
                    using (_taskManager.StartTask(SmileBackTaskName, "CLEANUP_OLD_RECORDS"))
                    {
                        _taskManager.Write($"Deleted {oldRecords.Count} SmileBack history records older than {daysToKeep} days");
                        return oldRecords.Count;
                    }
                }
                
                return 0;
            }
        }
        catch (Exception ex)
        {
            using (_taskManager.StartTask(SmileBackTaskName, "CLEANUP_OLD_RECORDS_ERROR"))
            {
                _taskManager.WriteError(ex, "Error cleaning up old SmileBack history records");
                return 0;
            }
        }
    }

    /// <summary>
    /// Fetches SmileBack data from API and saves it to database
    /// </summary>
    /// <param name="startDate">Start date for data fetch</param>
    /// <param name="endDate">End date for data fetch</param>
    /// <param name="company">Optional company filter</param>
    /// <param name="placeholderId">ID of the placeholder record to update</param>
    /// <returns>The fetched SmileBack report data</returns>
    private async Task<SmileBackReportData> FetchAndSaveSmileBackDataAsync(DateTimeOffset startDate, DateTimeOffset endDate, string company, int placeholderId)
    {
        var smileBackSettings = GetSmileBackSettings();
        var reportData = new SmileBackReportData();
        var isDataComplete = false;
        var reviews = default(SmileBackReview[]);

        // Deletes the placeholder record; true when it was still there.
        async Task<bool> RemovePlaceholderAsync()
        {
            using var db = _dbContextFactory.Create();
            var recordToRemove = await db.SmileBackDataHistory.FindAsync(placeholderId);
            if (recordToRemove == null)
                return false;
            db.SmileBackDataHistory.Remove(recordToRemove);
            await db.SaveChangesAsync();
            return true;
        }
        
        if (!smileBackSettings.IntegrationEnabled || string.IsNullOrEmpty(smileBackSettings.ClientId) || string.IsNullOrEmpty(smileBackSettings.ClientSecret))
        {
            _taskManager.WriteWarning("SmileBack integration is disabled or not configured.");
            // In this branch the placeholder is removed, and the caller gets all zeros.
            try
            {
                await RemovePlaceholderAsync();
            }
            catch (Exception cleanupEx)
            {
                _taskManager.WriteError(cleanupEx, "Error deleting placeholder record");
            }
            return reportData; // Return empty report data
        }
        try
        {
            var apiClient = new SmilebackApiClient(smileBackSettings, this._systemController.Value.GetProxySettings());
            await apiClient.SetToken();
            var (fetchedReviews, fetchComplete) =
                await apiClient.GetSmileBackReviews(company);
            reviews = fetchedReviews;
            isDataComplete = fetchComplete;
            _taskManager.Write($"Total reviews received from API: {reviews?.Length ?? 0}");
            _taskManager.Write($"Data fetch completed successfully: {isDataComplete}");

            if (reviews != null && reviews.Any())
            {
                // Filter by date range if needed
                var filteredReviews = reviews.Where(r =>
                {
                    // A review is dated by RatedOn when present, else by LastModifiedBy. Only the
                    // calendar day is compared, so both endpoints are inclusive whole days.
                    // Example: end 2024-03-31T09:00 still includes a review rated at 23:00 that
                    // day.
                    var reviewDate = (r.RatedOn ?? r.LastModifiedBy).Date;
                    return reviewDate >= startDate.Date && reviewDate <= endDate.Date; 
                }).ToArray();
              
                reportData = CalculateReportData(filteredReviews);
            }
            else
            {
                _taskManager.Write("No reviews received from SmileBack API.");
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error fetching data from SmileBack API");
            
            // On error, delete the placeholder record since we only want complete data
            try
            {
                if (await RemovePlaceholderAsync())
                    _taskManager.Write($"Deleted placeholder record {placeholderId} due to API error");
            }
            catch (Exception cleanupEx)
            {
                _taskManager.WriteError(cleanupEx, "Error deleting placeholder record after API failure");
            }
            // Rethrowing sends the error to ExecuteDataFetchTask, which tries to delete the same
            // placeholder again. By then FindAsync returns null, so the second delete is skipped.
            throw;
        }

        // Only a complete fetch is stored as cacheable, with IsDataComplete true. An incomplete
        // one is deleted instead, and the computed figures are still returned to this caller
        // without being cached.
        if (isDataComplete)
        {
            _taskManager.Write("Fetched data from SmileBack API successfully. Updating placeholder record.");
            try
            {
                using (var db = _dbContextFactory.Create())
                {
                    // Update the placeholder record with the fetched data
                    var recordToUpdate = await db.SmileBackDataHistory.FindAsync(placeholderId);
                    if (recordToUpdate != null)
                    {
                        recordToUpdate.RatedReviewsCount = reportData.RatedReviewsCount;
                        recordToUpdate.TotalReviewsCount = reportData.TotalReviewsCount;
                        recordToUpdate.RatedPercentage = reportData.RatedPercentage;
                        recordToUpdate.Score = reportData.Score;
                        recordToUpdate.IsDataComplete = true;
                        // FetchedDate is reset on completion so the age-based cleanup counts from
                        // when the data became valid, not from when the placeholder was written.
                        recordToUpdate.FetchedDate = DateTimeOffset.UtcNow;
                        await db.SaveChangesAsync();
                        _taskManager.Write($"Successfully updated placeholder record {placeholderId} with fetched data.");
                        
                        // Also create/update records for individual companies
                        if (string.IsNullOrEmpty(company) && reviews != null && reviews.Any())
                        {
                            // This uses the unfiltered reviews. DistributeDataToCompanies applies
                            // the same day-range filter itself.
                            await DistributeDataToCompanies(db, reviews, startDate, endDate);
                        }
                    }
                    else
                    {
                        _taskManager.WriteWarning($"Placeholder record {placeholderId} not found for update.");
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure here is logged, not rethrown. The already-computed figures are still
                // returned, and the row may stay incomplete until the stale sweep.
                _taskManager.WriteError(ex, "Error updating SmileBack data in DB");
            }
        }
        else
        {
            _taskManager.WriteWarning("Data fetch incomplete - exceeded maximum pages limit. Deleting placeholder record.");
            // Delete the placeholder record since data is incomplete
            try
            {
                using (var db = _dbContextFactory.Create())
                {
                    var recordToRemove = await db.SmileBackDataHistory.FindAsync(placeholderId);
                    if (recordToRemove != null)
                    {
                        db.SmileBackDataHistory.Remove(recordToRemove);
                        await db.SaveChangesAsync();
                        _taskManager.Write($"Deleted placeholder record {placeholderId} because data fetch was incomplete");
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error deleting placeholder record after incomplete fetch");
            }
        }
        

        return reportData;
    }

    /// <summary>
    /// Distributes SmileBack reviews data to individual companies based on the Company field
    /// </summary>
    /// <param name="reviews">All reviews from API</param>
    /// <param name="startDate">Start date of the period</param>
    /// <param name="endDate">End date of the period</param>
    private async Task DistributeDataToCompanies(EnterpriseServerContext db, SmileBackReview[] reviews, DateTimeOffset startDate, DateTimeOffset endDate)
    {
        _taskManager.Write("Distributing SmileBack data to individual companies...");
        
        // Group reviews by company
        var reviewsByCompany = reviews
            .Where(r => {
                var reviewDate = (r.RatedOn ?? r.LastModifiedBy).Date;
                // Reviews without a company name are counted in the all-companies total but get no
                // per-company row.
                return reviewDate >= startDate.Date && reviewDate <= endDate.Date && 
                       r.Company != null && !string.IsNullOrEmpty(r.Company.Name);
            })
            .GroupBy(r => r.Company.Name)
            .ToList();

        var companiesCount = reviewsByCompany.Count;
        
        foreach (var companyGroup in reviewsByCompany)
        {
            var companyName = companyGroup.Key;
            var companyReviews = companyGroup.ToArray();
            
            // Calculate report data for this company
            var reportData = CalculateReportData(companyReviews);
            
            // Check if record already exists
            var existingRecord = await db.SmileBackDataHistory
                .FirstOrDefaultAsync(h => h.StartDate == startDate && h.EndDate == endDate && h.CompanyName == companyName);
            
            if (existingRecord != null)
            {
                // Update existing record
                existingRecord.RatedReviewsCount = reportData.RatedReviewsCount;
                existingRecord.TotalReviewsCount = reportData.TotalReviewsCount;
                existingRecord.RatedPercentage = reportData.RatedPercentage;
                existingRecord.Score = reportData.Score;
                existingRecord.IsDataComplete = true;
                existingRecord.FetchedDate = DateTimeOffset.UtcNow;
            }
            else
            {
                // Create new record
                db.SmileBackDataHistory.Add(new SmileBackDataHistoryEntity()
                {
                    StartDate = startDate,
                    EndDate = endDate,
                    CompanyName = companyName,
                    FetchedDate = DateTimeOffset.UtcNow,
                    RatedReviewsCount = reportData.RatedReviewsCount,
                    TotalReviewsCount = reportData.TotalReviewsCount,
                    RatedPercentage = reportData.RatedPercentage,
                    Score = reportData.Score,
                    IsDataComplete = true
                });
            }
        }
        
        await db.SaveChangesAsync();
        _taskManager.Write($"Successfully distributed data to {companiesCount} companies.");
    }

    /// <summary>
    /// Calculates report data from an array of reviews
    /// </summary>
    /// <param name="reviews">Array of reviews</param>
    /// <returns>Calculated report data</returns>
    private static SmileBackReportData CalculateReportData(SmileBackReview[] reviews)
    {
        if (reviews == null || reviews.Length == 0)
        {
            return new SmileBackReportData();
        }

        // A review counts as rated only when Rating is non-empty. Ratings other than "1" and "-1"
        // still count as rated but add nothing to the score, like a neutral vote.
        var ratedReviews = reviews.Where(r => !string.IsNullOrEmpty(r.Rating)).ToArray();
        var positiveReviews = ratedReviews.Count(r => r.Rating.Equals(PositiveRating, StringComparison.InvariantCultureIgnoreCase));
        var negativeReviews = ratedReviews.Count(r => r.Rating.Equals(NegativeRating, StringComparison.InvariantCultureIgnoreCase));

        return new SmileBackReportData
        {
            RatedReviewsCount = ratedReviews.Length,
            TotalReviewsCount = reviews.Length,
            RatedPercentage = reviews.Length > 0 ? (double)ratedReviews.Length / reviews.Length * PercentMultiplier : 0,
            Score = ratedReviews.Length > 0 ? (double)(positiveReviews - negativeReviews) / ratedReviews.Length * PercentMultiplier : 0
        };
    }

}
