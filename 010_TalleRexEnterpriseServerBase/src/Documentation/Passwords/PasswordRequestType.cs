namespace TalleRex.EnterpriseServer.Base.Documentation.Passwords
{
    /// <summary>
    /// Explicit values keep logged request types stable.
    /// </summary>
    public enum PasswordRequestType
    {
        View = 0,
        Copy = 1,
        Other = 2
    }
}
