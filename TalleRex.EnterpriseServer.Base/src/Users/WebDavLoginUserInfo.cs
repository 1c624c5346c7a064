namespace TalleRex.EnterpriseServer.Base.Users
{
    /// <summary>
    /// The WebDAV portal's signed-in user, handed to IUserController.GenerateChatBeaconIntegrationScriptWebDavPortal.
    /// </summary>
    public class WebDavLoginUserInfo
    {
    }
}
