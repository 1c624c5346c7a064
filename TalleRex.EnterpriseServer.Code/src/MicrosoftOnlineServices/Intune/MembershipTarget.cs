using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune;

/// <summary>
/// Identifies where the Entra app should be placed: a per-account target,
/// a per-profile target or a per-device-setting target.
/// </summary>
internal sealed class MembershipTarget
{
	/// <summary>0 unless this is a per-account target.</summary>
	public int AccountId { get; }

	/// <summary>0 unless this is a per-profile target.</summary>
	public int ProfileId { get; }

	/// <summary>0 unless this is a per-device-setting target.</summary>
	public int SettingId { get; }

	/// <summary>
	/// Object id in the directory for the account, profile or setting; this is what gets added to
	/// or removed from the group.
	/// </summary>
	public string AzureObjectId { get; }

	public IntuneAppsOrgsEntity OrgApp { get; }

	/// <summary>
	/// Private so that only the factory methods can build a target, which keeps at most one of the
	/// three ids nonzero.
	/// </summary>
	private MembershipTarget(int accountId, int profileId, int settingId, string azureObjectId, IntuneAppsOrgsEntity orgApp)
	{
		AccountId = accountId;
		ProfileId = profileId;
		SettingId = settingId;
		AzureObjectId = azureObjectId;
		OrgApp = orgApp;
	}

	/// <summary>
	/// ProfileId and SettingId are 0, so callers can branch on which id is nonzero.
	/// </summary>
	public static MembershipTarget ForAccount(int accountId, string azureObjectId, IntuneAppsOrgsEntity orgApp)
		=> new MembershipTarget(accountId, 0, 0, azureObjectId, orgApp);

	public static MembershipTarget ForProfile(int profileId, string azureObjectId, IntuneAppsOrgsEntity orgApp)
		=> new MembershipTarget(0, profileId, 0, azureObjectId, orgApp);

	/// <summary>Per-device-setting target.</summary>
	public static MembershipTarget ForDeviceSetting(int settingId, string azureObjectId, IntuneAppsOrgsEntity orgApp)
		=> new MembershipTarget(0, 0, settingId, azureObjectId, orgApp);
}
