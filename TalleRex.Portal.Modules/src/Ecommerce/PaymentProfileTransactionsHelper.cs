/*
 * Supplies paged rows and a total count of one payment profile's transactions, for the panel's
 * selected user and the profile id taken from the RecordId request value.
 */
using System.Data;
using TalleRex.EnterpriseServer.Base.Ecommerce;

namespace TalleRex.Portal.Ecommerce
{
    public class PaymentProfileTransactionsHelper
    {
        public DataTable GetItems(string sortColumn, int maximumRows, int startRowIndex)
        {
            // The service takes startRowIndex before maximumRows, the reverse of this method's own
            // parameter order.
            return ES.Services.Ecommerce.GetPaymentProfileTransactionsDataSource(PanelSecurity.SelectedUserId,
                PanelRequest.GetInt("RecordId"), sortColumn, startRowIndex, maximumRows);
        }

        public int GetItemsCount()
        {
            return ES.Services.Ecommerce.GetPaymentProfileTransactionsDataSourceCount(PanelSecurity.SelectedUserId,
                PanelRequest.GetInt("RecordId"));
        }
    }
}
