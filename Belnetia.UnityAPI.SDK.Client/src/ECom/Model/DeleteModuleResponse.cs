/*
 * Response type shared by both module deletions; it adds nothing to UnityAPIResponse.
 */
namespace Belnetia.UnityAPI.SDK.Client.ECom.Model
{
	public class DeleteModuleResponse : UnityAPIResponse
	{
		public DeleteModuleResponse() : base() {}
	}
}
