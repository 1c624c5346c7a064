namespace TalleRex.EnterpriseServer.Base.ObjectAuditLog
{
    /// <summary>
    /// None = 0 marks a default with no action. The real actions start at 1.
    /// </summary>
    public enum ObjectAuditLogActionType
    {
        None = 0,
        Create = 1,
        Update = 2,
        Delete = 3,
        ADD = Create,
        MODIFY = Update,
        DELETE = Delete,
        Read = 4,
        /// <summary>The name ObjectAuditLogController gives Update.</summary>
        Change = Update,
        /// <summary>The name the User Roles services give Update (a hosted-solution account changed).</summary>
        HSUPDATE = Update,
        /// <summary>The name ExchangeOnlineController gives Update.</summary>
        UPDATE = Update,
        Modify = Update
    }
}
