namespace TalleRex.EnterpriseServer.Base.ApplicationPool
{
    /// <summary>
    /// A user of a package's web application pools (the enterprise server fills it).
    /// </summary>
    public class ApplicationPoolUserInfo
    {
    }
}
