namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    /// <summary>
    /// An organization's Exchange plan settings as TalleRex.EnterpriseServer.DataBase's GetExchangeOrganization returns them (ItemID,
    /// ExchangeMailboxPlanID, SkypeForBusinessUserPlanID, TeamsUserPlanId); TeamsController reads the default Teams plan.
    /// </summary>
    public class ExchangeOrganization
    {
        public int ItemID { get; set; }
        public int? ExchangeMailboxPlanID { get; set; }
        public int? SkypeForBusinessUserPlanID { get; set; }
        public int? TeamsUserPlanId { get; set; }
    }
}
