namespace TalleRex.EnterpriseServer.Base.System
{
    /// <summary>
    /// None = 0 means no error.
    /// </summary>
    public enum ErrorType
    {
        None = 0,
        AccessTokenExpired,
        AccessDenied,
        // The names TalleRex.EnterpriseServer.Code's SystemController gives them.
        Expired = AccessTokenExpired,
        Permission = AccessDenied
    }
}
