/*
 * Acts as an e-commerce provider that manages Authorize.Net customer profiles, payment profiles
 * and transactions, and uses TaxJar for sales tax. Most Authorize.Net methods follow one pattern:
 * build a request, attach credentials from Settings, create the matching controller, execute it
 * against Environment, then hand the controller to GetControllerResponse, which reads the reply
 * and throws when the result code is Error. Credentials and environment are read again from
 * ProviderSettings on every access, so a settings change takes effect on the next call. TaxJar
 * methods create a new client per call, and most of them log failures and return a fallback
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Taxjar;

namespace TalleRex.Providers.Ecommerce.Authorize
{
    public class Authorize : TalleRex.Providers.HostingServiceProviderBase, IEcommerce
    {
        /// <summary>
        /// ServicePointManager.SecurityProtocol is process-wide, so each construction of this
        /// provider replaces whatever protocol set was there before for every later connection in
        /// the process that relies on it.
        /// </summary>
        public Authorize()
        {
            // set default TLS version
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Marker value for the sandbox. Environment passes it to GetEnvironment when
        /// UseTestEnvironment is true, and GetEnvironment compares the configured "Environment"
        /// setting against it.
        /// </summary>
        private const string SandboxEnvironment = "SANDBOX";

        /// <summary>
        /// Builds a new authentication object on each get. The test login and key are used only
        /// when Environment resolves to SANDBOX; otherwise the live ApiLoginID and
        /// ApiTransactionKey are used. Because Environment re-parses settings, each access reads
        /// ProviderSettings again.
        /// </summary>
        public AuthorizeNet.Api.Contracts.V1.merchantAuthenticationType Settings
        {
            get
            {
                return new AuthorizeNet.Api.Contracts.V1.merchantAuthenticationType
                {
                    name = Environment == AuthorizeNet.Environment.SANDBOX ? ProviderSettings["ApiLoginIDForTest"] : ProviderSettings["ApiLoginID"],
                    ItemElementName = AuthorizeNet.Api.Contracts.V1.ItemChoiceType.transactionKey,
                    Item = Environment == AuthorizeNet.Environment.SANDBOX ? ProviderSettings["ApiTransactionKeyForTest"] : ProviderSettings["ApiTransactionKey"]
                };
            }
        }

        /// <summary>
        /// UseTestEnvironment wins only when bool.TryParse succeeds and yields true. For example,
        /// "True" forces the sandbox, while "yes" fails to parse and falls through to the
        /// "Environment" setting.
        /// </summary>
        private AuthorizeNet.Environment Environment => bool.TryParse(ProviderSettings["UseTestEnvironment"], out var b) && b ? GetEnvironment(SandboxEnvironment) : GetEnvironment(ProviderSettings["Environment"]);

        /// <summary>
        /// Checks caller-supplied credentials and environment rather than the stored ones, so
        /// settings can be tested before they are saved. Any exception, including the one
        /// GetControllerResponse throws for an Error result, becomes false. True is returned
        /// whenever no exception escapes.
        /// </summary>
        public bool VerifySettings(string apiLoginId, string apiTransactionKey, string environment)
        {
            try
            {
                var request = new AuthorizeNet.Api.Contracts.V1.authenticateTestRequest();
                request.merchantAuthentication = new AuthorizeNet.Api.Contracts.V1.merchantAuthenticationType
                {
                    name = apiLoginId,
                    ItemElementName = AuthorizeNet.Api.Contracts.V1.ItemChoiceType.transactionKey,
                    Item = apiTransactionKey
                };

                var controller = new AuthorizeNet.Api.Controllers.authenticateTestController(request);
                controller.Execute(GetEnvironment(environment));
                GetControllerResponse(controller);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Any non-empty value other than exactly "SANDBOX" selects production. Null or empty
        /// selects the sandbox. The comparison is case-sensitive, so "sandbox" in lower case maps
        /// to PRODUCTION.
        /// </summary>
        private static AuthorizeNet.Environment GetEnvironment(string environment)
        {
            if (!string.IsNullOrEmpty(environment) && environment != SandboxEnvironment)
            {
                return AuthorizeNet.Environment.PRODUCTION;
            }

            return AuthorizeNet.Environment.SANDBOX;
        }

        /// <summary>
        /// Overload for callers that only need the error check and not a typed response.
        /// </summary>
        private static AuthorizeNet.Api.Contracts.V1.ANetApiResponse GetControllerResponse(object controller, bool throwIfError = true)
        {
            return GetControllerResponse<AuthorizeNet.Api.Contracts.V1.ANetApiResponse>(controller, throwIfError);
        }

        /// <summary>
        /// The controller arrives as object, so its response methods are found by name through
        /// reflection. This lets one helper serve every controller type.
        /// </summary>
        private static T GetControllerResponse<T>(object controller, bool throwIfError = true) where T : AuthorizeNet.Api.Contracts.V1.ANetApiResponse
        {
            var response = controller.GetType().GetMethod("GetApiResponse").Invoke(controller, null) as AuthorizeNet.Api.Contracts.V1.ANetApiResponse;

            // When GetApiResponse yields nothing, the error response is tried instead, so failures
            // still reach the result-code check below.
            if (response == null)
            {
                response = controller.GetType().GetMethod("GetErrorResponse").Invoke(controller, null) as AuthorizeNet.Api.Contracts.V1.ANetApiResponse;
            }

            // With throwIfError false, an Error result is returned to the caller instead of
            // thrown. The 'as T' cast yields null rather than throwing when the object is not a T,
            // which is why such callers use null-conditional access.
            if (throwIfError && response != null && response.messages?.resultCode == AuthorizeNet.Api.Contracts.V1.messageTypeEnum.Error)
            {
                // Collects every message text into one array and throws whatever ErrorCodes.Throw
                // returns.
                throw TalleRex.Providers.Common.ErrorCodes.Throw(response.messages.message.Select(o => o.text).ToArray(), false);
            }

            return response as T;
        }

        public override bool IsInstalled()
        {
            // always true, no need to query local Authorize API
            return true;
        }

        #region dealing with customer profiles

        /// <summary>
        /// Takes one round trip for the id list, then one GetCustomerProfile call per remaining id.
        /// A failure on any single profile throws and discards the whole list. A null excludeIds
        /// throws as soon as an id is tested, but not when the account has no profiles.
        /// </summary>
        public CustomerProfile[] GetCustomerProfiles(string[] excludeIds)
        {
            var request = new AuthorizeNet.Api.Contracts.V1.getCustomerProfileIdsRequest();
            request.merchantAuthentication = Settings;

            var controller = new AuthorizeNet.Api.Controllers.getCustomerProfileIdsController(request);
            controller.Execute(Environment);

            var ids = GetControllerResponse<AuthorizeNet.Api.Contracts.V1.getCustomerProfileIdsResponse>(controller).ids.Where(o => !excludeIds.Contains(o)).ToArray();

            var customerProfiles = new System.Collections.Generic.List<CustomerProfile>();
            foreach (var id in ids)
            {
                customerProfiles.Add(GetCustomerProfile(id));
            }

            return customerProfiles.ToArray();
        }

        /// <summary>
        /// Only description, email and profile id are mapped back. MerchantCustomerId is not filled
        /// from the response.
        /// </summary>
        public CustomerProfile GetCustomerProfile(string id)
        {
            var request = new AuthorizeNet.Api.Contracts.V1.getCustomerProfileRequest();
            request.merchantAuthentication = Settings;
            request.customerProfileId = id;

            var controller = new AuthorizeNet.Api.Controllers.getCustomerProfileController(request);
            controller.Execute(Environment);

            var response = GetControllerResponse<AuthorizeNet.Api.Contracts.V1.getCustomerProfileResponse>(controller);

            return new CustomerProfile
            {
                Description = response.profile.description,
                Email = response.profile.email,
                CustomerProfileId = response.profile.customerProfileId
            };
        }

        /// <summary>
        /// Create uses the base profile type, which carries no profile id. It returns the id
        /// Authorize.Net assigns.
        /// </summary>
        public string CreateCustomerProfile(CustomerProfile customerProfile)
        {
            var customerProfileType = NewCustomerProfileType<AuthorizeNet.Api.Contracts.V1.customerProfileType>(customerProfile);

            var request = new AuthorizeNet.Api.Contracts.V1.createCustomerProfileRequest();
            request.merchantAuthentication = Settings;
            request.profile = customerProfileType;

            var controller = new AuthorizeNet.Api.Controllers.createCustomerProfileController(request);
            controller.Execute(Environment);

            var response = GetControllerResponse<AuthorizeNet.Api.Contracts.V1.createCustomerProfileResponse>(controller);

            return response.customerProfileId;
        }

        /// <summary>
        /// The Ex type is needed because it carries customerProfileId, which tells the service
        /// which profile to overwrite.
        /// </summary>
        public void UpdateCustomerProfile(CustomerProfile customerProfile)
        {
            var customerProfileType = NewCustomerProfileType<AuthorizeNet.Api.Contracts.V1.customerProfileExType>(customerProfile);
            customerProfileType.customerProfileId = customerProfile.CustomerProfileId;

            var request = new AuthorizeNet.Api.Contracts.V1.updateCustomerProfileRequest();
            request.merchantAuthentication = Settings;
            request.profile = customerProfileType;

            var controller = new AuthorizeNet.Api.Controllers.updateCustomerProfileController(request);
            controller.Execute(Environment);

            GetControllerResponse(controller);
        }

        public void DeleteCustomerProfile(string id)
        {
            var request = new AuthorizeNet.Api.Contracts.V1.deleteCustomerProfileRequest();
            request.merchantAuthentication = Settings;
            request.customerProfileId = id;

            var controller = new AuthorizeNet.Api.Controllers.deleteCustomerProfileController(request);
            controller.Execute(Environment);

            GetControllerResponse(controller);
        }

        /// <summary>
        /// Generic so that create and update share one field mapping. The new() constraint lets
        /// either contract type be constructed here.
        /// </summary>
        private T NewCustomerProfileType<T>(CustomerProfile customerProfile) where T : AuthorizeNet.Api.Contracts.V1.customerProfileBaseType, new()
        {
            var customerProfileType = new T();

            customerProfileType.merchantCustomerId = customerProfile.MerchantCustomerId.ToString();
            customerProfileType.description = customerProfile.Description;
            customerProfileType.email = customerProfile.Email;

            return customerProfileType;
        }

        #endregion

        #region dealing with customer payment profiles

        /// <summary>
        /// Production uses liveMode validation and every other environment uses testMode.
        /// Environment is evaluated again for Execute, so both reads must agree on the settings.
        /// </summary>
        public string CreateCustomerPaymentProfile(string customerProfileId, CustomerPaymentProfile paymentProfile)
        {
            var paymentProfileType = NewCustomerPaymentProfileType<AuthorizeNet.Api.Contracts.V1.customerPaymentProfileType>(paymentProfile);

            var request = new AuthorizeNet.Api.Contracts.V1.createCustomerPaymentProfileRequest();
            request.merchantAuthentication = Settings;
            request.customerProfileId = customerProfileId;
            request.paymentProfile = paymentProfileType;
            request.validationMode = Environment == AuthorizeNet.Environment.PRODUCTION ? AuthorizeNet.Api.Contracts.V1.validationModeEnum.liveMode : AuthorizeNet.Api.Contracts.V1.validationModeEnum.testMode;

            var controller = new AuthorizeNet.Api.Controllers.createCustomerPaymentProfileController(request);
            controller.Execute(Environment);

            var response = GetControllerResponse<AuthorizeNet.Api.Contracts.V1.createCustomerPaymentProfileResponse>(controller);

            return response.customerPaymentProfileId;
        }

        /// <summary>
        /// As with customer profiles, the Ex type adds the payment profile id that identifies the
        /// record to replace.
        /// </summary>
        public void UpdateCustomerPaymentProfile(string customerProfileId, CustomerPaymentProfile paymentProfile)
        {
            var paymentProfileType = NewCustomerPaymentProfileType<AuthorizeNet.Api.Contracts.V1.customerPaymentProfileExType>(paymentProfile);
            paymentProfileType.customerPaymentProfileId = paymentProfile.CustomerPaymentProfileId;

            var request = new AuthorizeNet.Api.Contracts.V1.updateCustomerPaymentProfileRequest();
            request.merchantAuthentication = Settings;
            request.customerProfileId = customerProfileId;
            request.paymentProfile = paymentProfileType;
            request.validationMode = Environment == AuthorizeNet.Environment.PRODUCTION ? AuthorizeNet.Api.Contracts.V1.validationModeEnum.liveMode : AuthorizeNet.Api.Contracts.V1.validationModeEnum.testMode;

            var controller = new AuthorizeNet.Api.Controllers.updateCustomerPaymentProfileController(request);
            controller.Execute(Environment);

            GetControllerResponse(controller);
        }

        public void DeleteCustomerPaymentProfile(string customerProfileId, string customerPaymentProfileId)
        {
            var request = new AuthorizeNet.Api.Contracts.V1.deleteCustomerPaymentProfileRequest();
            request.merchantAuthentication = Settings;
            request.customerProfileId = customerProfileId;
            request.customerPaymentProfileId = customerPaymentProfileId;

            var controller = new AuthorizeNet.Api.Controllers.deleteCustomerPaymentProfileController(request);
            controller.Execute(Environment);

            GetControllerResponse(controller);
        }

        /// <summary>
        /// Any CustomerType other than Individual maps to business, and the new profile is never
        /// marked as default. The payment is a bank account when CreditCard is null, so BankAccount
        /// must then be set or the mapping throws.
        /// </summary>
        private static T NewCustomerPaymentProfileType<T>(CustomerPaymentProfile paymentProfile) where T : AuthorizeNet.Api.Contracts.V1.customerPaymentProfileType, new()
        {
            var profileType = new T()
            {
                customerType = paymentProfile.CustomerType == CustomerPaymentProfileType.Individual
                    ? AuthorizeNet.Api.Contracts.V1.customerTypeEnum.individual
                    : AuthorizeNet.Api.Contracts.V1.customerTypeEnum.business,
                defaultPaymentProfile = false,
                billTo = new AuthorizeNet.Api.Contracts.V1.customerAddressType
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
                payment = new AuthorizeNet.Api.Contracts.V1.paymentType()
                {
                    Item = paymentProfile.CreditCard == null ?
                    (object)new AuthorizeNet.Api.Contracts.V1.bankAccountType
                    {
                        // Reached only when CreditCard is null; dereferences BankAccount directly.
                        accountNumber = paymentProfile.BankAccount.AccountNumber,
                        accountType = paymentProfile.BankAccount.AccountType,
                        bankName = paymentProfile.BankAccount.BankName,
                        nameOnAccount = paymentProfile.BankAccount.NameOnAccount,
                        routingNumber = paymentProfile.BankAccount.AbaRoutingNumber
                    } :
                    new AuthorizeNet.Api.Contracts.V1.creditCardType()
                    {
                        cardCode = paymentProfile.CreditCard.CardCode,
                        cardNumber = paymentProfile.CreditCard.CardNumber,
                        expirationDate = $"{((int)paymentProfile.CreditCard.ExpirationDateMonth).ToString("00")}{(paymentProfile.CreditCard.ExpirationDateYear - 2000).ToString("00")}"
                    }
                }
            };

            return profileType;
        }

        #endregion

        #region dealing with transactions

        /// <summary>
        /// Charges or refunds against a stored payment profile without creating a new one. Any
        /// TransactionType other than AuthCaptureTransaction is sent as a refund.
        /// </summary>
        public string CreateTransaction(string customerProfileId, Transaction transaction)
        {
            var transactionRequest = new AuthorizeNet.Api.Contracts.V1.transactionRequestType
            {
                profile = new AuthorizeNet.Api.Contracts.V1.customerProfilePaymentType
                {
                    customerProfileId = customerProfileId,
                    createProfile = false,
                    paymentProfile = new AuthorizeNet.Api.Contracts.V1.paymentProfile()
                    {
                        paymentProfileId = transaction.PaymentProfileId,
                    }
                },

                poNumber = transaction.PoNumber,

                amount = transaction.Amount,

                transactionType = transaction.TransactionType == TransactionType.AuthCaptureTransaction ? AuthorizeNet.Api.Contracts.V1.transactionTypeEnum.authCaptureTransaction.ToString() : AuthorizeNet.Api.Contracts.V1.transactionTypeEnum.refundTransaction.ToString()
            };

            var request = new AuthorizeNet.Api.Contracts.V1.createTransactionRequest();
            request.merchantAuthentication = Settings;
            request.transactionRequest = transactionRequest;

            var controller = new AuthorizeNet.Api.Controllers.createTransactionController(request);
            controller.Execute(Environment);

            // throwIfError is false so that transaction-level errors, which are more specific, can
            // be reported before the general result code is checked.
            var response = GetControllerResponse<AuthorizeNet.Api.Contracts.V1.createTransactionResponse>(controller, false);

            if (response?.transactionResponse?.errors?.Length > 0)
            {
                throw TalleRex.Providers.Common.ErrorCodes.Throw(response.transactionResponse.errors.Select(o => o.errorText).ToArray(), false);
            }

            if (response?.messages?.resultCode == AuthorizeNet.Api.Contracts.V1.messageTypeEnum.Error)
            {
                throw TalleRex.Providers.Common.ErrorCodes.Throw(response.messages.message.Select(o => o.text).ToArray(), false);
            }

            return response.transactionResponse.transId;
        }

        /// <summary>
        /// SubmitTime is taken from the local submit time field in the response, not the UTC one.
        /// </summary>
        public TransactionDetails GetTransactionDetails(string id)
        {
            var request = new AuthorizeNet.Api.Contracts.V1.getTransactionDetailsRequest();
            request.merchantAuthentication = Settings;
            request.transId = id;

            var controller = new AuthorizeNet.Api.Controllers.getTransactionDetailsController(request);
            controller.Execute(Environment);

            var response = GetControllerResponse<AuthorizeNet.Api.Contracts.V1.getTransactionDetailsResponse>(controller);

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

        #region dealing with taxes using TaxJar as a provider

        /// <summary>
        /// Builds a new client from the stored token on every call, so a changed token is used
        /// immediately.
        /// </summary>
        public TaxjarApi GetTaxJarClient()
        {
            return new TaxjarApi(ProviderSettings["TaxJarApiToken"]);
        }

        /// <summary>
        /// Validates a caller-supplied token by making a real rates lookup for the address. Any
        /// failure is logged and reported as false.
        /// </summary>
        public bool VerifyTaxJarSettings(string apiToken, TaxJarAddress address)
        {
            try
            {
                var taxjarClient = new TaxjarApi(apiToken);
                taxjarClient.RatesForLocation(address.Zip, new { street = address.Street, city = address.City, state = address.State, country = address.Country });
                return true;
            }
            catch (Exception e)
            {
                Core.Log.WriteError(e);
                return false;
            }
        }

        /// <summary>
        /// Fills only a missing State or City from TaxJar's rates response and keeps values that
        /// were provided. The caller's object is changed in place and returned. Null signals a
        /// failed lookup.
        /// </summary>
        public TaxJarAddress VerifyTaxJarAddress(TaxJarAddress address)
        {
            try
            {
                var response = GetTaxJarClient().RatesForLocation(address.Zip,
                                                       new
                                                       {
                                                           street = address.Street,
                                                           city = address.City,
                                                           state = address.State,
                                                           country = address.Country
                                                       });
                if (string.IsNullOrEmpty(address.State))
                {
                    address.State = response.State;
                }

                if (string.IsNullOrEmpty(address.City))
                {
                    address.City = response.City;
                }

                return address;
            }
            catch (Exception e)
            {
                Core.Log.WriteError(e);
                return null;
            }
        }

        /// <summary>
        /// Order amount is the sum of unit price times quantity. For example, items 10×2 and 5×1
        /// give 25. Shipping and discounts are always sent as zero.
        /// </summary>
        public TaxJarOrderPrice GetTaxForOrder(TaxJarLineItem[] taxItems, TaxJarAddress customerAddress, TaxJarAddress[] nexusAddresses)
        {
            try
            {
                var amount = taxItems.Sum(t => t.UnitPrice * t.Quantity);

                var lineItems = new List<object>();
                foreach (var item in taxItems)
                {
                    // An id already present among earlier line items gets "(1)" appended. The
                    // check compares only plain ids, so ids 7, 7, 7 become "7", "7(1)", "7(1)".
                    // dynamic is used because the items are anonymous objects.
                    lineItems.Add(new { id = lineItems.Any(x => ((dynamic)x).id == item.Id.ToString()) ? item.Id.ToString() + "(1)" : item.Id.ToString(), quantity = item.Quantity, product_tax_code = item.ProductTaxCode, unit_price = item.UnitPrice, discount = 0 });
                }

                var order = GetTaxJarClient().TaxForOrder(new
                {
                    from_country = ProviderSettings["TaxJarFromCountry"],
                    from_zip = ProviderSettings["TaxJarFromZip"],
                    from_state = ProviderSettings["TaxJarFromState"],
                    from_city = ProviderSettings["TaxJarFromCity"],
                    from_street = ProviderSettings["TaxJarFromStreet"],

                    to_country = customerAddress.Country,
                    to_zip = customerAddress.Zip,
                    to_state = customerAddress.State,
                    to_city = customerAddress.City,
                    to_street = customerAddress.Street,

                    amount,
                    shipping = 0,
                    line_items = lineItems,
                    nexusAddresses = nexusAddresses
                });

                // TaxAmount is TaxJar's amount to collect. Amount is the locally computed pre-tax
                // sum, not a value returned by TaxJar.
                return new TaxJarOrderPrice { Amount = amount, TaxAmount = order.AmountToCollect, TaxRate = order.Rate };
            }
            catch (Exception e)
            {
                Core.Log.WriteError(e);
                // On any failure the same pre-tax sum is returned with zero tax and rate, so the
                // caller gets a usable price without tax.
                return new TaxJarOrderPrice { Amount = taxItems.Sum(t => t.UnitPrice * t.Quantity), TaxAmount = 0, TaxRate = 0 };
            }
        }

        /// <summary>
        /// Records an invoice in TaxJar as an order using the tax already computed by the caller.
        /// Failures are only logged, so the caller never learns whether the order was recorded.
        /// </summary>
        public void CreateTaxJarOrderTransaction(int invoiceId, DateTime invoiceDate, TaxJarAddress customerAddress, TaxJarLineItem[] taxItems, decimal taxesAmount)
        {
            try
            {
                var amount = taxItems.Sum(t => t.UnitPrice * t.Quantity);

                var lineItems = new List<object>();
                foreach (var item in taxItems)
                {
                    // Unlike GetTaxForOrder, ids are sent unchanged, so duplicate item ids are not
                    // renamed here.
                    lineItems.Add(new { id = item.Id, transaction_id = item.Id, description = item.Description, quantity = item.Quantity, product_tax_code = item.ProductTaxCode, unit_price = item.UnitPrice, discount = 0 });
                }

                GetTaxJarClient().CreateOrder(new
                {
                    transaction_id = invoiceId.ToString(),
                    transaction_date = invoiceDate.ToString("u", CultureInfo.InvariantCulture),

                    from_country = ProviderSettings["TaxJarFromCountry"],
                    from_zip = ProviderSettings["TaxJarFromZip"],
                    from_state = ProviderSettings["TaxJarFromState"],
                    from_city = ProviderSettings["TaxJarFromCity"],
                    from_street = ProviderSettings["TaxJarFromStreet"],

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
            catch (Exception e)
            {
                Core.Log.WriteError(e);
            }
        }

        /// <summary>
        /// Copies name, tax code and description from each TaxJar category. There is no try/catch
        /// here, so TaxJar failures reach the caller, unlike in the other tax methods.
        /// </summary>
        public TaxJarCategory[] GetTaxJarCategories()
        {
            return GetTaxJarClient().Categories().ConvertAll<TaxJarCategory>(x => new TaxJarCategory
            {
                Name = x.Name,
                ProductTaxCode = x.ProductTaxCode,
                Description = x.Description
            }).ToArray();
        }

        #endregion
    }
}
