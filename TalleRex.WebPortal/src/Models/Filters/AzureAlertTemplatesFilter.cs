/*
 * Adds name, resource type, alert type and template-id criteria to the inherited paging and
 * sorting fields.
 */
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;

namespace TalleRex.WebPortal.Models.Filters
{
    public class AzureAlertTemplatesFilter : SortedPageDataTableFilter
    {
        public string Name { get; set; }

        public string ResourceType { get; set; }

        public AlertType AlertType { get; set; }

        public string[] AlertTemplateIds { get; set; }
    }
}
