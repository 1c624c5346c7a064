namespace TalleRex.EnterpriseServer.Code.UltiPro;

/// <summary>
/// One row of the UKG (UltiPro) sync report: the organization, whom it concerns, and either what
/// was changed or the error. Written from UltiProController and UltiProSyncTask.
/// </summary>
public class UltiProSyncResultItem
{
	public UltiProSyncResultItem(int itemId, string userIdentity, string successMessage, string errorMessage, UltiProUserData userData)
	{
		ItemId = itemId;
		UserIdentity = userIdentity;
		SuccessMessage = successMessage;
		ErrorMessage = errorMessage;
		UserData = userData;
	}

	public int ItemId { get; }
	public string UserIdentity { get; }
	public string SuccessMessage { get; }
	public string ErrorMessage { get; }
	public UltiProUserData UserData { get; }
}
