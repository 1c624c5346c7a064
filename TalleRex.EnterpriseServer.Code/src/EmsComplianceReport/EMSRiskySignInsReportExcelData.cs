/*
 * Flat spreadsheet row for one risky sign-in. Customer and organization columns come first, then
 * sign-in, application, device, risk and access-result fields. All of these are strings, and
 * CreatedDateTime is the only typed value, kept beside its text form CreatedDate.
 */
using System;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public class EMSRiskySignInsReportExcelData
    {
        public string CustomerUsername { get; set; }
        public string CustomerName { get; set; }
        public string OrganizationName { get; set; }
        public string CreatedDate { get; set; }
        public string UserDisplayName { get; set; }
        public string UserPrincipalName { get; set; }
        public string UserId { get; set; }
        public string SignInType { get; set; }
        public string Application { get; set; }
        public string ApplicationId { get; set; }
        public string Status { get; set; }
        public string IPAddress { get; set; }
        public string Location { get; set; }
        public string Resource { get; set; }
        public string ResourceId { get; set; }
        public string ClientApp { get; set; }
        /// <summary>
        /// Device details are flattened into one column each. Flags such as Compliant and Managed
        /// are strings here, so a boolean must be rendered as text.
        /// </summary>
        public string DeviceInfoDeviceId { get; set; }
        public string DeviceInfoOperatingSystem { get; set; }
        public string DeviceInfoBrowser { get; set; }
        public string DeviceInfoCompliant { get; set; }
        public string DeviceInfoManaged { get; set; }
        public string DeviceInfoJoinType { get; set; }
        public string RiskState { get; set; }
        /// <summary>
        /// Aggregate and real-time risk levels are separate columns and are not combined here.
        /// </summary>
        public string RiskLevelAggregate { get; set; }
        public string RiskLevelRealTime { get; set; }
        public string RiskDetail { get; set; }
        public string RequestId { get; set; }
        public string CorrelationId { get; set; }
        public string ConditionalAccess { get; set; }
        public string MfaResult { get; set; }
        /// <summary>
        /// Same moment as CreatedDate, stored as a DateTime. Being a value type, it is
        /// DateTime.MinValue when never set.
        /// </summary>
        public DateTime CreatedDateTime { get; set; }
    }
}
