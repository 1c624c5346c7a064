/*
 * Forwards balance, invoice, PDF, tax settings, nexus address and package addon queries to
 * esEcommerce endpoints as POST requests. Every operation comes as a pair: a blocking method that
 * hands the request to AsyncHelpers.RunSync, and an Async method that awaits the same
 * SendPostRequestAsync call with the same route from EnviromentHelper.GetUri and the same payload.
 * Each method then checks IsSuccess, throws the exception the response supplies on failure, and
 * otherwise returns response.Data, or nothing for the create, update and delete calls. The methods
 * keep no state of their own, so they can be called in any order.
 */
using System;
using Microsoft.Extensions.Logging;

using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esEcommerce : ServiceProxy
    {
        /// <summary>
        /// Sends the bare id as the entire request body rather than wrapping it in a named
        /// property, so the endpoint receives a single integer such as 15 instead of an object.
        /// </summary>
        public BrilalinFileInfo GetFileNameSize(int id)
        {
            // The async request is wrapped in a lambda and handed to AsyncHelpers.RunSync, so a
            // caller without async support still gets the response as a plain return value from
            // the same SendPostRequestAsync path the Async twin uses.
            ApiResponse<BrilalinFileInfo> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<BrilalinFileInfo, object>
            (
                EnviromentHelper.GetUri("esEcommerce/GetFileNameSize"),
                id,
                true
            ));
            // Data is read only after this check passes, so a failed call reaches the caller as an
            // exception and never as a default or partly filled result.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Uses the same route string as GetFileNameSize, but each method builds its own URI, so
        /// renaming the endpoint means editing both literals to keep the pair in step.
        /// </summary>
        public async Task<BrilalinFileInfo> GetFileNameSizeAsync(int id)
        {
            ApiResponse<BrilalinFileInfo> response = await SendPostRequestAsync<BrilalinFileInfo, object>(EnviromentHelper.GetUri("esEcommerce/GetFileNameSize"), id, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// The balance is typed as decimal end to end, so the value the response carries reaches
        /// the caller without passing through a floating point type.
        /// </summary>
        public decimal GetCurrentBalanceForUser(int userId)
        {
            ApiResponse<decimal> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<decimal, object>
            (
                EnviromentHelper.GetUri("esEcommerce/GetCurrentBalanceForUser"),
                userId,
                true
            ));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<decimal> GetCurrentBalanceForUserAsync(int userId)
        {
            // The userId is posted as a bare integer, the same body shape GetFileNameSize uses for
            // its id.
            ApiResponse<decimal> response = await SendPostRequestAsync<decimal, object>(EnviromentHelper.GetUri("esEcommerce/GetCurrentBalanceForUser"), userId, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Takes no arguments but still posts an empty anonymous object, so the request carries a
        /// body with no properties rather than none at all.
        /// </summary>
        public BalanceReportItem[] GetBalanceReport()
        {
            ApiResponse<BalanceReportItem[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<BalanceReportItem[], object>
            (
                EnviromentHelper.GetUri("esEcommerce/GetBalanceReport"),
                new { },
                true
            ));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<BalanceReportItem[]> GetBalanceReportAsync()
        {
            ApiResponse<BalanceReportItem[]> response = await SendPostRequestAsync<BalanceReportItem[], object>(EnviromentHelper.GetUri("esEcommerce/GetBalanceReport"), new { }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// daysPastDue is passed through unchecked: zero or negative values go to the endpoint
        /// unchanged, and any limit on them can only come from the response.
        /// </summary>
        public EcInvoice[] GetPastDueInvoices(int daysPastDue)
        {
            ApiResponse<EcInvoice[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<EcInvoice[], object>
            (
                EnviromentHelper.GetUri("esEcommerce/GetPastDueInvoices"),
                daysPastDue,
                true
            ));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<EcInvoice[]> GetPastDueInvoicesAsync(int daysPastDue)
        {
            ApiResponse<EcInvoice[]> response = await SendPostRequestAsync<EcInvoice[], object>(EnviromentHelper.GetUri("esEcommerce/GetPastDueInvoices"), daysPastDue, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// The PDF comes back as raw bytes in response.Data, so this method does no file handling;
        /// the caller decides whether to write or stream them.
        /// </summary>
        public byte[] GetInvoicePdf(int invoiceId, int userId)
        {
            ApiResponse<byte[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>
            (
                EnviromentHelper.GetUri("esEcommerce/GetInvoicePdf"),
                new { invoiceId = invoiceId, userId = userId },
                true
            ));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<byte[]> GetInvoicePdfAsync(int invoiceId, int userId)
        {
            ApiResponse<byte[]> response = await SendPostRequestAsync<byte[], object>(
                EnviromentHelper.GetUri("esEcommerce/GetInvoicePdf"), new { invoiceId = invoiceId, userId = userId }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Posts userId and subscriptionId together as one anonymous object; only the order of the
        /// two method parameters differs from the invoice and receipt calls, not the body shape.
        /// </summary>
        public byte[] GetAccountStatementPdf(int userId, int subscriptionId)
        {
            ApiResponse<byte[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>
            (
                EnviromentHelper.GetUri("esEcommerce/GetAccountStatementPdf"),
                new { userId = userId, subscriptionId = subscriptionId },
                true
            ));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<byte[]> GetAccountStatementPdfAsync(int userId, int subscriptionId)
        {
            ApiResponse<byte[]> response = await SendPostRequestAsync<byte[], object>(
                EnviromentHelper.GetUri("esEcommerce/GetAccountStatementPdf"), new { userId = userId, subscriptionId = subscriptionId }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Same request and result shape as GetInvoicePdf, but keyed by transactionId; swapping the
        /// two int arguments by mistake would compile and send the values under the wrong names.
        /// </summary>
        public byte[] GetPaymentReceiptPdf(int transactionId, int userId)
        {
            ApiResponse<byte[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>
            (
                EnviromentHelper.GetUri("esEcommerce/GetPaymentReceiptPdf"),
                new { transactionId = transactionId, userId = userId },
                true
            ));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<byte[]> GetPaymentReceiptPdfAsync(int transactionId, int userId)
        {
            ApiResponse<byte[]> response = await SendPostRequestAsync<byte[], object>(
                EnviromentHelper.GetUri("esEcommerce/GetPaymentReceiptPdf"), new { transactionId = transactionId, userId = userId }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// A false result means the request succeeded and the endpoint answered false; a failed
        /// request throws instead, so the two outcomes never share a return value.
        /// </summary>
        public bool IsTaxJarEnabled()
        {
            ApiResponse<bool> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>
            (
                EnviromentHelper.GetUri("esEcommerce/IsTaxJarEnabled"),
                new { },
                true
            ));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<bool> IsTaxJarEnabledAsync()
        {
            ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEcommerce/IsTaxJarEnabled"), new { }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Like IsTaxJarEnabled, this posts an empty object and separates a false answer from a
        /// failed call, which raises the exception from response.GetException.
        /// </summary>
        public bool EcommerceServiceExists()
        {
            ApiResponse<bool> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>
            (
                EnviromentHelper.GetUri("esEcommerce/EcommerceServiceExists"),
                new { },
                true
            ));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<bool> EcommerceServiceExistsAsync()
        {
            ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEcommerce/EcommerceServiceExists"), new { }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Sends the token and address together in one object under the names apiToken and address;
        /// the bool reports the endpoint's verdict, while a failed request throws rather than
        /// returning false.
        /// </summary>
        public bool VerifyTaxJarSettings(string apiToken, TaxJarAddress address)
        {
            ApiResponse<bool> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>
            (
                EnviromentHelper.GetUri("esEcommerce/VerifyTaxJarSettings"),
                new { apiToken = apiToken, address = address },
                true
            ));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<bool> VerifyTaxJarSettingsAsync(string apiToken, TaxJarAddress address)
        {
            ApiResponse<bool> response = await SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri("esEcommerce/VerifyTaxJarSettings"), new { apiToken = apiToken, address = address }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// The result is response.Data rather than the address argument, so callers should use the
        /// returned address and not assume the one they passed in was changed.
        /// </summary>
        public TaxJarAddress VerifyTaxJarAddress(int userId, TaxJarAddress address)
        {
            ApiResponse<TaxJarAddress> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TaxJarAddress, object>
            (
                EnviromentHelper.GetUri("esEcommerce/VerifyTaxJarAddress"),
                new { userId = userId, address = address },
                true
            ));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<TaxJarAddress> VerifyTaxJarAddressAsync(int userId, TaxJarAddress address)
        {
            ApiResponse<TaxJarAddress> response = await SendPostRequestAsync<TaxJarAddress, object>(
                EnviromentHelper.GetUri("esEcommerce/VerifyTaxJarAddress"), new { userId = userId, address = address }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Posts only the userId as a bare integer and returns the category array exactly as
        /// response.Data holds it, with no filtering or sorting here.
        /// </summary>
        public TaxJarCategory[] GetTaxJarCategories(int userId)
        {
            ApiResponse<TaxJarCategory[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TaxJarCategory[], object>
            (
                EnviromentHelper.GetUri("esEcommerce/GetTaxJarCategories"),
                userId,
                true
            ));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<TaxJarCategory[]> GetTaxJarCategoriesAsync(int userId)
        {
            ApiResponse<TaxJarCategory[]> response = await SendPostRequestAsync<TaxJarCategory[], object>(EnviromentHelper.GetUri("esEcommerce/GetTaxJarCategories"), userId, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// The packageAddonId alone forms the body, and the int count comes straight from
        /// response.Data with no bounds applied.
        /// </summary>
        public int GetPackageAddonPrivateDomainsQuantity(int packageAddonId)
        {
            ApiResponse<int> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>
            (
                EnviromentHelper.GetUri("esEcommerce/GetPackageAddonPrivateDomainsQuantity"),
                packageAddonId,
                true
            ));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<int> GetPackageAddonPrivateDomainsQuantityAsync(int packageAddonId)
        {
            ApiResponse<int> response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esEcommerce/GetPackageAddonPrivateDomainsQuantity"), packageAddonId, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Uses the single type argument form of SendPostRequestAsync, whose response has no Data,
        /// so success is signalled only by returning without an exception.
        /// </summary>
        public void CreateEcNexusAddress(TaxJarAddress address)
        {
            // The address object itself is the body, not an anonymous wrapper, so its own
            // properties become the top level of the payload.
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TaxJarAddress>
            (
                EnviromentHelper.GetUri("esEcommerce/CreateEcNexusAddress"),
                address,
                true
            ));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public async Task CreateEcNexusAddressAsync(TaxJarAddress address)
        {
            ApiResponse response = await SendPostRequestAsync<TaxJarAddress>(EnviromentHelper.GetUri("esEcommerce/CreateEcNexusAddress"), address, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// The body is shaped the same way as in CreateEcNexusAddress; only the route tells the
        /// endpoint to update rather than create.
        /// </summary>
        public void UpdateEcNexusAddress(TaxJarAddress address)
        {
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TaxJarAddress>
            (
                EnviromentHelper.GetUri("esEcommerce/UpdateEcNexusAddress"),
                address,
                true
            ));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public async Task UpdateEcNexusAddressAsync(TaxJarAddress address)
        {
            ApiResponse response = await SendPostRequestAsync<TaxJarAddress>(EnviromentHelper.GetUri("esEcommerce/UpdateEcNexusAddress"), address, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Deletion is keyed by a bare integer id; like the create and update calls it returns
        /// nothing, and a failed request throws.
        /// </summary>
        public void DeleteEcNexusAddress(int id)
        {
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int>
            (
                EnviromentHelper.GetUri("esEcommerce/DeleteEcNexusAddress"),
                id,
                true
            ));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        public async Task DeleteEcNexusAddressAsync(int id)
        {
            ApiResponse response = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esEcommerce/DeleteEcNexusAddress"), id, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }

        /// <summary>
        /// Posts an empty object and returns the whole address array in a single response, with no
        /// paging arguments.
        /// </summary>
        public TaxJarAddress[] GetEcNexusAddresses()
        {
            ApiResponse<TaxJarAddress[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TaxJarAddress[], object>
            (
                EnviromentHelper.GetUri("esEcommerce/GetEcNexusAddresses"),
                new { },
                true
            ));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        public async Task<TaxJarAddress[]> GetEcNexusAddressesAsync()
        {
            ApiResponse<TaxJarAddress[]> response = await SendPostRequestAsync<TaxJarAddress[], object>(EnviromentHelper.GetUri("esEcommerce/GetEcNexusAddresses"), new { }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Fetches one address by a bare integer id; the result is whatever response.Data holds
        /// after a successful call.
        /// </summary>
        public TaxJarAddress GetEcNexusAddress(int id)
        {
            ApiResponse<TaxJarAddress> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TaxJarAddress, object>
            (
                EnviromentHelper.GetUri("esEcommerce/GetEcNexusAddress"),
                id,
                true
            ));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Shares its route and body with GetEcNexusAddress, so both literals must change together
        /// if the endpoint is renamed.
        /// </summary>
        public async Task<TaxJarAddress> GetEcNexusAddressAsync(int id)
        {
            ApiResponse<TaxJarAddress> response = await SendPostRequestAsync<TaxJarAddress, object>(EnviromentHelper.GetUri("esEcommerce/GetEcNexusAddress"), id, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
    }
}
