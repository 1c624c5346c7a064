/*
 * Names an Azure resource group and the location it sits in.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureRM
{
    public class AzureResourceGroup
    {
        public string LocationName { get; set; }
        public string Name { get; set; }
    }
}
