namespace TalleRex.EnterpriseServer.Base.System
{
    /// <summary>
    /// One page of the actions users took under privileged access (the enterprise server fills it; no line of the tree reads a member).
    /// </summary>
    public class PAMUserActionsHistoryPaged
    {
    }
}
