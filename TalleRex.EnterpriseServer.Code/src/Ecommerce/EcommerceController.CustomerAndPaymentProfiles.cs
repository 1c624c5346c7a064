/*
 * Keeps each user's customer profile and payment profiles in two places: local records held by
 * _ecommerceDataProvider, and a remote payment service reached through the owner's
 * GetAuthorizeClient. Most public methods start with an access check (AllowUpdateCustomerProfile,
 * OwnerIsEcommerceOwner or IsEcommerceCustomer) and throw E_EC_InsufficientPermissions if it
 * fails. Several updates and deletes pass the remote call to the data provider as a callback, next
 * to the local write, rather than calling it directly. CreateCustomerPaymentProfile goes through
 * CreateOrUpdateCustomerProfile first, so a customer profile exists before any payment profile is
 * attached. Product categories and subscription billing addresses are passed straight through to
 * the data provider.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.Providers.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using EnterpriseServerBase = TalleRex.EnterpriseServer.Base;
using ApiClients = TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.Base.Extensions;
using Transaction = TalleRex.Providers.Ecommerce.Transaction;
using TransactionType = TalleRex.Providers.Ecommerce.TransactionType;

namespace TalleRex.EnterpriseServer.Code.Ecommerce;

public partial class EcommerceController : IEcommerceController
{
	/// <summary>
	/// Returns the remote payment profiles the user has not stored locally yet, as at most one
	/// CustomerProfile. Users with no linked remote profile are handled by GetFreeCustomerProfiles.
	/// Business errors and "record cannot be found" failures are logged and return an empty array;
	/// any other exception is logged and rethrown.
	/// </summary>
	public CustomerProfile[] GetCustomerProfilesForImport(int userId)
	{
		using (_taskManager.StartTask("ECOMMERCE", "GetCustomerProfilesForImport", userId))
		{
			try
			{
				var customerProfile = _ecommerceDataProvider.GetCustomerProfile(userId);
				// EmptyCustomerProfileId marks a local customer with no remote profile, which
				// happens for profile types other than card or ACH. The comparison ignores case.
				if (customerProfile != null && !customerProfile.CustomerProfileId.Equals(EmptyCustomerProfileId, StringComparison.InvariantCultureIgnoreCase))
				{
					_taskManager.WriteParameter("customerProfile.CustomerProfileId", customerProfile.CustomerProfileId);
					var customerPaymentProfilesIds = _ecommerceDataProvider.GetCustomerPaymentProfiles(userId)
												.Select(p => p.CustomerPaymentProfileId)
												.ToArray();
					var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId);
					var authorizeProfile = user.GetAuthorizeClient(
					 o => o.GetCustomerProfile(customerProfile.CustomerProfileId));
					// Drops payment profiles that are already stored. Example: remote has A, B and
					// C and local has B, so A and C remain and the profile is returned.
					authorizeProfile.PaymentProfiles = authorizeProfile.PaymentProfiles
															.Where(p => !customerPaymentProfilesIds.Contains(p.CustomerPaymentProfileId))
															.ToArray();
					return authorizeProfile.PaymentProfiles.Any()
									? new[] { authorizeProfile }
									: Array.Empty<CustomerProfile>();
				}
				return GetFreeCustomerProfiles(userId);
			}
			catch (BusinessErrorException ex)
			{
				_taskManager.WriteError(ex);
				return Array.Empty<CustomerProfile>();
			}
			catch (Exception ex) when (ex.Message.Contains("The record cannot be found", StringComparison.InvariantCultureIgnoreCase))
			{
				// Reached only for exceptions whose message contains "record cannot be found",
				// such as a remote profile that no longer exists.
				_taskManager.WriteError(ex);
				return Array.Empty<CustomerProfile>();
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex);
				throw;
			}
		}
	}

	/// <summary>
	/// Saves a local customer record. If existingId is given, it first takes over that remote
	/// profile and moves it to this user. Otherwise a remote profile is created only for CreditCard
	/// or ACHBankAccount; other types store the EmptyCustomerProfileId marker.
	/// </summary>
	public void CreateCustomerProfile(CustomerProfile customerProfile, string existingId, PaymentProfileType profileType)
	{
		var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, customerProfile.MerchantCustomerId).Owner;
		if (!AllowUpdateCustomerProfile(customerProfile.MerchantCustomerId))
		{
			throw BusinessErrorCodes.Exception(BusinessErrorCodes.E_EC_InsufficientPermissions);
		}
		if (!String.IsNullOrEmpty(existingId))
		{
			// Replaces the caller's profile with the remote one, keeping only the local user id.
			// Fields supplied by the caller, such as Email, are lost.
			var existsProfile = user.GetAuthorizeClient(service => service.GetCustomerProfile(existingId));
			existsProfile.MerchantCustomerId = customerProfile.MerchantCustomerId;
			customerProfile = existsProfile;
		}
		if (!String.IsNullOrEmpty(existingId))
		{
			// Pushes the new MerchantCustomerId to the remote profile that was taken over.
			user.GetAuthorizeClient(service => service.UpdateCustomerProfile(customerProfile));
		}
		else
		{
			customerProfile.CustomerProfileId = profileType == PaymentProfileType.CreditCard || profileType == PaymentProfileType.ACHBankAccount
										? user.GetAuthorizeClient(service => service.CreateCustomerProfile(customerProfile))
										: EmptyCustomerProfileId;
		}
		_ecommerceDataProvider.CreateCustomer(customerProfile);
	}

	/// <summary>
	/// Used when the local record holds the empty marker. For card or ACH it creates the remote
	/// profile now; for other types the marker is written again.
	/// </summary>
	private void UpdateCustomerProfileForEcCustomer(CustomerProfile customerProfile, PaymentProfileType profileType)
	{
		var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, customerProfile.MerchantCustomerId).Owner;
		if (!AllowUpdateCustomerProfile(customerProfile.MerchantCustomerId))
		{
			throw BusinessErrorCodes.Exception(BusinessErrorCodes.E_EC_InsufficientPermissions);
		}
		// Clears the marker so it is not part of the profile passed to the create call.
		customerProfile.CustomerProfileId = null;
		customerProfile.CustomerProfileId = profileType == PaymentProfileType.CreditCard || profileType == PaymentProfileType.ACHBankAccount
									? user.GetAuthorizeClient(service => service.CreateCustomerProfile(customerProfile))
									: EmptyCustomerProfileId;
		_ecommerceDataProvider.UpdateCustomer(customerProfile);
	}

	/// <summary>
	/// Updates the local customer and, via the callback, the remote profile. It returns without
	/// changes if the user has any Service-type payment profile. It expects a stored profile to
	/// exist for the user.
	/// </summary>
	public void UpdateCustomerProfile(CustomerProfile customerProfile)
	{
		var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, customerProfile.MerchantCustomerId).Owner;
		if (!AllowUpdateCustomerProfile(customerProfile.MerchantCustomerId))
		{
			throw BusinessErrorCodes.Exception(BusinessErrorCodes.E_EC_InsufficientPermissions);
		}
		if (_ecommerceDataProvider.GetCustomerPaymentProfiles(customerProfile.MerchantCustomerId).Any(p => p.ProfileType == ProfileType.Service))
		{
			return;
		}
		var merchantCustomerProfile = _ecommerceDataProvider.GetCustomerProfile(customerProfile.MerchantCustomerId);
		// Takes both ids from the stored record, so a caller cannot point the update at a
		// different remote profile.
		customerProfile.MerchantCustomerId = merchantCustomerProfile.MerchantCustomerId;
		customerProfile.CustomerProfileId = merchantCustomerProfile.CustomerProfileId;
		_ecommerceDataProvider.UpdateCustomer(customerProfile, () =>
		{
			user.GetAuthorizeClient(service => service.UpdateCustomerProfile(customerProfile));
		});
	}

	/// <summary>
	/// Deletes the local customer. The remote profile is kept but detached by setting its
	/// MerchantCustomerId to 0 and sending an update.
	/// </summary>
	public void DeleteCustomerProfile(int userid)
	{
		var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userid).Owner;
		if (!AllowUpdateCustomerProfile(userid))
		{
			throw BusinessErrorCodes.Exception(BusinessErrorCodes.E_EC_InsufficientPermissions);
		}
		var customerProfile = _ecommerceDataProvider.GetCustomerProfile(userid);
		_ecommerceDataProvider.DeleteCustomer(userid, () =>
		{
			customerProfile.MerchantCustomerId = 0;
			user.GetAuthorizeClient(service => service.UpdateCustomerProfile(customerProfile));
		});
	}

	/// <summary>
	/// Ignores userid and returns the same type for every user.
	/// </summary>
	public PaymentProfileType GetDefaultPaymentProfileType(int userid)
	{
		return PaymentProfileType.CreditCard;
	}

	/// <summary>
	/// Lists every PaymentProfileType value in declaration order, regardless of user.
	/// </summary>
	public PaymentProfileType[] GetPaymentProfileTypes(int userid)
	{
		return Enum.GetValues(typeof(PaymentProfileType)).Cast<PaymentProfileType>().ToArray();
	}

	/// <summary>
	/// Returns true only if the caller may see this user, the user's owner is an ecommerce owner,
	/// and the user has either a positive user-level credit balance or a stored customer profile. A
	/// userid of 0 is always false.
	/// </summary>
	public bool IsEcommerceCustomer(int userid)
	{
		if (userid == 0)
		{
			return false;
		}
		var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userid);
		// A peer acts for its owner, so the owner's id is used as the caller id.
		var currentUserId = _securityContext.User.IsPeer ? _securityContext.User.OwnerId : _securityContext.User.UserId;
		if (userid != currentUserId)
		{
			if (user.Owner?.UserId != currentUserId && !IsAdmin())
			{
				return false;
			}
		}
		// A null Owner gives null rather than false, so this check lets such users through.
		if (user.Owner?.IsEcommerceOwner() == false)
		{
			return false;
		}
		decimal creditLimitBalance;
		if (IsUserLevelCreditLimitEnabled(userid, out creditLimitBalance) && creditLimitBalance > 0)
		{
			//Return true if this feature is enable and have credit limit balance > 0
			return true;
		}

		return _ecommerceDataProvider.GetCustomerProfile(userid) != null;
	}

	/// <summary>
	/// Creates a local customer from the user's email if none exists. If the stored record holds
	/// the empty marker, it tries to create the remote profile for the given type. Otherwise it
	/// changes nothing.
	/// </summary>
	private void CreateOrUpdateCustomerProfile(int userid, string existingCustomerProfileId, PaymentProfileType profileType)
	{
		var customerProfile = _ecommerceDataProvider.GetCustomerProfile(userid);
		if (customerProfile == null)
		{
			var user = _userController.Value.GetUser(userid);
			CreateCustomerProfile(new CustomerProfile { MerchantCustomerId = userid, Email = user.Email }, existingCustomerProfileId, profileType);
		}
		else if (customerProfile.CustomerProfileId == EmptyCustomerProfileId)
		{
			UpdateCustomerProfileForEcCustomer(customerProfile, profileType);
		}
	}

	/// <summary>
	/// Resyncs the profile email with the user account only when the two differ. It goes through
	/// UpdateCustomerProfile, so that method's permission check and Service skip still apply.
	/// </summary>
	public void UpdateCustomerProfileIfNecessary(int userId)
	{
		var customerProfile = _ecommerceDataProvider.GetCustomerProfile(userId);
		if (customerProfile != null)
		{
			var userInfo = _userController.Value.GetUser(userId);
			if (userInfo.Email != customerProfile.Email)
			{
				customerProfile.Email = userInfo.Email;
				UpdateCustomerProfile(customerProfile);
			}
		}
	}

	/// <summary>
	/// Uses the same access check as the profile update methods, not IsEcommerceCustomer.
	/// </summary>
	public EsCustomerPaymentProfile GetCustomerPaymentProfile(int userId, int id)
	{
		if (!AllowUpdateCustomerProfile(userId))
		{
			throw BusinessErrorCodes.Exception(BusinessErrorCodes.E_EC_InsufficientPermissions);
		}
		return _ecommerceDataProvider.GetCustomerPaymentProfile(userId, id);
	}

	/// <summary>
	/// Only checks that the owner is an ecommerce owner, without the customer-profile test done by
	/// IsEcommerceCustomer.
	/// </summary>
	public EsCustomerPaymentProfile[] GetCustomerPaymentProfiles(int userId)
	{
		if (!OwnerIsEcommerceOwner(userId))
		{
			throw BusinessErrorCodes.Exception(BusinessErrorCodes.E_EC_InsufficientPermissions);
		}
		return _ecommerceDataProvider.GetCustomerPaymentProfiles(userId).ToArray();
	}

	/// <summary>
	/// Stores a payment profile and returns the local id from the data provider. Unmapped
	/// ProfileType values are treated as CreditCard, so a remote customer profile is ensured for
	/// them.
	/// </summary>
	public int CreateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile, string attachedCustomerProfileId)
	{
		var paymentProfileType = customerPaymentProfile.ProfileType switch
		{
			ProfileType.Authorize => PaymentProfileType.CreditCard,
			ProfileType.CreditBalance => PaymentProfileType.CreditAccount,
			ProfileType.Service => PaymentProfileType.Service,
			_ => PaymentProfileType.CreditCard
		};
		// Must run before IsEcommerceCustomer. That check can need a stored customer profile, so a
		// first-time user would otherwise be rejected.
		CreateOrUpdateCustomerProfile(userId, attachedCustomerProfileId, paymentProfileType);

		var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;
		if (!IsEcommerceCustomer(userId))
		{
			throw BusinessErrorCodes.Exception(BusinessErrorCodes.E_EC_InsufficientPermissions);
		}
		var customer = _ecommerceDataProvider.GetCustomerProfile(userId);
		// A supplied CustomerPaymentProfileId, for example from an import, is kept as is. Service
		// and CreditBalance profiles never get a remote payment profile.
		if (customerPaymentProfile.CustomerPaymentProfileId.IsNullOrEmpty() && customerPaymentProfile.ProfileType != ProfileType.Service && customerPaymentProfile.ProfileType != ProfileType.CreditBalance)
		{
			customerPaymentProfile.CustomerPaymentProfileId = user.GetAuthorizeClient(service => service.CreateCustomerPaymentProfile(customer.CustomerProfileId, customerPaymentProfile));
		}
		return _ecommerceDataProvider.CreateCustomerPaymentProfile(userId, customerPaymentProfile);
	}

	public void UpdateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile)
	{
		var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;
		if (!IsEcommerceCustomer(userId))
		{
			throw BusinessErrorCodes.Exception(BusinessErrorCodes.E_EC_InsufficientPermissions);
		}
		var customer = _ecommerceDataProvider.GetCustomerProfile(userId);
		// The local update runs with a callback that updates the remote profile for every type
		// except CreditBalance.
		_ecommerceDataProvider.UpdateCustomerPaymentProfile(userId, customerPaymentProfile, () =>
		{
			if (customerPaymentProfile.ProfileType != ProfileType.CreditBalance)
			{
				user.GetAuthorizeClient(service => service.UpdateCustomerPaymentProfile(customer.CustomerProfileId, customerPaymentProfile));
			}
		});
	}

	/// <summary>
	/// Deletes the local payment profile. Only Authorize-type profiles trigger a remote delete in
	/// the callback. Failures are logged with the user id and profile id, then rethrown.
	/// </summary>
	public void DeleteCustomerPaymentProfile(int userId, int id)
	{
		using (_taskManager.StartTask("ECOMMERCE", "DeleteCustomerPaymentProfile", userId))
		{
			try
			{
				var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;
				if (!IsEcommerceCustomer(userId))
				{
					throw BusinessErrorCodes.Exception(BusinessErrorCodes.E_EC_InsufficientPermissions);
				}
				var customer = _ecommerceDataProvider.GetCustomerProfile(userId);
				var customerPaymentProfile = _ecommerceDataProvider.GetCustomerPaymentProfile(userId, id);
				_ecommerceDataProvider.DeleteCustomerPaymentProfile(userId, id, () =>
				{
					if (customerPaymentProfile.ProfileType != ProfileType.Authorize)
					{
						return;
					}
					try
					{
						user.GetAuthorizeClient(service => service.DeleteCustomerPaymentProfile(customer.CustomerProfileId, customerPaymentProfile.CustomerPaymentProfileId));
					}
					catch (BusinessErrorException ex) when (ex.Errors.Any(er => er.Message.Contains("The record cannot be found", StringComparison.InvariantCultureIgnoreCase)))
					{
						//ignore error.
						_taskManager.WriteWarning($"The record cannot be found in Authorize. UseId: {userId}, Id: {id}");
					}
				});
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex, $"DeleteCustomerPaymentProfile. UseId: {userId}, Id: {id}");
				throw;
			}
		}
	}

	public DataTable GetPaymentProfileTransactionsDataSource(int userId, int paymenProfileId, string sortColumn, int startRow, int maximumRows)
	{
		if (!IsEcommerceCustomer(userId))
		{
			throw BusinessErrorCodes.Exception(BusinessErrorCodes.E_EC_InsufficientPermissions);
		}
		// sortColumn, startRow and maximumRows are passed to the data provider for paging without
		// changes.
		return _ecommerceDataProvider.GetPaymentProfileTransactionsDataSource(userId, paymenProfileId, sortColumn, startRow, maximumRows);
	}

	public int GetPaymentProfileTransactionsDataSourceCount(int userId, int paymenProfileId)
	{
		if (!IsEcommerceCustomer(userId))
		{
			throw BusinessErrorCodes.Exception(BusinessErrorCodes.E_EC_InsufficientPermissions);
		}
		return _ecommerceDataProvider.GetPaymentProfileTransactionsDataSourceCount(userId, paymenProfileId);
	}

	public DataTable GetPaymentProfileTransactionsRow(int userId, int transactionId)
	{
		if (!IsEcommerceCustomer(userId))
		{
			throw BusinessErrorCodes.Exception(BusinessErrorCodes.E_EC_InsufficientPermissions);
		}
		return _ecommerceDataProvider.GetPaymentProfileTransactionsRow(userId, transactionId);
	}

	public decimal GetPaymentProfileBalance(int userid, int paymenProfileId)
	{
		if (!IsEcommerceCustomer(userid))
		{
			throw BusinessErrorCodes.Exception(BusinessErrorCodes.E_EC_InsufficientPermissions);
		}
		// The balance is the sum of the profile's stored transactions.
		return _ecommerceDataProvider.GetPaymentProfileTransactionsSum(userid, paymenProfileId);
	}

	/// <summary>
	/// Charges a stored payment profile through the remote service. The local ledger gets the
	/// negated amount: a payment of 50 is stored as -50 while the remote charge is 50.
	/// </summary>
	public void ProcessPaymentProfilePayment(int userId, int id, int paymentProfileId, decimal amount, string comment)
	{
		if (!IsEcommerceCustomer(userId))
		{
			throw BusinessErrorCodes.Exception(BusinessErrorCodes.E_EC_InsufficientPermissions);
		}
		var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;
		var customer = _ecommerceDataProvider.GetCustomerProfile(userId);
		var paymentProfile = _ecommerceDataProvider.GetCustomerPaymentProfile(userId, paymentProfileId);
		_ecommerceDataProvider.ProcessPaymentProfilePayment(userId, id, paymentProfileId, -amount, comment, (tid, t) =>
		{
			// tid comes from the data provider and is sent as the PO number, linking the remote
			// transaction to the local one. The second callback argument is unused.
			var trans = new Transaction
			{
				PoNumber = tid.ToString(),
				Amount = amount,
				PaymentProfileId = paymentProfile.CustomerPaymentProfileId,
				TransactionType = TransactionType.AuthCaptureTransaction
			};
			return user.GetAuthorizeClient(service => service.CreateTransaction(customer.CustomerProfileId, trans));
		});
	}

	/// <summary>
	/// Records a payment with no remote call. Beyond IsEcommerceCustomer, the caller must be the
	/// owner or an admin. paymentProfileId may be null, and the amount is negated as in
	/// ProcessPaymentProfilePayment.
	/// </summary>
	public void ProcessPaymentProfileOfflinePayment(int userId, int id, int? paymentProfileId, decimal amount, string comment, int[] attachmentId)
	{
		if (!IsEcommerceCustomer(userId))
		{
			throw BusinessErrorCodes.Exception(BusinessErrorCodes.E_EC_InsufficientPermissions);
		}
		var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;
		if (_securityContext.User.UserId != user.UserId && !IsAdmin())
		{
			throw BusinessErrorCodes.Exception(BusinessErrorCodes.E_EC_InsufficientPermissions);
		}
		_ecommerceDataProvider.ProcessPaymentProfileOfflinePayment(userId, id, paymentProfileId, -amount, comment, attachmentId);
	}

	/// <summary>
	/// Same ownership rule as offline payments. The amount is stored with its sign unchanged, so
	/// positive and negative adjustments are both possible.
	/// </summary>
	public void AdjustPaymentProfileBalance(int userId, int id, decimal amount, string comment, int[] attachmentId)
	{
		if (!IsEcommerceCustomer(userId))
		{
			throw BusinessErrorCodes.Exception(BusinessErrorCodes.E_EC_InsufficientPermissions);
		}
		var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;
		if (_securityContext.User.UserId != user.UserId && !IsAdmin())
		{
			throw BusinessErrorCodes.Exception(BusinessErrorCodes.E_EC_InsufficientPermissions);
		}
		_ecommerceDataProvider.AdjustPaymentProfileBalance(userId, id, amount, comment, attachmentId);
	}

	/// <summary>
	/// The category methods below pass straight to the data provider with no permission check.
	/// </summary>
	public void CreateEcProductCategory(ProductCategory category)
	{
		_ecommerceDataProvider.CreateEcProductCategory(category);
	}

	public void UpdateEcProductCategory(ProductCategory category)
	{
		_ecommerceDataProvider.UpdateEcProductCategory(category);
	}

	public void DeleteEcProductCategory(int id)
	{
		_ecommerceDataProvider.DeleteEcProductCategory(id);
	}

	public ProductCategory GetEcProductCategory(int id)
	{
		return _ecommerceDataProvider.GetEcProductCategory(id);
	}

	/// <summary>
	/// Flattens the category tree in depth-first order, with siblings sorted by name. Each name
	/// gets six &amp;nbsp; per level as a prefix, changing the Name on the returned objects.
	/// Example: root "Tools" with child "Saws" gives [Tools, six &amp;nbsp; + Saws]. Categories
	/// whose parent is not in the list never appear.
	/// </summary>
	public ProductCategory[] GetEcProductCategories(int userId)
	{
		var categories = _ecommerceDataProvider.GetEcProductCategories(userId);
		var list = new List<ProductCategory>();
		// Assigned null first so the lambda can call itself recursively.
		Action<int?, int> fillList = null;
		fillList = (parentid, level) =>
		{
			foreach (var o in categories.Where(o => o.ParentId == parentid).OrderBy(o => o.Name))
			{
				o.Name = String.Join("", Enumerable.Range(0, level).Select(o => "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;")) + o.Name;
				list.Add(o);
				fillList(o.Id, level + 1);
			}
		};
		// Starts from the roots, which are the categories whose ParentId is null.
		fillList(null, 0);
		return list.ToArray();
	}

	/// <summary>
	/// Returns the data provider's result directly, with no permission check.
	/// </summary>
	public EcSubscriptionBillingAddress GetEcSubscriptionBillingAddress(int userId, int id)
	{
		return _ecommerceDataProvider.GetEcSubscriptionBillingAddress(userId, id);
	}
}
