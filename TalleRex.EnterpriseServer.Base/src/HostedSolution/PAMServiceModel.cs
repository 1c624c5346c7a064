/*
 * Groups a service id with its shadow groups. The constructor starts the list empty, so callers
 * can add groups without creating it first.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Servers;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class PAMServiceModel
    {
        public PAMServiceModel()
        {
            ShadowGroups = new List<ServicePAMShadowGroup>();
        }

        public int ServiceId { get; set; }

        public List<ServicePAMShadowGroup> ShadowGroups { get; set; }
    }
}
