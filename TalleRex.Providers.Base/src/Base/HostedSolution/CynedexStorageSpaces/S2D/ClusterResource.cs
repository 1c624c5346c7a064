/*
 * Carries a cluster resource's name, owning group name and resource type, each a string marked
 * PsObjectProperty.
 */
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D
{
    public class ClusterResource
    {
        [PsObjectProperty]
        public string Name { get; set; }

        [PsObjectProperty]
        public string OwnerGroup { get; set; }

        [PsObjectProperty]
        public string ResourceType { get; set; }
    }
}
