using TalleRex.EnterpriseServer.Code.Tasks;
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;

/// <summary>
/// Provides helper methods for making ConnectWise API requests with pagination support.
/// </summary>
public static class RequestHelper
{
    /// <summary>
    /// Every request asks for this size, and a shorter page is the signal that there are no more
    /// pages.
    /// </summary>
    private const int MaxPageSize = 1000; // ConnectWise API max page size

    /// <summary>
    /// Executes a paginated ConnectWise API request, automatically fetching all pages of results.
    /// </summary>
    /// <typeparam name="T">The type of items being retrieved</typeparam>
    /// <param name="requestFunc">Function that performs the actual API request with page and size parameters</param>
    /// <returns></returns>
    public static IList<T> GetAllPages<T>(Func<int, int, ICollection<T>> requestFunc)
    {
        List<T> allResults = [];
        var page = 1;
        var hasMorePages = true;

        while (hasMorePages)
        {
            var response = requestFunc(page, MaxPageSize);

            allResults.AddRange(response);

            // If we got fewer results than requested, we've reached the end
            if (!response.Any() || response.Count < MaxPageSize)
            {
                // When the total is an exact multiple of the page size, one extra empty page is
                // requested before this fires.
                hasMorePages = false;
            }

            page++;
        }

        return allResults;
    }

    /// <summary>
    /// Executes a paginated ConnectWise API request asynchronously, automatically fetching all pages of results.
    /// </summary>
    /// <typeparam name="T">The type of items being retrieved</typeparam>
    /// <param name="requestFunc">Async function that performs the actual API request with page and size parameters</param>
    /// <param name="taskManager">Optional task manager for logging warnings about retry attempts</param>
    /// <returns></returns>
    public static async Task<List<T>> GetAllPagesAsync<T>(Func<int, int, Task<ICollection<T>?>> requestFunc, ITaskManager? taskManager = null)
    {
        List<T> allResults = [];
        var page = 1;
        var hasMorePages = true;

        while (hasMorePages)
        {
            var retryCount = 0;
            var success = false;
            const int maxRetries = 3;

            while (retryCount < maxRetries && !success)
            {
                try
                {
                    var response = await requestFunc(page, MaxPageSize);
                    // Items are added before the end check, so if a later page fails after its
                    // retries, earlier pages are discarded along with the exception.
                    if (response != null)
                    {
                        allResults.AddRange(response);
                    }

                    // If we got fewer results than requested, we've reached the end
                    if (response == null || !response.Any() || response.Count < MaxPageSize)
                    {
                        hasMorePages = false;
                    }
                    success = true;
                }
                catch (Exception ex)
                {
                    // Check if it's a 414 Request-URI Too Long error
                    if (ex is ApiException { StatusCode: 414 } apiEx)
                    {
                        taskManager?.WriteWarning($"Request URL too long. Aborting retries. Error: {apiEx.Message}");
                        // A 414 comes from the request URL itself, so retrying would send the same
                        // URL; it is rethrown at once.
                        throw;
                    }

                    retryCount++;
                    if (retryCount >= maxRetries)
                    {
                        taskManager?.WriteWarning($"Failed to fetch page {page} after {maxRetries} attempts. Error: {ex.Message}");
                        // After the last attempt the exception is rethrown and no partial results
                        // are returned.
                        throw;
                    }
                    
                    taskManager?.WriteWarning($"Error fetching page {page}. Retry attempt {retryCount}. Error: {ex.Message}");
                    // Add a small delay before retrying
                    await Task.Delay(1000 * retryCount);
                }
            }
            
            // The inner loop exits only after success or a throw, so this break is reached only if
            // success is still false.
            if (!success)
            {
                break;
            }
            page++;
        }

        return allResults;
    }
}
