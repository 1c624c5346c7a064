namespace TalleRex.EnterpriseServer.Code.ExchangeOnline
{
    /// <summary>The audit-log payload of a mailbox action: the mailbox identity it was run for.</summary>
    public class MailBoxIdentity<T>
    {
        public MailBoxIdentity(T identity)
        {
            Identity = identity;
        }

        public T Identity { get; set; }
    }

    /// <summary>The audit-log payload of a mailbox type change: the type name the mailbox was given.</summary>
    public class MailBoxTypeIdentity<T>
    {
        public MailBoxTypeIdentity(T type)
        {
            Type = type;
        }

        public T Type { get; set; }
    }
}
