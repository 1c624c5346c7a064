/*
 * Pairs a drive URL with whether the user can access it.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline
{
	public class ListUserMappedDrive
	{
		public string Url { get; set; }
		public bool HasAccess { get; set; }
	}
}
