/*
 * Adds a schedule entry to ConnectWise inside a task tracked by the task manager. The entry is
 * mapped to the API model, its dates are converted to UTC, conflict handling is set from forceAdd,
 * and the API response is mapped back. ConnectWise API errors become readable exceptions, and the
 * task is disposed on every path.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise;

public partial class ConnectWiseController : IConnectWiseController
{

    public async Task<CwScheduleEntry> AddSchedule(CwScheduleEntry schedule, bool forceAdd)
    {
        var taskInfo = _taskManager.StartTask(WorkCategories.CONNECT_WISE, WorkActions.ADD_SCHEDULE, schedule?.Name);

        try
        {
            var scheduleEntry = schedule.ToScheduleEntry();
            _taskManager.Write($"Adding Schedule with Name {scheduleEntry?.Name}, " +
                               $"DateStart {scheduleEntry?.DateStart}, " +
                               $"DateStartUtc {scheduleEntry?.DateStart.ToUniversalTime()}, " +
                               $"DateEnd {scheduleEntry?.DateEnd}," +
                               $"DateEndUtc {scheduleEntry?.DateEnd.ToUniversalTime()}," +
                               $"Type {scheduleEntry?.Type?.Identifier}," +
                               $"Status {scheduleEntry?.Status?.Name}," +
                               $"ForceAdd {forceAdd}");

            if (scheduleEntry != null)
            {
                // A local or unspecified time is shifted by the server's offset, so 09:00 at UTC+2
                // is sent as 07:00.
                scheduleEntry.DateStart = scheduleEntry.DateStart.ToUniversalTime();
                scheduleEntry.DateEnd = scheduleEntry.DateEnd.ToUniversalTime();
                // When true, ConnectWise accepts the entry even if it overlaps existing schedules.
                scheduleEntry.AllowScheduleConflictsFlag = forceAdd;
            }

            var response = await GetConnectWiseApiClient().AddSchedule(scheduleEntry);
            return response.ToCwScheduleEntry();
        }
        catch (ApiException apiException)
        {
            // A null result or an empty Errors array falls through to the generic message below.
            var ex = Newtonsoft.Json.JsonConvert.DeserializeObject<ConnectWiseApiException>(apiException.Response);
            if (ex is { Errors.Length: > 0 })
            {
                // A conflict error takes precedence over any other errors in the same response.
                if (ex.Errors.Any(error => error.Message.Contains("Schedule conflicts with")))
                {
                    throw new Exception("This time selection overlaps an existing record in ConnectWise. " +
                                        "Please update your calendar and try again.");
                }

                // Capitalises the first letter of each message and joins them, so "name is
                // required" and "bad date" become "Name is required. Bad date".
                throw new Exception(string.Join(". ", ex.Errors.Select(e =>
                    e.Message.FirstOrDefault() == default ? e.Message : char.ToUpper(e.Message[0]) + e.Message.Substring(1))));
            }

            throw new Exception("Invalid request to ConnectWise. Please verify your input.");
        }
        catch (Exception e)
        {
            // Sibling catch blocks don't catch each other's throws, so exceptions raised in the
            // ApiException handler skip this logging.
            _taskManager.WriteError(e);
            throw;
        }
        finally
        {
            taskInfo?.Dispose();
        }
    }
}
