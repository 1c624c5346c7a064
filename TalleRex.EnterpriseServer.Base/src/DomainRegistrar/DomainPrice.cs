namespace TalleRex.EnterpriseServer.Base.DomainRegistrar
{
    /// <summary>
    /// A null Price means no price is set for the domain.
    /// </summary>
    public class DomainPrice
    {
        public string Domain { get; set; }
        public decimal? Price { get; set; }
    }
}
