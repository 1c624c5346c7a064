namespace TalleRex.Providers.Base.HostedSolution
{
    /// <summary>
    /// One page of Exchange accounts (mailboxes, lists, groups).
    /// </summary>
    public class ExchangeAccountsPaged
    {
        public int RecordsCount { get; set; }
        public ExchangeAccount[] PageItems { get; set; }
    }
}
