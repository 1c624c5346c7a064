/*
 * Mail models for a compliance report. The base class holds the user, the organization name, flags
 * that say which sections are included, counts for MFA, device joining and compliance, incidents
 * and security recommendations, and two secure-score averages as text. Its constructor sets the
 * user to a new UserInfo, the strings to empty and the counts to zero, while the flags stay false,
 * so every section starts out excluded. The derived class adds two certificate counts, which its
 * constructor zeroes after the base constructor has run.
 */
using TalleRex.Templates.Attributes;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class EmsComplianceReportLetter : EmsComplianceReportLetterBase
    {
        public EmsComplianceReportLetter()
        {
            NumberOfIntuneAppleCertificatesExpiringSoon = 0;
            NumberOfIntuneAppleCertificatesExpired = 0;
        }

        public int NumberOfIntuneAppleCertificatesExpiringSoon { get; set; }

        public int NumberOfIntuneAppleCertificatesExpired { get; set; }
    }

    public class EmsComplianceReportLetterBase : StatementModel
    {
        public EmsComplianceReportLetterBase()
        {
            User = new UserInfo();
            OrganizationName = string.Empty;

            NumberOfUsersWithNonCompliantMfa = 0;

            NumberOfDevicesIntuneNotJoined = 0;
            NumberOfDevicesIntuneNotComplaint = 0;
            NumberOfDevicesNotJoinedOfAzureAd = 0;

            NumberOfUnresolvedIncidents = 0;

            NumberOfUnresolvedSecurityRecommendations = 0;
            NumberOfHighSeveritySecurityRecommendations = 0;
            NumberOfMediumSeveritySecurityRecommendations = 0;
            NumberOfLowSeveritySecurityRecommendations = 0;

            MicrosoftDefenderSecureScoreAverage = string.Empty;
            MicrosoftDefenderIdentitySecureScoreAverage = string.Empty;
        }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public string OrganizationName { get; set; }

        /// <summary>
        /// Each Included flag is set apart from its count; nothing here derives one from the other.
        /// </summary>
        public bool UsersMfaReportIncluded { get; set; }

        public bool DevicesIntuneNotJoinedReportIncluded { get; set; }

        public bool DevicesIntuneNotComplainReportIncluded { get; set; }

        public bool DevicesNotJoinedOfAzureAdReportIncluded { get; set; }

        public bool EmsComplianceReportIncluded { get; set; }

        public int NumberOfUsersWithNonCompliantMfa { get; set; }

        public int NumberOfDevicesIntuneNotJoined { get; set; }

        public int NumberOfDevicesIntuneNotComplaint { get; set; }

        public int NumberOfDevicesNotJoinedOfAzureAd { get; set; }

        public bool UnresolvedIncidentsCountIncluded { get; set; }

        /// <summary>
        /// Incident and recommendation counts are long, unlike the int counts above.
        /// </summary>
        public long NumberOfUnresolvedIncidents { get; set; }

        public bool SecurityRecommendationsCountIncluded { get; set; }

        public long NumberOfUnresolvedSecurityRecommendations { get; set; }

        public long NumberOfHighSeveritySecurityRecommendations { get; set; }

        public long NumberOfMediumSeveritySecurityRecommendations { get; set; }

        public long NumberOfLowSeveritySecurityRecommendations { get; set; }

        /// <summary>
        /// The averages are strings so they arrive preformatted; the constructor starts them empty,
        /// not at zero.
        /// </summary>
        public string MicrosoftDefenderSecureScoreAverage { get; set; }

        public string MicrosoftDefenderIdentitySecureScoreAverage { get; set; }
    }
}
