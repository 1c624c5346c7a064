namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Names of the resource groups (the ResourceGroups table's GroupName) that a hosting space's context lists in
    /// its Groups, for the callers that test whether a space holds a service.
    /// </summary>
    public static class ResourceGroups
    {
        public const string Dns = "DNS";
        public const string Exchange = "Exchange";
        public const string Lync = "Lync";
        public const string EnterpriseStorage = "EnterpriseStorage";
        public const string EmailSecurity = "EmailSecurity";
        public const string MicrosoftOnlineServices = "MicrosoftOnlineServices";
    }
}
