namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class ExchangeDisclaimerSettings
    {
        /// <summary>
        /// 0 or less: no default disclaimer.
        /// </summary>
        public int DefaultDisclaimerId { get; set; }
    }
}
