/*
 * Holds one monitor's details for a device report as DisplayName-labeled strings, covering its
 * identity, its manufacturer, its screen size and the name of its video adapter.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportMonitor
    {
        [System.ComponentModel.DisplayName("Monitor caption")]
        public string Caption { get; set; }

        [System.ComponentModel.DisplayName("Monitor description")]
        public string Description { get; set; }

        [System.ComponentModel.DisplayName("Monitor deviceId")]
        public string DeviceId { get; set; }

        [System.ComponentModel.DisplayName("Monitor manufacturer")]
        public string MonitorManufacturer { get; set; }

        [System.ComponentModel.DisplayName("Monitor name")]
        public string Name { get; set; }

        /// <summary>
        /// Height and width are separate text values; nothing here parses them or pairs them.
        /// </summary>
        [System.ComponentModel.DisplayName("Monitor screen height")]
        public string ScreenHeight { get; set; }

        [System.ComponentModel.DisplayName("Monitor screen width")]
        public string ScreenWidth { get; set; }

        [System.ComponentModel.DisplayName("Monitor video adapter name")]
        public string VideoAdapterName { get; set; }
    }
}
