/*
 * Calls a payment gateway's REST API to send ACH payments, check their status and test
 * connectivity. Each public method goes through CallWellsFargoGateway, which builds a caller, adds
 * the company id and a fresh request id header, runs the supplied action and turns exceptions into
 * a result object instead of throwing. Environment and credentials are read again from the
 * ECommercePolicy for _userId on every property access. An OAuth client-credentials token is
 * fetched on first use and kept in _wellsFargoApiKey for the life of the instance. Outside the
 * sandbox, certificate bytes found by thumbprint in the local machine's personal store are cached
 * in _certificates and given to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo;
using TalleRex.EnterpriseServer.Code.Ecommerce.ApiClients.Http;
using TalleRex.EnterpriseServer.Code.Users;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.Ecommerce.ApiClients
{
	public class WellsFargoGateway : IWellsFargoGateway
	{
		/// <summary>
		/// Maps a thumbprint to raw certificate bytes, so the store is searched once per thumbprint
		/// per instance.
		/// </summary>
		private readonly Dictionary<string, byte[]> _certificates = new Dictionary<string, byte[]>();
		private readonly Defer<IUserController> _userController;
		private readonly int _userId;

		private readonly Dictionary<WellsFargoEnvironment, string> _wellsFargoGatewayApiUrl = new Dictionary<WellsFargoEnvironment, string>
		{
			{ WellsFargoEnvironment.Sandbox, "https://api-sandbox.wellsfargo.com" },
			{ WellsFargoEnvironment.Validation, "https://api-certification.wellsfargo.com" },
			{ WellsFargoEnvironment.Production, "https://api.wellsfargo.com" }
		};

		private readonly Dictionary<WellsFargoEnvironment, string> _wellsFargoOAuthApiUrl = new Dictionary<WellsFargoEnvironment, string>
		{
			{ WellsFargoEnvironment.Sandbox ,"https://api-sandbox.wellsfargo.com/oauth2/v1/token"},
			{ WellsFargoEnvironment.Validation ,"https://api-certification.wellsfargo.com/oauth2/v1/token"},
			{ WellsFargoEnvironment.Production ,"https://api.wellsfargo.com/oauth2/v1/token"}
		};

		/// <summary>
		/// Access token, empty until the first call to GetWellsFargoGatewayApiClient fills it.
		/// </summary>
		private string _wellsFargoApiKey;

		public WellsFargoGateway(int userId, Defer<IUserController> userController)
		{
			_userId = userId;
			_userController = userController;
		}

		/// <summary>
		/// An exact, case-sensitive match: a policy value of "production" does not select
		/// production.
		/// </summary>
		private bool UseProductionEnvironment
		{
			get
			{
				var eCommercePolicy = new ECommercePolicy(_userId, _userController);

				return eCommercePolicy.AuthorizeEnvironment == "PRODUCTION";
			}
		}

		private bool UseValidationEnvironment
		{
			get
			{
				var eCommercePolicy = new ECommercePolicy(_userId, _userController);

				return eCommercePolicy.AuthorizeEnvironment == "VALIDATION";
			}
		}

		/// <summary>
		/// Validation and production each use their own thumbprint. Any other environment setting
		/// falls to the sandbox branch, which shares the test keys with validation and uses an
		/// empty thumbprint because sandbox callers get no certificate.
		/// </summary>
		private WellsFargoCredentials WellsFargoCredentials
		{
			get
			{
				var eCommercePolicy = new ECommercePolicy(_userId, _userController);
				var credentials = new WellsFargoCredentials();
				if (UseValidationEnvironment)
				{
					credentials.CompanyId = eCommercePolicy.WellsFargoGatewayCompanyId;
					credentials.ConsumerKey = eCommercePolicy.WellsFargoApiConsumerKeyForTest;
					credentials.ConsumerSecret = eCommercePolicy.WellsFargoApiConsumerSecretForTest;
					credentials.CertificateThumbprint = eCommercePolicy.WellsFargoValidationCertificateThumbprint;
				}
				else if (UseProductionEnvironment)
				{
					credentials.CompanyId = eCommercePolicy.WellsFargoGatewayCompanyId;
					credentials.ConsumerKey = eCommercePolicy.WellsFargoApiConsumerKey;
					credentials.ConsumerSecret = eCommercePolicy.WellsFargoApiConsumerSecret;
					credentials.CertificateThumbprint = eCommercePolicy.WellsFargoProductionCertificateThumbprint;
				}
				else
				{
					credentials.CompanyId = eCommercePolicy.WellsFargoGatewayCompanyId;
					credentials.ConsumerKey = eCommercePolicy.WellsFargoApiConsumerKeyForTest;
					credentials.ConsumerSecret = eCommercePolicy.WellsFargoApiConsumerSecretForTest;
					credentials.CertificateThumbprint = string.Empty;
				}

				return credentials;
			}
		}

		/// <summary>
		/// Each check builds a new ECommercePolicy, so one read of this property can load the
		/// policy twice. Any value other than the two names maps to Sandbox.
		/// </summary>
		private WellsFargoEnvironment WellsFargoEnvironment
		{
			get
			{
				if (UseProductionEnvironment)
				{
					return WellsFargoEnvironment.Production;
				}

				if (UseValidationEnvironment)
				{
					return WellsFargoEnvironment.Validation;
				}

				return WellsFargoEnvironment.Sandbox;
			}
		}

		/// <summary>
		/// Uses the credentials and environment passed in rather than the policy's, and copies the
		/// reply's "response" field into AdditionalInfo.
		/// </summary>
		public WellsFargoResultObject HelloWellsFargo(WellsFargoCredentials credentials, WellsFargoEnvironment environment)
		{
			return CallWellsFargoGateway(
				credentials,
				environment,
				(client, wellsFargoResultObject) =>
				{
					var response = client.GetAsync<Newtonsoft.Json.Linq.JObject>(_wellsFargoGatewayApiUrl[environment] + "/utilities/v1/hello-wellsfargo").Result;
					wellsFargoResultObject.AdditionalInfo = response["response"].Value<string>();
				});
		}

		/// <summary>
		/// Wait makes task failures arrive wrapped in an AggregateException, which
		/// CallWellsFargoGateway unpacks. Nothing beyond IsSuccess is set on success.
		/// </summary>
		public WellsFargoResultObject OriginateACHPayment(ACHPayment payment)
		{
			return CallWellsFargoGateway(
				WellsFargoCredentials,
				WellsFargoEnvironment,
				(caller, o) => { caller.PostAsync(_wellsFargoGatewayApiUrl[WellsFargoEnvironment] + "/ach/v1/payments", payment).Wait(); });
		}

		/// <summary>
		/// The lambda writes the captured paymentStatus. It stays Undefined if the call fails
		/// before parsing. Enum.Parse needs the returned text to match a member name exactly, and a
		/// parse failure is caught like any other error.
		/// </summary>
		public ACHPaymentStatusResult CheckACHPaymentStatus(string paymentId)
		{
			var paymentStatus = PaymentStatus.Undefined;

			return new ACHPaymentStatusResult(
				CallWellsFargoGateway(
					WellsFargoCredentials,
					WellsFargoEnvironment,
					(client, wellsFargoResultObject) =>
					{
						var response = client.GetAsync<Newtonsoft.Json.Linq.JObject>(_wellsFargoGatewayApiUrl[WellsFargoEnvironment] + "/ach/v1/payments/" + paymentId).Result;
						var statusString = response["payment_status"].Value<string>();
						paymentStatus = (PaymentStatus)Enum.Parse(typeof(PaymentStatus), statusString);
					}))
			{
				PaymentStatus = paymentStatus
			};
		}

		private WellsFargoResultObject CallWellsFargoGateway(
			WellsFargoCredentials credentials,
			WellsFargoEnvironment environment,
			Action<WellsFargoRestApiCaller, WellsFargoResultObject> action)
		{
			// Starts as a success; only the catch blocks below can change it.
			var result = new WellsFargoResultObject
			{
				IsSuccess = true
			};

			try
			{
				var client = GetWellsFargoGatewayApiClient(credentials, environment);
				client.AddRequestHeader("gateway-company-id", credentials.CompanyId);
				client.AddRequestHeader("request-id", Guid.NewGuid().ToString("N"));

				// With a null action only the client is built and the headers set, and the result
				// stays successful.
				action?.Invoke(client, result);
			}
			catch (AggregateException aex)
			{
				// Gateway errors from each inner exception are merged into one result. Other inner
				// exceptions are recorded one by one, all with the outer message.
				foreach (var innerException in aex.InnerExceptions)
				{
					if (innerException is WellsFargoRequestException e)
					{
						result.IsSuccess = false;
						result.WellsFargoErrors.AddRange(e.WellsFargoErrors);
						result.ErrorCodes.AddRange(e.WellsFargoErrors.Select(er => er.ErrorCode + " " + er.Description));
					}
					else
					{
						result.AddError(aex.Message, innerException);
					}
				}
			}
			catch (WellsFargoRequestException wfx)
			{
				result.WellsFargoErrors = wfx.WellsFargoErrors.ToList();

				result.ErrorCodes.AddRange(result.WellsFargoErrors.Select(er => er.ErrorCode + " " + er.Description));

				// On this path the result fails only when the exception carries at least one
				// error; an empty error list leaves IsSuccess true.
				result.IsSuccess = !result.WellsFargoErrors.Any();
			}
			catch (Exception ex)
			{
				result.AddError(ex.Message, ex);
			}

			return result;
		}

		private WellsFargoRestApiCaller GetWellsFargoGatewayApiClient(WellsFargoCredentials credentials, WellsFargoEnvironment environment)
		{
			// The token request uses the key and secret of the first credentials seen. Once set,
			// the token is reused for later calls whatever credentials or environment they pass.
			if (string.IsNullOrEmpty(_wellsFargoApiKey))
			{
				var client = new WellsFargoRestApiCaller(credentials.ConsumerKey, credentials.ConsumerSecret);
				var response = client.PostAsync<Newtonsoft.Json.Linq.JObject>(
					_wellsFargoOAuthApiUrl[environment],
					"grant_type=client_credentials&scope=ACH-Payments ACH-Payments-Status",
					"application/x-www-form-urlencoded"
				)
					.Result;

				_wellsFargoApiKey = response["access_token"].Value<string>();
			}

			// Sandbox calls carry only the token, so no certificate lookup happens and the empty
			// thumbprint is never used as a key.
			if (environment == WellsFargoEnvironment.Sandbox)
			{
				return new WellsFargoRestApiCaller(_wellsFargoApiKey);
			}

			if (!_certificates.ContainsKey(credentials.CertificateThumbprint))
			{
				var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);

				store.Open(OpenFlags.OpenExistingOnly);
				// Passing false to Find includes certificates that fail validation. If several
				// match, the last one found is kept. Reset releases each certificate's resources
				// after its bytes are copied.
				foreach (var cert in store.Certificates.Find(X509FindType.FindByThumbprint, credentials.CertificateThumbprint, false))
				{
					_certificates[credentials.CertificateThumbprint] = cert.RawData;
					cert.Reset();
				}

				store.Close();
			}

			// Reads the cached bytes for this thumbprint, filled by the lookup above.
			return new WellsFargoRestApiCaller(_wellsFargoApiKey, _certificates[credentials.CertificateThumbprint]);
		}
	}
}
