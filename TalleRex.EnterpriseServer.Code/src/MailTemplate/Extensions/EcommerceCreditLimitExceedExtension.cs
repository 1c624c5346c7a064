/*
 * Looks up the user by ID through the deferred controller and, only when found, packs the user,
 * ID, credit limit and balance into the credit-limit letter.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class EcommerceCreditLimitExceedExtension
    {
        public static EcommerceCreditLimitExceedLetter GetModel(int userId, decimal creditLimit, decimal balance,
            Defer<IUserController> userController)
        {
            // Returns null when the user does not exist, so callers must check for null before
            // sending.
            var user = userController.Value.GetUser(userId);
            if (user == null)
                return null;
            // The ID passed in is stored beside the looked-up user, and limit and balance are
            // copied unchecked, so nothing here compares the balance with the limit.
            return new EcommerceCreditLimitExceedLetter
            {
                User = user,
                UserId = userId,
                CreditLimit = creditLimit,
                Balance = balance
            };
        }
    }
}
