namespace TalleRex.Providers.Base.OS
{
    /// <summary>
    /// One page (RecordsCount is the overall count) of the drive maps of an organization's cloud folders, as SystemFilesPaged pages the folders.
    /// </summary>
    public class MappedDrivesPaged
    {
        public TalleRex.Providers.HostedSolution.MappedDrive[] PageItems { get; set; }
        public int RecordsCount { get; set; }
    }
}
