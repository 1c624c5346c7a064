/*
 * Three string constants, each equal to its own field name, naming Office 365 workload groups.
 */
namespace TalleRex.Providers.MicrosoftOnlineServices
{
	public class O365ResourceGroups
	{
		public const string ExchangeOnline = "ExchangeOnline";
		public const string SkypeForBusinessOnline = "SkypeForBusinessOnline";
		public const string SharePointOnline = "SharePointOnline";
	}
}
