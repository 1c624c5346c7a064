/*
 * Carries a login, password and GUID along with an antivirus status string to report.
 */
using System;

namespace TalleRex.Desktop.Agent.Common.Model
{
	public class AntivirusStatusModel
    {
        public string Login { get; set; }
        public string Password { get; set; }
        public Guid Guid { get; set; }

        public string AntivirusStatus { get; set; }
    }
}
