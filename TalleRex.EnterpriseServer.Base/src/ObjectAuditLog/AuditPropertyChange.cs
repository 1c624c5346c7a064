namespace TalleRex.EnterpriseServer.Base.ObjectAuditLog
{
    /// <summary>
    /// An object audit entry's content for one changed property: its name (or key) and the value it now has.
    /// </summary>
    public class AuditPropertyChange<TKey, TValue>
    {
        public AuditPropertyChange(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; set; }

        public TValue Value { get; set; }
    }
}
