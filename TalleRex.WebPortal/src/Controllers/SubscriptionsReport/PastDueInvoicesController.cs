/*
 * Lists one user's past due invoices. It fetches every invoice the ecommerce service reports as
 * past due by the given number of days, keeps those whose UserId matches, and projects each into a
 * flat object with a short-date string. The user's name is looked up through a second enterprise
 * server service and returned alongside the list.
 */
using System.Linq;
using System.Web;
using System.Web.Http;
using TalleRex.EnterpriseServer;
using TalleRex.Portal;

namespace TalleRex.WebPortal.Controllers.SubscriptionsReport
{
	/// <summary>
	/// Past due Invoice controller
	/// </summary>
	public class PastDueInvoicesController : ApiController
    {
        /// <summary>
        /// Returns the user's past due invoices
        /// </summary>
        /// <param name="daysPastDue"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public object Get(int daysPastDue, int userId)
        {
            //Working with components Starting........
            var service = new esEcommerce();
            PortalUtils.ConfigureEnterpriseServerProxy(service);

            //Get Invoices
            var invoices = service.GetPastDueInvoices(daysPastDue);
            var esUsers = new esUsers();
            // Each service proxy is configured separately before its own call.
            PortalUtils.ConfigureEnterpriseServerProxy(esUsers);

            //Get User
            var user = esUsers.GetUserById(userId);

            // Where and Select are lazy, so filtering and the current-culture "d" formatting run
            // when the result is enumerated. A user with no matching invoices yields an empty
            // list.
            return new
            {
                Invoices = invoices.Where(invoice => invoice.UserId == userId)
                        .Select(invoice => new
                        {
                            invoice.Amount,
                            invoice.Comment,
                            invoice.CreatedAt,
                            invoice.Id,
                            invoice.IsAzure,
                            invoice.SubscriptionId,
                            invoice.UserId,
                            DateFormatted = invoice.CreatedAt.ToString("d")
                        }),
                UserId = userId,
                UserName = user.UserName,
                DaysPastDue = daysPastDue
            };
        }
    }
}
