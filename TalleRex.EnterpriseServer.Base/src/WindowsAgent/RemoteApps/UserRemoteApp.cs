/*
 * One remote app for a user: display name, RDP file text, Base64 icon, and hashes of both.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteApps
{
    public class UserRemoteApp
    {
        public string DisplayName { get; set; }
        public string RdpFileContent { get; set; }
        public string IconContentsBase64 { get; set; }
        public string RdpHash { get; set; }
        public string IconHash { get; set; }
    }
}
