/*
 * Routes TaxJar order transactions and tax-category lookups to the TaxJar client of the user's
 * owner, or of the user when it has no owner. A transaction is recorded only when the user's own
 * ecommerce policy enables TaxJar. Its date is taken from the stored invoice rather than from the
 * caller.
 */
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.RDS;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Auth;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.SharePoint;
using NodaTime;
using NodaTime.Extensions;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.ConnectWise;

namespace TalleRex.EnterpriseServer.Code.Ecommerce
{
	public partial class EcommerceController : IEcommerceController
	{
		private const decimal MaxPriceChangeFactor = 3m;

		/// <summary>
		/// Runs in this order: a policy check, then an invoice read, then the client call, so a
		/// disabled user causes no invoice lookup and no TaxJar call.
		/// </summary>
		private void CreateTaxJarOrderTransaction(int userId, int invoiceId, TaxJarAddress customerAddress, TaxJarLineItem[] orderItems, decimal taxesAmount)
		{
			var ecommerceUser = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId);
			// Checks the user's own TaxJar flag, not the owner's. A disabled flag ends the call
			// quietly with no error.
			if (!ecommerceUser.TaxJarEnabled()) return;

			var invoice = _ecommerceDataProvider.GetEcInvoice(userId, invoiceId);
			// The transaction goes through the owner's tax client; a user with OwnerId 0 has a
			// null Owner and uses its own tax client.
			(ecommerceUser.Owner ?? ecommerceUser).GetTaxJarClient(service => service.CreateTaxJarOrderTransaction(invoiceId, invoice.Date, customerAddress, orderItems, taxesAmount));
		}

		/// <summary>
		/// Moves only one level up: the owner's own owner is never consulted. For example, user 12
		/// owned by 3 uses user 3, while user 3 with OwnerId 0 keeps its own id.
		/// </summary>
		public TaxJarCategory[] GetTaxJarCategories(int userId)
		{
			var userOwner = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;
			if (userOwner != null) userId = userOwner.UserId;

			// Builds a second EcommerceUser for the resolved id, which loads that user again
			// through the user controller.
			return new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).GetTaxJarClient(service => service.GetTaxJarCategories());
		}
	}
}
