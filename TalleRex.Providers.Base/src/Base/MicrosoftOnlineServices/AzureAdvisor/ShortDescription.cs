/*
 * Pairs two strings, Problem and Solution, with no other behavior.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAdvisor;

public class ShortDescription
{
	public string Problem { get; set; }

	public string Solution { get; set; }
}
