/*
 * Builds the account-statement mail model from the given values, returning null instead when no
 * user exists for the id; the user itself is not stored on the model.
 */
using System;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public static class AccountStatementLetterExtension
    {
        public static Models.AccountStatementLetter GetModel(int userId, string companyName, DateTime billingPeriod)
        {
            var user = UserController.GetUser(userId);
            if (user == null)
                return null;

            return new Models.AccountStatementLetter { UserId = userId, CompanyName = companyName, BillingPeriod = billingPeriod };
        }
    }
}
