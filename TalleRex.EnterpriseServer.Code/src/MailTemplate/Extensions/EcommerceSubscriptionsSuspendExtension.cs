/*
 * Builds the subscriptions-suspended letter from a user fetched by ID through the deferred
 * controller, plus the credit limit and balance passed in.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class EcommerceSubscriptionsSuspendExtension
    {
        /// <summary>
        /// Same shape as the credit-limit letter; null means the user was not found.
        /// </summary>
        public static EcommerceSubscriptionsSuspendLetter GetModel(int userId, decimal creditLimit, decimal balance, Defer<IUserController> userController)
        {
            // This lookup is the only step that can stop the build; no other input is validated.
            var user = userController.Value.GetUser(userId);
            if (user == null)
                return null;
            // Credit limit and balance are copied as given; nothing here compares them or decides
            // the suspension.
            return new EcommerceSubscriptionsSuspendLetter
            {
                User = user,
                UserId = userId,
                CreditLimit = creditLimit,
                Balance = balance,
            };
        }
    }
}
