namespace TalleRex.Providers.Base.OS
{
    /// <summary>
    /// One page (RecordsCount is the overall count) of folders (enterprise or personal cloud folders).
    /// </summary>
    public class SystemFilesPaged
    {
        public SystemFile[] PageItems { get; set; }
        public int RecordsCount { get; set; }
    }
}
