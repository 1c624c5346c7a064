/*
 * Names a subnet and gives its address range as a string.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureRM
{
    public class AzureSubnet
    {
        public string Name { get; set; }
        public string AddressRange { get; set; }
    }
}
