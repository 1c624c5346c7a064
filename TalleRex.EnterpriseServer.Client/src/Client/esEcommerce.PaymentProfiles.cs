using TalleRex.Base.BaseProxy.Base;
using TalleRex.EnterpriseServer.Base.Ecommerce;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esEcommerce : ServiceProxy
    {
        /// <summary>
        /// The portal's payment-profile forms attach no existing gateway customer profile: the server then creates
        /// the customer's profile itself (an empty attachedCustomerProfileId).
        /// </summary>
        public int CreateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile)
        {
            return CreateCustomerPaymentProfile(userId, customerPaymentProfile, null);
        }
    }
}
