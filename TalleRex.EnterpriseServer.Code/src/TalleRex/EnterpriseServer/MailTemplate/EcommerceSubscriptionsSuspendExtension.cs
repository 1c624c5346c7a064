/*
 * Builds a subscriptions-suspended letter model from a user id, credit limit and balance, or
 * returns null when the user is not found.
 */
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
	public static class EcommerceSubscriptionsSuspendExtension
	{
        public static Models.EcommerceSubscriptionsSuspendLetter GetModel(int userId, decimal creditLimit, decimal balance)
        {
            var user = UserController.GetUser(userId);
            if (user == null)
            {
                return null;
            }
            var model = new Models.EcommerceSubscriptionsSuspendLetter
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
