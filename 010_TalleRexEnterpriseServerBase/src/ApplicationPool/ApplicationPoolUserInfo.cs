namespace TalleRex.EnterpriseServer.Base.ApplicationPool
{
    /// <summary>
    /// A user of a package's web application pools (the enterprise server fills it; no line of the tree reads a member).
    /// </summary>
    public class ApplicationPoolUserInfo
    {
    }
}
