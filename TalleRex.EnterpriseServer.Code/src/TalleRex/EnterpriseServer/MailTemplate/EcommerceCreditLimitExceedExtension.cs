/*
 * Builds a credit-limit-exceeded letter model holding the user, the user id, the credit limit and
 * the balance.
 */
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
	public static class EcommerceCreditLimitExceedExtension
	{
        public static Models.EcommerceCreditLimitExceedLetter GetModel(int userId, decimal creditLimit, decimal balance)
        {
            var user = UserController.GetUser(userId);
            // An unknown user yields null rather than an empty model, so callers must check the
            // result.
            if (user == null)
            {
                return null;
            }
            var model = new Models.EcommerceCreditLimitExceedLetter
            {
                User = user,
                UserId = userId,
                CreditLimit = creditLimit,
                Balance = balance
            };
            return model;
		}
	}
}
