namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// Explicit values; the trailing comma allows appending without changing this line.
    /// </summary>
    public enum TimeEntryLinkType
    {
        Ticket = 0,
        Customer = 1,
        // The names EsMapper gives the same two link kinds.
        AutoTaskTicket = Ticket,
        AutoTaskCustomer = Customer,
        // The names CheckInApprovalService.ApprovalRequestDetail gives them.
        TicketId = Ticket,
        CustomerId = Customer,
    }
}
