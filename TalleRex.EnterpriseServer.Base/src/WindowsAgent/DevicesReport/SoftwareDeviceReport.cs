/*
 * Pairs a device name and a users string with one software app entry.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class SoftwareDeviceReport
    {
        public string DeviceName { get; set; }
        public string Users { get; set; }
        public DeviceReportSoftwareApp App { get; set; }

		/// <summary>
		/// App is created here, so it starts out non-null.
		/// </summary>
		public SoftwareDeviceReport()
		{
			App = new DeviceReportSoftwareApp();
		}
	}
}
