/*
 * One report row: a customer, a package and a list of extended quota values, which starts as an
 * empty list.
 */
using System.Collections.Generic;

namespace TalleRex.CoreEnterpriseServer.Base.Users
{
    public class CustomersQuotasReportItem
    {
        public CustomersQuotasReportItem()
        {
            QuotasInfo = new List<QuotaValueInfoExtended>();
        }

        public UserInfo Customer { get; set; }
        public PackageInfo Package { get; set; }
        public List<QuotaValueInfoExtended> QuotasInfo{ get; set; }
    }
}
