namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// Three-state outcome for a time-off request.
    /// </summary>
    public enum PtoRequestStatus
    {
        Pending = 0,
        // 0 should be the default. When a request is created, it should almost always be pending by default.

        Approved = 1,
        // Explicit approval was given for the request.

        Rejected = 2
        // Explicit rejection was given for the request.
    }
}
