using TalleRex.WebPortal;

namespace TalleRex.Portal
{
    /// <summary>A control of the web portal's own pages (skin parts, charts): the base's helpers only.</summary>
    public class WebPortalControlBase : PortalControlBase
    {
    }
}
