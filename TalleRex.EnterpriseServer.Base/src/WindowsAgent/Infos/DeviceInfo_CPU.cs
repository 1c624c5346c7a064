/*
 * Processor details. Inheriting DeviceInfo_Data adds Log, TimeTaken_Seconds and JSON ToString, and
 * MaxClockSpeed is kept as text, not a number.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_CPU : DeviceInfo_Data
    {
        public string Caption { get; set; }
        public string Name { get; set; }
        public int NumberOfCores { get; set; }
        public string ProcessorId { get; set; }
        public int Revision { get; set; }
        public string Status { get; set; }
        public string Family { get; set; }
        public string MaxClockSpeed { get; set; }
    }
}
