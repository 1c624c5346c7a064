using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.MissingUpdatesReport
{
    /// <summary>
    /// One report row per device and update type; the DisplayName attributes give the column
    /// headers.
    /// </summary>
    public class MissingUpdateDevice
    {
        public MissingUpdateDevice()
        {
            // Starts with an empty list so rows can be appended without a null check.
            this.MissingUpdateInfos = new List<MissingUpdateInfo>();
        }

        [System.ComponentModel.DisplayName("Organization Name")]
        public string OrganizationName { get; set; }

        [System.ComponentModel.DisplayName("Update Type")]
        public string UpdateType { get; set; }

        [System.ComponentModel.DisplayName("Device Name")]
        public string DeviceName { get; set; }

        [System.ComponentModel.DisplayName("UpTime")]
        public string UpTime { get; set; }

        /// <summary>
        /// Count is set separately and is not derived from MissingUpdateInfos.
        /// </summary>
        [System.ComponentModel.DisplayName("Count")]
        public int Count { get; set; }

        [System.ComponentModel.DisplayName("Info")]
        public List<MissingUpdateInfo> MissingUpdateInfos { get; set; }
    }
}
