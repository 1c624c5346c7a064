/*
 * Builds an account statement mail model holding the company name and billing period. It returns
 * null when the user lookup fails, and the looked-up user is not stored on the model.
 */
using System;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Base.Defer;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class AccountStatementLetterExtension
    {
        public static AccountStatementLetter GetModel(int userId, string companyName, DateTime billingPeriod, Defer<IUserController> userController)
        {
            var user = userController.Value.GetUser(userId);
            if (user == null)
                return null;

            return new AccountStatementLetter
                       {
                           UserId = userId,
                           CompanyName = companyName,
                           BillingPeriod = billingPeriod,
                       };
        }
    }
}
