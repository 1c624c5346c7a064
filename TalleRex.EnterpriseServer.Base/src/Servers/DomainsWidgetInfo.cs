namespace TalleRex.EnterpriseServer.Base.Servers
{
    /// <summary>
    /// The data of the domains widget of a package (the enterprise server fills it).
    /// </summary>
    public class DomainsWidgetInfo
    {
    }
}
