/*
 * Builds the mail model for a warning that Azure consumption across all organizations is nearing
 * its limit. It turns each consumed-cost report into a letter row, totals the rows and derives the
 * billing-period, percent and threshold strings. Finally it looks up the recipient user by id and
 * attaches it to the model.
 */
using System;
using System.Globalization;
using System.Linq;

using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class AzureSystemwideLimitWarningLetterExtension
    {
        public static AzureSystemwideLimitWarningLetter GetModel(int userId, ConsumedReport[] orgDatas, double warningPercentage, double consumptionLimit)
        {
            // Each row's cost and the total are rounded to 4 places separately, so the total is
            // rounded from unrounded costs and can differ in the last place from the sum of the
            // shown rows. orgDatas must not be empty, because First() supplies the period and
            // throws otherwise. The displayed period ends one day before BillingPeriodEndDate.
            // Percent uses the invariant culture, so 12.5 prints as "12.5" in any locale. Limit
            // pairs the limit with its warning threshold: a limit of 1000 at 80 percent prints
            // "1000 = 800".
            AzureSystemwideLimitWarningLetter model = new AzureSystemwideLimitWarningLetter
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
                Period = String.Format("{0:yyyy-MM-dd}...{1:yyyy-MM-dd}", orgDatas.First().BillingPeriodStartDate, orgDatas.First().BillingPeriodEndDate.AddDays(-1)),
                Percent = warningPercentage.ToString(CultureInfo.InvariantCulture),
                Limit = String.Format("{0} = {1:N0}", consumptionLimit, consumptionLimit * (warningPercentage / 100))
            };

            // The user is looked up after the model is built and assigned as returned, with no
            // null check here.
            var user = UserController.GetUser(userId);
            model.User = user;

            return model;
        }
    }
}
