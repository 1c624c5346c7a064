/*
 * One device's row in a missing-updates report. The DisplayName attributes supply column captions,
 * and the info list starts empty.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.MissingUpdatesReport
{
    public class MissingUpdateDevice
    {
        public MissingUpdateDevice()
        {
            this.MissingUpdateInfos = new List<MissingUpdateInfo>();
        }

        [global::System.ComponentModel.DisplayName("Organization Name")]
        public string OrganizationName { get; set; }

        [global::System.ComponentModel.DisplayName("Update Type")]
        public string UpdateType { get; set; }

        [global::System.ComponentModel.DisplayName("Device Name")]
        public string DeviceName { get; set; }

        /// <summary>
        /// UpTime is preformatted text, not a TimeSpan.
        /// </summary>
        [global::System.ComponentModel.DisplayName("UpTime")]
        public string UpTime { get; set; }

        /// <summary>
        /// Set independently of MissingUpdateInfos, so nothing here keeps it equal to the list's
        /// length.
        /// </summary>
        [global::System.ComponentModel.DisplayName("Count")]
        public int Count { get; set; }

        [global::System.ComponentModel.DisplayName("Info")]
        public List<MissingUpdateInfo> MissingUpdateInfos { get; set; }
    }
}
