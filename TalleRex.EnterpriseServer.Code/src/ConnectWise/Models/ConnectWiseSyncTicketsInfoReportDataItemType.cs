/*
 * Categories of ticket in the ticket sync report. Every member except Incident carries a
 * Description attribute with a readable label. Values are implicit ordinals, so inserting a member
 * anywhere but the end shifts the numbers of all the members after it.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models;

public enum ConnectWiseSyncTicketsInfoReportDataItemType
{
    /// <summary>
    /// The only member without a Description attribute, so any lookup of that attribute finds none
    /// here.
    /// </summary>
    Incident,
    [Description("Security Recommendation")]
    SecurityRecommendation,
    [Description("Risky User")]
    RiskyUser,
    [Description("Risky Sign-In")]
    RiskySignIn,
    [Description("Expiring Apple MDM Push Certificate")]
    ExpiringAppleCertificate,
    [Description("Security Compliance Baseline Policy")]
    SecurityComplianceBaselinePolicy,
    [Description("Email Security Alert")]
    EmailSecurityAlert,
    [Description("Domain DKIM Signature")]
    DomainDkimSignature,
    [Description("Domain DKIM Records Does not Exist")]
    DomainDkimRecordsDoesNotExist,
    [Description("Risk Detection")]
    RiskDetection,
    [Description("Domain SPF Records Does not Exist")]
    DomainSpfRecordsDoesNotExist,
    [Description("Domain DMARC Records Does not Exist")]
    DomainDmarcRecordsDoesNotExist,
    [Description("Domain DMARC Record Is Non Compliant")]
    DomainDmarcRecordNonCompliant,
    [Description("Expiring Apple VPP Token")]
    ExpiringAppleVppToken,
    [Description("Global Admin Without MFA")]
    GlobalAdminWithoutMfa
}
