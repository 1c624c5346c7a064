namespace TalleRex.EnterpriseServer.Base.Users
{
    /// <summary>
    /// The WebDAV portal's signed-in user, handed to IUserController.GenerateChatBeaconIntegrationScriptWebDavPortal;
    /// no line of the tree reads a member of it.
    /// </summary>
    public class WebDavLoginUserInfo
    {
    }
}
