/*
 * Wraps the Authorize.Net SDK to manage customer profiles, payment profiles and transactions for
 * one user. Each public call builds a request that carries the merchant credentials from Settings.
 * It runs the matching SDK controller against the gateway chosen by Environment, then reads the
 * result through GetControllerResponse, which raises ErrorCodes.Throw when the gateway reports an
 * Error result. Settings and Environment are expression-bodied, so every access reads the policies
 * again under user 1, and a policy change applies from the next call. VerifySettings is the
 * exception: it tests credentials and an environment passed in by the caller and ignores the
 * stored policies.
 */
using AuthorizeNet.Api.Contracts.V1;
using AuthorizeNet.Api.Controllers;
using AuthorizeNet.Api.Controllers.Bases;
using Transaction = TalleRex.Providers.Ecommerce.Transaction;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Common;
using CustomerPaymentProfileCreditCard = TalleRex.Providers.Ecommerce.CustomerPaymentProfileCreditCard;
using CustomerPaymentProfileType = TalleRex.Providers.Ecommerce.CustomerPaymentProfileType;
using MonthCode = TalleRex.Providers.Ecommerce.MonthCode;
using TransactionType = TalleRex.Providers.Ecommerce.TransactionType;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.Ecommerce.ApiClients
{
	public class AuthorizeClient : IAuthorize
	{
		/// <summary>
		/// Only this exact, case-sensitive string, together with null or empty, selects the sandbox
		/// in GetEnvironment; any other value selects production.
		/// </summary>
		private const string SandboxEnvironment = "SANDBOX";

		private readonly Defer<IUserController> _userController;

		private readonly SecurityContext _securityContext;

		/// <summary>
		/// The user whose credit-limit and e-commerce policies supply the gateway credentials; the
		/// policies are read while running as user 1.
		/// </summary>
		private readonly int _userId;

		public AuthorizeClient(Defer<IUserController> userController, int userId, SecurityContext securityContext)
		{
			_userController = userController;
			_userId = userId;
			_securityContext = securityContext;
		}

		public merchantAuthenticationType Settings => _securityContext.ExecuteBehalf(
			1, // the service module's identity: ServerAdmin (user 1), as the other internal ExecuteBehalf calls
			() =>
				{
					// The test-environment flag comes from this credit-limit policy, while the
					// environment name and both credential pairs come from the e-commerce policy
					// below.
					var policy = new EcCreditLimitPolicy(_userId, _userController);

					var ecommercePolicy = new ECommercePolicy(_userId, _userController);

					// Determine the correct API not based on a specific user, but
					// instead based on the USE TEST ENVIRONMENT FOR AUTHORIZE policy.
					var sandbox = GetEnvironment(ecommercePolicy.AuthorizeEnvironment) == AuthorizeNet.Environment.SANDBOX || policy.UseTestEnvironmentForAuthorize;
					// The login ID and the transaction key switch together, so a test login is
					// never paired with a live key; this choice agrees with the Environment
					// property, which also means sandbox when the flag is set or the stored name
					// resolves to sandbox.
					var settings = new merchantAuthenticationType
					{
						name = sandbox
							? ecommercePolicy.AuthorizeApiLoginIDForTest
							: ecommercePolicy.AuthorizeApiLoginID,
						ItemElementName = ItemChoiceType.transactionKey,
						Item = sandbox
							? ecommercePolicy.AuthorizeApiTransactionKeyForTest
							: ecommercePolicy.AuthorizeApiTransactionKey
					};

					return settings;
				});

		/// <summary>
		/// Gives the gateway endpoint for every call except VerifySettings; it is re-evaluated each
		/// time it is read, so one method can trigger several policy lookups.
		/// </summary>
		private AuthorizeNet.Environment Environment => _securityContext.ExecuteBehalf(
			1, // the service module's identity: ServerAdmin (user 1), as the other internal ExecuteBehalf calls
			() =>
				{

					var policy = new EcCreditLimitPolicy(_userId, _userController);
					var ecommercePolicy = new ECommercePolicy(_userId, _userController);

					// With the flag set the stored name is ignored; for example, a flag of false
					// and a stored name of "PRODUCTION" give PRODUCTION, while a flag of true
					// gives SANDBOX whatever is stored.
					return GetEnvironment(!policy.UseTestEnvironmentForAuthorize ? ecommercePolicy.AuthorizeEnvironment : SandboxEnvironment);
				});

		#region Environment

		/// <summary>
		/// Reports success only when authenticateTest completes without an Error result; any
		/// exception, including the one GetControllerResponse raises for rejected credentials, is
		/// turned into false.
		/// </summary>
		public bool VerifySettings(string apiLoginId, string apiTransactionKey, string environment)
		{
			try
			{
				// create a merchant authentication object with authentication details
				var merchantAuthentication = new merchantAuthenticationType
				{
					name = apiLoginId,
					ItemElementName = ItemChoiceType.transactionKey,
					Item = apiTransactionKey
				};

				var request = new authenticateTestRequest
				{
					merchantAuthentication = merchantAuthentication
				};


				var api = new authenticateTestController(request);

				// Uses the caller's environment string rather than the policy, so credentials are
				// checked against the gateway they are meant for before they are saved.
				api.Execute(GetEnvironment(environment));


				GetControllerResponse(api);

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Null, empty or "SANDBOX" give SANDBOX; every other string, such as "PRODUCTION" or a
		/// lower-case "sandbox", gives PRODUCTION.
		/// </summary>
		private static AuthorizeNet.Environment GetEnvironment(string environment)
		{
			return !String.IsNullOrEmpty(environment) && environment != SandboxEnvironment
				? AuthorizeNet.Environment.PRODUCTION
				: AuthorizeNet.Environment.SANDBOX;
		}

		private static ANetApiResponse GetControllerResponse(object controller, bool throwIfError = true)
		{
			return
				GetControllerResponse<ANetApiResponse>(controller, throwIfError);
		}

		/// <summary>
		/// Finds the controller's response by reflection: GetApiResponse first, then
		/// GetErrorResponse if that returns null or something that is not an ANetApiResponse. The
		/// result is null when neither method yields one or when the response is not of type T.
		/// When throwIfError is true, an Error result code raises an exception carrying every
		/// message text.
		/// </summary>
		private static T GetControllerResponse<T>(object controller, bool throwIfError = true) where T : ANetApiResponse
		{
			var response =
				(controller.GetType().GetMethod("GetApiResponse")?.Invoke(controller, null) as ANetApiResponse)
				??
				(controller.GetType().GetMethod("GetErrorResponse")?.Invoke(controller, null) as ANetApiResponse);

			if (throwIfError && response != null && response.messages?.resultCode == messageTypeEnum.Error)
			{
				throw ErrorCodes.Throw(response.messages.message.Select(o => o.text).ToArray());
			}

			return response as T;
		}
		#endregion

		#region CustomerProfile

		/// <summary>
		/// Makes one call to list all profile IDs and then one further call per remaining ID.
		/// excludeIds must not be null, because the LINQ Contains call needs a source.
		/// </summary>
		public CustomerProfile[] GetCustomerProfiles(string[] excludeIds)
		{
			var request = new getCustomerProfileIdsRequest { merchantAuthentication = Settings };

			var api = new getCustomerProfileIdsController(request);
			api.Execute(Environment);

			// Profiles whose IDs appear in excludeIds are dropped before any detail request is
			// sent, so they cost no extra calls.
			var ids = GetControllerResponse<getCustomerProfileIdsResponse>(api)
				.ids
				.Where(o => !excludeIds.Contains(o))
				.ToArray();

			var profiles = new List<CustomerProfile>();
			foreach (var id in ids)
			{
				profiles.Add(GetCustomerProfile(id));
			}

			return profiles.ToArray();
		}

		public CustomerProfile GetCustomerProfile(string id)
		{
			// The expiration date is requested unmasked so that the month and year parsed below
			// are real digits.
			var request = new getCustomerProfileRequest
			{
				merchantAuthentication = Settings,
				customerProfileId = id,
				unmaskExpirationDate = true,
				unmaskExpirationDateSpecified = true
			};

			var api = new getCustomerProfileController(request);
			api.Execute(Environment);

			var response = GetControllerResponse<getCustomerProfileResponse>(api);

			return new CustomerProfile
			{
				Description = response.profile.description,
				Email = response.profile.email,
				CustomerProfileId = response.profile.customerProfileId,
				PaymentProfiles = response.profile.paymentProfiles == null
					? Array.Empty<CustomerPaymentProfile>()
					: response.profile.paymentProfiles.Select(pp =>
						{
							// A card date such as "2027-05" splits into ["2027","05"]: the last
							// field gives month 5 and the first gives year 2027. A profile with no
							// card, such as a bank account, falls back to "0000-00", so the month
							// and year become 0 and the card number is null.
							var creditCardExpirationDateFields =
								((pp.payment.Item as creditCardMaskedType)?.expirationDate ?? "0000-00").Split('-');

							return new CustomerPaymentProfile
							{
								CustomerPaymentProfileId = pp.customerPaymentProfileId,
								DefaultPaymentProfile = pp.defaultPaymentProfile,
								CreditCard = new CustomerPaymentProfileCreditCard
								{
									CardNumber = (pp.payment.Item as creditCardMaskedType)?.cardNumber,
									ExpirationDateMonth = (MonthCode)int.Parse(creditCardExpirationDateFields[creditCardExpirationDateFields.Length - 1], CultureInfo.InvariantCulture),
									ExpirationDateYear = int.Parse(creditCardExpirationDateFields[0], CultureInfo.InvariantCulture)
								},
								CustomerType = pp.customerType == customerTypeEnum.individual
									? CustomerPaymentProfileType.Individual
									: CustomerPaymentProfileType.Business,
								FirstName = pp.billTo.firstName,
								LastName = pp.billTo.lastName,
								Company = pp.billTo.company,
								Address = pp.billTo.address,
								City = pp.billTo.city,
								State = pp.billTo.state,
								Country = pp.billTo.country,
								Phone = pp.billTo.phoneNumber,
								Fax = pp.billTo.faxNumber,
								Zip = pp.billTo.zip
							};
						}).ToArray()
			};
		}

		/// <summary>
		/// Returns the profile ID assigned by the gateway, which later calls need for updates,
		/// payment profiles and transactions.
		/// </summary>
		public string CreateCustomerProfile(CustomerProfile customerProfile)
		{
			var profile = NewCustomerProfileType<customerProfileType>(customerProfile);

			var request = new createCustomerProfileRequest
			{
				merchantAuthentication = Settings,
				profile = profile
			};

			var api = new createCustomerProfileController(request);

			api.Execute(Environment);

			var response = GetControllerResponse<createCustomerProfileResponse>(api);

			return response.customerProfileId;
		}

		public void UpdateCustomerProfile(CustomerProfile customerProfile)
		{
			var profile = NewCustomerProfileType<customerProfileExType>(customerProfile);
			// The extended type carries the existing gateway ID that tells the gateway which
			// profile to overwrite; the other fields come from the shared mapping.
			profile.customerProfileId = customerProfile.CustomerProfileId;

			var request = new updateCustomerProfileRequest
			{
				merchantAuthentication = Settings,
				profile = profile
			};

			var api = new updateCustomerProfileController(request);

			api.Execute(Environment);

			GetControllerResponse(api);
		}

		public void DeleteCustomerProfile(string id)
		{
			//create the api request and set the parameters for this specific request.
			var request = new deleteCustomerProfileRequest
			{
				merchantAuthentication = Settings,
				customerProfileId = id
			};

			// instantiate the controller that will call the service
			var controller = new deleteCustomerProfileController(request);

			// The result is read only for its error check, and an Error result code throws.
			controller.Execute(Environment);

			GetControllerResponse(controller);
		}

		/// <summary>
		/// Generic so that create (customerProfileType) and update (customerProfileExType) share
		/// one mapping; MerchantCustomerId is sent in its string form.
		/// </summary>
		private T NewCustomerProfileType<T>(CustomerProfile customerProfile)
			where T : customerProfileBaseType, new()
		{
			// define the customer profile
			var profile = new T
			{
				merchantCustomerId = customerProfile.MerchantCustomerId.ToString(),
				description = customerProfile.Description,
				email = customerProfile.Email,
			};

			return profile;
		}
		#endregion

		#region CustomerPaymentProfile

		/// <summary>
		/// Returns the payment profile ID assigned by the gateway under the given customer profile.
		/// </summary>
		public string CreateCustomerPaymentProfile(string customerProfileId, CustomerPaymentProfile paymentProfile)
		{
			var customerPaymentProfileType = NewCustomerPaymentProfileType<customerPaymentProfileType>(paymentProfile);

			// create instance of request object for createCustomerPaymentProfileController controller
			var request = new createCustomerPaymentProfileRequest
			{
				merchantAuthentication = Settings,
				customerProfileId = customerProfileId,
				paymentProfile = customerPaymentProfileType,
				validationMode = Environment == AuthorizeNet.Environment.PRODUCTION
					? validationModeEnum.liveMode
					: validationModeEnum.testMode
			};

			// instantiate the controller that will call the service 
			var controller = new createCustomerPaymentProfileController(request);

			controller.Execute(Environment);

			var response = GetControllerResponse<createCustomerPaymentProfileResponse>(controller);

			return response.customerPaymentProfileId;
		}

		public void UpdateCustomerPaymentProfile(string customerProfileId, CustomerPaymentProfile paymentProfile)
		{
			var customerPaymentProfileType = NewCustomerPaymentProfileType<customerPaymentProfileExType>(paymentProfile);
			// The existing payment profile ID goes on the extended type so that the gateway
			// updates that entry instead of adding a new one.
			customerPaymentProfileType.customerPaymentProfileId = paymentProfile.CustomerPaymentProfileId;

			var request = new updateCustomerPaymentProfileRequest
			{
				merchantAuthentication = Settings,
				customerProfileId = customerProfileId,
				paymentProfile = customerPaymentProfileType,
				validationMode = Environment == AuthorizeNet.Environment.PRODUCTION
					? validationModeEnum.liveMode
					: validationModeEnum.testMode
			};

			var controller = new updateCustomerPaymentProfileController(request);

			controller.Execute(Environment);

			GetControllerResponse(controller);
		}

		public void DeleteCustomerPaymentProfile(string customerProfileId, string customerPaymentProfileId)
		{
			var request = new deleteCustomerPaymentProfileRequest
			{
				merchantAuthentication = Settings,
				customerProfileId = customerProfileId,
				customerPaymentProfileId = customerPaymentProfileId
			};

			var controller = new deleteCustomerPaymentProfileController(request);
			controller.Execute(Environment);

			GetControllerResponse(controller);
		}

		/// <summary>
		/// Shared by create and update. A null CreditCard means a bank account is sent, so
		/// BankAccount must be set in that case. defaultPaymentProfile is always sent as false.
		/// </summary>
		private static T NewCustomerPaymentProfileType<T>(CustomerPaymentProfile paymentProfile)
			where T : customerPaymentProfileType, new()
		{
			var profile = new T()
			{
				customerType = paymentProfile.CustomerType == CustomerPaymentProfileType.Individual
					? customerTypeEnum.individual
					: customerTypeEnum.business,
				defaultPaymentProfile = false,
				billTo = new customerAddressType()
				{
					firstName = paymentProfile.FirstName,
					lastName = paymentProfile.LastName,
					address = paymentProfile.Address,
					city = paymentProfile.City,
					company = paymentProfile.Company,
					country = paymentProfile.Country,
					faxNumber = paymentProfile.Fax,
					phoneNumber = paymentProfile.Phone,
					state = paymentProfile.State,
					zip = paymentProfile.Zip
				},
				payment = new paymentType()
				{
					// Standard api calls would pass in a value for creditcard or banlAccount payment
					Item = paymentProfile.CreditCard == null
						? new bankAccountType()
						{
							accountNumber = paymentProfile.BankAccount.AccountNumber,
							accountType = paymentProfile.BankAccount.AccountType,
							bankName = paymentProfile.BankAccount.BankName,
							nameOnAccount = paymentProfile.BankAccount.NameOnAccount,
							routingNumber = paymentProfile.BankAccount.AbaRoutingNumber
						}
						: new creditCardType()
						{
							cardCode = paymentProfile.CreditCard.CardCode,
							cardNumber = paymentProfile.CreditCard.CardNumber,
							expirationDate =
								$"{((int)paymentProfile.CreditCard.ExpirationDateMonth):00}" +
								$"{(paymentProfile.CreditCard.ExpirationDateYear - 2000):00}"
						}
				}
			};
			return profile;
		}

		#endregion

		#region Transaction

		/// <summary>
		/// Charges or refunds against stored customer and payment profile IDs and returns the
		/// gateway transaction ID. Every TransactionType other than AuthCaptureTransaction is sent
		/// as a refund.
		/// </summary>
		public string CreateTransaction(string customerProfileId, Transaction transaction)
		{
			// define the merchant information (merchant id and password)
			var merchantAuthentication = Settings;

			// define the amount of the transaction
			var transactionRequest = new transactionRequestType
			{
				profile = new customerProfilePaymentType
				{
					customerProfileId = customerProfileId,
					createProfile = false,
					paymentProfile = new paymentProfile
					{
						paymentProfileId = transaction.PaymentProfileId
					}
				},
				poNumber = transaction.PoNumber,
				amount = transaction.Amount,
				transactionType = transaction.TransactionType == TransactionType.AuthCaptureTransaction
					? "authCaptureTransaction"
					: "refundTransaction"
			};

			// assemble the complete transaction request
			var request = new createTransactionRequest
			{
				merchantAuthentication = merchantAuthentication,
				transactionRequest = transactionRequest
			};

			// instantiate the controller that will call the service
			var controller = new createTransactionController(request);

			// The response is read with throwIfError off so that the transaction-level errors,
			// which are more specific, can be checked first below.
			controller.Execute(Environment);

			// get response for transaction
			var response = GetControllerResponse<createTransactionResponse>(controller, false);

			// A non-empty errors array raises its errorText values even when the overall result
			// code is not Error.
			if (response.transactionResponse.errors is { Length: > 0 })
			{
				throw ErrorCodes.Throw(response.transactionResponse.errors.Select(o => o.errorText).ToArray());
			}

			// This general check comes second, so it raises an exception only when there were no
			// transaction-level errors.
			if (response.messages?.resultCode == messageTypeEnum.Error)
			{
				throw ErrorCodes.Throw(response.messages.message.Select(o => o.text).ToArray());
			}

			return response.transactionResponse.transId;
		}

		/// <summary>
		/// Maps a subset of the gateway's transaction record; SubmitTime is the gateway's local
		/// submit time, not UTC.
		/// </summary>
		public TransactionDetails GetTransactionDetails(string id)
		{
			// define the merchant information (merchant id and password)
			var merchantAuthentication = Settings;

			// assemble the complete transaction request
			var request = new getTransactionDetailsRequest
			{
				merchantAuthentication = merchantAuthentication,
				transId = id
			};

			// instantiate the controller that will call the service
			var controller = new getTransactionDetailsController(request);

			controller.Execute(Environment);

			// An Error result code, such as one for an unknown ID, throws here before any field is
			// read.
			var response = GetControllerResponse<getTransactionDetailsResponse>(controller);

			return new TransactionDetails
			{
				Id = response.transaction.transId,
				AuthCode = response.transaction.authCode,
				AuthAmount = response.transaction.authAmount,
				ResponseReasonDescription = response.transaction.responseReasonDescription,
				SubmitTime = response.transaction.submitTimeLocal,
				SettleAmount = response.transaction.settleAmount,
				Status = response.transaction.transactionStatus
			};
		}
		#endregion
	}
}
