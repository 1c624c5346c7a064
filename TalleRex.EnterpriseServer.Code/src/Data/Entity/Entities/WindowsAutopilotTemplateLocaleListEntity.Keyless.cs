using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    // The locale list is only read (WindowsAgentController.GetWindowsAutopilotTemplateLocaleList); no key is known.
    [Keyless]
    public partial class WindowsAutopilotTemplateLocaleListEntity
    {
    }
}
