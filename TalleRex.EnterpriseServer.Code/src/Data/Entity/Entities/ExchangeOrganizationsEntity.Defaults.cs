namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class ExchangeOrganizationsEntity
    {
        /// <summary>The organization its space's users open first (TalleRex.EnterpriseServer.DataBase Migration5052; OrganizationController.SetDefaultOrganization).</summary>
        public bool IsDefault { get; set; }
    }

    public partial class ExchangeAccountsEntity
    {
        /// <summary>The account is left out when mailbox logons are blocked (TalleRex.EnterpriseServer.DataBase Migration5052; OrganizationController.SetAccountBlockingExcluding).</summary>
        public bool ExcludeFromMailboxLogonBlocking { get; set; }
    }
}
