    /*
     * Holds audit log settings; the age limit is nullable, so an unset limit stays distinct from
     * TimeSpan.Zero.
     */
    namespace TalleRex.Providers.Base.ExchangeOnlineServices;

    [Serializable]
    public class ExchangeOnlineAdminAuditLogConfig
    {
        public bool UnifiedAuditLogIngestionEnabled { get; set; }

        public TimeSpan? AdminAuditLogAgeLimit { get; set; }
    }
