namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// One page of an organization's devices; Count counts the filtered devices of every page.
    /// </summary>
    public class DevicesPaged
    {
        public int Count { get; set; }

        public DeviceInfo[] Items { get; set; }
    }
}
