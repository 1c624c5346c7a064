/*
 * Wraps the Taxjar client library for address checks, tax quotes, recording invoices as orders and
 * listing product tax categories. Apart from the settings check, which uses a token passed in,
 * each call builds a TaxjarApi from the token in the ECommercePolicy for user 1, read inside the
 * security context's ExecuteBehalf. The ship-from address also comes from that policy. Customer
 * addresses and line items are turned into anonymous objects with snake_case property names, and
 * discount and shipping are always sent as 0. Failures are logged, then rethrown, swallowed or
 * replaced by a fallback value, depending on the method.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.Base.Log;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Users;
using Taxjar;

namespace TalleRex.EnterpriseServer.Code.Ecommerce.ApiClients
{
	public class TaxJarClient : ITaxJar
	{
		private readonly Defer<IUserController> _userController;
		private readonly SecurityContext _securityContext;

		public TaxJarClient(Defer<IUserController> userController, SecurityContext securityContext)
		{
			_userController = userController;
			_securityContext = securityContext;
		}

		/// <summary>
		/// Checks a token by asking for rates at the given address. Any exception, whether from the
		/// token or the address, is logged and reported as false, so the caller cannot tell the
		/// causes apart.
		/// </summary>
		public bool VerifyTaxJarSettings(string apiToken, TaxJarAddress address)
		{
			try
			{
				var taxJarApi = new TaxjarApi(apiToken);
				taxJarApi.RatesForLocation(address.Zip, new
				{
					street = address.Street,
					city = address.City,
					state = address.State,
					country = address.Country
				});

				return true;
			}
			catch (Exception exception)
			{
				TalleRex.Base.Log.Log.WriteError(exception);

				return false;
			}
		}

		/// <summary>
		/// Changes and returns the same address instance. State and City are filled from the rate
		/// lookup only where they are null or empty, and values already set are kept even if they
		/// differ. Errors are logged and rethrown.
		/// </summary>
		public TaxJarAddress VerifyTaxJarAddress(TaxJarAddress address)
		{
			try
			{
				var taxJarApi = GetTaxJarClient();
				var ratesAttributes = taxJarApi.RatesForLocation(address.Zip, new
				{
					street = address.Street,
					city = address.City,
					state = address.State,
					country = address.Country
				});

				if (string.IsNullOrEmpty(address.State))
				{
					address.State = ratesAttributes.State;
				}

				if (string.IsNullOrEmpty(address.City))
				{
					address.City = ratesAttributes.City;
				}

				return address;
			}
			catch (Exception exception)
			{
				TalleRex.Base.Log.Log.WriteError(exception);

				throw;
			}
		}

		public TaxJarOrderPrice GetTaxForOrder(TaxJarLineItem[] taxItems, TaxJarAddress customerAddress, TaxJarAddress[] nexusAddresses)
		{
			try
			{
				// Pre-tax total, e.g. 2 × 10.00 plus 1 × 5.00 gives 25.00. It is also sent as the
				// order amount.
				var amount = taxItems.Sum(t => t.UnitPrice * t.Quantity);

				var lineItems = new List<object>();
				foreach (var item in taxItems)
				{
					// A line whose Id is already in the list gets "(1)" appended, so ids 7, 7
					// become "7" and "7(1)". The dynamic cast reads the id back from the earlier
					// anonymous objects.
					lineItems.Add(new
					{
						id = lineItems.Any(x => ((dynamic)x).id == item.Id.ToString()) ? item.Id + "(1)" : item.Id.ToString(),
						quantity = item.Quantity,
						product_tax_code = item.ProductTaxCode,
						unit_price = item.UnitPrice,
						discount = 0
					});
				}

				var taxJarApi = GetTaxJarClient();
				var eCommercePolicy = new ECommercePolicy(1, _userController);

				var taxResponse = taxJarApi.TaxForOrder(new
				{
					from_country = eCommercePolicy.TaxJarFromCountry,
					from_zip = eCommercePolicy.TaxJarFromZip,
					from_state = eCommercePolicy.TaxJarFromState,
					from_city = eCommercePolicy.TaxJarFromCity,
					from_street = eCommercePolicy.TaxJarFromStreet,
					to_country = customerAddress.Country,
					to_zip = customerAddress.Zip,
					to_state = customerAddress.State,
					to_city = customerAddress.City,
					to_street = customerAddress.Street,
					amount,
					shipping = 0,
					line_items = lineItems,
					nexus_addresses = nexusAddresses
				});

				return new TaxJarOrderPrice
				{
					Amount = amount,
					TaxAmount = taxResponse.AmountToCollect,
					TaxRate = taxResponse.Rate
				};
			}
			catch (Exception exception)
			{
				// On any failure the quote falls back to the untaxed total with zero tax and rate,
				// e.g. Amount 25.00, TaxAmount 0, TaxRate 0, instead of throwing.
				TalleRex.Base.Log.Log.WriteError(exception);

				return new TaxJarOrderPrice
				{
					Amount = taxItems.Sum(t => t.UnitPrice * t.Quantity),
					TaxAmount = 0,
					TaxRate = 0
				};
			}
		}


		/// <summary>
		/// Records an invoice as an order transaction keyed by invoiceId. taxesAmount is sent as
		/// given rather than recalculated, and errors are only logged, so a failed recording never
		/// reaches the caller.
		/// </summary>
		public void CreateTaxJarOrderTransaction(int invoiceId, DateTime invoiceDate, TaxJarAddress customerAddress, TaxJarLineItem[] taxItems, decimal taxesAmount)
		{
			try
			{
				var amount = taxItems.Sum(t => t.UnitPrice * t.Quantity);

				var lineItems = new List<object>();
				foreach (var item in taxItems)
				{
					lineItems.Add(new
					{
						id = item.Id,
						transaction_id = item.Id,
						product_identifier = item.Description,
						quantity = item.Quantity,
						product_tax_code = item.ProductTaxCode,
						unit_price = item.UnitPrice,
						discount = 0
					});
				}

				var taxJarApi = GetTaxJarClient();
				var eCommercePolicy = new ECommercePolicy(1, _userController);

				// The "u" format with the invariant culture gives a culture-independent sortable
				// string from the DateTime as it is, without converting it to UTC.
				taxJarApi.CreateOrder(new
				{
					transaction_id = invoiceId.ToString(),
					transaction_date = invoiceDate.ToString("u", CultureInfo.InvariantCulture),
					from_country = eCommercePolicy.TaxJarFromCountry,
					from_zip = eCommercePolicy.TaxJarFromZip,
					from_state = eCommercePolicy.TaxJarFromState,
					from_city = eCommercePolicy.TaxJarFromCity,
					from_street = eCommercePolicy.TaxJarFromStreet,
					to_country = customerAddress.Country,
					to_zip = customerAddress.Zip,
					to_state = customerAddress.State,
					to_city = customerAddress.City,
					to_street = customerAddress.Street,
					amount,
					shipping = 0,
					sales_tax = taxesAmount,
					line_items = lineItems
				});
			}
			catch (Exception ex)
			{
				TalleRex.Base.Log.Log.WriteError(ex);
			}
		}

		/// <summary>
		/// Unlike the other calls, errors here are not caught and propagate to the caller.
		/// </summary>
		public TaxJarCategory[] GetTaxJarCategories()
		{
			return GetTaxJarClient()
				.Categories()
				.ConvertAll(x => new TaxJarCategory
				{
					Name = x.Name,
					ProductTaxCode = x.ProductTaxCode,
					Description = x.Description
				})
				.ToArray();
		}

		/// <summary>
		/// A new TaxjarApi is built on every call, so a token changed in the policy is picked up by
		/// the next request.
		/// </summary>
		private TaxjarApi GetTaxJarClient()
		{
			return _securityContext.ExecuteBehalf(
				1,
				() =>
				{
					var eCommercePolicy = new ECommercePolicy(1, _userController);
					var taxJarApi = new TaxjarApi(eCommercePolicy.TaxJarApiToken);

					return taxJarApi;
				});
		}
	}
}
