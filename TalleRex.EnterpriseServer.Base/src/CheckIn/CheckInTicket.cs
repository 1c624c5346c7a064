namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// A ticket linked to a check-in point (a time entry link of type 0), with the summary the ticket index holds.
    /// </summary>
    public class CheckInTicket
    {
        public string Id { get; set; }
        public string Summary { get; set; }
    }
}
