using System;

namespace TalleRex.EnterpriseServer.Code.Ecommerce
{
	/// <summary>
	/// A payment gateway's failure while EcommerceController.CreateTransaction runs, wrapped so the
	/// outer handler sends the failure notification without logging it again as an unexpected error.
	/// </summary>
	public class PaymentApiException : Exception
	{
		public PaymentApiException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
