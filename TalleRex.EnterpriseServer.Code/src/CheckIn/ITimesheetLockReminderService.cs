/*
 * Declares one asynchronous weekly reminder run for a recipient list and a schedule id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public interface ITimesheetLockReminderService
    {
        Task ExecuteWeeklyReminderAsync(List<string> recipients, int scheduleId);
    }
}
