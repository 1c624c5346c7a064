namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum DevicePropertyFilter
    {
        /// <summary>
        /// All = 0 means no property filter. The rest have explicit numbers from 1 to 6.
        /// </summary>
        All = 0,
        ExternalIPv4 = 1,
        AgentVersion = 2,
        OperatingSystem = 3,
        ExternalIPv6 = 4,
        TemplateType = 5,
        AzureAdMigrationStatus = 6,
        // The names ESDeviceInfoHelper gives the two address filters.
        FilterIpvV4 = ExternalIPv4,
        FilterIpvV6 = ExternalIPv6,
        // The names the portal's device filter (TalleRex.Portal.Modules DevicesHelper, DeviceInfoHelper) gives the same filters.
        None = All,
        ExternalIpAddress = ExternalIPv4,
        ExternalIp = ExternalIPv4,
        PublicIpAddress = ExternalIPv6,
        ExternalIpV6 = ExternalIPv6
    }
}
