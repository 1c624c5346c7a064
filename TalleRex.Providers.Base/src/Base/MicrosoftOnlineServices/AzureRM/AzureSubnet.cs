/*
 * Describes a subnet by name, address range and network security group id.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;

public class AzureSubnet
{
    public string Name { get; set; }
    public string AddressRange { get; set; }
    public string NetworkSecurityGroupId { get; set; }
}
