using System;

// Result types that the provider interfaces name.
namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces
{
    [Serializable]
    public class StorageSpaceItem
    {
    }
}
