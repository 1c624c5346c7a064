/*
 * Describes an OMS workspace by id, name, resource group, location, SKU, retention in days,
 * customer id and a list of Windows event log names.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureRM
{
    public class AzureOMSWorkspace
    {
        public AzureOMSWorkspace()
        {
            // An empty array, not null, so a new workspace can be enumerated without a null check.
            WindowsEventLogs = new string[0];
        }

        public string Id {get; set; }
        public string LocationName { get; set; }
        public string LocationDisplayname { get; set; }
        public string Name { get; set; }
        public int RetentionInDays { get; set; }
        public string SkuName { get; set; }
        public string GroupName { get; set; }
        public string[] WindowsEventLogs { get; set; }
        public string CustomerId { get; set; }
    }
}
