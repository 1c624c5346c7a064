using System;

namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// A lunch period taken or asked for, checked against a scheduling group's cap of lunches at one time.
    /// </summary>
    public class LunchReserve
    {
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset EndDate { get; set; }
        public bool IsAvailable { get; set; }
        // The ticketing system's schedule entry the reserve is (LunchService deletes it by this id).
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
