using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// One check-in day of an account with its points, as the callers see it.
    /// </summary>
    public class TimeEntry
    {
        public List<TimeEntryPoint> TimeEntryPoints { get; set; }
        // The account the entry belongs to (EsMapper copies them from and to the entry's Account).
        public int AccountId { get; set; }
        public string UserPrincipalName { get; set; }
        // The TimeEntries row (CheckInService): the entry runs from StartDate to EndDate, open while
        // EndDate is null.
        public int Id { get; set; }
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset? EndDate { get; set; }
        public TimeEntryType Type { get; set; }
        public string EditorName { get; set; }
    }
}
