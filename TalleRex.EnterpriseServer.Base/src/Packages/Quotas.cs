namespace TalleRex.EnterpriseServer
{
    /// <summary>Names of the hosting plans' quotas (the Quotas table's QuotaName) that callers check by constant.</summary>
    public static class Quotas
    {
        public const string EXCHANGE2007_MAILBOXES = "Exchange2007.Mailboxes";
        public const string EXCHANGE2007_ISCONSUMER = "Exchange2007.IsConsumer";
        public const string RDS_USERS = "RDS.Users";
        public const string HOSTEDSOLUTION_SENDNEWUSERWELCOMELETTER = "HostedSolution.SendNewUserWelcomeLetter";
    }
}
