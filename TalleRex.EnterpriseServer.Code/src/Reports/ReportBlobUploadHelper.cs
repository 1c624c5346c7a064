/*
 * Wraps calls to IReportBlobService so that report uploads never throw to the caller: every
 * exception is passed to the service's LogUnexpectedError and then dropped. The byte-array
 * overloads wrap the data in a MemoryStream that is disposed after the upload, while the
 * MemoryStream overloads rewind the caller's stream before uploading and again afterwards so it
 * can still be read. The multiple-file overloads send one file under the plain report name and
 * several files in order under -part1, -part2 and so on. The URI or null returned by the service
 * is ignored, so an upload the service declines or fails to make is not visible here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using NodaTime;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;

namespace TalleRex.EnterpriseServer.Code.Reports
{
	// Fires and forgets upload for a generated Excel report.
	// - Destination: <reportType>/<reportName>-<timestamp>.xlsx in the customer's own AI Reporting
	//   storage account (several files get the part names <reportName>-part1, -part2, ...).
	// - Upload failures are logged and swallowed.
	public static class ReportBlobUploadHelper
	{
		// Upload byte[] (user-level)
		public static async Task TryUploadAsync(IReportBlobService blobService, int userId, byte[] reportData, string reportType, string reportName)
		{
			try
			{
				using var stream = new MemoryStream(reportData);
				await blobService.UploadReportAsync(userId, stream, reportType, reportName);
			}
			catch (Exception ex)
			{
				blobService.LogUnexpectedError(ex, $"TryUploadAsync(byte[]) userId={userId}, reportType={reportType}, reportName={reportName}");
			}
		}

		// Upload MemoryStream (user-level)
		public static async Task TryUploadAsync(IReportBlobService blobService, int userId, MemoryStream reportStream, string reportType, string reportName)
		{
			try
			{
				// Rewinding first makes the upload start at the beginning even if the caller has
				// just written the report into the stream.
				reportStream.Position = 0;
				await blobService.UploadReportAsync(userId, reportStream, reportType, reportName);
				// Only reached on success; if the upload throws, the stream is left wherever the
				// upload stopped.
				reportStream.Position = 0;
			}
			catch (Exception ex)
			{
				blobService.LogUnexpectedError(ex, $"TryUploadAsync(MemoryStream) userId={userId}, reportType={reportType}, reportName={reportName}");
			}
		}

		// Upload multiple byte[] (user-level) - sequential part names
		public static async Task TryUploadMultipleAsync(IReportBlobService blobService, int userId, List<byte[]> reportsData, string reportType, string reportName)
		{
			try
			{
				// A single file keeps the plain report name; only two or more files get part
				// suffixes, and an empty list uploads nothing.
				if (reportsData.Count == 1)
				{
					await TryUploadAsync(blobService, userId, reportsData[0], reportType, reportName);
					return;
				}

				for (int i = 0; i < reportsData.Count; i++)
				{
					string partName = $"{reportName}-part{i + 1}";
					// Each part goes through the single-file helper, which catches its own
					// exceptions, so one failed part does not stop the later parts.
					await TryUploadAsync(blobService, userId, reportsData[i], reportType, partName);
				}
			}
			catch (Exception ex)
			{
				blobService.LogUnexpectedError(ex, $"TryUploadMultipleAsync userId={userId}, reportType={reportType}, reportName={reportName}");
			}
		}

		// Upload byte[] (organization-level)
		public static async Task TryUploadAsync(IReportBlobService blobService, int userId, byte[] reportData, string reportType, int organizationId, string organizationName, string reportName)
		{
			try
			{
				using var stream = new MemoryStream(reportData);
				await blobService.UploadReportAsync(userId, stream, reportType, organizationId, organizationName, reportName);
			}
			catch (Exception ex)
			{
				blobService.LogUnexpectedError(ex, $"TryUploadAsync(byte[]) userId={userId}, reportType={reportType}, organizationId={organizationId}, organizationName='{organizationName}', reportName={reportName}");
			}
		}

		// Upload MemoryStream (organization-level)
		public static async Task TryUploadAsync(IReportBlobService blobService, int userId, MemoryStream reportStream, string reportType, int organizationId, string organizationName, string reportName)
		{
			try
			{
				// Same rewind before and after as the user-level stream overload, so the caller
				// can reuse the stream once the upload succeeds.
				reportStream.Position = 0;
				await blobService.UploadReportAsync(userId, reportStream, reportType, organizationId, organizationName, reportName);
				reportStream.Position = 0;
			}
			catch (Exception ex)
			{
				blobService.LogUnexpectedError(ex, $"TryUploadAsync(MemoryStream) userId={userId}, reportType={reportType}, organizationId={organizationId}, organizationName='{organizationName}', reportName={reportName}");
			}
		}

		// Upload multiple byte[] (organization-level) - sequential part names
		public static async Task TryUploadMultipleAsync(IReportBlobService blobService, int userId, List<byte[]> reportsData, string reportType, int organizationId, string organizationName, string reportName)
		{
			try
			{
				// Same naming as the user-level version: one file keeps the report name, and three
				// files become -part1, -part2 and -part3 under the same organization path.
				if (reportsData.Count == 1)
				{
					await TryUploadAsync(blobService, userId, reportsData[0], reportType, organizationId, organizationName, reportName);
					return;
				}

				for (int i = 0; i < reportsData.Count; i++)
				{
					string partName = $"{reportName}-part{i + 1}";
					await TryUploadAsync(blobService, userId, reportsData[i], reportType, organizationId, organizationName, partName);
				}
			}
			catch (Exception ex)
			{
				blobService.LogUnexpectedError(ex, $"TryUploadMultipleAsync userId={userId}, reportType={reportType}, organizationId={organizationId}, organizationName='{organizationName}', reportName={reportName}");
			}
		}
	}
}
