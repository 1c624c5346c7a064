/*
 * Carries a storage pool's friendly name, marked PsObjectProperty.
 */
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D
{
    public class StoragePool
    {
        [PsObjectProperty]
        public string FriendlyName { get; set; }
    }
}
