/*
 * Describes an Azure virtual network by name, location and address range, with its subnets.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureRM
{
    public class AzureVirtualNetwork
    {
        public AzureVirtualNetwork()
        {
            // Subnets starts empty rather than null.
            Subnets = new AzureSubnet[0];
        }
        public string LocationName { get; set; }
        public string Name { get; set; }
        public string AddressRange { get; set; }
        public AzureSubnet[] Subnets { get; set; }
    }
}
