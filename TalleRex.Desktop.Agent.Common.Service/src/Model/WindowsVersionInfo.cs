namespace TalleRex.Desktop.Agent.Common.Service.Model
{
    /// <summary>
    /// The operating system as WMI Win32_OperatingSystem describes it.
    /// </summary>
    public class WindowsVersionInfo
    {
        public string Caption { get; set; }
        public string Version { get; set; }
        public WindowsVersionInfoProductTypeEnum ProductType { get; set; }
    }
}
