/*
 * Builds a letter listing failed subscription charges, one row per failed subscription with the
 * user name, product name and error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
	public static class ChargesLetterExtension
	{
		public static Models.ChargesLetter GetModel(Dictionary<Subscription, Exception> failedList)
		{
			// Rows are sorted by user id; the product name comes from the price's PlanId, and the
			// message from the exception mapped to that subscription.
			var items = failedList.Keys.OrderBy(o => o.UserId).Select(o => new ChargesRecordItem
			{
				UserName = UserController.GetUser(o.UserId).UserName,
				Product = Singleton<EcommerceDataProvider>.Inst.GetProduct(Singleton<EcommerceDataProvider>.Inst.GetProductPrice(o.PriceId).PlanId).Name,
				Message = failedList[o].Message
			}).ToArray();

			return new ChargesLetter
			{
				Records = items
			};
		}

	}
}
