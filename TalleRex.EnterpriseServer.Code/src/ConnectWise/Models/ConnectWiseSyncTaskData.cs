/*
 * Defines the options a ConnectWise sync task reads and the report it fills. The input model is a
 * flat set of switches, mostly Disable flags each named after one sync category, plus a package, a
 * user, a notification address and an incident look-back window. The report pairs the customer,
 * organization and package with one ticket report per category and a contacts report, and the
 * three missing DKIM, SPF and DMARC record flags share one slot.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models;

public class ConnectWiseSyncTaskInputDataModel
{
	public int PackageId { get; set; }

	public bool DisableSyncIncidents { get; set; }

	public bool DisableSyncSecurityRecommendations { get; set; }

	public bool DisableSyncContacts { get; set; }

	public string EmailAddressToNotify { get; set; }

	public bool DisableSyncRiskyUsers { get; set; }

	public bool DisableSyncRiskySignIns { get; set; }

	public bool DisableSyncRiskDetections { get; set; }

	public bool DisableSyncExpiringAppleCertificates { get; set; }

	public bool DisableSyncExpiringAppleVppTokens { get; set; }

	public bool DisableSyncSecurityComplianceBaselinePolicy { get; set; }

	public bool SyncContactsMarkNotMatchedAsInactive { get; set; }

	public int SelectedUserId { get; set; }

	public bool TestMode { get; set; }

	public bool DisableAllNotifications { get; set; }

	public bool DisableSyncEmailSecurityAlerts { get; set; }

	public bool DisableSyncDomainsDkimSignature { get; set; }

	public bool AddNewSitesFromCw { get; set; }

	public bool AddNewSitesFromCwWithActiveContactOnly { get; set; }

	public BackgroundTask TopTask { get; set; }

	public bool DisableSyncDomainsDkimRecordsDoesNotExist { get; set; }

	public bool DisableSyncDomainsSpfRecordsDoesNotExist { get; set; }

	public bool DisableSyncDomainsDmarcRecordsDoesNotExist { get; set; }

	public bool DisableSyncDomainsWithNonCompliantDmarcRecord { get; set; }

	public bool DisableSyncGlobalAdminsWithoutMfa { get; set; }

	public bool DisableEmptyNotifications { get; set; }

	/// <summary>
	/// A day count with no range check here; it defaults to 0.
	/// </summary>
	public int GetIncidentsWithinLastXDays { get; set; }

	public bool NotEscalateAfterHours { get; set; }
}

public class ConnectWiseSyncTaskReportData
{
	/// <summary>
	/// The class has no constructor, so every property starts null and code reading the report must
	/// check each slot before use.
	/// </summary>
	public UserInfo Customer { get; set; }

	public Organization Organization { get; set; }

	public PackageInfo Package { get; set; }

	public ConnectWiseSyncTicketsInfoReportData IncidentsReportData { get; set; }

	public ConnectWiseSyncTicketsInfoReportData SecurityRecommendationsReportData { get; set; }

	public ConnectWiseSyncTicketsInfoReportData RiskyUsersReportData { get; set; }

	public ConnectWiseSyncTicketsInfoReportData RiskySignInsReportData { get; set; }

	public ConnectWiseSyncTicketsInfoReportData RiskDetectionsReportData { get; set; }

	public ConnectWiseSyncTicketsInfoReportData ExpiringAppleCertificatesReportData { get; set; }

	public ConnectWiseSyncTicketsInfoReportData ExpiringAppleVppTokensReportData { get; set; }

	public ConnectWiseSyncTicketsInfoReportData SecurityComplianceBaselinePolicyReportData { get; set; }

	public ConnectWiseSyncTicketsInfoReportData EmailSecurityAlertsReportData { get; set; }

	public ConnectWiseSyncTicketsInfoReportData DomainsDkimSignatureReportData { get; set; }

	/// <summary>
	/// A single slot shared by the DKIM, SPF and DMARC missing-record checks, which each have their
	/// own flag in the input model.
	/// </summary>
	public ConnectWiseSyncTicketsInfoReportData DomainsRecordsDoesNotExistReportData { get; set; }

	public ConnectWiseSyncTicketsInfoReportData DomainsWithNonCompliantDmarcRecordReportData { get; set; }

	public ConnectWiseSyncTicketsInfoReportData GlobalAdminsWithoutMfaReportData { get; set; }

	public ConnectWiseSyncContactsReportData ContactsReportData { get; set; }
}

public class ConnectWiseSyncTicketsInfoReportData
{
	public List<ConnectWiseSyncTicketsInfoReportDataItem> Items { get; set; }

	/// <summary>
	/// Creates the item list up front so callers can add items without a null check; the setter
	/// still allows null.
	/// </summary>
	public ConnectWiseSyncTicketsInfoReportData()
	{
		Items = new List<ConnectWiseSyncTicketsInfoReportDataItem>();
	}
}

public class ConnectWiseSyncTicketsInfoReportDataItem
{
	public ConnectWiseSyncTicketsInfoReportDataItemType Type { get; set; }

	public ConnectWiseSyncTicketsInfoReportDataItemAction Action { get; set; }

	/// <summary>
	/// Kept as an int here, whereas the export row holds the ticket id as text.
	/// </summary>
	public int TicketId { get; set; }

	public string Summary { get; set; }

	public string InitialDescription { get; set; }

	public string CompanyIdentifier { get; set; }

	public string BoardName { get; set; }

	public string TypeName { get; set; }

	public string SubTypeName { get; set; }

	public string PriorityName { get; set; }

	/// <summary>
	/// Nullable so that a missing budget stays distinct from zero hours.
	/// </summary>
	public double? BudgetHours { get; set; }

	public string ContactEmailAddress { get; set; }
}
