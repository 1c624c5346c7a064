namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// The server's answer to a device rename (esWindowsAgent/DeviceRenamed): the device's new IoT
    /// connection string and the reported twin properties (JSON) to carry over.
    /// </summary>
    public class DeviceRenamedResult
    {
        public string ConnectionString { get; set; }
        public string ReportedProperties { get; set; }
    }
}
