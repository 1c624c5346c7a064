namespace TalleRex.EnterpriseServer.Base.Connectors
{
    /// <summary>
    /// The outcome of a bulk connector action for one user.
    /// </summary>
    public class ConnectorBulkUserResultInfo
    {
        public int AccountId { get; set; }

        public bool Success { get; set; }

        public string Message { get; set; }
    }
}
