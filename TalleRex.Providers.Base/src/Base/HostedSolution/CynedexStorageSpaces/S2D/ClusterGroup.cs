/*
 * Carries the name and group type of a cluster group, both properties marked PsObjectProperty.
 */
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D
{
    public class ClusterGroup
    {
        [PsObjectProperty]
        public string Name { get; set; }

        [PsObjectProperty]
        public string GroupType { get; set; }
    }
}
