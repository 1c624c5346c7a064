/*
 * Builds the account statement letter model from the given user id, company name and billing
 * period. The user controller is asked for that user only as an existence check: if no user is
 * found, the method returns null instead of a model.
 */
using System;
using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;

namespace TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions
{
    public static class AccountStatementLetterExtension
    {
        public static AccountStatementLetter GetModel(int userId, string companyName, DateTime billingPeriod, Lazy<IUserController> userController)
        {
            var user = userController.Value.GetUser(userId);

            if (user == null)
            {
                return null;
            }

            return new AccountStatementLetter()
            {
                UserId = userId,
                CompanyName = companyName,
                BillingPeriod = billingPeriod
            };
        }
    }
}
