namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// One page of a device's local groups; Count counts the filtered rows of every page.
    /// </summary>
    public class DeviceLocalGroupsPaged
    {
        public int Count { get; set; }

        public DeviceLocalGroup[] Items { get; set; }
    }
}
