/*
 * Builds the system-wide consumption warning letter: one record per organization report with its
 * cost rounded to four decimals, a total, the billing period, the warning percentage and the
 * threshold amount. The user looked up by id is attached last.
 */
using System;
using System.Globalization;
using System.Linq;
using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
using TalleRex.CoreEnterpriseServer.Base.Azure;

namespace TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions
{
    public static class AzureSystemwideLimitWarningLetterExtension
    {
        public static AzureSystemwideLimitWarningLetter GetModel(int userId, ConsumedReport[] orgDatas, double warningPercentage, double consumptionLimit, Lazy<IUserController> userController)
        {
            // The period comes from the first report alone, and First() throws on an empty array.
            // TotalSumma rounds the sum of the unrounded costs, so it can differ slightly from
            // adding the rounded rows. The Limit line is built this way: a limit of 1000 at 80
            // percent prints "1000 = 800".
            var result = new AzureSystemwideLimitWarningLetter()
            {
                OrgDatas = orgDatas.Select(r => new AzureSystemwideLimitWarningLetter.AzureSystemwideLimitWarningRecord
                {
                    CompanyName = r.CompanyName,
                    OrganizationName = r.OrganizationName,
                    SubscriptionFriendlyName = r.SubscriptionFriendlyName,
                    Currency = r.Currency,
                    Summa = Math.Round(r.ConsumedCostForProvider, 4)
                }).ToList(),
                TotalSumma = Math.Round(orgDatas.Sum(r => r.ConsumedCostForProvider), 4),
                Period = $"{orgDatas.First().BillingPeriodStartDate:yyyy-MM-dd}...{orgDatas.First().BillingPeriodEndDate.AddDays(-1):yyyy-MM-dd}",
                Percent = warningPercentage.ToString(CultureInfo.InvariantCulture),
                Limit = $"{consumptionLimit} = {(consumptionLimit * (warningPercentage / 100)):N0}",
            };

            // The user is looked up only after the model is built, and is stored as returned.
            UserInfoInternal user = userController.Value.GetUser(userId);
            result.User = user;

            return result;
        }
    }
}
