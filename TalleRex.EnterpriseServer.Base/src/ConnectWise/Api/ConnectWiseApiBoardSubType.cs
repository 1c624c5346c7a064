/*
 * Board subtype record: id, name, its board and the ids of the types it is associated with.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiBoardSubType
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public ConnectWiseApiBoardInfo Board { get; set; }

        /// <summary>
        /// Type ids this subtype is linked to.
        /// </summary>
        public IEnumerable<int> TypeAssociationIds { get; set; }
    }
}
