// Stands in for System.Web.UI.HtmlControls.HtmlIframe (.NET Framework 4.5's System.Web), which Mono's System.Web lacks:
// a module whose field has that type cannot be loaded under Mono (TypeLoadException at the portal's start). Compiled into
// the portal's own assembly (TalleRex.Portal.Modules TalleRex.Portal.Modules.csproj links this file), so the modules' fields bind to it;
// their markup names it through a Register of this namespace in that assembly. Only what the modules use: the frame's src.
namespace System.Web.UI.HtmlControls
{
    public class HtmlIframe : HtmlContainerControl
    {
        public HtmlIframe() : base("iframe")
        {
        }

        public string Src
        {
            get { return Attributes["src"] ?? string.Empty; }
            set { Attributes["src"] = value; }
        }
    }
}
