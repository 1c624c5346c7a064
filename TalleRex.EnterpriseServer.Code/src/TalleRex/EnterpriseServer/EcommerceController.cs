/*
 * Runs the server's e-commerce operations from one singleton controller: customer and payment
 * profiles, product catalog and price checks, subscriptions, billing passes, taxes, statements and
 * notification mail. Most public methods first check the caller with IsEcommerceCustomer,
 * AllowUpdateCustomerProfile or OwnerIsEcommerceOwner. They then store data through
 * EcommerceDataProvider.Inst and reach the payment gateway through the owner's
 * EcommerceUser.GetEcommerceService. Writes that touch both local records and the gateway hand the
 * gateway call to the data provider as a delegate. NewSubscription builds packages and addons and
 * passes ChargeAndRegisterDomains as a callback, deleting what it created if anything throws.
 * Charge runs under a lock and walks due subscriptions through cancel, charge, invoice and payment
 * passes, while mail is sent at once by SendEmail or later through one-time scheduler tasks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using Aspose.Email.Mapi;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.EnterpriseServer.Data;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Providers.Ecommerce;
using TalleRex.Server.Client;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Derives from Singleton&lt;EcommerceController&gt;, so callers that share its instance also
    /// share the _LockObject that serializes Charge; the controller keeps no other state of its
    /// own.
    /// </summary>
    public class EcommerceController : Singleton<EcommerceController>, IEcommerceController
    {
        /// <summary>
        /// Package status ids handed to the data provider. GetActivePackageStatus and
        /// GetInactivePackageStatus return the first two for every user, and Charge passes
        /// CancelledPackageStatus when a subscription ends at the close of its period.
        /// </summary>
        private const int ActivePackageStatus = 1;
        private const int InactivePackageStatus = 2;
        private const int CancelledPackageStatus = 3;

        /// <summary>
        /// Used only by Charge, so two charge runs on the same instance never interleave their
        /// passes over subscriptions and invoices.
        /// </summary>
        private readonly object _LockObject = new object();


        /// <summary>
        /// Needs no setup, because all persistent data lives behind EcommerceDataProvider.Inst.
        /// </summary>
        public EcommerceController()
        {
        }

        public bool IsEcommerceOwner(int userId)
        {
            // Id 0 is treated as "no user" and answered without building an EcommerceUser.
            if (userId == 0)
                return false;
            var user = new EcommerceUser(userId);
            return user.IsEcommerceOwner();
        }

        public bool VerifySettings(string apiLoginId, string apiTransactionKey, string environment)
        {
            // Only tests the credentials against the gateway through the current user's service;
            // nothing is saved here.
            var user = new EcommerceUser(SecurityContext.User);
            return user.GetEcommerceService(service => service.VerifySettings(apiLoginId, apiTransactionKey, environment));
        }

        public bool EcServiceExists()
        {
            var user = new EcommerceUser(SecurityContext.User);
            // True as soon as the current user has at least one e-commerce service id; a null
            // first id means none is set up.
            return user.GetFirstServiceId() != null;
        }

        public bool IsTaxJarEnabled()
        {
            var user = new EcommerceUser(SecurityContext.User);
            return user.TaxJarEnabled();
        }

        /// <summary>
        /// Grants access only when the target user has an owner, that owner is an e-commerce owner,
        /// and the caller is that owner, the target user or an administrator. Example: user 42
        /// owned by 7; caller 7 or 42 passes, caller 99 passes only as administrator.
        /// </summary>
        public bool AllowUpdateCustomerProfile(int userId)
        {
            var user = new EcommerceUser(userId);
            var owner = user.Owner;
            if (owner == null)
                return false;
            if (!owner.IsEcommerceOwner())
                return false;

            // All three must fail for a refusal, so any one of owner, self or administrator is
            // enough.
            if (SecurityContext.User.UserId != owner.UserId && SecurityContext.User.UserId != userId && !IsAdmin())
                return false;

            return true;
        }

        /// <summary>
        /// Same owner test as AllowUpdateCustomerProfile but without the caller check, so it asks
        /// only whether the target user sits under an e-commerce owner.
        /// </summary>
        private bool OwnerIsEcommerceOwner(int userId)
        {
            var user = new EcommerceUser(userId);
            var owner = user.Owner;
            if (owner == null)
                return false;
            if (!owner.IsEcommerceOwner())
                return false;
            return true;
        }

        private bool IsAdmin()
        {
            return SecurityContext.User.IsInRole(Enums.SecurityGroupName.Administrator);
        }

        #region Customer Profile

        /// <summary>
        /// Returns the locally stored profile. Other methods treat a null result from the same
        /// provider call as "no profile yet".
        /// </summary>
        public CustomerProfile GetCustomerProfile(int userId)
        {
            if (!AllowUpdateCustomerProfile(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            var profile = EcommerceDataProvider.Inst.GetCustomerProfile(userId);

            return profile;
        }

        public CustomerProfile[] GetFreeCustomerProfiles(int userId)
        {
            // Ids of every gateway profile already linked to a local customer; the gateway call
            // below leaves these out, so only unlinked profiles are returned.
            var exclude = EcommerceDataProvider.Inst.GetAllCustomers().Select(o => o.CustomerProfileId).ToArray();
            var user = new EcommerceUser(userId);
            return user.GetEcommerceService(o => o.GetCustomerProfiles(exclude).ToArray(), userId);
        }

        /// <summary>
        /// Works in two modes. A non-empty existingId links an existing gateway profile: it is
        /// fetched, tagged with the user id and pushed back. Otherwise a new gateway profile is
        /// created and its id is kept. Both modes end with the local customer record.
        /// </summary>
        public void CreateCustomerProfile(CustomerProfile customerProfile, string existingId)
        {
            // The owner may be null here; the privilege check below returns false for a missing
            // owner, so it throws before owner is used.
            var user = new EcommerceUser(customerProfile.MerchantCustomerId);
            var owner = user.Owner;

            if (!AllowUpdateCustomerProfile(customerProfile.MerchantCustomerId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            if (!String.IsNullOrEmpty(existingId))
            {
                // From here on the caller's object is replaced by the gateway copy, so only its
                // MerchantCustomerId survives into the update and the local record.
                var profile = owner.GetEcommerceService(service => service.GetCustomerProfile(existingId), customerProfile.MerchantCustomerId);
                profile.MerchantCustomerId = customerProfile.MerchantCustomerId;
                customerProfile = profile;
            }

            // Repeats the existingId test because customerProfile has just been swapped; the
            // update sends the gateway copy back with the new MerchantCustomerId.
            if (!String.IsNullOrEmpty(existingId))
                owner.GetEcommerceService(service => { service.UpdateCustomerProfile(customerProfile); },
                    customerProfile.MerchantCustomerId);
            else
                customerProfile.CustomerProfileId = owner.GetEcommerceService(service => service.CreateCustomerProfile(customerProfile), customerProfile.MerchantCustomerId);

            // Runs only after the gateway step succeeded; a gateway exception leaves no local
            // record behind.
            EcommerceDataProvider.Inst.CreateCustomer(customerProfile);
        }

        public void UpdateCustomerProfile(CustomerProfile customerProfile)
        {
            var owner = new EcommerceUser(customerProfile.MerchantCustomerId).Owner;

            if (!AllowUpdateCustomerProfile(customerProfile.MerchantCustomerId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            // Both ids come from the stored profile, so the gateway update always targets the
            // profile already linked to this user, whatever ids the caller sent. A user with no
            // stored profile makes prevProfile null and the next line throws
            // NullReferenceException.
            var prevProfile = EcommerceDataProvider.Inst.GetCustomerProfile(customerProfile.MerchantCustomerId);
            customerProfile.MerchantCustomerId = prevProfile.MerchantCustomerId;
            customerProfile.CustomerProfileId = prevProfile.CustomerProfileId;

            // The gateway update is passed as a delegate, leaving it to UpdateCustomer to decide
            // when it runs relative to the local write.
            EcommerceDataProvider.Inst.UpdateCustomer(customerProfile, () => { owner.GetEcommerceService(service => { service.UpdateCustomerProfile(customerProfile); }, customerProfile.MerchantCustomerId); });
        }

        /// <summary>
        /// Removes the local customer but keeps the gateway profile: it is unlinked by clearing
        /// MerchantCustomerId to 0. Once the local record is gone, GetFreeCustomerProfiles stops
        /// excluding it, so it can be linked again through CreateCustomerProfile's existingId.
        /// </summary>
        public void DeleteCustomerProfile(int userid)
        {
            var user = new EcommerceUser(userid);
            var owner = user.Owner;
            if (!AllowUpdateCustomerProfile(userid))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            // Read before the delete so the delegate still has the profile to unlink after the
            // local record is removed.
            var profile = EcommerceDataProvider.Inst.GetCustomerProfile(userid);
            EcommerceDataProvider.Inst.DeleteCustomer(userid, () =>
            {
                profile.MerchantCustomerId = 0;
                owner.GetEcommerceService(service => { service.UpdateCustomerProfile(profile); }, userid);
            });
        }

        #endregion

        #region Customer Payment Profiles

        public PaymentProfileType GetDefaultPaymentProfileType(int userid)
        {
            // Card for every user; the userid argument is not consulted.
            return PaymentProfileType.Card;
        }

        public PaymentProfileType[] GetPaymentProfileTypes(int userid)
        {
            // Every declared value of the enum, in the order Enum.GetValues returns them (by
            // underlying value).
            return Enum.GetValues(typeof(PaymentProfileType)).Cast<PaymentProfileType>().ToArray();
        }

        /// <summary>
        /// Decides whether the caller may act on this user as an e-commerce customer. Peers act as
        /// their owner; a foreign user must be owned by that effective user unless the caller is an
        /// administrator; the user's owner must not be a non-e-commerce owner; and a stored
        /// customer profile is required unless a positive credit limit is enabled.
        /// </summary>
        public bool IsEcommerceCustomer(int userid)
        {
            if (userid == 0)
                return false;
            var user = new EcommerceUser(userid);
            // A peer account stands in for its owner, so its rights are checked against OwnerId
            // instead of its own id.
            var effectiveUserId = (SecurityContext.User.IsPeer) ? SecurityContext.User.OwnerId : SecurityContext.User.UserId;
            if (userid != effectiveUserId) // check for peer
            {
                // A user with no owner yields null here, which never equals the effective id, so
                // only an administrator gets past this test for such a user.
                if (user.Owner?.UserId != effectiveUserId
                    && !IsAdmin())
                    return false;
            }
            // Compares against false on purpose: a missing owner makes the expression null, and
            // null is not false, so users without an owner are not refused here.
            if (user.Owner?.IsEcommerceOwner() == false)
                return false;
            // check overlimit && the existence of profile

            decimal creaditLimit;
            var isCreditLimitEnabled = IsUserLevelCreditLimitEnabled(userid, out creaditLimit);

            // Example: credit limit enabled at 500 and no profile gives true; limit disabled or 0
            // with no profile gives false; any stored profile gives true whatever the limit.
            if (
                (!isCreditLimitEnabled || !(creaditLimit > 0))
                && EcommerceDataProvider.Inst.GetCustomerProfile(userid) == null
                )
                return false;

            return true;
        }

        /// <summary>
        /// Ensures a customer exists before payment-profile work, creating one on the gateway
        /// (existingId is null) with just the user id and account email; it goes through
        /// CreateCustomerProfile's privilege check.
        /// </summary>
        private void CreateCustomerProfileIfNotExists(int userid)
        {
            var profile = EcommerceDataProvider.Inst.GetCustomerProfile(userid);
            if (profile == null)
            {
                var customer = UserController.GetUser(userid);
                CreateCustomerProfile(new CustomerProfile { MerchantCustomerId = userid, Email = customer.Email }, null);
            }
        }

        /// <summary>
        /// Keeps the stored profile's email in step with the account email; a user without a
        /// profile is left alone and no gateway call happens when the emails match.
        /// </summary>
        public void UpdateCustomerProfileIfNecessary(int userId)
        {
            var profile = EcommerceDataProvider.Inst.GetCustomerProfile(userId);
            if (profile != null)
            {
                var userCustomer = UserController.GetUser(userId);
                if (userCustomer.Email != profile.Email)
                {
                    profile.Email = userCustomer.Email;
                    UpdateCustomerProfile(profile);
                }
            }
        }

        public EsCustomerPaymentProfile GetCustomerPaymentProfile(int userId, int id)
        {
            if (!AllowUpdateCustomerProfile(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            var profile = EcommerceDataProvider.Inst.GetCustomerPaymentProfile(userId, id);

            return profile;
        }

        /// <summary>
        /// Checks only that the user sits under an e-commerce owner, not who is calling.
        /// </summary>
        public EsCustomerPaymentProfile[] GetCustomerPaymentProfiles(int userId)
        {
            if (!OwnerIsEcommerceOwner(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            return EcommerceDataProvider.Inst.GetCustomerPaymentProfiles(userId).ToArray();
        }

        /// <summary>
        /// Creates the payment profile on the gateway when it is not local, then stores it locally
        /// and returns the local id.
        /// </summary>
        public int CreateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile)
        {
            // Must run before IsEcommerceCustomer: a user without a credit limit is refused there
            // until a customer profile exists, so a first payment profile would otherwise always
            // fail.
            CreateCustomerProfileIfNotExists(userId);

            var user = new EcommerceUser(userId);
            var owner = user.Owner;

            if (!IsEcommerceCustomer(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            var customer = EcommerceDataProvider.Inst.GetCustomerProfile(userId);

            // Local profiles live only in the database; other profiles get a gateway id first,
            // which is written onto the object before the local insert so the two stay linked.
            if (!customerPaymentProfile.IsLocal())
            {
                customerPaymentProfile.CustomerPaymentProfileId = owner.GetEcommerceService(service => { return service.CreateCustomerPaymentProfile(customer.CustomerProfileId, customerPaymentProfile.GetBase()); }, userId);
            }

            var id = EcommerceDataProvider.Inst.CreateCustomePaymentProfile(userId, customerPaymentProfile);

            return id;
        }

        public void UpdateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile)
        {
            var owner = new EcommerceUser(userId).Owner;

            if (!IsEcommerceCustomer(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            var customer = EcommerceDataProvider.Inst.GetCustomerProfile(userId);

            // Local data and the optional gateway update travel together in one provider call;
            // local profiles skip the gateway step inside the delegate.
            EcommerceDataProvider.Inst.UpdateCustomerPaymentProfile(userId, customerPaymentProfile, () =>
            {
                if (!customerPaymentProfile.IsLocal())
                {
                    owner.GetEcommerceService(service => { service.UpdateCustomerPaymentProfile(customer.CustomerProfileId, customerPaymentProfile.GetBase()); }, userId);
                }
            });
        }

        public void DeleteCustomerPaymentProfile(int userId, int id)
        {
            var owner = new EcommerceUser(userId).Owner;

            if (!IsEcommerceCustomer(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            var customer = EcommerceDataProvider.Inst.GetCustomerProfile(userId);
            // Loaded before deletion so the delegate still knows whether the profile is local and
            // which gateway id to remove.
            var customerPaymentProfile = EcommerceDataProvider.Inst.GetCustomerPaymentProfile(userId, id);

            EcommerceDataProvider.Inst.DeleteCustomerPaymentProfile(userId, id,
            () =>
            {
                if (!customerPaymentProfile.IsLocal())
                {
                    owner.GetEcommerceService(service => { service.DeleteCustomerPaymentProfile(customer.CustomerProfileId, customerPaymentProfile.CustomerPaymentProfileId); }, userId);
                }
            }
            );
        }

        /// <summary>
        /// Paged rows for one payment profile; sortColumn, startRow and maximumRows go to the
        /// provider unchanged.
        /// </summary>
        public DataTable GetPaymentProfileTransactionsDataSource(int userId, int paymenProfileId, string sortColumn, int startRow, int maximumRows)
        {
            if (!IsEcommerceCustomer(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            return EcommerceDataProvider.Inst.GetPaymentProfileTransactionsDataSource(userId, paymenProfileId, sortColumn, startRow, maximumRows);
        }


        public int GetPaymentProfileTransactionsDataSourceCount(int userId, int paymenProfileId)
        {
            if (!IsEcommerceCustomer(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            return EcommerceDataProvider.Inst.GetPaymentProfileTransactionsDataSourceCount(userId, paymenProfileId);
        }


        public DataTable GetPaymentProfileTransactionsRow(int userId, int transactionId)
        {
            if (!IsEcommerceCustomer(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            return EcommerceDataProvider.Inst.GetPaymentProfileTransactionsRow(userId, transactionId);
        }

        /// <summary>
        /// The balance is the provider's sum over this payment profile's transactions.
        /// </summary>
        public decimal GetPaymentProfileBalance(int userid, int paymenProfileId)
        {
            if (!IsEcommerceCustomer(userid))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            return EcommerceDataProvider.Inst.GetPaymentProfileTransactionsSum(userid, paymenProfileId);
        }

        /// <summary>
        /// Charges the gateway and records the payment. The local ledger gets the amount negated,
        /// while the gateway gets a positive Charge. Example: amount 50 with local transaction 123
        /// stores -50 and sends a charge of 50 with PoNumber "123".
        /// </summary>
        public void ProcessPaymentProfilePayment(int userId, int id, int paymentProfileId, decimal amount, string comment)
        {
            if (!IsEcommerceCustomer(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            var owner = new EcommerceUser(userId).Owner;
            var customer = EcommerceDataProvider.Inst.GetCustomerProfile(userId);
            var paymentProfile = EcommerceDataProvider.Inst.GetCustomerPaymentProfile(userId, paymentProfileId);

            // The provider passes the new local transaction id as tid; the gateway result returned
            // from the delegate goes back to the provider.
            EcommerceDataProvider.Inst.ProcessPaymentProfilePayment(userId, id, paymentProfileId, -amount, comment, (tid, t) =>
            {
                var trans = new Transaction
                {
                    PoNumber = tid.ToString(),
                    Amount = amount,
                    PaymentProfileId = paymentProfile.CustomerPaymentProfileId,
                    TransactionType = TransactionType.Charge
                };

                return owner.GetEcommerceService(service => service.CreateTransaction(customer.CustomerProfileId, trans), userId);
            });
        }

        public void ProcessPaymentProfileOfflinePayment(int userId, int id, int? paymentProfileId, decimal amount, string comment, int[] attachmentId)
        {
            if (!IsEcommerceCustomer(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            var owner = new EcommerceUser(userId).Owner;

            // Offline payments need more than customer access: only the owner or an administrator
            // may record them, so the customer alone is refused.
            if (SecurityContext.User.UserId != owner.UserId && !IsAdmin())
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            // Negated like online payments, so the same payment of 50 is stored as -50 whether or
            // not it went through the gateway.
            EcommerceDataProvider.Inst.ProcessPaymentProfileOfflinePayment(userId, id, paymentProfileId, -amount, comment, attachmentId);
        }

        public void AdjustPaymentProfileBalance(int userId, int id, decimal amount, string comment, int[] attachmentId)
        {
            if (!IsEcommerceCustomer(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            var owner = new EcommerceUser(userId).Owner;

            // Balance adjustments share the owner-or-administrator rule with offline payments.
            if (SecurityContext.User.UserId != owner.UserId && !IsAdmin())
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            // Unlike the payment methods, the amount is passed with the sign the caller gave.
            EcommerceDataProvider.Inst.AdjustPaymentProfileBalance(userId, id, amount, comment, attachmentId);
        }

        #endregion Customer Payment Profiles

        #region Product Categories

        public void CreateEcProductCategory(ProductCategory category)
        {
            EcommerceDataProvider.Inst.CreateEcProductCategory(category);
        }

        public void UpdateEcProductCategory(ProductCategory category)
        {
            EcommerceDataProvider.Inst.UpdateEcProductCategory(category);
        }

        public void DeleteEcProductCategory(int id)
        {
            EcommerceDataProvider.Inst.DeleteEcProductCategory(id);
        }

        public ProductCategory GetEcProductCategory(int id)
        {
            return EcommerceDataProvider.Inst.GetEcProductCategory(id);
        }

        /// <summary>
        /// Flattens the category tree depth-first: each level is sorted by name, and every child
        /// follows its parent with six non-breaking-space entities per level of depth. Example:
        /// root "A" with child "B" yields "A", then "B" with six entities in front. Categories not
        /// reachable from a null ParentId never appear.
        /// </summary>
        public ProductCategory[] GetEcProductCategories(int userId)
        {
            var categories = EcommerceDataProvider.Inst.GetEcProductCategories(userId);

            var roots = new List<ProductCategory>();

            // Declared as null first so the lambda can call itself through the variable.
            Action<int?, int> fillList = null;
            fillList = (parentid, level) =>
            {
                var items = categories.Where(o => o.ParentId == parentid).OrderBy(o => o.Name);
                foreach (var item in items)
                {
                    // Changes Name on the returned objects themselves; level 2 puts twelve
                    // entities before the name.
                    item.Name = String.Join("", Enumerable.Range(0, level).Select(o => "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;")) + item.Name;
                    roots.Add(item);
                    fillList(item.Id, level + 1);
                }
            };
            // Starts from categories whose ParentId is null, so the roots come out at level 0.
            fillList(null, 0);

            return roots.ToArray();
        }

        #endregion Product Categories

        #region Billing Addresses

        /// <summary>
        /// Billing addresses, nexus addresses and invoice terms below pass straight to the data
        /// provider without checks in this controller.
        /// </summary>
        public EcSubscriptionBillingAddress GetEcSubscriptionBillingAddress(int userId, int id)
        {
            return EcommerceDataProvider.Inst.GetEcSubscriptionBillingAddress(userId, id);
        }

        public void CreateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address)
        {
            EcommerceDataProvider.Inst.CreateEcSubscriptionBillingAddress(address);
        }

        public void UpdateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address)
        {
            EcommerceDataProvider.Inst.UpdateEcSubscriptionBillingAddress(address);
        }

        #endregion Billing Addresses

        #region TaxJar Addresses

        public void CreateEcNexusAddress(TaxJarAddress address)
        {
            EcommerceDataProvider.Inst.CreateEcNexusAddress(address);
        }

        public void UpdateEcNexusAddress(TaxJarAddress address)
        {
            EcommerceDataProvider.Inst.UpdateEcNexusAddress(address);
        }

        public void DeleteEcNexusAddress(int id)
        {
            EcommerceDataProvider.Inst.DeleteEcNexusAddress(id);
        }

        public TaxJarAddress[] GetEcNexusAddresses()
        {
            return EcommerceDataProvider.Inst.GetEcNexusAddresses();
        }

        public TaxJarAddress GetEcNexusAddress(int id)
        {
            return EcommerceDataProvider.Inst.GetEcNexusAddress(id);
        }

        #endregion TaxJar Addresses

        #region Invoice Terms 

        public void CreateEcInvoiceTerm(InvoiceTerm term)
        {
            EcommerceDataProvider.Inst.CreateEcInvoiceTerm(term);
        }

        public void UpdateEcInvoiceTerm(InvoiceTerm term)
        {
            EcommerceDataProvider.Inst.UpdateEcInvoiceTerm(term);
        }

        /// <summary>
        /// Marks the term that GetEcUserInvoiceTerm falls back to when a user has no matching term
        /// of their own.
        /// </summary>
        public void SetEcDefaultInvoiceTerm(int id)
        {
            EcommerceDataProvider.Inst.SetEcDefaultInvoiceTerm(id);
        }

        public void DeleteEcInvoiceTerm(int id)
        {
            EcommerceDataProvider.Inst.DeleteEcInvoiceTerm(id);
        }

        public InvoiceTerm[] GetEcInvoiceTerms()
        {
            return EcommerceDataProvider.Inst.GetEcInvoiceTerms();
        }

        public InvoiceTerm GetEcInvoiceTerm(int id)
        {
            return EcommerceDataProvider.Inst.GetEcInvoiceTerm(id);
        }

        /// <summary>
        /// Picks the user's invoice term: the InvoiceTerms value in the user's
        /// SettingsEcCreditLimitPolicy settings selects a term id, otherwise the default term is
        /// used.
        /// </summary>
        public InvoiceTerm GetEcUserInvoiceTerm(int userId)
        {
            InvoiceTerm invoiceTerm = null;
            var terms = GetEcInvoiceTerms();
            var creditLimitSettings = UserController.GetUserSettings(userId, "SettingsEcCreditLimitPolicy");
            if (creditLimitSettings["InvoiceTerms"] != null)
            {
                // A setting naming a term that no longer exists leaves invoiceTerm null, so it
                // falls through to the default as well. Example: setting 3 with term 3 deleted
                // returns the default term.
                invoiceTerm = terms.Where(x => x.TermId == creditLimitSettings.GetInt("InvoiceTerms")).FirstOrDefault();
            }
            // First throws InvalidOperationException when no term is marked default and no user
            // term was found.
            return invoiceTerm ?? terms.First(x => x.IsDefault);
        }
        #endregion Invoice Terms

        #region Products and Pricing Plans

        public Product[] GetCustomerProducts(int userId, bool isAddon)
        {
            var owner = new EcommerceUser(userId).Owner;
            // Products belong to the owner, so a customer sees the owner's catalog; a user without
            // an owner sees their own products.
            return EcommerceDataProvider.Inst.GetProducts(owner == null ? userId : owner.UserId, isAddon);
        }

        public Product[] GetAddonProducts(int planId, bool includeDomains)
        {
            return EcommerceDataProvider.Inst.GetAddonProducts(planId, includeDomains);
        }

        public bool IsDomainProduct(int planId)
        {
            return EcommerceDataProvider.Inst.IsDomainProduct(planId);
        }

        public Product GetEcProduct(int planId)
        {
            return EcommerceDataProvider.Inst.GetProduct(planId);
        }

        public Product GetEcProductWitArchivedPrices(int planId)
        {
            // Same lookup as GetEcProduct with archived prices included.
            return EcommerceDataProvider.Inst.GetProduct(planId, true);
        }

        public ProductPrice[] GetProductPrices(int planId, bool includeArchivedPrices)
        {
            return EcommerceDataProvider.Inst.GetProductPrices(planId, includeArchivedPrices).ToArray();
        }


        public ProductPrice GetProductPrice(int priceId)
        {
            return EcommerceDataProvider.Inst.GetProductPrice(priceId);
        }

        public void CreateEcProduct(Product product)
        {
            ValidateProduct(product);

            EcommerceDataProvider.Inst.CreateProduct(product);
        }

        public void UpdateEcProduct(Product product)
        {
            ValidateProduct(product);

            EcommerceDataProvider.Inst.UpdateProduct(product);
        }

        /// <summary>
        /// Rejects products whose prices are missing, duplicated or whose quantity tiers are empty,
        /// inverted or overlapping; flat prices must carry a price.
        /// </summary>
        private static void ValidateProduct(Product product)
        {
            if (product.Prices == null || product.Prices.Count == 0)
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NO_PRODUCT_PRICES_DEFINED, false);
            // Safe to call First because the count was checked above. The name and term uniqueness
            // checks run only when the first price has no ParentPriceId.
            if (!product.Prices.First().ParentPriceId.HasValue)
            {
                // Two prices sharing the same IntervalUnit, Interval and PricingScheme fall into
                // one group, so 2 prices in 1 group fail the check.
                if (product.Prices.GroupBy(o => new { o.IntervalUnit, o.Interval, o.PricingScheme }).Count() != product.Prices.Count)
                    throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_INVALID_PLAN_NOT_UNIQUE_TERMS, false);

                if (product.Prices.Select(o => o.Name).Distinct().Count() != product.Prices.Count)
                    throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_INVALID_PLAN_NOT_UNIQUE_NAMES, false);
            }

            foreach (var price in product.Prices)
            {
                if (price.PricingScheme != Base.Ecommerce.PricingScheme.Flat)
                {
                    if (price.QuantityIntervals == null || price.QuantityIntervals.Count == 0)
                        throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_PRICE_INTERVALS_NOT_DEFINED, false);

                    // Open bounds become 1 and Int32.MaxValue, so a tier with no end reaches every
                    // larger quantity. Example: start null, end 10 becomes 1 to 10.
                    var intervals = price.QuantityIntervals.Select(o => new { start = o.StartingQuantity ?? 1, end = o.EndingQuantity ?? Int32.MaxValue }).ToArray();
                    // A tier whose end is below its start, such as 10 to 5, is rejected before the
                    // overlap check runs.
                    if (intervals.Any(o => o.end < o.start))
                        throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_PLAN_END_QUANTITY_IS_NOT_CORRESPOND_START_QUANTITY, false);

                    foreach (var item in intervals)
                    {
                        // Bounds are inclusive, so 1 to 10 and 10 to 20 overlap at 10 while 1 to
                        // 10 and 11 to 20 pass. ReferenceEquals skips only the tier itself, so two
                        // identical tiers still count as overlapping.
                        if (intervals.Any(o => !ReferenceEquals(o, item) && ((item.start >= o.start && item.start <= o.end) || (o.start >= item.start && o.start <= item.end))))
                            throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_PLAN_QUANTITIES_OVERLAPS, false);
                    }
                }
                else if (price.Price == null)
                {
                    throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NO_FLAT_PRICE_DEFINED, false);
                }
            }
        }

        public void DeleteEcProduct(int planId)
        {
            EcommerceDataProvider.Inst.DeleteProduct(planId);
        }

        #endregion Products and Pricing Plans

        #region Products

        /// <summary>
        /// Returns true for every user, so ReactivateEcSubscription always aligns addon billing
        /// with the parent, and UpdateSubscription always receives true.
        /// </summary>
        public bool IsSameBillingDates(int userid)
        {
            return true;
        }

        /// <summary>
        /// The userId argument is not consulted; every user gets ActivePackageStatus.
        /// </summary>
        public int GetActivePackageStatus(int userId)
        {
            return ActivePackageStatus;
        }

        public int GetInactivePackageStatus(int userId)
        {
            return InactivePackageStatus;
        }

        /// <summary>
        /// Requires only that the user sits under an e-commerce owner; canceled selects which
        /// subscriptions the provider lists.
        /// </summary>
        public DataTable GetSubscriptionsDataSource(int userId, int? parentId, bool canceled)
        {
            if (!OwnerIsEcommerceOwner(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            return EcommerceDataProvider.Inst.GetSubscriptionsDataSource(userId, parentId, canceled);
        }

        public Subscription GetEcSubscription(int userId, int id)
        {
            return EcommerceDataProvider.Inst.GetEcSubscription(userId, id);
        }

        public ProductPrice GetSubscriptionPrice(int subscriptionId)
        {
            return EcommerceDataProvider.Inst.GetSubscriptionPrice(subscriptionId);
        }

        public Subscription[] GetEcSubscriptionsByUserId(int userId)
        {
            return EcommerceDataProvider.Inst.GetEcSubscriptionsByUserId(userId);
        }

        public Subscription[] GetEcSubscriptionAddons(int userId, int parentId)
        {
            if (!IsEcommerceCustomer(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);
            return EcommerceDataProvider.Inst.GetEcSubscriptionsByUserId(userId, parentId);
        }

        public int? GetEcSubscriptionIdByPackageId(int packageId)
        {
            return EcommerceDataProvider.Inst.GetEcSubscriptionIdByPackageId(packageId);
        }

        /// <summary>
        /// Id 0 means no subscription and gives an empty caption without a lookup.
        /// </summary>
        public string GetEcSubscriptionCaption(int userId, int id)
        {
            if (id == 0)
                return String.Empty;

            var subscription = GetEcSubscription(userId, id);

            // Walks subscription to price to plan to product; the provider then adds a suffix for
            // this subscription to the product name.
            var product = EcommerceDataProvider.Inst.GetProduct(EcommerceDataProvider.Inst.GetProductPrice(subscription.PriceId).PlanId);

            return product.Name + EcommerceDataProvider.Inst.GetSubscriptonProductNameSuffix(subscription.Id);
        }

        public PackageInfo[] GetPackagesWithoutSubscriptions(int userId, int planid)
        {
            return EcommerceDataProvider.Inst.GetPackagesWithoutSubscriptions(userId, planid);
        }

        public PackageAddonInfo[] GetPackageAddonsWithoutSubscriptions(int packageId, int planId)
        {
            return EcommerceDataProvider.Inst.GetPackageAddonsWithoutSubscriptions(packageId, planId);
        }

        public PackageAddonInfo[] GetPackageAddonsWithSubscriptions(int packageId, int planId)
        {
            return EcommerceDataProvider.Inst.GetPackageAddonsWithSubscriptions(packageId, planId);
        }

        /// <summary>
        /// Prorated charge for reactivating a subscription, with the active status passed to the
        /// provider.
        /// </summary>
        public decimal GetReactivationSurcharge(int userId, int subscriptionId, int priceId, DateTime nextBillingAt)
        {
            return EcommerceDataProvider.Inst.GetReactivationSurcharge(userId, subscriptionId, priceId, nextBillingAt, GetActivePackageStatus(userId));
        }

        /// <summary>
        /// Asks the provider for the prorated surcharge. The first argument is true for a
        /// subscription that is not stored yet (Id 0) and has no package, or is an addon with no
        /// package addon. Example: Id 0, PackageId 5, addon without PackageAddonId gives true; Id 8
        /// gives false. Addons with a package addon also pass their private-domain quantity.
        /// </summary>
        public decimal GetSubscriptionSurcharge(Subscription subscription, int? quantity)
        {
            // Prorate				
            return EcommerceDataProvider.Inst.GetSubscriptionSurcharge(subscription.Id == 0 && ((subscription.PackageId ?? 0) == 0 || (subscription.IsAddon() && (subscription.PackageAddonId ?? 0) == 0)), subscription, quantity, subscription.IsAddon() && subscription.PackageAddonId.HasValue ? EcommerceDataProvider.Inst.GetPackageAddonPrivateDomainsQuantity(subscription.PackageAddonId.Value) : (int?)null, GetActivePackageStatus(subscription.UserId), EcommerceDataProvider.Inst.GetOverriddenPrice(subscription.UserId, subscription.Id));
        }

        public int GetPackageAddonPrivateDomainsQuantity(int packageAddonId)
        {
            return EcommerceDataProvider.Inst.GetPackageAddonPrivateDomainsQuantity(packageAddonId);
        }

        public decimal? GetOverriddenPriceValue(int userId, int subscriptionId, ProductPriceValueType valueType)
        {
            return EcommerceDataProvider.Inst.GetOverriddenPriceValue(userId, subscriptionId, valueType);
        }

        public ProductOverriddenPrice GetOverriddenPrice(int userId, int subscriptionId)
        {
            return EcommerceDataProvider.Inst.GetOverriddenPrice(userId, subscriptionId);
        }

        public void SetOverriddenPriceValue(int userId, int subscriptionId, decimal? price, ProductPriceValueType valueType)
        {
            // Overridden prices need the rights tested by AllowChangeOverriddenPrice on top of
            // whatever the caller did before.
            if (!AllowChangeOverriddenPrice())
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            EcommerceDataProvider.Inst.SetOverriddenPriceValue(userId, subscriptionId, price, valueType);
        }

        /// <summary>
        /// No user means no right. Peers need an Ecommerce role module named price_override_allowed
        /// with AccessType -1 or 1; everyone else must be an administrator.
        /// </summary>
        public bool AllowChangeOverriddenPrice()
        {
            if (SecurityContext.User == null)
                return false;
            if (SecurityContext.User.IsPeer)
                return UserController.GetPeerRoleModules(SecurityContext.User.PeerRoleId)
                    .Any(o => o.Page == "Ecommerce" && o.Control == "price_override_allowed" && (o.AccessType == -1 || o.AccessType == 1));
            return SecurityContext.User.IsInRole(Enums.SecurityGroupName.Administrator);
        }

        /// <summary>
        /// Saves quantity and plan changes, then queues a one-time charge run to pick up any new
        /// amounts.
        /// </summary>
        public void UpdateEcSubscription(Subscription subscription, int? quantity)
        {
            // Check user's Ecommerce Role
            if (!IsEcommerceCustomer(subscription.UserId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            // Save
            EcommerceDataProvider.Inst.UpdateSubscription(subscription, quantity,
                subscription.IsAddon()
                    ? EcommerceDataProvider.Inst.GetPackageAddonPrivateDomainsQuantity((int) subscription.PackageAddonId)
                    : (int?) null, GetActivePackageStatus(subscription.UserId), IsSameBillingDates(subscription.UserId));
            // Silent, so a scheduling failure is only logged and does not undo the saved
            // subscription.
            AddChargeTask(true, true);
        }

        public void DeleteEcSubscription(int userId, int id)
        {
            // Check user's Ecommerce Role
            if (!IsEcommerceCustomer(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);
            // On top of customer access only the owner personally may delete; neither an
            // administrator nor the customer passes this test.
            var owner = new EcommerceUser(userId).Owner;
            if (SecurityContext.User.UserId != owner.UserId)
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            // Registrar records tied to the subscription go first, before the subscription row
            // they refer to is deleted.
            DomainRegistrarController.Inst.DeleteBySubscriptionId(id);

            EcommerceDataProvider.Inst.DeleteSubscription(userId, id);
        }

        public decimal GetSubscriptionBalance(int userId, int id)
        {
            // Check user's Ecommerce Role
            if (!IsEcommerceCustomer(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            // Balance is the provider's sum over this subscription's transactions with the flag
            // true.
            return EcommerceDataProvider.Inst.GetTransactionsSum(userId, id, true);
        }

        public decimal GetSubscriptionRevenue(int userId, int id, bool whole)
        {
            // Check user's Ecommerce Role
            if (!IsEcommerceCustomer(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            // Revenue sums only Payment transactions; whole is forwarded as given.
            return EcommerceDataProvider.Inst.GetTransactionsSum(userId, id, whole, null, EsTransactionType.Payment);
        }

        /// <summary>
        /// immediatly cancels now with the inactive package status; otherwise only the
        /// end-of-period flag is set or cleared from atEndOfPeriod, and Charge cancels flagged
        /// subscriptions when they next come due.
        /// </summary>
        public void CancelEcSubscription(int userId, int id, bool atEndOfPeriod, bool immediatly)
        {
            // Check user's Ecommerce Role
            if (!IsEcommerceCustomer(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            if (immediatly)
            {
                EcommerceDataProvider.Inst.SubscriptionSetCanceled(userId, id, false, GetInactivePackageStatus(userId));
            }
            else
            {
                EcommerceDataProvider.Inst.SetSubscriptionCancelAtEndOfPeriod(userId, id, atEndOfPeriod);
            }
        }

        public void ReactivateEcSubscription(int userId, int id, int priceId, int paymentProfileId, int? quantity, DateTime nextBillingAt)
        {
            if (!IsEcommerceCustomer(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            var subscription = EcommerceDataProvider.Inst.GetEcSubscription(userId, id);

            // Addons take the parent subscription's NextBillingAt instead of the requested date;
            // ParentId.Value throws InvalidOperationException for an addon without a parent.
            if (subscription.IsAddon() && IsSameBillingDates(subscription.UserId))
            {
                nextBillingAt = EcommerceDataProvider.Inst.GetEcSubscription(subscription.UserId, subscription.ParentId.Value).NextBillingAt;
            }

            EcommerceDataProvider.Inst.ReactivateEcSubscription(userId, id, priceId, paymentProfileId, quantity, nextBillingAt, GetActivePackageStatus(userId));
            // Queues a one-time charge run so the reactivated subscription is billed without
            // waiting for the daily run.
            AddChargeTask(true, true);
        }

        /// <summary>
        /// Refunds go one of two ways: with no payment profile an offline Credit record is written
        /// with the amount as given and no invoice allocations; with a profile a Credit transaction
        /// goes through CreateTransaction and the gateway.
        /// </summary>
        public void ProcessEcSubscriptionRefund(int userId, int id, int? paymentProfileId, decimal amount, string comment)
        {
            if (!IsEcommerceCustomer(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            if (paymentProfileId == null)
                EcommerceDataProvider.Inst.ProcessEcSubscriptionOfflinePayment(userId, id, paymentProfileId, amount, new List<EcInvoicePayments>(), comment, null, EsTransactionType.Credit, null, false);
            else
                CreateTransaction(new EsTransaction { UserId = userId, SubscriptionId = id, Amount = amount, PaymentProfileId = paymentProfileId, TransactionType = EsTransactionType.Credit, Comment = comment });
        }

        public void ProcessEcSubscriptionOfflinePayment(int userId, int id, int? paymentProfileId, decimal amount, List<EcInvoicePayments> invoiceAmount, string comment, int[] attachmentId,
            EsTransactionType transactionType, string checkNumber, bool offlineMode)
        {
            if (!IsEcommerceCustomer(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            // Payments are stored negative; invoiceAmount lists how the payment is split across
            // invoices and is passed on unchanged.
            EcommerceDataProvider.Inst.ProcessEcSubscriptionOfflinePayment(userId, id, paymentProfileId, -amount, invoiceAmount, comment, attachmentId, transactionType,
                checkNumber, offlineMode);
        }

        public void AdjustSubscriptionBalance(int userId, int id, decimal amount, string comment, int[] attachmentId)
        {
            if (!IsEcommerceCustomer(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            var owner = new EcommerceUser(userId).Owner;

            if (SecurityContext.User.UserId != owner.UserId && !IsAdmin())
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            EcommerceDataProvider.Inst.AdjustSubscriptionBalance(userId, id, amount, comment, attachmentId);
        }

        /// <summary>
        /// Builds the line items for a new subscription and its addons, then prices them through
        /// GetTaxForOrder, which adds tax only when the user has TaxJar enabled.
        /// </summary>
        public TaxJarOrderPrice GetNewSubscriptionPrice(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, EcAddonInfo[] addons, int? subscriptionId, TaxJarAddress customerAddress)
        {
            if (!IsEcommerceCustomer(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);
            var items = EcommerceDataProvider.Inst.GetNewSubscriptionPriceItems(userId, planId, priceId, overridenPrice, addons, subscriptionId);

            return GetTaxForOrder(userId, items.ToArray(), customerAddress);
        }

        /// <summary>
        /// Same as GetNewSubscriptionPrice but the provider prorates the items up to nextBillingAt
        /// for the given package; ChargeAndRegisterDomains uses this total to charge and to work
        /// out refunds.
        /// </summary>
        public TaxJarOrderPrice GetNewSubscriptionSurcharge(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, DateTime nextBillingAt, int packageId, EcAddonInfo[] addons, int? subscriptionId, TaxJarAddress customerAddress)
        {
            if (!IsEcommerceCustomer(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            var items = EcommerceDataProvider.Inst.GetNewSubscriptionSurchargeItems(userId, planId, priceId, overridenPrice,
                nextBillingAt, packageId, addons, GetActivePackageStatus(userId), subscriptionId);

            // GET SURCHARGE
            return GetTaxForOrder(userId, items.ToArray(), customerAddress);
        }

        /// <summary>
        /// Creates the package and addons as the owner, stores the subscriptions and runs
        /// ChargeAndRegisterDomains through the provider, then notifies the customer and queues a
        /// charge run. Any exception deletes the packages and addons created here and is rethrown.
        /// </summary>
        public void NewSubscription(int userId, int planId, int priceId, ProductOverriddenPrice overriddenPrice, int? paymentProfileId, DateTime nextBillingAt, int packageId, EcAddonInfo[] addons, int? subscriptionId, EcSubscriptionBillingAddress address)
        {
            // Opens a task log that the finally block closes, so errors and warnings written below
            // are grouped under this task.
            TaskManager.StartTask("ECOMMERCE", "NewSubscription", packageId);

            try
            {
                if (!IsEcommerceCustomer(userId))
                    throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

                // When overriddenPrice is non-null only its own HasValue counts; addon overrides
                // are examined only when it is null. Either kind of override needs
                // AllowChangeOverriddenPrice.
                if ((overriddenPrice != null ? overriddenPrice.HasValue : addons?.Any(o => o?.OverridenPrice?.HasValue == true) == true) &&
                    !AllowChangeOverriddenPrice())
                    throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

                var owner = new EcommerceUser(userId).Owner;
                var packageAddons = new List<int>();
                var createdPackageAddons = new List<int>();
                var activeStatus = GetActivePackageStatus(userId);
                var createdPackageId = 0;
                List<EcSavedSubscriptionInfo> savedSubscriptions = null;

                try
                {
                    // Only an administrator or the owner may attach the subscription to an
                    // existing package or package addon; for anyone else new ones are always
                    // created.
                    var allowAttachSpace = SecurityContext.User.IsInRole(Enums.SecurityGroupName.Administrator) ||
                                           new EcommerceUser(userId).Owner.UserId == SecurityContext.User.UserId;
                    var addonsChangedList = new List<EcAddonInfo>();

                    // Package work runs as the owner, so the packages are created under the
                    // owner's account and not the customer's.
                    SecurityContext.ExecuteBehalf(owner.UserId, () =>
                    {
                        if (subscriptionId == null)
                        {
                            // Example: packageId 0 always creates a package; packageId 12 is
                            // reused when the owner calls, but a customer passing 12 still gets a
                            // new package.
                            if (!allowAttachSpace || packageId <= 0)
                            {
                                // Blocks on the Task result; a negative result is an error code
                                // thrown as a business error. createdPackageId remembers the
                                // package so the catch block can delete it.
                                packageId =
                                    createdPackageId = PackageController.AddPackage(userId, planId,
                                        PackageController.GetHostingPlan(planId).PlanName, null, activeStatus,
                                        DateTime.Now, true).Result;
                                if (packageId < 0) throw BusinessErrorCodes.Throw(packageId, false);
                            }
                        }
                        else
                        {
                            // An existing subscription adds to its own package; PackageId.Value
                            // throws when that subscription has no package.
                            packageId = EcommerceDataProvider.Inst.GetEcSubscription(userId, (int)subscriptionId).PackageId.Value;
                        }

                        foreach (var addon in addons ?? new EcAddonInfo[0])
                        {
                            // Allowed callers reuse an addon given by a positive
                            // ExistingPackageAddonId; every other addon gets a new package addon.
                            if (!allowAttachSpace || addon.ExistingPackageAddonId <= 0)
                            {
                                var currentAddonPlanId = addon.PlanId;

                                if (DomainRegistrarDataProvider.Inst.IsTopLevelDomainQuotaByPlanId(currentAddonPlanId))
                                {
                                    // For top-level-domain quota plans the quantity is forced to
                                    // the number of domains supplied, whatever was requested.
                                    // Example: three names give Qty 3; none gives the max-domains
                                    // error.
                                    if ((addon.Qty = addon.Domains?.Length ?? 0) == 0)
                                        throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_MAX_DOMAINS_EXCEEDED, false);
                                }

                                // Adds the new package addon id to both lists: packageAddons feeds
                                // the subscription, createdPackageAddons feeds the rollback.
                                NewSubscriptionAddons(packageId, currentAddonPlanId, addon.Qty, activeStatus,
                                    packageAddons, createdPackageAddons);
                                addonsChangedList.Add(addon);
                            }
                            else
                            {
                                packageAddons.Add(addon.ExistingPackageAddonId);
                                addonsChangedList.Add(addon);
                            }
                        }
                    });

                    // The provider stores the subscriptions; createdPackageId > 0 tells it whether
                    // the package is new. The callback gets the saved subscription infos and
                    // returns them after charging and domain registration.
                    savedSubscriptions = EcommerceDataProvider.Inst.NewSubscription(userId, planId, priceId, overriddenPrice,
                        paymentProfileId, nextBillingAt, addonsChangedList.ToArray(), packageId, createdPackageId > 0,
                        packageAddons.ToArray(), createdPackageAddons.ToArray(), activeStatus, subscriptionId, address,
                        savedSubscripts =>
                        {
                            return ChargeAndRegisterDomains(userId, planId, priceId, overriddenPrice, paymentProfileId,
                                nextBillingAt, packageId, addons ?? new EcAddonInfo[0], subscriptionId, address, savedSubscripts);
                        });
                }
                catch (Exception ex)
                {
                    // Only ids in createdPackageAddons and createdPackageId are deleted, so reused
                    // packages and addons survive a failed order. Each delete ignores its own
                    // errors so the rest still run, and the original exception is rethrown.
                    TaskManager.WriteError(ex);
                    SecurityContext.ExecuteBehalf(owner.UserId, () =>
                    {
                        foreach (var packageAddonId in createdPackageAddons)
                            try
                            {
                                PackageController.DeletePackageAddon(packageAddonId);
                            }
                            catch
                            {
                            }

                        try
                        {
                            if (createdPackageId > 0)
                                PackageController.DeletePackage(createdPackageId, null, false);
                        }
                        catch
                        {
                        }
                    });

                    throw;
                }

                // Notifications go out only after everything succeeded;
                // SendSubscriptionAddedNotification logs its own failures, so one failed mail does
                // not stop the others.
                if (savedSubscriptions != null)
                    foreach (var info in savedSubscriptions)
                        SendSubscriptionAddedNotification(userId, info.SubscriptionId);

                AddChargeTask(true, true);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Charging and register domain for which this parameter is specified in <see cref="EcAddonInfo.Domains"/>
        /// </summary>
        private List<EcSavedSubscriptionInfo> ChargeAndRegisterDomains(int userId, int planId, int priceId,
            ProductOverriddenPrice overriddenPrice, int? paymentProfileId, DateTime nextBillingAt, int packageId,
            EcAddonInfo[] addons, int? subscriptionId, EcSubscriptionBillingAddress address,
            List<EcSavedSubscriptionInfo> savedList)
        {
            // Becomes true on the first successful registration. Before that, a domain failure
            // refunds and aborts the whole order; after it, a failure only shrinks the affected
            // addon.
            bool domainsRegistered = false;
            // Also read by the outer catch, which passes it on when deleting the saved
            // subscriptions.
            var paymentRequired = false;

            try
            {
                // The id used for charging and refunds: the given subscription, or else the main
                // subscription saved with PackageAddonId 0; 0 if neither exists.
                var subscriptionForCharge = subscriptionId ?? savedList.Where(o => o.PackageAddonId == 0).Select(o => o.SubscriptionId).FirstOrDefault();

                // The cast assumes a value whenever paymentProfileId is non-null; a null id leaves
                // the profile null.
                EsCustomerPaymentProfile paymentProfile = paymentProfileId == null ? null : EcommerceDataProvider.Inst.GetCustomerPaymentProfile(userId, (int)paymentProfileId);
                TaxJarOrderPrice totalPrice = null;

                // An empty list of the anonymous Price/Info shape, declared now so it can be
                // refilled below and have entries removed in the failure branch.
                var domainPrices = Enumerable.Range(0, 0).Select(o => new { Price = (ProductPrice)null, Info = (EcSavedSubscriptionInfo)null }).ToList();
                // Only non-local profiles are charged on the gateway; with a local profile or none
                // the domains are registered without a charge.
                paymentRequired = paymentProfile != null && !paymentProfile.IsLocal();

                TaxJarAddress taxJarAddress = null;
                if (paymentRequired)
                {
                    // Converts the billing address into the tax address shape; a null address
                    // stays null for the tax call.
                    taxJarAddress = address == null ? null : new TaxJarAddress
                    {
                        Zip = address.Zip,
                        Street = address.Street,
                        City = address.City,
                        State = address.State,
                        Country = address.Country
                    };

                    domainPrices = savedList.Where(o => o.AddonInfo?.Domains?.Length > 0)
                        .Select(o => new { Price = EcommerceDataProvider.Inst.GetProductPrice(o.AddonInfo.PriceId), Info = o }).ToList();

                    // Total surcharge, with tax when enabled, for the order as saved; it is
                    // charged now and later compared with the price after any domain failures.
                    totalPrice = GetNewSubscriptionSurcharge(userId, planId, priceId, overriddenPrice, nextBillingAt,
                        packageId, addons, subscriptionId, taxJarAddress);

                    // A zero or negative total charges nothing and clears paymentRequired, so no
                    // refund is attempted later either.
                    if (totalPrice.TotalAmount > 0)
                    {
                        // Runs Charge limited to the new subscriptions and the chosen one; false
                        // means no payment callback completed, which is treated as a failed
                        // charge.
                        if (!Charge(savedList.Select(o => o.SubscriptionId).Union(new[] { subscriptionForCharge }).Distinct().ToArray()))
                            throw new Exception("Failed to charge subscription. Please check Audit Log for details.");
                    }
                    else
                        paymentRequired = false;
                }

                // Iterates a copy because the failure branch removes entries from savedList during
                // the loop.
                foreach (var addon in savedList.Where(o => o.AddonInfo?.Domains?.Length > 0).ToArray())
                    foreach (var domain in addon.AddonInfo.Domains)
                    {
                        try
                        {
                            // Transfers need the auth code; private registration is passed through
                            // in both cases.
                            if (!domain.IsTransfer)
                                DomainRegistrarController.Inst.RegiseterDomain(packageId, domain.Name, addon.SubscriptionId, domain.IsPrivate);
                            else
                                DomainRegistrarController.Inst.TransferrDomain(packageId, domain.Name, domain.AuthCode, addon.SubscriptionId, domain.IsPrivate);
                            domainsRegistered = true;
                        }
                        catch (Exception ex)
                        {
                            // A failure before any domain succeeded aborts the order: when a
                            // charge was made the whole total is refunded as a gateway credit plus
                            // a matching negative balance adjustment, and the exception goes on to
                            // the outer catch.
                            if (!domainsRegistered)
                            {
                                if (paymentRequired)
                                {
                                    var refundAmount = totalPrice.TotalAmount;
                                    try
                                    {
                                        TaskManager.Write(String.Format("Processing refund for userid {0}, amount={1}", userId, refundAmount));
                                        ProcessEcSubscriptionRefund(userId, subscriptionForCharge, paymentProfileId.Value, refundAmount, "Refund for failed domains");
                                        AdjustSubscriptionBalance(userId, subscriptionForCharge, -refundAmount,
                                            "Balance adjustment for failed domains", null);
                                    }
                                    catch (Exception refundExc)
                                    {
                                        // Refund problems are logged but never replace the
                                        // original registration error being rethrown.
                                        TaskManager.WriteWarning(String.Format("ProcessEcSubscriptionRefund({0}, {1}, {2}, {3}, null) failed: {4}", userId,		
                                                                subscriptionForCharge, paymentProfileId, refundAmount, refundExc));
                                    }
                                }

                                throw;
                            }

                            // After at least one success a failed domain is dropped from its addon
                            // instead of failing the order.
                            TaskManager.WriteWarning(String.Format("Domain registrar operation failed: {0}", ex));
                            // Runs as user 1 so the package addon and subscription changes below
                            // are made under that account.
                            SecurityContext.ExecuteBehalf(1, () =>
                            {
                                try
                                {
                                    // Drops one unit and the failed name. Example: an addon of 2
                                    // domains with one failure goes to Qty 1 and its subscription
                                    // quantity is decreased; with Qty 0 the package addon and
                                    // subscription are deleted and removed from the lists.
                                    addon.AddonInfo.Qty -= 1;
                                    addon.AddonInfo.Domains =
                                        addon.AddonInfo.Domains.Where(o => o.Name != domain.Name).ToArray();
                                    if (addon.AddonInfo.Qty == 0)
                                    {
                                        PackageController.DeletePackageAddon(addon.PackageAddonId);
                                        EcommerceDataProvider.Inst.DeleteSubscriptionById(userId, addon.SubscriptionId, paymentRequired);

                                        if (paymentRequired)
                                        {
                                            domainPrices.Remove(domainPrices.First(o => o.Info == addon));
                                        }

                                        savedList.Remove(addon);
                                    }
                                    else
                                        EcommerceDataProvider.Inst.DecreaseSubscriptionQuantity(addon.SubscriptionId,
                                            addon.PackageAddonId);
                                }
                                catch (Exception delEx)
                                {
                                    // A failure while shrinking the addon is only logged, so
                                    // registration continues with the next domain.
                                    TaskManager.WriteWarning(String.Format("Failed to decrease addon qty: {0}", delEx));
                                }
                            });
                        }
                    }

                // Recomputes the surcharge with the addons that remain and refunds the difference.
                // Example: 120 charged, 100 after a failed domain gives a refund of 20.
                if (paymentRequired)
                {
                    var updatedPrice = GetNewSubscriptionSurcharge(userId, planId, priceId, overriddenPrice,
                        nextBillingAt, packageId, savedList.Select(o => o.AddonInfo).ToArray(), subscriptionId, taxJarAddress);
                    if (updatedPrice.TotalAmount < totalPrice.TotalAmount)
                    {
                        var refundAmount = totalPrice.TotalAmount - updatedPrice.TotalAmount;
                        try
                        {
                            TaskManager.Write(String.Format("Processing refund for userid {0}, amount={1}", userId, refundAmount));
                            ProcessEcSubscriptionRefund(userId, subscriptionForCharge, paymentProfileId.Value, refundAmount, "Refund for failed domains");
                            AdjustSubscriptionBalance(userId, subscriptionForCharge, -refundAmount,
                                "Balance adjustment for failed domains", null);
                        }
                        catch (Exception refundExc)
                        {
                            TaskManager.WriteWarning(String.Format("ProcessEcSubscriptionRefund({0}, {1}, {2}, {3}, null) failed: {4}", userId,
                                                            subscriptionForCharge, paymentProfileId, refundAmount, refundExc));
                        }
                    }
                }

                return savedList;
            }
            catch (Exception ex)
            {
                if (!domainsRegistered)
                {
                    // Nothing was registered, so every saved subscription is deleted, highest id
                    // first, before rethrowing to the provider and then to NewSubscription's
                    // rollback.
                    foreach (var info in savedList.OrderByDescending(o => o.SubscriptionId))
                    {
                        EcommerceDataProvider.Inst.DeleteSubscriptionById(userId, info.SubscriptionId, paymentRequired);
                    }

                    throw;
                }
                else
                    TaskManager.WriteWarning(String.Format("{0}", ex));

                return savedList;
            }
        }

        /// <summary>
        /// Creates one package addon and records its id in both lists: packageAddons for the
        /// subscription, createdPackageAddons so NewSubscription can delete it on failure.
        /// </summary>
        private static void NewSubscriptionAddons(int packageId, int addonPlanId, int quantity, int activeStatus, List<int> packageAddons, List<int> createdPackageAddons)
        {
            var result = PackageController.AddPackageAddon(new PackageAddonInfo
            {
                PackageId = packageId,
                PlanId = addonPlanId,
                Quantity = quantity,
                PurchaseDate = DateTime.Now,
                StatusId = activeStatus,
                Comments = ""
            }).Result;

            // A negative id is an error code from AddPackageAddon and is thrown as a business
            // error.
            if (result < 0)
                throw BusinessErrorCodes.Throw(result, false);

            packageAddons.Add(result);
            createdPackageAddons.Add(result);
        }

        #endregion Products

        #region Billing functions

        public SubscriptionsBriefInfo GetSubscriptionBreafInfoByPackageId(int userId, int packageId)
        {
            var subscriptions = EcommerceDataProvider.Inst.GetEcSubscriptions(userId, packageId);
            // The main subscription is the one without a parent; a package with none yields an
            // empty info object.
            var mainSubscription = subscriptions.FirstOrDefault(s => !s.ParentId.HasValue);
            if (mainSubscription == null)
            {
                return new SubscriptionsBriefInfo();
            }
            else
            {
                return GetSubscriptionBriefInfo(userId, mainSubscription.Id);
            }
        }

        /// <summary>
        /// Summarizes one subscription: current balance, unpaid invoice count, unapplied credits,
        /// the amount past its invoice terms, and the next billing date and amount when the
        /// subscription exists.
        /// </summary>
        public SubscriptionsBriefInfo GetSubscriptionBriefInfo(int userId, int subscriptionId)
        {
            // Get unpaid invoices
            var unpaidInvoices = EcommerceDataProvider.Inst.GetSubscriptionNotPaidInvoices(userId, subscriptionId);

            // Unapplied credits are the unpaid parts of non-invoice rows, such as payments not yet
            // allocated to invoices.
            var unappliedCreditsAmount = EcommerceDataProvider.Inst.GetTransactionsDataSourceFromDate(userId, subscriptionId)
                .Where(t => t.Type != "Invoice" && t.Unpaid > 0).Sum(i => i.Unpaid);

            // Calculate amount before terms
            var terms = GetEcUserInvoiceTerm(userId).TermDays;
            // Counts only invoices older than the term in whole days, then subtracts unapplied
            // credits. Example: 30-day terms, a 40-day-old invoice with 100 unpaid, credits of 30
            // give 70; a 20-day-old invoice is not counted.
            decimal invoiceAmount = unpaidInvoices.Where(x => DateTime.Now.Subtract(x.CreatedAt).Days > terms).Sum(item => item.UnpaidAmount.GetValueOrDefault()) - unappliedCreditsAmount;

            // InvoicesAmountPastDue is floored at 0 when credits exceed past-due invoices, while
            // OpenInvoices counts every unpaid invoice whatever its age.
            var result = new SubscriptionsBriefInfo
            {
                UserId = userId,
                // Get balance
                CurrentBalance = GetSubscriptionBalance(userId, subscriptionId),
                InvoicesAmountPastDue = Math.Max(invoiceAmount, 0),
                OpenInvoices = unpaidInvoices.Length,
                NotAppliedPaymentsAmount = unappliedCreditsAmount
            };

            var subscription = EcommerceDataProvider.Inst.GetEcSubscription(userId, subscriptionId);
            if (subscription != null)
            {
                result.NextBillingDateTime = subscription.NextBillingAt;
                result.NextBillingAmount = EcommerceDataProvider.Inst.GetNextBillingAmountForSubscription(subscription);
            }
            return result;
        }

        /// <summary>
        /// Same summary across all of a user's subscriptions, with the user's overall balance and
        /// the next subscription the provider says is due for billing.
        /// </summary>
        public SubscriptionsBriefInfo GetSubscriptionsBriefInfo(int userId)
        {
            // Get unpaid invoices
            var unpaidInvoices = EcommerceDataProvider.Inst.GetNotPaidInvoicesForUser(userId);

            var unappliedCreditsAmount = EcommerceDataProvider.Inst.GetTransactionsDataSourceFromDate(userId)
                .Where(t => t.Type != "Invoice" && t.Unpaid > 0).Sum(i => i.Unpaid);

            // Calculate amount before terms
            var terms = GetEcUserInvoiceTerm(userId).TermDays;
            decimal invoiceAmount = unpaidInvoices.Where(x => DateTime.Now.Subtract(x.CreatedAt).Days > terms).Sum(item => item.UnpaidAmount.GetValueOrDefault()) - unappliedCreditsAmount;

            var result = new SubscriptionsBriefInfo
            {
                UserId = userId,
                // Get balance
                CurrentBalance = EcommerceDataProvider.Inst.GetCurrentBalanceForUser(userId),
                InvoicesAmountPastDue = Math.Max(invoiceAmount, 0),
                OpenInvoices = unpaidInvoices.Length,
                NotAppliedPaymentsAmount = unappliedCreditsAmount
            };

            var subscription = EcommerceDataProvider.Inst.GetNextBillingSubscriptionForUser(userId);
            if (subscription != null)
            {
                result.NextBillingDateTime = subscription.NextBillingAt;
                result.NextBillingAmount = EcommerceDataProvider.Inst.GetNextBillingAmountForSubscription(subscription);
            }
            return result;
        }

        /// <summary>
        /// Records a transaction and, for non-local profiles, sends it to the gateway, then queues
        /// a payment notification. Returns the local transaction id; on failure a failure notice is
        /// queued and the exception rethrown.
        /// </summary>
        public int? CreateTransaction(EsTransaction transaction)
        {
            int transactionId;
            int? result;

            if (!IsEcommerceCustomer(transaction.UserId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);
            var owner = new EcommerceUser(transaction.UserId).Owner;
            var customer = EcommerceDataProvider.Inst.GetCustomerProfile(transaction.UserId);

            // The cast throws InvalidOperationException when the transaction has no
            // PaymentProfileId.
            var paymentProfile = EcommerceDataProvider.Inst.GetCustomerPaymentProfile(transaction.UserId, (int)transaction.PaymentProfileId);



            try
            {
                transactionId = 0;

                if (!paymentProfile.IsLocal())
                {
                    EcommerceDataProvider.Inst.CreateTransaction(transaction, (id, t) =>
                    {
                        // Captured so the notification and the return value carry the local id the
                        // provider assigned.
                        transactionId = id;
                        var trans = new Transaction
                        {
                            PoNumber = id.ToString(),
                            Amount = transaction.TransactionType == EsTransactionType.Credit ? transaction.Amount : -transaction.Amount,
                            PaymentProfileId = paymentProfile.CustomerPaymentProfileId,
                            TransactionType = transaction.TransactionType == EsTransactionType.Credit ? TransactionType.Credit : TransactionType.Charge
                        };

                        return owner.GetEcommerceService(service => service.CreateTransaction(customer.CustomerProfileId, trans), transaction.UserId);
                    });
                }
                else
                {
                    // Local profiles behave as a credit account: the payment is recorded locally
                    // and no gateway call is made.
                    transactionId = EcommerceDataProvider.Inst.CreatePaymentForCreditAccount(transaction, paymentProfile.Id);
                }

                // The notification shows the amount negated, so the stored -50 of a charge is
                // reported as 50.
                AddTaskSendEmailPaymentNotification(transaction.UserId, transaction.SubscriptionId, PaymentNotificationType.Success, -transaction.Amount, transaction.Comment, transactionId);

                result = transactionId;
            }
            catch (Exception ex)
            {
                // No transaction id exists on failure, so the notification carries null.
                AddTaskSendEmailPaymentNotification(transaction.UserId, transaction.SubscriptionId, PaymentNotificationType.Falure, -transaction.Amount, transaction.Comment, null);
                TaskManager.WriteError(ex);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Returns transactions data table
        /// </summary>
        /// <param name="userId">User id</param>
        /// <param name="subscriptionId">Subscription id</param>
        /// <param name="sortColumn">Sort column</param>
        /// <param name="startRow">Start row</param>
        /// <param name="maximumRows">Max rows in result table</param>
        /// <param name="openInvoices">Flag for getting just open invoices</param>
        /// <returns>Returned transactions data table</returns>
        public DataTable GetTransactionsDataSource(int userId, int? subscriptionId, string sortColumn, int startRow, int maximumRows, bool openInvoices)
        {
            // Requires only that the user sits under an e-commerce owner; the caller is not
            // checked against the user.
            if (!OwnerIsEcommerceOwner(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            return EcommerceDataProvider.Inst.GetTransactionsDataSource(userId, subscriptionId, sortColumn, startRow, maximumRows, openInvoices);
        }


        public int GetTransactionsDataSourceCount(int userId, int? subscriptionId, bool openInvoices)
        {
            return EcommerceDataProvider.Inst.GetTransactionsDataSourceCount(userId, subscriptionId, openInvoices);
        }


        public DataTable GetTransactionsRow(int userId, int transactionId)
        {
            if (!OwnerIsEcommerceOwner(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            return EcommerceDataProvider.Inst.GetTransactionsRow(userId, transactionId);
        }

        public TransactionDetails GetEcTransactionDetails(int userId, string id)
        {
            if (!OwnerIsEcommerceOwner(userId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_INSUFFICIENT_PRIVILEGES, false);

            var owner = new EcommerceUser(userId).Owner;

            // Details come from the owner's gateway service by gateway transaction id, not from
            // local records.
            return owner.GetEcommerceService(service => service.GetTransactionDetails(id), userId);
        }

        #endregion Billing functions
        /// <summary>
        /// Schedules the charge task as user 1. A one-time request is dropped when a one-time
        /// charge task already exists; silent turns scheduling errors into log entries instead of
        /// exceptions.
        /// </summary>
        public void AddChargeTask(bool oneTime, bool silent)
        {
            SecurityContext.ExecuteBehalf(1, () =>
            {
                try
                {
                    // Prevents piling up one-time runs when several subscription changes arrive
                    // before the task executes.
                    if (oneTime && EcommerceDataProvider.AnyOneTimeChargeTask())
                        return;
                    // One-time runs start a minute in the past so they are due at once. Daily runs
                    // start at five past midnight today with the next run five past midnight
                    // tomorrow; Interval is 86400 (24 × 60 × 60) and MaxExecutionTime 3600.
                    var schedule = new ScheduleInfo
                    {
                        PackageId = 1,
                        TaskId = "SCHEDULE_TASK_ECOMMERCE_CHARGE",
                        ScheduleName = "Ecommerce Charge Task",
                        ScheduleType = oneTime ? ScheduleType.OneTime : ScheduleType.Daily,
                        FromTime = new DateTime(2000, 1, 1, 0, 0, 0),
                        ToTime = new DateTime(2000, 1, 1, 23, 59, 59),
                        Interval = 1 * 60 * 60 * 24,
                        StartTime = oneTime ? DateTime.Now.AddMinutes(-1) : DateTime.Now.Date.AddMinutes(5),
                        NextRun = oneTime ? DateTime.Now.AddMinutes(-1) : DateTime.Now.Date.AddDays(1).AddMinutes(5),
                        MaxExecutionTime = 60 * 60,
                        Priority = SchedulePriority.Normal,
                        Enabled = true,
                        WeekMonthDay = 1,
                        HistoriesNumber = 0
                    };
                    SchedulerController.AddSchedule(schedule);
                }
                catch (Exception ex)
                {
                    if (!silent)
                        throw;
                    TaskManager.WriteError(ex);
                }
            });
        }

        /// <summary>
        /// Keeps exactly the scheduling state e-commerce needs: a daily charge task is added when
        /// any user has e-commerce enabled and none exists, and all charge schedules are deleted
        /// when none does.
        /// </summary>
        public void UpdateTasks()
        {
            var anyEcommerceEnabledUser = EcommerceDataProvider.Inst.AnyEcommerceEnabledUser();

            if (anyEcommerceEnabledUser)
            {
                if (!EcommerceDataProvider.Inst.AnyDaylyChargeTask())
                {
                    // Not silent, so a failure to schedule the daily task reaches the caller.
                    AddChargeTask(false, false);
                }
            }
            else
            {
                SchedulerController.DeleteSchedules("SCHEDULE_TASK_ECOMMERCE_CHARGE");
            }
        }

        /// <summary>
        /// Runs the billing passes as user 1 under _LockObject, in order: due subscriptions are
        /// cancelled or charged, due Azure invoices are charged and taxed, new invoices are raised
        /// and taxed, and payments are taken or invoice-only mails queued. A null subscriptionIds
        /// covers all subscriptions; otherwise only the listed ones. Returns true when at least one
        /// payment transaction was created.
        /// </summary>
        public bool Charge(int[] subscriptionIds = null)
        {
            var anyNotPaidInvoices = false;
            lock (_LockObject)
            {
                SecurityContext.ExecuteBehalf(1, () =>
                {
                    var failedList = new Dictionary<Subscription, Exception>();

                    // Check CancelAtEndOfPeriod
                    foreach (var item in EcommerceDataProvider.Inst.GetNeedChargeSubscriptions())
                    {
                        if (subscriptionIds == null || subscriptionIds.Contains(item.Id))
                        {
                            try
                            {
                                // Subscriptions flagged by CancelEcSubscription end here with
                                // CancelledPackageStatus instead of being charged again.
                                if (item.CancelAtEndOfPeriod)
                                {
                                    TaskManager.Write(String.Format("SubscriptionSetCanceled (subscriptionId: {0}, UserId: {1})", item.Id, item.UserId));
                                    EcommerceDataProvider.Inst.SubscriptionSetCanceled(item.UserId, item.Id, true, CancelledPackageStatus);
                                }
                                else
                                {
                                    TaskManager.Write(String.Format("SubscriptionAddCharge (subscriptionId: {0}, UserId: {1})", item.Id, item.UserId));
                                    EcommerceDataProvider.Inst.SubscriptionAddCharge(item.UserId, item.Id);
                                }
                            }
                            catch(Exception ex)
                            {
                                TaskManager.WriteError(ex);
                                // Each subscription's failure is logged and kept, and the loop
                                // goes on with the next one.
                                failedList.Add(item, ex);
                            }
                        }
                    }

                    // Check NotPaidInvoices
                    var azureInvoiceIds = new List<int>();
                    // Maps invoice id to user so the invoice-only branch can pick one user's
                    // invoices.
                    var azureInvoiceUsers = new Dictionary<int, int>();

                    foreach (var item in EcommerceDataProvider.Inst.GetNeedChargeAzureInvoices())
                    {
                        TaskManager.Write(String.Format("SubscriptionAddAzureInvoiceCharge (invoiceId: {0}, UserId: {1})", item.Id, item.UserId));
                        if (item.SubscriptionId != null)
                        {
                            // Azure invoices tied to a subscription outside the filter are skipped
                            // entirely; those with no subscription are still recorded below even
                            // when a filter is given.
                            if (subscriptionIds != null && !subscriptionIds.Contains((int)item.SubscriptionId))
                                continue;

                            EcommerceDataProvider.Inst.SubscriptionAddAzureInvoiceCharge(item.UserId, item.Id);
                            CreateTaxTransactionForOrder(item.UserId, item.SubscriptionId.Value, item.Id);
                        }
                        azureInvoiceIds.Add(item.Id);
                        azureInvoiceUsers[item.Id] = item.UserId;
                    }

                    foreach (var item in EcommerceDataProvider.Inst.GetNeedInvoiceSubscriptions())
                    {
                        if (subscriptionIds == null || subscriptionIds.Contains(item.Id))
                        {
                            TaskManager.Write(String.Format("SubscriptionAddInvoice (subscriptionId: {0}, UserId: {1})", item.Id, item.UserId));
                            // A null id means no invoice was raised; new invoices join the list
                            // used by the invoice-only mail and get tax computed.
                            var invoiceId = EcommerceDataProvider.Inst.SubscriptionAddInvoice(item.UserId, item.Id);
                            if (invoiceId != null)
                            {
                                azureInvoiceIds.Add(invoiceId.Value);
                                azureInvoiceUsers[invoiceId.Value] = item.UserId;
                                CreateTaxTransactionForOrder(item.UserId, item.Id, invoiceId.Value);
                            }
                        }
                    }

                    foreach (var item in EcommerceDataProvider.Inst.GetNeedPaymentSubscriptions())
                    {
                        if (subscriptionIds == null || subscriptionIds.Contains(item.Id))
                        {
                            try
                            {
                                if (item.PaymentProfileId != null)
                                {
                                    TaskManager.Write(String.Format("SubscriptionAddPayment (subscriptionId: {0}, UserId: {1})", item.Id, item.UserId));
                                    // The owner's NumberOfOverduePaymentDays setting, "0" when
                                    // missing; a non-numeric value makes int.Parse throw, which
                                    // lands in this item's catch.
                                    var numberOfOverduePaymentDays = int.Parse(new EcommerceUser(item.UserId).Owner.Settings["NumberOfOverduePaymentDays"] ?? "0");
                                    EcommerceDataProvider.Inst.SubscriptionAddPayment(item.UserId, item.Id, GetActivePackageStatus(item.UserId), GetInactivePackageStatus(item.UserId), numberOfOverduePaymentDays,
                                        (item2, amount, comment) =>
                                        {
                                            // The provider calls back with the amount due;
                                            // positive amounts become credits, others charges, and
                                            // CreateTransaction handles the gateway and the
                                            // notification.
                                            var transactionId = CreateTransaction(new EsTransaction
                                            {
                                                UserId = item2.UserId,
                                                SubscriptionId = item2.Id,
                                                Amount = amount,
                                                PaymentProfileId = item2.PaymentProfileId,
                                                TransactionType = amount > 0 ? EsTransactionType.Credit : EsTransactionType.Charge,
                                                Comment = comment
                                            });


                                            // Operations have been executed successfully
                                            anyNotPaidInvoices = true;

                                            // Process payments for not paid invoices
                                            if (transactionId != null && amount < 0)
                                                EcommerceDataProvider.Inst.ProcessSubscriptionNotPaidInvoicePayments(item2.UserId, item2.Id, transactionId);
                                        }
                                    );
                                }
                                else
                                {
                                    // Users without a payment profile are mailed their invoices
                                    // instead. Example: invoices 5 (user 7) and 6 (user 9); user
                                    // 7's subscription sends [5] and removes it, so a second
                                    // subscription of user 7 sends nothing more.
                                    var userInvoiceIds = azureInvoiceIds.Where(invId => azureInvoiceUsers[invId] == item.UserId).Distinct().ToArray();
                                    if (userInvoiceIds.Any())
                                    {
                                        AddTaskSendEmailPaymentNotification(item.UserId, item.Id, PaymentNotificationType.InvoicesOnly, 0, "", null, userInvoiceIds);
                                        azureInvoiceIds.RemoveAll(invId => userInvoiceIds.Contains(invId));
                                    }                                    
                                }
                            }
                            catch (Exception ex)
                            {
                                TaskManager.WriteError(ex);
                                failedList.Add(item, ex);
                            }
                        }
                    }
                });
            }
            return anyNotPaidInvoices;
        }

        private void CreateTaxTransactionForOrder(int userId, int subscriptionId, int invoiceId)
        {
            // IsTaxJarEnabled checks the context user, which inside Charge is user 1, while
            // GetTaxForOrder below checks the invoice's user.
            var taxJarEnabled = IsTaxJarEnabled();
            if (taxJarEnabled)
            {
                var items = EcommerceDataProvider.Inst.GetInvoiceTaxItems(userId, invoiceId);
                var subscriptionAddress = EcommerceDataProvider.Inst.GetEcSubscriptionBillingAddress(userId, subscriptionId);

                // Without a subscription billing address no tax is computed and the invoice keeps
                // no tax amount.
                if (subscriptionAddress == null)
                {
                    TaskManager.WriteWarning("Billing Address not found. Unable to calculate taxes.");
                    return;
                }

                var customerAddress = new TaxJarAddress
                {
                    Street = subscriptionAddress.Street,
                    City = subscriptionAddress.City,
                    State = subscriptionAddress.State,
                    Country = subscriptionAddress.Country,
                    Zip = subscriptionAddress.Zip
                };

                var price = GetTaxForOrder(userId, items.ToArray(), customerAddress);

                // The tax is added to the invoice before the order is reported with the same tax
                // amount.
                EcommerceDataProvider.Inst.AddInvoiceTaxesAmount(userId, invoiceId, subscriptionId, price.TaxAmount);
                CreateTaxJarOrderTransaction(userId, invoiceId, customerAddress, items.ToArray(),
                    price.TaxAmount);
            }
        }

        /// <summary>
        /// Reads the user's credit limit policy; the out value is set even when the limit is
        /// disabled, so callers must also test the returned flag.
        /// </summary>
        public static bool IsUserLevelCreditLimitEnabled(int userId, out decimal creditLimit)
        {
            var creditLimitPolicy = new EcCreditLimitPolicy(userId);
            creditLimit = creditLimitPolicy.CreditLimit;
            return creditLimitPolicy.CreditLimitEnabled;
        }
        private void SendFailedChargesReport(Dictionary<Subscription, Exception> failedList)
        {
            if (failedList.Count > 0)
            {
                // Send Global Mail to admin user
                try
                {
                    var hashTable = ChargesLetterExtension.GetModel(failedList).GetTemplateHashtable();
                    SendEmail((int)UserRole.Administrator, "SettingsEcommerceEmailTemplateFailedCharges", hashTable, null, String.Empty);
                }
                catch (Exception ex)
                {
                    TaskManager.WriteWarning("Charge error report failed: " + ex);
                }
            }
        }

        /// <summary>
        /// Queues a one-time notification task as user 1 carrying everything
        /// SendEmailPaymentNotification needs as parameters. Errors are only logged, so a failing
        /// notification never fails the payment that triggered it.
        /// </summary>
        public void AddTaskSendEmailPaymentNotification(int userId, int subscriptionId, PaymentNotificationType notificationType, decimal amount, string comment, int? transactionId, int[] invoiceIds = null)
        {
            try
            {
                SecurityContext.ExecuteBehalf(1, () =>
                {
                    var schedule = new ScheduleInfo
                    {
                        PackageId = 1,
                        TaskId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION",
                        ScheduleName = "Ecommerce Payment Notification Task",
                        ScheduleType = ScheduleType.OneTime,
                        FromTime = new DateTime(2000, 1, 1, 0, 0, 0),
                        ToTime = new DateTime(2000, 1, 1, 23, 59, 59),
                        Interval = 1 * 60 * 60 * 24,
                        StartTime = DateTime.Now.AddMinutes(-1),
                        NextRun = DateTime.Now.AddMinutes(-1),
                        MaxExecutionTime = 60 * 60,
                        Priority = SchedulePriority.Normal,
                        Enabled = true,
                        WeekMonthDay = 1,
                        HistoriesNumber = 0,
                        Parameters = new[]
                        {
                            new ScheduleTaskParameterInfo
                            {
                                // Every parameter repeats the task id so the scheduler binds it to
                                // this task.
                                TaskId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION",
                                DataType = ScheduleTaskParameterType.Int32,
                                ParameterId = "USER_ID",
                                ParameterValue = userId.ToString()
                            },
                            new ScheduleTaskParameterInfo
                            {
                                TaskId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION",
                                DataType = ScheduleTaskParameterType.Int32,
                                ParameterId = "SUBSCRIPTION_ID",
                                ParameterValue = subscriptionId.ToString()
                            },
                            new ScheduleTaskParameterInfo
                            {
                                TaskId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION",
                                DataType = ScheduleTaskParameterType.eNum,
                                ParameterId = "NOTIFICATION_TYPE",
                                ParameterValue = ((int) notificationType).ToString()
                            },
                            new ScheduleTaskParameterInfo
                            {
                                TaskId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION",
                                DataType = ScheduleTaskParameterType.String,
                                ParameterId = "AMOUNT",
                                ParameterValue = amount.ToString(CultureInfo.InvariantCulture)
                            },
                            new ScheduleTaskParameterInfo
                            {
                                TaskId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION",
                                DataType = ScheduleTaskParameterType.String,
                                ParameterId = "COMMENT",
                                ParameterValue = comment
                            },
                            new ScheduleTaskParameterInfo
                            {
                                TaskId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION",
                                DataType = ScheduleTaskParameterType.String,
                                ParameterId = "TRANSACTION_ID",
                                ParameterValue = transactionId.HasValue ? transactionId.Value.ToString() : null
                            },
                            new ScheduleTaskParameterInfo
                            {
                                TaskId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION",
                                DataType = ScheduleTaskParameterType.String,
                                ParameterId = "INVOICE_IDS",
                                ParameterValue = invoiceIds?.Aggregate("", (s, i) => s + i + ",").TrimEnd(',') ?? ""
                            },
                        }
                    };

                    SchedulerController.AddSchedule(schedule);
                });
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
            }
        }

        /// <summary>
        /// Builds and sends the payment mail as user 1. Invoice-only notices send one mail per
        /// invoice; other types send one mail with every matching invoice attached.
        /// </summary>
        public void SendEmailPaymentNotification(int userId, int subscriptionId, PaymentNotificationType notificationType, decimal amount, string comment, int? transactionId, int[] invoiceIds = null)
        {
            SecurityContext.ExecuteBehalf(1, () =>
            {
                IEnumerable<EcInvoice> invoices;
                // Without explicit ids the invoices come from the transaction; with ids, ones the
                // provider cannot find are skipped.
                if (invoiceIds == null)
                {
                    invoices = EcommerceDataProvider.Inst.GetPaymentInvoices(userId, subscriptionId, transactionId).ToArray();
                }
                else
                {
                    var invoiceList = new List<EcInvoice>();
                    foreach (var invoiceId in invoiceIds)
                    {
                        var inv = EcommerceDataProvider.Inst.GetEcInvoice(userId, invoiceId);
                        if (inv != null)
                            invoiceList.Add(inv);
                    }
                    invoices = invoiceList;
                }
                var subscriptionBillingAddress = GetEcSubscriptionBillingAddress(userId, subscriptionId);
                // A billing email on the subscription address replaces the account email as
                // recipient in SendEmail.
                var billingEmail = subscriptionBillingAddress == null ? string.Empty : subscriptionBillingAddress.Email;

                // GetInactivePackageStatus returns InactivePackageStatus for every user, so this
                // evaluates to "suspended".
                var subscriptionStatus = GetInactivePackageStatus(userId) == InactivePackageStatus
                    ? "suspended"
                    : "canceled";

                if (notificationType == PaymentNotificationType.InvoicesOnly)
                {
                    foreach (var invoice in invoices)
                    {
                        var ecommerceUser = UserController.GetUser(invoice.UserId);
                        var pUser = UserController.GetUser(ecommerceUser.OwnerId);
                        // Due date is the creation date plus the user's term days, both in the
                        // current culture's short date format.
                        var terms = GetEcUserInvoiceTerm(invoice.UserId).TermDays;

                        var hashTable = new EcommerceInvoicesLetter
                        {
                            UserId = invoice.UserId,
                            User = ecommerceUser,
                            Number = invoice.Id.ToString(),
                            Amount = invoice.Amount.GetValueOrDefault(),
                            Company = pUser.CompanyName,
                            PrimaryContact = pUser.FirstName + " " + pUser.LastName,
                            Date = invoice.CreatedAt.ToString("d"),
                            DueDate = invoice.CreatedAt.AddDays(terms).ToString("d"),
                            Terms = terms
                        }.GetTemplateHashtable();

                        SendEmail(userId, "SettingsEcommerceEmailTemplateInvoices", hashTable, new [] {invoice}, billingEmail);
                    }
                }
                else
                {
                    var hashTable = EcommercePaymentLetterExtension.GetModel(userId, subscriptionId,
                        subscriptionStatus, comment, amount, transactionId).GetTemplateHashtable();

                    string settingsName;
                    // The enum member with value 0 selects the success template; Falure selects
                    // the failure one and any other type the suspension one.
                    if ((int) notificationType == 0)
                        settingsName = "SettingsEcommerceEmailTemplatePaymentSuccess";
                    else
                        settingsName = notificationType == PaymentNotificationType.Falure
                            ? "SettingsEcommerceEmailTemplatePaymentFailed"
                            : "SettingsEcommerceEmailTemplatePackageSuspended";

                    SendEmail(userId, settingsName, hashTable, invoices.ToArray(), billingEmail);
                }
            });
        }

        /// <summary>
        /// Fills the user's mail template from hashTable and sends it, with optional PDF invoices
        /// and optional copies to admin addresses. A negative result from SendMessage is thrown as
        /// a business error.
        /// </summary>
        private void SendEmail(int userId, string settingsName, TemplateHashtable hashTable, EcInvoice[] invoices, string billingEmail, bool sendToAdmin = false, string adminEmails = null)
        {
            var customer = UserController.GetUser(userId);
            var htmlMail = customer.HtmlMail;
            var mailTemplate = UserController.GetMailTemplate(customer.UserId, settingsName);

            var subject = mailTemplate.Subject;
            // The account's HtmlMail setting picks both the template body and the send format.
            var body = customer.HtmlMail ? mailTemplate.HtmlBody : mailTemplate.TextBody;
            var priority = mailTemplate.Priority;
            var from = mailTemplate.From;
            var to = string.IsNullOrEmpty(billingEmail) ? customer.Email : billingEmail;
            // Joins template CC and the customer's secondary email, turning semicolons into commas
            // and dropping blanks. Example: CC "a;b" with no secondary email gives "a,b".
            var cc = String.Join(",",
                            new[] { mailTemplate.CC, customer.SecondaryEmail }
                            .Where(o => o != null)
                            .Select(o => o.Replace(";", ",").Trim())
                            .Where(o => o != ""));
            // Callers' models may already set UserName; only a missing one gets the customer's
            // first name.
            if (!hashTable.ContainsKey("UserName"))
            {
                hashTable.Add("UserName", customer.FirstName);
            }

            subject = PackageController.EvaluateTemplate(subject, hashTable);
            body = PackageController.EvaluateTemplate(body, hashTable);

            var attachments = new Attachment[0];
            if (invoices != null && invoices.Length > 0)
            {
                var userInternally = UserController.GetUserInternally(userId);
                // Azure invoices take their model from AzureSubscriptionsController, others from
                // GetInvoice; each PDF becomes an attachment named with the invoice id.
                attachments = invoices.Select(item => new Attachment(new MemoryStream(new InvoicePdfGenerator(item.IsAzure ? AzureSubscriptionsController.GetAzureInvoice(item.Id, item.UserId): GetInvoice(item, userInternally)).GenerateDocument()), String.Format("Invoice_{0}.pdf", item.Id))).ToArray();
            }

            TaskManager.WriteParameter("to", to);
            TaskManager.WriteParameter("subject", subject);

            int num = MailHelper.SendMessage(from, to, cc, subject, body, UserController.GetUserGlobalMailCSSSettings(userId), priority, htmlMail, attachments, mailTemplate.AipLabelId);
            if (num < 0)
                throw BusinessErrorCodes.Throw(num, false);

            if (sendToAdmin)
            {
                TaskManager.WriteParameter("sendToAdmin", sendToAdmin);

                // Each admin address, split on semicolons or commas, gets its own copy with the
                // same CC and attachments; the first failed send stops the rest.
                foreach (var email in (adminEmails ?? "").Split(new [] {';', ','}, StringSplitOptions.RemoveEmptyEntries))
                {
                    TaskManager.WriteParameter("email", email);
                    TaskManager.WriteParameter("subject", subject);

                    num = MailHelper.SendMessage(from, email, cc, subject, body, UserController.GetUserGlobalMailCSSSettings(userId), priority, htmlMail, attachments, mailTemplate.AipLabelId);
                    if (num < 0)
                        throw BusinessErrorCodes.Throw(num, false);
                }
            }
        }

        public Invoice GetInvoice(int userId, int invoiceId, UserInfo customer)
        {
            var item = EcommerceDataProvider.Inst.GetEcInvoice(userId, invoiceId);

            return GetInvoice(item, customer);
        }

        /// <summary>
        /// Builds the invoice model for the PDF generator: the invoice message from the customer's
        /// policy settings, plus line items and payments looked up by the invoice's own user id.
        /// </summary>
        public Invoice GetInvoice(EcInvoice item, UserInfo customer)
        {
            return new Invoice
            {
                IsAzureInvoice = false,
                InvoiceMessage = UserController.GetUserSettings(customer.UserId, "SettingsEcommercePolicy")["InvoiceMessage"],
                Date = item.CreatedAt,
                Number = item.Id.ToString(),
                Customer = customer,
                ShowUnitColumn = false,
                Items = EcommerceDataProvider.Inst.GetInvoiceItems(item.UserId, item.Id).ToList(),
                PaymentItems = EcommerceDataProvider.Inst.GetInvoicePaymentItems(item.UserId, item.Id).ToList(),
                TaxesAmount = item.TaxesAmount.GetValueOrDefault()
            };
        }

        /// <summary>
        /// Mails every user under user.Id whose balance is above an enabled positive credit limit,
        /// with an optional copy to the given admin addresses. Example: limit 500 and balance 650
        /// sends a mail; a balance of exactly 500 does not.
        /// </summary>
        public void SendCreditLimitExceedNotification(UserInfo user, bool notifyToAdmin, string adminEmailAddresses)
        {
            var usersInfo = UserController.GetUsers(user.Id, true, false).Where(info => info.RoleId != 1);
            foreach (var userInfo in usersInfo)
            {
                var totalAmount = EcommerceDataProvider.Inst.GetCurrentBalanceForUser(userInfo.UserId);

                decimal creditLimit;
                var isCreditLimitEnabled = IsUserLevelCreditLimitEnabled(userInfo.UserId, out creditLimit);
                if (isCreditLimitEnabled && creditLimit > 0 && creditLimit < totalAmount)
                {
                    var hashTable =
                        EcommerceCreditLimitExceedExtension.GetModel(userInfo.UserId, creditLimit, totalAmount).GetTemplateHashtable();
                    SendEmail(userInfo.UserId, "SettingsEcommerceEmailTemplateCreditLimitExceed", hashTable, null, String.Empty, notifyToAdmin, adminEmailAddresses);
                }
            }
        }

        /// <summary>
        /// Picks the addon or subscription template from the letter model; any failure is logged so
        /// callers like NewSubscription are not interrupted.
        /// </summary>
        public void SendSubscriptionAddedNotification(int userId, int subscriptionId)
        {
            try
            {
                var model = EcommerceSubscriptionLetterExtension.GetModel(userId, subscriptionId);
                var hashTable = model.GetTemplateHashtable();
                var settingsName = model.IsAddon ? "EcommerceAddonAddedLetter" : "EcommerceSubscriptionAddedLetter";
                var subscriptionBillingAddress = GetEcSubscriptionBillingAddress(userId, subscriptionId);
                var billingEmail = subscriptionBillingAddress == null ? string.Empty : subscriptionBillingAddress.Email;
                SendEmail(userId, settingsName, hashTable, null, billingEmail);
            }
            catch (Exception ex)
            {
                TaskManager.WriteWarning("Failded to SendSubscriptionAddedNotification" + ex);
            }
        }

        public void SendSubscriptionCancelledNotification(int userId, int subscriptionId)
        {
            var model = EcommerceSubscriptionLetterExtension.GetModel(userId, subscriptionId);
            // Addon cancellations send no mail; only main subscriptions notify.
            if (!model.IsAddon)
            {
                var hashTable = model.GetTemplateHashtable();
                var settingsName = "EcommerceSubscriptionCancelledLetter";
                var subscriptionBillingAddress = GetEcSubscriptionBillingAddress(userId, subscriptionId);
                var billingEmail = subscriptionBillingAddress == null ? string.Empty : subscriptionBillingAddress.Email;
                SendEmail(userId, settingsName, hashTable, null, billingEmail);
            }
        }

        public void SendSubscriptionTermChangedNotification(int userId, int subscriptionId, ProductPrice price, int oldPriceId)
        {
            var hashTable =
                EcommerceSubscriptionChangeLetterExtension.GetModel(userId, subscriptionId, price, oldPriceId)
                    .GetTemplateHashtable();
            var settingsName = "EcommerceTermChangedLetter";
            var subscriptionBillingAddress = GetEcSubscriptionBillingAddress(userId, subscriptionId);
            var billingEmail = subscriptionBillingAddress == null ? string.Empty : subscriptionBillingAddress.Email;
            SendEmail(userId, settingsName, hashTable, null, billingEmail);
        }

        public int AddFile(BrilalinFileInfo file)
        {
            return TalleRex.EnterpriseServer.Code.Common.Singleton<EcommerceDataProvider>.Inst.AddFile(file);
        }

        public BrilalinFileInfo GetFile(int id)
        {
            return EcommerceDataProvider.Inst.GetFile(id);
        }

        public string GetFileName(int id)
        {
            return TalleRex.EnterpriseServer.Code.Common.Singleton<EcommerceDataProvider>.Inst.GetFileName(id);
        }

        public BrilalinFileInfo GetFileNameSize(int id)
        {
            return EcommerceDataProvider.Inst.GetFileNameSize(id);
        }

        public decimal GetCurrentBalanceForUser(int userId)
        {
            return EcommerceDataProvider.Inst.GetCurrentBalanceForUser(userId);
        }

        /// <summary>
        /// Administrators, or peers whose owner is an administrator, may fetch the report; each row
        /// is then filled with name, company and phone by one user lookup per row.
        /// </summary>
        public List<BalanceReportItem> GetBalanceReport()
        {
            var currentUser = UserController.GetUser(SecurityContext.User.UserId);
            if (currentUser.Role != UserRole.Administrator && !(currentUser.IsPeer && UserController.GetUser(currentUser.OwnerId).Role == UserRole.Administrator))
            {
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_BALANCE_REPORT_GENERATION_NOT_ALLOWED, false);
            }

            var report = EcommerceDataProvider.Inst.GetBalanceReport();

            foreach (var item in report)
            {
                var user = UserController.GetUser(item.UserId);
                item.UserName = user.UserName;
                item.Name = user.FirstName + " " + user.LastName;
                item.Company = user.CompanyName;
                item.Phone = user.PrimaryPhone;
            }

            return report;
        }

        public List<EcInvoice> GetPastDueInvoices(int daysPastDue)
        {
            var currentUser = UserController.GetUser(SecurityContext.User.UserId);
            if (currentUser.Role != UserRole.Administrator && !(currentUser.IsPeer && UserController.GetUser(currentUser.OwnerId).Role == UserRole.Administrator))
            {
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_BALANCE_REPORT_GENERATION_NOT_ALLOWED, false);
            }

            // Copies the core invoice fields into plain EcInvoice objects, dropping everything
            // else the extended rows carry.
            return EcommerceDataProvider.Inst.GetPastDueInvoices(daysPastDue).Select(extended => new EcInvoice
            {
                UserId = extended.UserId,
                Amount = extended.Amount,
                CreatedAt = extended.CreatedAt,
                IsAzure = extended.IsAzure,
                Comment = extended.Comment,
                Id = extended.Id,
                SubscriptionId = extended.SubscriptionId
            }).ToList();
        }

        public EcInvoiceExtended[] GetSubscriptionNotPaidInvoices(int userId, int subscriptionId)
        {
            // Newest first.
            return EcommerceDataProvider.Inst.GetSubscriptionNotPaidInvoices(userId, subscriptionId)
                .OrderByDescending(pi=> pi.CreatedAt)
                .ToArray();
        }

        /// <summary>
        /// Same administrator-or-admin-peer check as the other report methods; the PDF is marked
        /// paid when the invoice id appears among the provider's paid invoices.
        /// </summary>
        public byte[] GetInvoicePdf(int invoiceId, int userId)
        {
            var currentUser = UserController.GetUser(SecurityContext.User.UserId);
            if (currentUser.Role != UserRole.Administrator && !(currentUser.IsPeer && UserController.GetUser(currentUser.OwnerId).Role == UserRole.Administrator))
            {
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_BALANCE_REPORT_GENERATION_NOT_ALLOWED, false);
            }

            var paidInvoices = EcommerceDataProvider.Inst.GetPaidInvoices();

            var invoice = EcommerceDataProvider.Inst.GetEcInvoice(userId, invoiceId);

            Invoice model;
            // Azure invoices come from AzureSubscriptionsController, others are built from local
            // invoice and payment items.
            if (invoice.IsAzure)
            {
                model = AzureSubscriptionsController.GetAzureInvoice(invoiceId, userId);
            }
            else
            {
                var customer = UserController.GetUser(userId);
                model = GetInvoice(userId, invoiceId, customer);
            }

            var paid = paidInvoices.Any(pi => pi.Id == invoice.Id);

            var document = new InvoicePdfGenerator(model, paid);

            return document.GenerateDocument();
        }

        public byte[] GetAccountStatementPdf(int userId, int subscriptionId)
        {
            var currentUser = UserController.GetUser(SecurityContext.User.UserId);
            if (currentUser.Role != UserRole.Administrator && !(currentUser.IsPeer && UserController.GetUser(currentUser.OwnerId).Role == UserRole.Administrator))
            {
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_BALANCE_REPORT_GENERATION_NOT_ALLOWED, false);
            }

            // The statement is built as of today, covering the 60 days before it.
            var accountStatement = GetAccountStatementForUser(DateTime.Today, userId, subscriptionId);
            var generator = new AccountStatementPdfGenerator(accountStatement);

            return generator.GenerateDocument();
        }

        public byte[] GetPaymentReceiptPdf(int transactionId, int userId)
        {
            var currentUser = UserController.GetUser(SecurityContext.User.UserId);
            if (currentUser.Role != UserRole.Administrator && !(currentUser.IsPeer && UserController.GetUser(currentUser.OwnerId).Role == UserRole.Administrator))
            {
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_BALANCE_REPORT_GENERATION_NOT_ALLOWED, false);
            }
            var transaction = EcommerceDataProvider.Inst.GetTransaction(userId, transactionId);

            // Payments are stored negative, so the receipt shows the amount negated; checks are
            // referenced by check number, others by gateway transaction id.
            var receipt = new PaymentReceipt
            {
                Customer = UserController.GetUser(userId),
                Date = transaction.CreatedAt,
                Amount = -transaction.Amount,
                TransactionTypeName = transaction.TransactionType.ToString(),
                TransactionReferenceId = transaction.TransactionType == EsTransactionType.Check ? transaction.CheckNumber : transaction.TransactionId,
                PaymentItems = EcommerceDataProvider.Inst.GetReceiptPaymentItems(userId, transactionId).ToList()
            };
            // Example: a payment stored as -100 with 80 allocated to invoices gives Amount 100 and
            // OverpaymentAmount 20.
            receipt.OverpaymentAmount = receipt.Amount - receipt.TotalPaymentItemsAmount;

            var document = new PaymentReceiptPdfGenerator(receipt);
            return document.GenerateDocument();
        }

        public AccountStatement GetAccountStatement(int userId, int billingYear, int billingMonth, int startDayOfBillingPeriod)
        {
            // Covers one month from the given day; a day the month lacks, such as 31 in February,
            // makes the DateTime constructor throw. Example: 15 March runs to 15 April.
            var startingDate = new DateTime(billingYear, billingMonth, startDayOfBillingPeriod);
            var endingDate = startingDate.AddMonths(1);
            var user = UserController.GetUser(userId);

            // All three reads receive the same unit of work, opened at RepeatableRead.
            using (var unitOfWork = new UnitOfWork(System.Data.IsolationLevel.RepeatableRead))
            {
                var charges = EcommerceDataProvider.Inst.GetAccountStateCharges(userId, startingDate, endingDate,
                    unitOfWork);
                var payments = EcommerceDataProvider.Inst.GetAccountStatePayments(userId, startingDate, endingDate,
                    unitOfWork);
                var initialBalance = EcommerceDataProvider.Inst.GetAccountStateBalance(userId, startingDate, unitOfWork);

                return new AccountStatement(user, startingDate, endingDate, initialBalance, charges,
                    payments);
            }
        }

        public Dictionary<UserInfo, AccountStatement> GetAccountstatements(int packageId, int billingYear, int billingMonth, int startDayOfBillingPeriod)
        {
            var statements = new Dictionary<UserInfo, AccountStatement>();

            // get package related users
            var users = UserController.GetUsers(PackageController.GetPackageOwner(packageId).Id, true, false);
            var packages = PackageController.GetPackagePackages(packageId, true);

            // Only users with role User under the package owner get a statement, and empty
            // statements are left out.
            foreach (var user in users.Where(user => user.Role == UserRole.User))
            {
                var statement = GetAccountStatement(user.Id, billingYear, billingMonth, startDayOfBillingPeriod);

                if (!statement.IsEmpty)
                {
                    statements[user] = statement;
                }
            }

            return statements;
        }

        /// <summary>
        /// One statement view model per subscription of each User-role customer under the package
        /// owner; subscriptions with no rows in the window give none.
        /// </summary>
        public List<Tuple<UserInfo, AccountStatementViewModel>> GetAccountStatementsSimple(int packageId, DateTime onDate)
        {
            var statements = new List<Tuple<UserInfo, AccountStatementViewModel>>();

            var users = UserController.GetUsers(PackageController.GetPackageOwner(packageId).Id, true, false);

            foreach (var user in users.Where(user => user.Role == UserRole.User))
            {
                var subscriptions = EcommerceDataProvider.Inst.GetSubscriptionsDataSource(user.Id)
                    .AsEnumerable().Select(s =>
                    new
                    {
                        Id = s.Field<int>("Id"),
                        ProductName = s.Field<string>("Product")
                    });

                foreach (var subscription in subscriptions)
                {
                    var statement = GetAccountStatementForUser(onDate, user.Id, subscription.Id, subscription.ProductName);
                    if (statement != null)
                    {
                        statements.Add(new Tuple<UserInfo, AccountStatementViewModel>(statement.Customer, statement));
                    }
                }
            }

            return statements;
        }

        /// <summary>
        /// Builds a 60-day view up to onDate. Rows of type "Invoice" in the window, plus the
        /// provider's older rows for the flag true, end up in Invoices; non-invoice rows in the
        /// window or still unpaid end up in Payments. Returns null when both lists are empty.
        /// </summary>
        private static AccountStatementViewModel GetAccountStatementForUser(DateTime onDate, int userId,
            int? subscriptionId = null, string productName = null)
        {
            var daysBefore = -60;
            var allTransactions = EcommerceDataProvider.Inst.GetTransactionsDataSourceFromDate(userId, subscriptionId);

            var earlyPayments = EcommerceDataProvider.Inst.GetTransactionsDataSourceFromDate(userId, subscriptionId, true)
                .Where(i => i.Date < onDate.AddDays(daysBefore))
                .ToList();

            var invoices = allTransactions
                .Where(t => t.Type != "Invoice" && (t.Date >= onDate.AddDays(daysBefore) || t.Unpaid > 0))
                .OrderByDescending(i => i.Id)
                .ToList();

            var payments = allTransactions
                .Where(t => t.Type == "Invoice" && t.Date >= onDate.AddDays(daysBefore))
                .Union(earlyPayments)
                .OrderBy(i => i.Id)
                .ToList();

            AccountStatementViewModel result = null;

            if (payments.Any() || invoices.Any())
            {
                // get user
                var userInternal = UserController.GetUser(userId);
                result = new AccountStatementViewModel
                {
                    Customer = userInternal,
                    Date = onDate,
                    EndBalance = payments.Sum(i =>  i.Unpaid) - invoices.Sum(p => p.Unpaid),
                    Invoices = payments,
                    Payments = invoices.Select(p =>
                    {
                        var payment = new AccountStatementItem(p)
                        {
                            Comment = p.Comment.Split(',').Aggregate("", (s, s1) => s + ", " + s1.Trim()).TrimStart(',').Trim()
                        };
                        return payment;
                    }).ToList()
                };
                if (subscriptionId != null)
                {
                    result.SubscriptionId = (int)subscriptionId;
                    result.ProductName = productName;
                }
            }
            return result;
        }

        /// <summary>
        /// Checks every user under user 1, except role id 1, as user 1. Users with
        /// AutomaticallySuspendSubscriptions set, an enabled positive credit limit and a balance
        /// above it lose all subscriptions once the grace days have passed, and get a mail copied
        /// to user 1's address.
        /// </summary>
        public void Suspend()
        {
            SecurityContext.ExecuteBehalf(1, () =>
            {
                var admin = UserController.GetUser(1);
                var usersInfo = UserController.GetUsers(1, true, false).Where(info => info.RoleId != 1);
                foreach (var userInfo in usersInfo)
                {
                    var creditLimitSettings = UserController.GetUserSettings(userInfo.UserId, "SettingsEcCreditLimitPolicy");
                    var automaticallySuspendSubscriptions = creditLimitSettings["AutomaticallySuspendSubscriptions"] != null &&
                                                              creditLimitSettings.GetBool("AutomaticallySuspendSubscriptions");
                    if (automaticallySuspendSubscriptions)
                    {
                        // check overlimit
                        var ecSettings = UserController.GetUserSettings(userInfo.UserId, "SettingsEcommercePolicy");
                        if (ecSettings != null)
                        {
                            // Grace days from the policy; a missing value is 0, which suspends as
                            // soon as the limit is exceeded.
                            var days = ecSettings["NumberOfDaysExceedingCreditLimit"] != null ? ecSettings.GetInt("NumberOfDaysExceedingCreditLimit") : 0;

                            // Asks for a single row with no sort column; its CreatedAt serves as
                            // the start date for the grace period.
                            var ds = EcommerceDataProvider.Inst.GetTransactionsDataSource(userInfo.UserId, null, "", 0, 1, false);
                            DateTime firstInvoice = DateTime.MaxValue;
                            if (ds.Rows.Count > 0)
                            {
                                firstInvoice =
                                    ds.AsEnumerable().Select(t => t.Field<DateTime>("CreatedAt")).FirstOrDefault();
                            }
                            var totalAmount = EcommerceDataProvider.Inst.GetCurrentBalanceForUser(userInfo.UserId);
                            decimal creditLimit;
                            var isCreditLimitEnabled = IsUserLevelCreditLimitEnabled(userInfo.UserId, out creditLimit);
                            if (isCreditLimitEnabled && creditLimit > 0 && creditLimit < totalAmount) // is range 
                            {
                                // creditLimit isn't set or over the such days
                                if (days == 0 || firstInvoice.AddDays(days) <= DateTime.Now) // isn't zero or exceeded 
                                {
                                    // inactive all subscriptions for current user
                                    // get all subscriptions
                                    var dataTable = EcommerceDataProvider.Inst.GetSubscriptionsDataSource(userInfo.UserId);
                                    foreach (var subscriptionId in dataTable.AsEnumerable().Select(s => s.Field<int>("Id")))
                                    {
                                        EcommerceDataProvider.Inst.InactiveSubscription(userInfo, subscriptionId, GetInactivePackageStatus(userInfo.UserId));
                                    }
                                    // send mail
                                    var letter = EcommerceSubscriptionsSuspendExtension.GetModel(userInfo.UserId, creditLimit, totalAmount);
                                    var hashTable = letter.GetTemplateHashtable();
                                    SendEmail(userInfo.UserId, "SettingsEcommerceEmailTemplateAllSuspended", hashTable, null, String.Empty, true, admin.Email);
                                }
                            }
                        }
                    }
                }
            });
        }

        public bool VerifyTaxJarSettings(string apiToken, TaxJarAddress address)
        {
            var user = new EcommerceUser(SecurityContext.User);
            return user.GetEcommerceService(service => service.VerifyTaxJarSettings(apiToken, address), SecurityContext.User.UserId);
        }

        public TaxJarAddress VerifyTaxJarAddress(int userId, TaxJarAddress address)
        {
            var user = new EcommerceUser(userId);
            // Address checks go through the owner's service, since the customer has no gateway
            // settings of its own.
            return user.Owner.GetEcommerceService(service => service.VerifyTaxJarAddress(address), userId);
        }

        /// <summary>
        /// With TaxJar enabled for the user the owner's service prices the order with the stored
        /// nexus addresses; otherwise the untaxed total is returned. Example: 2 × 10 plus 1 × 5
        /// gives Amount 25 with TaxAmount 0.
        /// </summary>
        private static TaxJarOrderPrice GetTaxForOrder(int userId, TaxJarLineItem[] orderItems, TaxJarAddress customerAddress)
        {
            var user = new EcommerceUser(userId);

            if (user.TaxJarEnabled())
            {
                var nexusAddresses = EcommerceDataProvider.Inst.GetEcNexusAddresses();
                var price = user.Owner.GetEcommerceService(service => service.GetTaxForOrder(orderItems, customerAddress, nexusAddresses), userId);
                // The items are attached so callers get the priced lines back together with the
                // totals.
                price.OrderItems = orderItems;
                return price;
            }

            return new TaxJarOrderPrice
            {
                Amount = orderItems.Sum(t => t.UnitPrice * t.Quantity),
                TaxAmount = 0,
                TaxRate = 0,
                OrderItems = orderItems
            };
        }

        /// <summary>
        /// Reports the invoiced order with its creation date and the tax already stored, and only
        /// when TaxJar is enabled for the user.
        /// </summary>
        private void CreateTaxJarOrderTransaction(int userId, int invoiceId, TaxJarAddress customerAddress, TaxJarLineItem[] orderItems, decimal taxesAmount)
        {
            var user = new EcommerceUser(userId);
            
            if (user.TaxJarEnabled())
            {
                var invoice = EcommerceDataProvider.Inst.GetEcInvoice(userId, invoiceId);
                user.Owner.GetEcommerceService(
                    service =>
                        service.CreateTaxJarOrderTransaction(invoiceId, invoice.CreatedAt, customerAddress,
                            orderItems, taxesAmount), userId);
            }
        }

        public TaxJarCategory[] GetTaxJarCategories(int userId)
        {
            // Categories are read with the owner's settings when an owner exists, else with the
            // user's own.
            var owner = new EcommerceUser(userId).Owner;
            if (owner != null)
                userId = owner.UserId;

            var user = new EcommerceUser(userId);
            return user.GetEcommerceService(service => service.GetTaxJarCategories(), userId);
        }

        /// <summary>
        /// Id 0 is a subscription not created yet and may change quantity; a canceled one may not.
        /// Addons on top-level-domain quota plans may not either, since NewSubscription fixes their
        /// quantity to the number of domains.
        /// </summary>
        public bool AllowChangeQuantity(int userId, int subscriptionId)
        {
            if (subscriptionId == 0)
                return true;

            var subscription = GetEcSubscription(userId, subscriptionId);


            if (subscription.CanceledAt != null)
                return false;
            if (subscription.PackageAddonId.HasValue)
                return
                    !DomainRegistrarDataProvider.Inst.IsTopLevelDomainQuotaByPackageAddonId(
                        subscription.PackageAddonId.Value);
            return true;
        }

        public int[] GetHostingPlanIdsWithEnabledBooleanQuota(string quotaName)
        {
            return EcommerceDataProvider.Inst.GetHostingPlanIdsWithEnabledBooleanQuota(quotaName);
        }
    }
}
