// Enums that no folder declares; their members are the ones their callers name.
namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D
{
    public enum VolumeFileSystem
    {
    }
}
