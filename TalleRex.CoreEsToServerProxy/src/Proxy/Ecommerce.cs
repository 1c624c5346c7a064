/*
 * Exposes remote payment-profile, transaction and tax calls as blocking methods built on the
 * ServiceProxy base. Each method puts its arguments either into a request body or into an endpoint
 * built by EnviromentHelper. It sends the request through an inherited Send*RequestAsync helper
 * and waits on it with AsyncHelpers.RunSync. Any unsuccessful result becomes a plain Exception
 * carrying result.Error. On success the method returns result.Data as is, or, for the two settings
 * checks, converted with ToBool.
 */
using System;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.CoreEsToServerProxy.Proxy;
using System.Net.Http;
using Newtonsoft.Json;
using TalleRex.Providers.Ecommerce;
using TalleRex.Core.Common.Extensions;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// Declares no fields, so calls keep no state between them beyond whatever the ServiceProxy
    /// base holds.
    /// </summary>
    public class Ecommerce : ServiceProxy
    {
        #region Authorize.net

        /// <summary>
        /// Sends the three credential strings as one anonymous object whose property names become
        /// the body's keys. The response string is turned into the returned flag by ToBool. A
        /// failed request throws rather than returning false.
        /// </summary>
        public bool VerifySettings(
            string apiLoginId,
            string apiTransactionKey,
            string environment)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
                EnviromentHelper.VerifySettings,
                new
                {
                    ApiLoginId = apiLoginId,
                    ApiTransactionKey = apiTransactionKey,
                    Environment = environment
                }
                ));

            // Every method in this class follows this check: an unsuccessful result never reaches
            // the caller as data, only as an Exception whose message is result.Error.
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data.ToBool();
        }

        /// <summary>
        /// Returns the response string unchanged, so a null or empty Data on a successful call is
        /// passed straight through.
        /// </summary>
        public string CreateCustomerProfile(
            CustomerProfile customerProfile)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, CustomerProfile>(
                EnviromentHelper.CreateCustomerProfile,
                customerProfile));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Uses the SendPostRequestAsync overload with one type argument, which yields no payload
        /// to read. Only success is checked.
        /// </summary>
        public void UpdateCustomerProfile(
            CustomerProfile customerProfile)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<CustomerProfile>(
                EnviromentHelper.UpdateCustomerProfile,
                customerProfile));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// The id travels inside the endpoint built by EnviromentHelper.DeleteCustomerProfile
        /// rather than in a body.
        /// </summary>
        public void DeleteCustomerProfile(
            string id)
        {
            var result = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(
                EnviromentHelper.DeleteCustomerProfile(id)));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// The excludeIds array is posted as the whole request body. The deserialized array from
        /// the response is returned without filtering or a null check.
        /// </summary>
        public CustomerProfile[] GetCustomerProfiles(
            string[] excludeIds)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<CustomerProfile[], string[]>(
                EnviromentHelper.GetCustomerProfiles,
                excludeIds));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// A GET whose only input is the id placed into the endpoint.
        /// </summary>
        public CustomerProfile GetCustomerProfile(
            string id)
        {
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<CustomerProfile>(
                EnviromentHelper.GetCustomerProfile(id)));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Both ids go into the endpoint, so there is no request body.
        /// </summary>
        public void DeleteCustomerPaymentProfile(
            string customerProfileId,
            string customerPaymentProfileId)
        {
            var result = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(
                EnviromentHelper.DeleteCustomerPaymentProfile(
                    customerProfileId,
                    customerPaymentProfileId)));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// Wraps the profile id and the payment profile in one anonymous object because the body
        /// must carry both. Nothing is returned on success.
        /// </summary>
        public void UpdateCustomerPaymentProfile(
            string customerProfileId,
            CustomerPaymentProfile paymentProfile)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.UpdateCustomerPaymentProfile,
                new
                {
                    CustomerProfileId = customerProfileId,
                    PaymentProfile = paymentProfile
                }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// Sends the same body shape as UpdateCustomerPaymentProfile, but reads a string back from
        /// the response.
        /// </summary>
        public string CreateCustomerPaymentProfile(
            string customerProfileId,
            CustomerPaymentProfile paymentProfile)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
                EnviromentHelper.CreateCustomerPaymentProfile,
                new
                {
                    CustomerProfileId = customerProfileId,
                    PaymentProfile = paymentProfile
                }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Bundles the transaction with the customer profile id under the keys CustomerProfileId
        /// and Transaction, and returns the response string.
        /// </summary>
        public string CreateTransaction(
            string customerProfileId,
            Transaction transaction)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
                EnviromentHelper.CreateTransaction,
                new
                {
                    CustomerProfileId = customerProfileId,
                    Transaction = transaction
                }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Fetches by id through a GET endpoint and returns the deserialized TransactionDetails.
        /// </summary>
        public TransactionDetails GetTransactionDetails(
            string id)
        {
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<TransactionDetails>(
                EnviromentHelper.GetTransactionDetails(id)));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        #endregion

        #region TaxJar

        /// <summary>
        /// Pairs the token with an address in the body and converts the string reply through
        /// ToBool, as VerifySettings does.
        /// </summary>
        public bool VerifyTaxJarSettings(
            string apiToken,
            TaxJarAddress address)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
                EnviromentHelper.VerifyTaxJarSettings,
                new
                {
                    ApiToken = apiToken,
                    Address = address
                }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data.ToBool();
        }

        /// <summary>
        /// Returns the address object the service sends back, not the argument, so callers should
        /// use the returned value.
        /// </summary>
        public TaxJarAddress VerifyTaxJarAddress(
            TaxJarAddress address)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<TaxJarAddress, TaxJarAddress>(
                EnviromentHelper.VerifyTaxJarAddress,
                address));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Posts the three inputs under the keys TaxItems, CustomerAddress and NexusAddresses, and
        /// returns the priced order the service computes.
        /// </summary>
        public TaxJarOrderPrice GetTaxForOrder(
            TaxJarLineItem[] taxItems,
            TaxJarAddress customerAddress,
            TaxJarAddress[] nexusAddresses)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<TaxJarOrderPrice, object>(
                EnviromentHelper.GetTaxForOrder,
                new
                {
                    TaxItems = taxItems,
                    CustomerAddress = customerAddress,
                    NexusAddresses = nexusAddresses
                }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Takes no input: EnviromentHelper.GetTaxJarCategories is read as a fixed endpoint rather
        /// than built from arguments.
        /// </summary>
        public TaxJarCategory[] GetTaxJarCategories()
        {
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<TaxJarCategory[]>(
                EnviromentHelper.GetTaxJarCategories));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Sends the invoice id, date, address, line items and the decimal tax amount as given. A
        /// success result returns nothing.
        /// </summary>
        public void CreateTaxJarOrderTransaction(
            int invoiceId,
            DateTime invoiceDate,
            TaxJarAddress customerAddress,
            TaxJarLineItem[] taxItems,
            decimal taxesAmount)
        {
            var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(
                 EnviromentHelper.CreateTaxJarOrderTransaction,
                 new
                 {
                     InvoiceId = invoiceId,
                     InvoiceDate = invoiceDate,
                     CustomerAddress = customerAddress,
                     TaxItems = taxItems,
                     TaxesAmount = taxesAmount
                 }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        #endregion
    }
}
