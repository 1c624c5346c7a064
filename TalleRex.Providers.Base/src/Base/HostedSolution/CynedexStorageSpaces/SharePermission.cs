/*
 * Holds a share entry name with four independent bool flags: Full, Change, Read and
 * FullButNtfsRead.
 */
namespace TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces
{
    public class SharePermission
    {
        public string Name { get; set; }
        public bool Full { get; set; }
        public bool Change { get; set; }
        public bool Read { get; set; }
        public bool FullButNtfsRead { get; set; }
    }
}
