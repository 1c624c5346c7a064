namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    /// <summary>
    /// Everything needed to pick ticket fields on one board: its info, statuses, and which types,
    /// subtypes and items go together.
    /// </summary>
    public class ConnectWiseApiBoardData
    {
        public ConnectWiseApiBoardInfo BoardInfo { get; set; }

        public IEnumerable<ConnectWiseApiBoardStatusInfo> Statuses { get; set; }

        /// <summary>
        /// Board under which the relationship (association) between types, subtypes, and items is made individually.
        /// </summary>
        public IEnumerable<ConnectWiseApiBoardTypeSubTypeItemAssociations> TypeSubTypeItemAssociations { get; set; }
    }
}
