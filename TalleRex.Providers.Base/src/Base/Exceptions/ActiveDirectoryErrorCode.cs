/*
 * Numbers the failure kinds for Active Directory operations; Unknown is zero, so a
 * default-initialised value reads as Unknown.
 */
namespace TalleRex.Providers.Base.Exceptions
{
    /// <summary>
    /// ActiveDirectoryErrorCode
    /// </summary>
    public enum ActiveDirectoryErrorCode : int
    {
        Unknown = 0,
        ServerNotOperational = 1,
        ConnectionFailed = 2,
        InvalidCredentials = 3,
        CertificateNotTrusted = 4,
        DomainControllerNotFound = 5,
        AccessDenied = 6,
        Timeout = 7,
        ObjectNotFound = 8
    }
}
