namespace TalleRex.EnterpriseServer.Base.System
{
    /// <summary>
    /// One page of privileged access management (PAM) requests (the enterprise server fills it; no line of the tree reads a member).
    /// </summary>
    public class PAMRequestsPaged
    {
    }
}
