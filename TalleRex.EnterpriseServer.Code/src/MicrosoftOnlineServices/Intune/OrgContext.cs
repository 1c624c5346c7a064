using TalleRex.Core.Server.Client;
using TalleRex.Providers.Base.HostedSolution;
using System;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune
{
	/// <summary>
	/// Per-organization state handed to every app executor during one sync; the Userless, Huntress
	/// and assignment fields are null or false when the organization has no agent deploy settings.
	/// </summary>
	public class OrgContext
	{
		public string OrgName { get; set; }

	/// <summary>
	/// The default domain chosen for the Autopilot domain.
	/// </summary>
	public string UserlessDomain { get; set; }

	/// <summary>
	/// The current Userless Key.
	/// </summary>
	public string UserlessKey { get; set; }

	/// <summary>
	/// When the UserlessKey was created.
	/// </summary>
	public DateTime? UserlessCreatedUtc { get; set; }

	public string HuntressAccountKey { get; set; }
		public string HuntressOrganizationKey { get; set; }
		public DateTime? HuntressKeysUpdatedUtc { get; set; }

		public OrganizationO365Settings O365Settings { get; set; }

		public MicrosoftOnlineServicesProxy Mos { get; set; }

		/// <summary>
		/// Copied straight from CreateOrgContext's skipNotChangedApps argument.
		/// </summary>
		public bool SkipNotChangedApps { get; set; }

		/// <summary>
		/// Tenant-wide group assignment for every managed device.
		/// </summary>
		public bool AssignRequiredAllDevices { get; set; }

		/// <summary>
		/// Tenant-wide group assignment for every user.
		/// </summary>
		public bool AssignRequiredAllUsers { get; set; }

		/// <summary>
		/// Whether the app is also linked to the ESP.
		/// </summary>
		public bool LinkToEsp { get; set; }

		/// <summary>
		/// CreateOrgContext does not set this, so it stays null unless a caller fills it in.
		/// </summary>
		public string BlobConnectionString { get; set; }

	/// <summary>
	/// The application service provider.
	/// </summary>
	public IServiceProvider ServiceProvider { get; set; }
	}
}
