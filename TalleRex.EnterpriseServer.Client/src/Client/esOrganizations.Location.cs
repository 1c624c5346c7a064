using TalleRex.EnterpriseServer.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esOrganizations
    {
        /// <summary>
        /// The form the portal's UserDetail calls with a user's OrganizationLocationId, which is nullable: a user at no
        /// location has none (null, nothing asked of the server); else esOrganizations/GetOrganizationLocation.
        /// </summary>
        public OrganizationLocation GetOrganizationLocation(int itemId, int? id)
        {
            return id.HasValue ? GetOrganizationLocation(itemId, id.Value) : null;
        }
    }
}
