namespace TalleRex.EnterpriseServer.Base.Bot
{
    /// <summary>
    /// Explicit values keep stored message types stable.
    /// </summary>
    public enum TelriVanMessageType
    {
        General = 0,
        CheckOutReminder = 1,
        MissedCheckInReminder = 2,
        TicketDashboard = 3,
        DirectMessage = 4,
        Checkout = 5,
        MissedCheckIn = 6,
        SendTicketDashboard = 7,
        Info = 8,
        Notification = 9,
        // No particular type: IBotController's default for the send methods.
        None = -1
    }
}
