/*
 * Names a resource group and its location.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;

public class AzureResourceGroup
{
    public string LocationName { get; set; }
    public string Name { get; set; }
}
