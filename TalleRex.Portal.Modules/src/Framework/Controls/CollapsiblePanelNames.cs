// Two designer files name the portal's collapsible section under other names (an Exchange user control's namespace,
// and the global namespace): each is the one TalleRex.Portal.CollapsiblePanel.
namespace TalleRex.Portal.ExchangeServer.UserControls
{
    public class CollapsiblePanel : TalleRex.Portal.CollapsiblePanel
    {
    }
}

public class CollapsiblePanel : TalleRex.Portal.CollapsiblePanel
{
}
