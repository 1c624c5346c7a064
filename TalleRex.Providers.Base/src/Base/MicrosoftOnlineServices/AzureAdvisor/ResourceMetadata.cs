/*
 * Holds only a resource identifier string, with no other data or behavior.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAdvisor;

public class ResourceMetadata
{
	public string ResourceId { get; set; }
}
