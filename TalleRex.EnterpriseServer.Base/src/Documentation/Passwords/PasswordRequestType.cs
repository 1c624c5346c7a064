namespace TalleRex.EnterpriseServer.Base.Documentation.Passwords
{
    /// <summary>
    /// Explicit values keep logged request types stable.
    /// </summary>
    public enum PasswordRequestType
    {
        View = 0,
        Copy = 1,
        Other = 2,
        // Kinds TalleRex.EnterpriseServer.Code also uses: a plain value request (the password
        // controller's default INFO, its interface's Encrypted), ScreenConnectHelper's and
        // CopyDataBetweenCustomersTask's own.
        INFO = 3,
        Encrypted = 4,
        EnableMsa = 5,
        ScreenConnect = 6
    }
}
