namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// CreateUser in the create-user form's form (no "enabled" flag; a ScreenConnect flag after the two-factor
    /// provider): the served esOrganizations/CreateUser with the new account enabled. TalleRex.EnterpriseServer takes no ScreenConnect flag,
    /// so it is not sent.
    /// </summary>
    public partial class esOrganizations
    {
        public int CreateUser(int itemId, string displayName, string name, string domain, string password, string alternateEmail, string subscriberNumber,
            bool sendNotification, string to, bool isO365Account, string twoFactorProvider, bool screenConnectAllowed, int? deviceProfileOverride)
        {
            return CreateUser(itemId, displayName, name, domain, password, alternateEmail, subscriberNumber, true, sendNotification, to, isO365Account, twoFactorProvider, deviceProfileOverride);
        }
    }
}
