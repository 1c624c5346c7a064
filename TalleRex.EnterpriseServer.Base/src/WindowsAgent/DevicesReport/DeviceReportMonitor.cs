/*
 * Holds the details of one display and its video adapter as strings, each labelled through
 * DisplayName. A device report keeps a single monitor, not a list.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportMonitor
    {

        [DisplayName("Monitor caption")]
        public string Caption { get; set; }

        [DisplayName("Monitor description")]
        public string Description { get; set; }

        [DisplayName("Monitor deviceId")]
        public string DeviceId { get; set; }

        [DisplayName("Monitor manufacturer")]
        public string MonitorManufacturer { get; set; }

        [DisplayName("Monitor name")]
        public string Name { get; set; }

        /// <summary>
        /// Height and width are text, so any arithmetic on them must parse them first.
        /// </summary>
        [DisplayName("Monitor screen height")]
        public string ScreenHeight { get; set; }

        [DisplayName("Monitor screen width")]
        public string ScreenWidth { get; set; }

        [DisplayName("Monitor video adapter name")]
        public string VideoAdapterName { get; set; }
    }
}
