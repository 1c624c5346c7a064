using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using NodaTime;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;

namespace TalleRex.EnterpriseServer.Code.Reports
{
	/// <summary>
	/// One stored report as it was downloaded from blob storage, together with the time read from
	/// its name.
	/// </summary>
	public sealed class ReportBlobFile
	{
		public ReportBlobFile(string blobName, byte[] content, DateTime generatedUtc)
		{
			BlobName = blobName;
			Content = content;
			GeneratedUtc = generatedUtc;
		}

		// Full blob path in the container, e.g. <reportType>/<reportName>-<timestamp>.xlsx
		public string BlobName { get; }

		// Excel file content
		public byte[] Content { get; }

		// Timestamp parsed from the blob name
		public DateTime GeneratedUtc { get; }

		// File name only: last path segment of BlobName
		public string FileName => BlobName.Substring(BlobName.LastIndexOf('/') + 1);
	}

	/// <summary>
	/// Writes reports to, and reads them from, the "reports" container in the storage account set
	/// in the user's AI Reporting policy. Failures are logged and surface as null results rather
	/// than exceptions.
	/// </summary>
	public class ReportBlobService : IReportBlobService
	{
		private readonly Defer<IUserController> _userController;
		private readonly Defer<IOrganizationController> _organizationController;
		private readonly Defer<IPackageController> _packageController;
		private readonly ITaskManager _taskManager;
		private readonly IClock _clock;
		private const string CONTAINER_NAME = "reports";

		public ReportBlobService(
			Defer<IUserController> userController,
			Defer<IOrganizationController> organizationController,
			Defer<IPackageController> packageController,
			ITaskManager taskManager,
			IClock clock)
		{
			_userController = userController;
			_organizationController = organizationController;
			_packageController = packageController;
			_taskManager = taskManager;
			_clock = clock;
		}

		// Uploads a report to customer's own storage account
		// Target blob: <reportType>/<reportName>-<timestamp>.xlsx within the "reports" container
		public async Task<string> UploadReportAsync(int userId, Stream reportStream, string reportType, string reportName)
		{
			string connectionString = GetEnabledBlobConnectionString(userId);
			if (connectionString == null)
			{
				return null; // Not enabled, no connection string, or policy unreadable - nothing uploaded
			}

			string blobPath = BuildFlatBlobPath(reportType, reportName);

			return await UploadInternalAsync(connectionString, reportStream, blobPath);
		}

		// Uploads a report to customer's own storage account scoped to an organization
		// Target blob: <reportType>/<userSegment>/<orgSegment>/<reportName>-<timestamp>.xlsx within the "reports" container
		public async Task<string> UploadReportAsync(int userId, Stream reportStream, string reportType, int organizationId, string organizationName, string reportName)
		{
			// Checked before the policy is read, so a bad id is logged with all its context and
			// nothing is uploaded.
			if (organizationId <= 0)
			{
				_taskManager.WriteError(
					"Skipping organization-level report upload: organizationId must be positive. userId={0}, reportType={1}, organizationId={2}, organizationName='{3}', reportName={4}",
					userId.ToString(),
					reportType,
					organizationId.ToString(),
					organizationName ?? string.Empty,
					reportName);
				return null;
			}

			string connectionString = GetEnabledBlobConnectionString(userId);
			if (connectionString == null)
			{
				return null; // Not enabled, no connection string, or policy unreadable - nothing uploaded
			}

			// userSegment should be owner username, so we need to get the owner's userId for the organization which might be different from taskUserId
			int customerUserId = ResolveCustomerUserId(organizationId, userId);
			string userSegment = ResolveUserSegment(customerUserId);

			// orgSegment: sanitized organization name, fallback OrgId_{organizationId} when blank
			string orgSegment = ResolveOrgSegment(organizationId, organizationName);

			string blobPath = BuildOrgBlobPath(reportType, userSegment, orgSegment, reportName);

			return await UploadInternalAsync(connectionString, reportStream, blobPath);
		}

		// Resolves package owner for organization-scoped customer blob storage paths
		private int ResolveCustomerUserId(int organizationId, int taskUserId)
		{
			// Every failure here falls back to taskUserId so that an upload is never lost only
			// because the owner can't be looked up.
			try
			{
				Organization organization = _organizationController.Value.GetOrganization(organizationId);
				if (organization == null)
				{
					_taskManager.WriteError(
						"Organization {0} not found while resolving customer for blob path; falling back to taskUserId {1}",
						organizationId.ToString(),
						taskUserId.ToString());
					return taskUserId;
				}

				UserInfo packageOwner = _packageController.Value.GetPackageOwner(organization.PackageId);
				if (packageOwner == null || packageOwner.UserId <= 0)
				{
					// Customer can't be resolved
					_taskManager.WriteError(
						"Package owner not found for organization {0} (PackageId={1}); falling back to taskUserId {2}",
						organizationId.ToString(),
						organization.PackageId.ToString(),
						taskUserId.ToString());
					return taskUserId;
				}

				return packageOwner.UserId;
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex,
					"Failed to resolve customer user for organization {0}; falling back to taskUserId {1}",
					organizationId.ToString(),
					taskUserId.ToString());
				return taskUserId;
			}
		}

		// Reads AI Reporting user settings; returns the connection string only if the policy is enabled and a connection string is configured.
		private string GetEnabledBlobConnectionString(int userId)
		{
			try
			{
				UserSettings userSettings = _userController.Value.GetUserSettingsBehalfOfUser(userId, UserSettings.AI_REPORTING_POLICY);

				string enabled = userSettings[UserSettings.AI_REPORTING_ENABLED];
				// Convert.ToBoolean throws on any text other than "true" or "false" in any case,
				// and the catch below then treats the policy as disabled.
				if (string.IsNullOrEmpty(enabled) || !Convert.ToBoolean(enabled))
				{
					return null;
				}

				string connectionString = userSettings[UserSettings.AI_REPORTING_BLOB_CONNECTION_STRING];
				if (string.IsNullOrWhiteSpace(connectionString))
				{
					return null;
				}

				return connectionString;
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex, "Failed to read AI Reporting policy for userId {0}", userId.ToString());
				return null;
			}
		}

		// Upload path shared by both UploadReportAsync overloads.
		private async Task<string> UploadInternalAsync(string connectionString, Stream reportStream, string blobPath)
		{
			try
			{
				// The container is created on first use with no public access; the call does
				// nothing when it already exists.
				BlobContainerClient containerClient = new BlobContainerClient(connectionString, CONTAINER_NAME);
				await containerClient.CreateIfNotExistsAsync(publicAccessType: PublicAccessType.None);

				BlobClient blobClient = containerClient.GetBlobClient(blobPath);
				// overwrite: false makes a second upload to the same path fail instead of
				// replacing the blob. Two reports with the same name uploaded within the same
				// second collide, and the later one is logged and returns null.
				await blobClient.UploadAsync(reportStream, overwrite: false);

				string uploadedUri = blobClient.Uri.ToString();
				_taskManager.Write("Report uploaded to blob storage: " + uploadedUri);
				return uploadedUri;
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex, "Failed to upload report '{0}' to AI Reporting blob storage", blobPath);
				return null;
			}
		}

		// Flat layout: <reportType>/<reportName>-<timestamp>.xlsx
		private string BuildFlatBlobPath(string reportType, string reportName)
		{
			// Second precision in UTC, e.g. "Usage-2024-03-05-142501.xlsx". TryReadTimestamp
			// parses this same format back, so the two must change together.
			string timestamp = _clock.GetCurrentInstant().ToDateTimeUtc().ToString("yyyy-MM-dd-HHmmss");
			return $"{reportType}/{reportName}-{timestamp}.xlsx";
		}

		// Organization layout: <reportType>/<userSegment>/<orgSegment>/<reportName>-<timestamp>.xlsx
		private string BuildOrgBlobPath(string reportType, string userSegment, string orgSegment, string reportName)
		{
			string timestamp = _clock.GetCurrentInstant().ToDateTimeUtc().ToString("yyyy-MM-dd-HHmmss");
			return $"{reportType}/{userSegment}/{orgSegment}/{reportName}-{timestamp}.xlsx";
		}

		// Resolves username for blob path
		private string ResolveUserSegment(int userId)
		{
			try
			{
				UserInfoInternal user = _userController.Value.GetUserInternally(userId);
				if (user != null && !string.IsNullOrWhiteSpace(user.Username))
				{
					return BlobPathSegmentSanitizer.Sanitize(user.Username);
				}
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex,
					"Failed to resolve username for userId {0}; falling back to UserId_{0}",
					userId.ToString());
			}

			// Reached both when the user has no username and when the lookup throws.
			return $"UserId_{userId}";
		}

		// Organization name sanitized to be blob path segment safe, fallback OrgId_{organizationId} if blank
		private static string ResolveOrgSegment(int organizationId, string organizationName)
		{
			if (!string.IsNullOrWhiteSpace(organizationName))
			{
				return BlobPathSegmentSanitizer.Sanitize(organizationName);
			}

			// A blank name gives, e.g., "OrgId_42" for organization 42.
			return $"OrgId_{organizationId}";
		}

		/// <summary>
		/// Logs an unexpected exception from the fire-and-forget upload helper.
		/// Kept on the blob service so the helper doesn't need its own TaskManager dependency.
		/// </summary>
		public void LogUnexpectedError(Exception ex, string context)
		{
			_taskManager.WriteError(ex, "Unexpected error in ReportBlobUploadHelper. {0}", context);
		}

		// Latest '<reportType>/<reportName>-<timestamp>.xlsx': the newest timestamped file whose name
		// matches exactly, never another report name sharing a prefix.
		// Returns null when AI Reporting is disabled, no blob configured, or no match in storage.
		public async Task<ReportBlobFile> GetLatestReportAsync(int userId, string reportType, string reportName)
		{
			string connectionString = GetEnabledBlobConnectionString(userId);
			if (connectionString == null)
			{
				_taskManager.WriteWarning(
					$"Latest '{reportType}/{reportName}' report not read: AI Reporting is disabled or has no blob connection string for userId {userId}.");
				return null;
			}

			// Narrow the server-side listing to the reportName-* files, then apply the exact match below
			string prefix = reportType + "/" + reportName + "-";

			try
			{
				BlobContainerClient containerClient = new BlobContainerClient(connectionString, CONTAINER_NAME);

				// List & parse first, then fetch only the latest blob's content
				string latestName = null;
				DateTime latestTimestamp = DateTime.MinValue;
				// Only names and timestamps are kept while listing, so at most one blob's content
				// is ever downloaded.
				await foreach (BlobItem item in containerClient.GetBlobsAsync(BlobTraits.None, BlobStates.None, prefix, default))
				{
					// A strict greater-than keeps the first blob listed when two share the same
					// second.
					if (TryReadTimestamp(item.Name.Substring(prefix.Length), out DateTime timestampUtc) && timestampUtc > latestTimestamp)
					{
						latestName = item.Name;
						latestTimestamp = timestampUtc;
					}
				}

				if (latestName == null)
				{
					_taskManager.WriteWarning($"No '{prefix}*.xlsx' report found in AI Reporting blob storage for userId {userId}.");
					return null;
				}

				global::Azure.Response<BlobDownloadResult> download = await containerClient.GetBlobClient(latestName).DownloadContentAsync();
				_taskManager.Write("Latest report read from blob storage: " + latestName);
				return new ReportBlobFile(latestName, download.Value.Content.ToArray(), latestTimestamp);
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex, "Failed to read the latest '{0}*.xlsx' report from AI Reporting blob storage", prefix);
				return null;
			}
		}

		// Accepts only files of the form <name>-<yyyy-MM-dd-HHmmss>.xlsx
		private static bool TryReadTimestamp(string fileNameAfterPrefix, out DateTime timestampUtc)
		{
			// Anything other than exactly a timestamp plus ".xlsx" is rejected, e.g.
			// "part1-2024-03-05-142501.xlsx".
			timestampUtc = default;

			if (!fileNameAfterPrefix.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}

			// The time is read as UTC and kept as UTC, to match the way BuildFlatBlobPath writes
			// it.
			return DateTime.TryParseExact(
				fileNameAfterPrefix.Substring(0, fileNameAfterPrefix.Length - ".xlsx".Length),
				"yyyy-MM-dd-HHmmss",
				CultureInfo.InvariantCulture,
				DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal,
				out timestampUtc);
		}
	}
}
