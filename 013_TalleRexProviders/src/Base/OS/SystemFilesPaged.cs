namespace TalleRex.Providers.Base.OS
{
    /// <summary>
    /// One page of folders (enterprise or personal cloud folders).
    /// </summary>
    public class SystemFilesPaged
    {
        public SystemFile[] PageItems { get; set; }
    }
}
