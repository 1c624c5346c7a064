namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D
{
    public enum VolumeFileSystem
    {
    }
}
