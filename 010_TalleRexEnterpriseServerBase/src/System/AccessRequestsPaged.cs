namespace TalleRex.EnterpriseServer.Base.System
{
    /// <summary>
    /// One page of access requests (documentation and privileged access) (the enterprise server fills it; no line of the tree reads a member).
    /// </summary>
    public class AccessRequestsPaged
    {
    }
}
