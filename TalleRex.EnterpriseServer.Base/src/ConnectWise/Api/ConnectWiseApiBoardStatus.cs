/*
 * Full board status record with closed, inactive and portal flags and a sort order.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiBoardStatus
    {
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Set when the status counts as closed.
        /// </summary>
        public bool ClosedStatus { get; set; }

        public bool Inactive { get; set; }

        public bool CustomerPortalFlag { get; set; }

        /// <summary>
        /// Ordering position among the statuses.
        /// </summary>
        public int SortOrder { get; set; }
    }
}
