/*
 * Describes a virtual network by location, name, address range and subnets.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;

public class AzureVirtualNetwork
{
    /// <summary>
    /// Subnets starts as an empty array rather than null.
    /// </summary>
    public AzureVirtualNetwork()
    {
        Subnets = new AzureSubnet[] { };
    }

    public string LocationName { get; set; }
    public string Name { get; set; }
    public string AddressRange { get; set; }
    public AzureSubnet[] Subnets { get; set; }
}
