namespace TalleRex.EnterpriseServer.Base.Servers
{
    /// <summary>
    /// The data of the domains widget of a package (the enterprise server fills it; no line of the tree reads a member).
    /// </summary>
    public class DomainsWidgetInfo
    {
    }
}
