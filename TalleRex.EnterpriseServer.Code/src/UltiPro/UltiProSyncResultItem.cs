namespace TalleRex.EnterpriseServer.Code.UltiPro;

/// <summary>
/// One row of the UKG (UltiPro) sync report: the organization, whom it concerns, and either what
/// was changed or the error (UltiProController and UltiProSyncTask).
/// </summary>
public class UltiProSyncResultItem
{
	public UltiProSyncResultItem(int itemId, string userIdentity, string successMessage, string errorMessage, UltiProUserData userData)
	{
		OrganizationItemId = itemId;
		UserPrincipalName = userIdentity;
		SuccessMessage = successMessage;
		ErrorMessage = errorMessage;
		UserData = userData;
	}

	// The names UltiProSyncTask reads them by (the row's user is named by UPN or e-mail address, or is empty).
	public int OrganizationItemId { get; }
	public string UserPrincipalName { get; }
	public string SuccessMessage { get; }
	public string ErrorMessage { get; }
	public UltiProUserData UserData { get; }
}
