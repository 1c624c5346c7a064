using System;
using System.IO;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.Reports;

namespace TalleRex.EnterpriseServer.Code.Reports
{
    /// <summary>
    /// Provides report blob storage operations
    /// </summary>
    public interface IReportBlobService
    {
        /// <summary>
        /// Uploads a report to blob storage and returns the fileKey
        /// </summary>
        /// <param name="userId">User ID for path construction (required)</param>
        /// <param name="reportStream">Report content stream</param>
        /// <param name="reportType">Report type (e.g., "AdminPasswordHistory")</param>
        /// <param name="reportName">Report name</param>
        /// <returns>File key of the uploaded report</returns>
        Task<string> UploadReportAsync(int userId, Stream reportStream, string reportType, string reportName);

        /// <summary>
        /// Uploads a report to blob storage scoped to an organization and returns the fileKey
        /// </summary>
        /// <param name="userId">User ID for path construction (required)</param>
        /// <param name="reportStream">Report content stream</param>
        /// <param name="reportType">Report type (e.g., "AdminPasswordHistory")</param>
        /// <param name="organizationId">Organization (item) ID that the report belongs to</param>
        /// <param name="organizationName">Organization (item) name</param>
        /// <param name="reportName">Report name</param>
        /// <returns>File key of the uploaded report</returns>
        Task<string> UploadReportAsync(int userId, Stream reportStream, string reportType, int organizationId, string organizationName, string reportName);

        /// <summary>
        /// Logs an unexpected error during report blob operations
        /// </summary>
        /// <param name="ex">Exception that occurred</param>
        /// <param name="context">Context message</param>
        void LogUnexpectedError(Exception ex, string context);

        /// <summary>
        /// Gets the latest uploaded report for a user, report type, and report name combination.
        /// </summary>
        /// <param name="userId">User ID</param>
        /// <param name="reportType">Report type (e.g., "ActiveUserRolesCompliance")</param>
        /// <param name="reportName">Report name</param>
        /// <returns>Matched report blob information or null if not found</returns>
        Task<ReportBlobFile> GetLatestReportAsync(int userId, string reportType, string reportName);
    }
}
