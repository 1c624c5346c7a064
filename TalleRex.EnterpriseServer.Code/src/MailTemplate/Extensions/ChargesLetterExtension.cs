/*
 * Builds the charges letter model that reports failed subscription charges. Each subscription's
 * user name comes from the user controller, and its product name comes from the price's plan in
 * the ecommerce data provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class ChargesLetterExtension
    {
        /// <summary>
        /// Builds one row per failed subscription, ordered by user id; the row message is the
        /// exception message.
        /// </summary>
        public static ChargesLetter GetModel(this EcommerceDataProvider ecommerceDataProvider,
            Dictionary<Subscription, Exception> failedList, Defer<IUserController> userController)
        {
            // Each row costs one user lookup and two provider calls: the price first, then the
            // product by that price's PlanId. OrderBy is stable, so subscriptions with the same
            // user id keep the dictionary's order, and an empty dictionary yields an empty Records
            // array.
            var chargesRecordItems = failedList.Keys
                .OrderBy(o => o.UserId)
                .Select(o => new ChargesRecordItem
                {
                    UserName = userController.Value.GetUser(o.UserId).UserName,
                    Product = ecommerceDataProvider.GetProduct(ecommerceDataProvider.GetProductPrice(o.PriceId).PlanId).Name,
                    Message = failedList[o].Message
                })
                .ToArray();

            return new ChargesLetter
            {
                Records = chargesRecordItems
            };
        }
    }
}
