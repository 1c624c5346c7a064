namespace TalleRex.EnterpriseServer.Base.ObjectAuditLog
{
    /// <summary>
    /// The only value starts at 1, so zero is not a defined object type.
    /// </summary>
    public enum ObjectAuditLogObjectType
    {
        OrganizationUser = 1,
        User = OrganizationUser,
        USER = OrganizationUser,
        /// <summary>An organization user's account (ExchangeAccounts.AccountID), as ObjectAuditLogController names it.</summary>
        Account = OrganizationUser,
        /// <summary>A mailbox is an organization user's account, as ExchangeOnlineController names it.</summary>
        Mailbox = OrganizationUser,
        // Office365LicensesController's names.
        OrgUser = OrganizationUser,
        MailboxUser = OrganizationUser,
        O365License = 2
    }
}
