/*
 * Gathers a system-wide limit warning for one recipient user. Per-organization lines go in
 * OrgDatas, and the overall values go in Period, Percent, Limit and TotalSumma.
 */
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Templates.Attributes;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class AzureSystemwideLimitWarningLetter : StatementModel
    {
        public AzureSystemwideLimitWarningLetter()
        {
            // OrgDatas starts empty, so rows can be added without a null check. The setter can
            // still replace it.
            this.OrgDatas = new List<AzureSystemwideLimitWarningRecord>();
        }

        public UserInfoInternal User { get; set; }

        [ForeachStatement(Variable = "OrgData")]
        public List<AzureSystemwideLimitWarningRecord> OrgDatas { get; set; }

        public string Period { get; set; }
        public string Percent { get; set; }
        public string Limit { get; set; }
        public double TotalSumma { get; set; }

        /// <summary>
        /// One nested row per subscription with its company, organization, currency and Summa
        /// amount. TotalSumma above is set on its own and is not summed from these rows.
        /// </summary>
        public class AzureSystemwideLimitWarningRecord
        {
            public string CompanyName { get; set; }
            public string SubscriptionFriendlyName { get; set; }
            public string OrganizationName { get; set; }
            public string Currency { get; set; }
            public double Summa { get; set; }
        }
    }
}
