/*
 * One missing update as report text. The change time is a string here, unlike the DateTime in
 * DeviceInfo_Update, so callers format it.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.MissingUpdatesReport
{
    public class MissingUpdateInfo
    {
        [global::System.ComponentModel.DisplayName("Missing Update Title")]
        public string Title { get; set; }

        [global::System.ComponentModel.DisplayName("Missing Update Description")]
        public string Description { get; set; }

        [global::System.ComponentModel.DisplayName("Missing Update Last Deployment Change Time")]
        public string LastDeploymentChangeTime { get; set; }
    }
}
