/*
 * Runs the ecommerce side of the server: customer and payment profiles, products, subscriptions,
 * transactions, recurring billing, taxes, notification emails and billing PDFs. Most public
 * methods first check that the caller may act on the customer, through AllowUpdateCustomerProfile,
 * OwnerIsEcommerceOwner or IsEcommerceCustomer. They then pass storage work to the
 * EcommerceDataProvider singleton and gateway or tax calls to the owner's ecommerce service,
 * reached through an EcommerceUser. NewSubscription creates packages and addons as the owner, then
 * gives the data provider a callback that charges the customer and registers domains, and it
 * removes what it created if that fails. Billing runs through Charge, which a scheduled task
 * starts and which runs as user 1 under a lock. Emails are queued as one-time scheduler tasks and
 * later sent by SendEmailPaymentNotification and SendEmail.
 */
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using TalleRex.EnterpriseServer.MailTemplate;
using TalleRex.CoreEnterpriseServer.Code.Common;
using TalleRex.CoreEnterpriseServer.Code.Ecommerce;
using TalleRex.CoreEnterpriseServer.Code.Common.OfflineDocuments;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.AspNetCore.Http;
using System.Data.SqlClient;
using Microsoft.AspNetCore.Hosting;
using TalleRex.CoreTemplates.CorporateOrganizer; 
using System.Net.Mail;
using Task = System.Threading.Tasks.Task;
using TalleRex.CoreBase.Common;
using TalleRex.Core.Common.Providers.Base.Ecommerce;
using TalleRex.CoreEnterpriseServer.Code;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using TalleRex.EnterpriseServer.Data;
using EcInvoice = TalleRex.CoreEnterpriseServer.Base.Ecommerce.EcInvoice;

namespace TalleRex.EnterpriseServer
{    
    /// <summary>
    /// Every dependency is held as a Lazy, so a collaborator is only built the first time its Value
    /// is read. This lets the controller be constructed without resolving every service it may
    /// never use in a given call.
    /// </summary>
    public class EcommerceController : Singleton<EcommerceController>, IEcommerceController
    {
        #region Fields

        /// <summary>
        /// Supplies the calling user for every permission check and provides ExecuteBehalf, which
        /// several methods use to run work as the owner or as user 1.
        /// </summary>
        readonly Lazy<SecurityContext> _securityContext;
        readonly Lazy<IUserController> _userController;
        readonly Lazy<IPackageController> _packageController;
        readonly Lazy<ISchedulerController> _schedulerController;
        readonly Lazy<IAzureSubscriptionsController> _azureSubscriptionsController;
        readonly Lazy<ITaskManager> _taskManager;
        readonly Lazy<IMailHelper> _mailHelper;
        readonly Lazy<IServerController> _serverController;
        readonly Lazy<IOrganizationController> _organizationController;
	    /// <summary>
	    /// Passed into every EcommerceUser built here, together with the security context, user
	    /// controller, environment helper and server controller.
	    /// </summary>
	    readonly Lazy<IDataProvider> _dataProvider;
        readonly Lazy<IDomainRegistrarController> _domainRegistrarController;

        /// <summary>
        /// Lets only one thread of this instance run the body of Charge at a time, so two billing
        /// runs cannot charge the same subscriptions at once.
        /// </summary>
        readonly object _LockObject = new object();

        /// <summary>
        /// Not used directly; it is handed on to each EcommerceUser.
        /// </summary>
        readonly ApiEnviromentHelper _apiEnviromentHelper;
        readonly IHostingEnvironment _hostingEnvironment;

        /// <summary>
        /// Package status values passed to the data provider. The active and inactive ones are
        /// returned by GetActivePackageStatus and GetInactivePackageStatus, and the cancelled one
        /// is used only when Charge closes a subscription marked to cancel at the end of its
        /// period.
        /// </summary>
        const int ActivePackageStatus = 1;
        const int InactivePackageStatus = 2;
        const int CancelledPackageStatus = 3;

        #endregion

        #region Constructors

        /// <summary>
        /// Only stores each dependency. Nothing is resolved or called here, so building the
        /// controller does not touch the database or any external service.
        /// </summary>
        public EcommerceController(
            Lazy<SecurityContext> securityContext,
            Lazy<IUserController> userController,
            Lazy<IPackageController> packageController,
            Lazy<ISchedulerController> schedulerController,
            Lazy<IServerController> serverController,
            Lazy<IOrganizationController> organizationController,
            Lazy<IAzureSubscriptionsController> azureSubscriptionsController,
            Lazy<ITaskManager> taskManager, 
            Lazy<IMailHelper> mailHelper, 
            Lazy<IDataProvider> dataProvider,
            ApiEnviromentHelper apiEnviromentHelper,
            Lazy<IDomainRegistrarController> domainRegistrarController,
            IHostingEnvironment hostingEnvironment
            )
        {
            _domainRegistrarController = domainRegistrarController;
            _hostingEnvironment = hostingEnvironment;
            _apiEnviromentHelper = apiEnviromentHelper;
            _dataProvider = dataProvider;
            _organizationController = organizationController;
            _serverController = serverController;
            _securityContext = securityContext;
            _userController = userController;
            _packageController = packageController;
            _schedulerController = schedulerController;
            _azureSubscriptionsController = azureSubscriptionsController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
        }

        #endregion

        #region Common methods

        /// <summary>
        /// A user id of 0 returns false at once, without building an EcommerceUser. Any other id is
        /// checked by the EcommerceUser itself.
        /// </summary>
        public bool IsEcommerceOwner(int userId)
        {
            if (userId == 0) return false;
            var u = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId);
            return u.IsEcommerceOwner();
        }

        /// <summary>
        /// Checks gateway credentials with the service of the calling user (not of an owner) and
        /// returns whatever that service answers.
        /// </summary>
        public bool VerifySettings(string apiLoginId, string apiTransactionKey, string environment)
        {
            return new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, _securityContext.Value.User).GetEcommerceService(service => service.VerifySettings(apiLoginId, apiTransactionKey, environment));
        }

        /// <summary>
        /// True when the calling user has at least one ecommerce service configured, that is, when
        /// GetFirstServiceId finds an id.
        /// </summary>
        public bool EcServiceExists()
        {
            var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, _securityContext.Value.User);
            return user.GetFirstServiceId() != null;
        }

        /// <summary>
        /// Reports TaxJar for the user in the current security context, not for a given customer.
        /// When Charge runs it as user 1 through ExecuteBehalf, the answer comes from that account.
        /// </summary>
        public bool IsTaxJarEnabled()
        {
            var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, _securityContext.Value.User);
            return user.TaxJarEnabled();
        }

        /// <summary>
        /// Since &amp;&amp; binds tighter than ||, this is false when the owner is missing, when
        /// the owner is not an ecommerce owner, or when the caller is neither the owner, nor the
        /// user, nor an administrator. For example, if owner 5 sells to user 9, callers 5, 9 or an
        /// administrator pass and caller 12 fails.
        /// </summary>
        public bool AllowUpdateCustomerProfile(int userId)
        {
            var owner = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;
            if (owner == null || !owner.IsEcommerceOwner() || _securityContext.Value.User.UserId != owner.UserId && _securityContext.Value.User.UserId != userId && !IsAdmin()) return false;
            return true;
        }
        /// <summary>
        /// Unlike AllowUpdateCustomerProfile, this only checks the user's owner and never looks at
        /// who is calling.
        /// </summary>
        bool OwnerIsEcommerceOwner(int userId)
        {
            var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId);
            var owner = user.Owner;
            if (owner == null || !owner.IsEcommerceOwner()) return false;
            return true;
        }
        /// <summary>
        /// Checks the current caller's role by name. Methods that let an owner act for a customer
        /// use it as the alternative to being the owner.
        /// </summary>
        bool IsAdmin()
        {
            return _securityContext.Value.User.IsInRole("Administrator");
        }

        #endregion

        #region Customer Profiles API

        /// <summary>
        /// The permission check runs before the read, so callers outside the owner, user and
        /// administrator get a business error instead of the profile.
        /// </summary>
        public CustomerProfile GetCustomerProfile(int userId)
        {
            if (!AllowUpdateCustomerProfile(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);
            return Singleton<EcommerceDataProvider>.Inst.GetCustomerProfile(userId);
        }

        /// <summary>
        /// Gathers the gateway profile ids already linked to local customers and asks the user's
        /// ecommerce service for its profiles minus those. The result is the set of gateway
        /// profiles that no local customer uses yet.
        /// </summary>
        public CustomerProfile[] GetFreeCustomerProfiles(int userId)
        {
            var exclude = Singleton<EcommerceDataProvider>.Inst.GetAllCustomers().Select(o => o.CustomerProfileId).ToArray();
            return new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).GetEcommerceService(o => o.GetCustomerProfiles(exclude).ToArray());
        }

        /// <summary>
        /// The owner is resolved before the permission check, but the check also fails when the
        /// owner is null, so owner is never null where it is used below.
        /// </summary>
        public void CreateCustomerProfile(CustomerProfile customerProfile, string existingId)
        {
            var owner = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, customerProfile.MerchantCustomerId).Owner;
            if (!AllowUpdateCustomerProfile(customerProfile.MerchantCustomerId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            // When an existing gateway profile id is given, that remote profile replaces the
            // passed one. Only the merchant customer id from the input is kept.
            if (!string.IsNullOrEmpty(existingId))
            {
                var p = owner.GetEcommerceService(service => service.GetCustomerProfile(existingId));
                p.MerchantCustomerId = customerProfile.MerchantCustomerId;
                customerProfile = p;
            }

            // An existing profile is updated at the gateway, while a new one is created there and
            // its returned id is stored before the local save below.
            if (!string.IsNullOrEmpty(existingId))
            {
                owner.GetEcommerceService(service => service.UpdateCustomerProfile(customerProfile));
            }
            else
            {
                customerProfile.CustomerProfileId = owner.GetEcommerceService(service => service.CreateCustomerProfile(customerProfile));
            }
            // The local customer record is written after the gateway call, with no callback, so a
            // gateway failure stops the method before anything is saved locally.
            Singleton<EcommerceDataProvider>.Inst.CreateCustomer(customerProfile, null);
        }

        /// <summary>
        /// Updates both the local record and the gateway profile of a customer.
        /// </summary>
        public void UpdateCustomerProfile(CustomerProfile customerProfile)
        {
            var owner = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, customerProfile.MerchantCustomerId).Owner;
            if (!AllowUpdateCustomerProfile(customerProfile.MerchantCustomerId))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            // The stored merchant and gateway ids overwrite the caller's values, so an update
            // cannot move the profile onto another gateway record.
            var current = Singleton<EcommerceDataProvider>.Inst.GetCustomerProfile(customerProfile.MerchantCustomerId);
            customerProfile.MerchantCustomerId = current.MerchantCustomerId;
            customerProfile.CustomerProfileId = current.CustomerProfileId;

            // The gateway update is passed as a callback, so the data provider decides when it
            // runs relative to the local write.
            Singleton<EcommerceDataProvider>.Inst.UpdateCustomer(customerProfile, () =>
            {
                owner.GetEcommerceService(service => service.UpdateCustomerProfile(customerProfile));
            });
        }

        /// <summary>
        /// Removes the local customer. The gateway profile is not deleted; it is only cut loose
        /// from this user.
        /// </summary>
        public void DeleteCustomerProfile(int userid)
        {
            var owner = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userid).Owner;
            if (!AllowUpdateCustomerProfile(userid))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            // Read before the delete call, so the callback still has the gateway profile after the
            // local customer is removed.
            var customerProfile = Singleton<EcommerceDataProvider>.Inst.GetCustomerProfile(userid);

            Singleton<EcommerceDataProvider>.Inst.DeleteCustomer(userid, () =>
            {
                // Setting the merchant id to 0 and pushing that to the gateway is how the remote
                // profile is detached from the user.
                customerProfile.MerchantCustomerId = 0;
                owner.GetEcommerceService(service => service.UpdateCustomerProfile(customerProfile));
            });
        }

        /// <summary>
        /// The user id is ignored; credit card is always the default.
        /// </summary>
        public PaymentProfileType GetDefaultPaymentProfileType(int userid)
        {
            return PaymentProfileType.CreditCard;
        }

        /// <summary>
        /// Lists every value of the PaymentProfileType enum, whatever the user.
        /// </summary>
        public PaymentProfileType[] GetPaymentProfileTypes(int userid)
        {
            return Enum.GetValues(typeof(PaymentProfileType)).Cast<PaymentProfileType>().ToArray();
        }

        #endregion

        #region Payment Profiles Control API

        /// <summary>
        /// Answers whether the caller may treat this user as a billable customer. Both the
        /// permission check and the customer-record check must pass.
        /// </summary>
        public bool IsEcommerceCustomer(int userid)
        {
            if (userid == 0) return false;
            var u = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userid);
            // A peer acts for its owner, so the owner's id is the one compared below.
            var requestUserId = _securityContext.Value.User.IsPeer ? _securityContext.Value.User.OwnerId : _securityContext.Value.User.UserId;
            // Passes when the caller is the user, is the user's owner, or is an administrator.
            if (userid != requestUserId && u.Owner?.UserId != requestUserId && !IsAdmin()) return false;
            // Compares with false on purpose: a null owner gives null here and passes. Only an
            // owner that exists and is not an ecommerce owner fails.
            if (u.Owner?.IsEcommerceOwner() == false) return false;

            decimal creditLimit;
            var isUserLevelCreditLimitEnabled = IsUserLevelCreditLimitEnabled(userid, out creditLimit);
            // A user counts as a customer when it has a positive user-level credit limit or a
            // stored customer profile. For example, an enabled limit of 500 is enough without a
            // profile; a disabled limit and no profile gives false.
            if ((!isUserLevelCreditLimitEnabled || !(creditLimit > 0)) && Singleton<EcommerceDataProvider>.Inst.GetCustomerProfile(userid) == null) return false;
            return true;
        }

        /// <summary>
        /// Creates the profile through CreateCustomerProfile, so the same owner and caller check
        /// applies and a gateway profile is created with the user's email.
        /// </summary>
        void CreateCustomerProfileIfNotExists(int userid)
        {            
            if (Singleton<EcommerceDataProvider>.Inst.GetCustomerProfile(userid) == null)
            {
                var user = _userController.Value.GetUser(userid);
                CreateCustomerProfile(new CustomerProfile() { MerchantCustomerId = userid, Email = user.Email }, null);
            }
        }

        /// <summary>
        /// Does nothing when the user has no profile. Otherwise it copies the account email to the
        /// profile and pushes it through UpdateCustomerProfile only when the two differ.
        /// </summary>
        public void UpdateCustomerProfileIfNecessary(int userId)
        {
            var customerProfile = Singleton<EcommerceDataProvider>.Inst.GetCustomerProfile(userId);
            if (customerProfile != null)
            {
                var user = _userController.Value.GetUser(userId);
                if (user.Email != customerProfile.Email)
                {
                    customerProfile.Email = user.Email;
                    UpdateCustomerProfile(customerProfile);
                }
            }
        }

        /// <summary>
        /// Guarded like the customer profile itself: only the owner, the user or an administrator
        /// get past it.
        /// </summary>
        public EsCustomerPaymentProfile GetCustomerPaymentProfile(int userId, int id)
        {
            if (!AllowUpdateCustomerProfile(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER); 
            return Singleton<EcommerceDataProvider>.Inst.GetCustomerPaymentProfile(userId, id, null);
        }

        /// <summary>
        /// Only the owner's ecommerce status is checked here; the caller's identity is not
        /// compared.
        /// </summary>
        public EsCustomerPaymentProfile[] GetCustomerPaymentProfiles(int userId)
        {            
            if (!OwnerIsEcommerceOwner(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);
            return Singleton<EcommerceDataProvider>.Inst.GetCustomerPaymentProfiles(userId).ToArray();
        }

        /// <summary>
        /// Creates a payment profile for a user and returns its local id.
        /// </summary>
        public int CreateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile)
        {
 
            // The profile is created first, so the IsEcommerceCustomer check below can pass for a
            // user who had no customer profile before.
            CreateCustomerProfileIfNotExists(userId);

            var owner = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;
 
            if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            var customer = Singleton<EcommerceDataProvider>.Inst.GetCustomerProfile(userId);

            // Local profiles (IsLocal) stay in the database only. Any other profile is first
            // created at the gateway under the customer's gateway profile, and the returned id is
            // kept with the local record.
            if (!customerPaymentProfile.IsLocal())
            {
                customerPaymentProfile.CustomerPaymentProfileId = owner.GetEcommerceService(service => service.CreateCustomerPaymentProfile(customer.CustomerProfileId, customerPaymentProfile.GetBase()));
            }

            return Singleton<EcommerceDataProvider>.Inst.CreateCustomePaymentProfile(userId, customerPaymentProfile, null);
        }

        /// <summary>
        /// The name user holds the owner here, and its ecommerce service makes the gateway call.
        /// </summary>
        public void UpdateCustomerPaymentProfile(int userId, EsCustomerPaymentProfile customerPaymentProfile)
        {
            var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;
           
            if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            var customer = Singleton<EcommerceDataProvider>.Inst.GetCustomerProfile(userId);

            // The gateway update sits inside the callback and is skipped for local profiles, so
            // only the data provider's local update touches those.
            Singleton<EcommerceDataProvider>.Inst.UpdateCustomerPaymentProfile(userId, customerPaymentProfile, () =>
            {
                if (!customerPaymentProfile.IsLocal())
                {
                    user.GetEcommerceService(service => service.UpdateCustomerPaymentProfile(customer.CustomerProfileId, customerPaymentProfile.GetBase()));
                }
            });
        }

        /// <summary>
        /// The local profile is read before deletion so the callback still knows its gateway id.
        /// </summary>
        public void DeleteCustomerPaymentProfile(int userId, int id)
        {
            var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;
           
            if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            var customer = Singleton<EcommerceDataProvider>.Inst.GetCustomerProfile(userId);
            var customerPaymentProfile = Singleton<EcommerceDataProvider>.Inst.GetCustomerPaymentProfile(userId, id, null);

            Singleton<EcommerceDataProvider>.Inst.DeleteCustomerPaymentProfile(userId, id, () =>
            {
                if (!customerPaymentProfile.IsLocal())
                {
                    user.GetEcommerceService(service => service.DeleteCustomerPaymentProfile(customer.CustomerProfileId, customerPaymentProfile.CustomerPaymentProfileId));
                }
            });
        }
        /// <summary>
        /// Paged transaction rows for a single payment profile. The first row and page size are
        /// passed to the data provider unchanged.
        /// </summary>
        public DataTable GetPaymentProfileTransactionsDataSource(int userId, int paymenProfileId, string sortColumn, int startRow, int maximumRows)
        {
            if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);
            return Singleton<EcommerceDataProvider>.Inst.GetPaymentProfileTransactionsDataSource(userId, paymenProfileId, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// Companion count for the paged data source above, behind the same customer check.
        /// </summary>
        public int GetPaymentProfileTransactionsDataSourceCount(int userId, int paymenProfileId)
        {
            if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);
            return Singleton<EcommerceDataProvider>.Inst.GetPaymentProfileTransactionsDataSourceCount(userId, paymenProfileId);
        }

        public DataTable GetPaymentProfileTransactionsRow(int userId, int transactionId)
        {
            if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);
            return Singleton<EcommerceDataProvider>.Inst.GetPaymentProfileTransactionsRow(userId, transactionId);
        }

        /// <summary>
        /// The balance is the sum of the profile's transactions, as computed by the data provider.
        /// </summary>
        public decimal GetPaymentProfileBalance(int userid, int paymenProfileId)
        {
            if (!IsEcommerceCustomer(userid)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);
            return Singleton<EcommerceDataProvider>.Inst.GetPaymentProfileTransactionsSum(userid, paymenProfileId, null);
        }

        /// <summary>
        /// Charges a payment profile at the gateway and records the payment locally.
        /// </summary>
        public void ProcessPaymentProfilePayment(int userId, int id, int paymentProfileId, decimal amount, string comment)
        {
            if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            var owner = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;

            var customer = Singleton<EcommerceDataProvider>.Inst.GetCustomerProfile(userId);
            var paymentProfile = Singleton<EcommerceDataProvider>.Inst.GetCustomerPaymentProfile(userId, paymentProfileId, null);

            // The local ledger gets the amount negated, so payments lower the balance, while the
            // gateway gets the positive amount. For example, a 50 payment is stored as -50 and
            // sent to the gateway as 50.
            Singleton<EcommerceDataProvider>.Inst.ProcessPaymentProfilePayment(userId, id, paymentProfileId, -amount, comment, (int tid, SqlTransaction t) =>
            {
                // The gateway transaction's PO number is the new local transaction id, which links
                // the two records.
                var trans = new Transaction()
                {
                    PoNumber = tid.ToString(CultureInfo.InvariantCulture),
                    Amount = amount,
                    PaymentProfileId = paymentProfile.CustomerPaymentProfileId,
                    TransactionType = TransactionType.Payment
                };
                return owner.GetEcommerceService(service => service.CreateTransaction(customer.CustomerProfileId, trans));
            });
        }

        /// <summary>
        /// Records a payment taken outside the gateway.
        /// </summary>
        public void ProcessPaymentProfileOfflinePayment(int userId, int id, int? paymentProfileId, decimal amount, string comment, int[] attachmentId)
        {
            if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            var owner = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;
            // Beyond the customer check, only the owner or an administrator may record offline
            // payments; the customer itself is refused.
            if (_securityContext.Value.User.UserId != owner.UserId && !IsAdmin()) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            // The amount is negated, the same as for gateway payments.
            Singleton<EcommerceDataProvider>.Inst.ProcessPaymentProfileOfflinePayment(userId, id, paymentProfileId, -amount, comment, attachmentId);
        }

        /// <summary>
        /// Unlike the payment methods, the amount is passed unchanged, so its sign is whatever the
        /// caller gives.
        /// </summary>
        public void AdjustPaymentProfileBalance(int userId, int id, decimal amount, string comment, int[] attachmentId)
        {
            if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            var owner = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;
            if (_securityContext.Value.User.UserId != owner.UserId && !IsAdmin()) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            Singleton<EcommerceDataProvider>.Inst.AdjustPaymentProfileBalance(userId, id, amount, comment, attachmentId);
        }



        #endregion

        #region Products Management API

        /// <summary>
        /// Category changes go straight to the data provider with no permission check at this
        /// level.
        /// </summary>
        public void CreateEcProductCategory(ProductCategory category)
        {
            Singleton<EcommerceDataProvider>.Inst.CreateEcProductCategory(category);
        }

        public void UpdateEcProductCategory(ProductCategory category)
        {
            Singleton<EcommerceDataProvider>.Inst.UpdateEcProductCategory(category);
        }

        public void DeleteEcProductCategory(int id)
        {
            Singleton<EcommerceDataProvider>.Inst.DeleteEcProductCategory(id);
        }

        public ProductCategory GetEcProductCategory(int id)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetEcProductCategory(id, null);
        }

        /// <summary>
        /// Returns the user's categories as a flat list in tree order, with names indented by
        /// depth.
        /// </summary>
        public ProductCategory[] GetEcProductCategories(int userId)
        {
            var categories = Singleton<EcommerceDataProvider>.Inst.GetEcProductCategories(userId);
            var list = new List<ProductCategory>();
            // The delegate is declared as null first so the lambda can call itself recursively.
            Action<int?, int> fillList = null;
            // Despite its name, count is the parent id. The walk is depth-first, with children
            // sorted by name under each parent.
            fillList = (count, level) =>
            {
                // Only categories reachable from a null parent are visited, so a category whose
                // parent is missing from the list is left out.
                foreach (var cat in categories.Where(o => o.ParentId == count).OrderBy(o => o.Name))
                {
                    // Six &nbsp; entities are added per level. A root keeps its name, a child gets
                    // six and a grandchild twelve. The category objects are changed in place.
                    cat.Name = String.Join("", Enumerable.Range(0, level).Select(o => "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;")) + cat.Name;
                    list.Add(cat);
                    fillList(cat.Id, level + 1);
                }
            };

            fillList(null, 0);
            return list.ToArray();
        }
        #endregion

        #region Billing Address

        /// <summary>
        /// Billing address calls go straight to the data provider.
        /// </summary>
        public EcSubscriptionBillingAddress GetEcSubscriptionBillingAddress(int userId, int id)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetEcSubscriptionBillingAddress(userId, id);
        }

        public void CreateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address)
        {
            Singleton<EcommerceDataProvider>.Inst.CreateEcSubscriptionBillingAddress(address);
        }

        public void UpdateEcSubscriptionBillingAddress(EcSubscriptionBillingAddress address)
        {
            Singleton<EcommerceDataProvider>.Inst.UpdateEcSubscriptionBillingAddress(address);
        }

        #endregion

        #region Nexus Address

        /// <summary>
        /// Nexus address calls go straight to the data provider. The list feeds GetTaxForOrder.
        /// </summary>
        public void CreateEcNexusAddress(TaxJarAddress address)
        {
            Singleton<EcommerceDataProvider>.Inst.CreateEcNexusAddress(address);
        }

        public void UpdateEcNexusAddress(TaxJarAddress address)
        {
            Singleton<EcommerceDataProvider>.Inst.UpdateEcNexusAddress(address);
        }

        public void DeleteEcNexusAddress(int id)
        {
            Singleton<EcommerceDataProvider>.Inst.DeleteEcNexusAddress(id);
        }

        public TaxJarAddress[] GetEcNexusAddresses()
        {
            return Singleton<EcommerceDataProvider>.Inst.GetEcNexusAddresses();
        }

        public TaxJarAddress GetEcNexusAddress(int id)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetEcNexusAddress(id);
        }

        #endregion

        #region Invoice Terms

        /// <summary>
        /// Invoice term calls go straight to the data provider.
        /// </summary>
        public void CreateEcInvoiceTerm(InvoiceTerm term)
        {
            Singleton<EcommerceDataProvider>.Inst.CreateEcInvoiceTerm(term);
        }

        public void UpdateEcInvoiceTerm(InvoiceTerm term)
        {
            Singleton<EcommerceDataProvider>.Inst.UpdateEcInvoiceTerm(term);
        }

        public void SetEcDefaultInvoiceTerm(int id)
        {
            Singleton<EcommerceDataProvider>.Inst.SetEcDefaultInvoiceTerm(id);
        }

        public void DeleteEcInvoiceTerm(int id)
        {
            Singleton<EcommerceDataProvider>.Inst.DeleteEcInvoiceTerm(id);
        }

        public InvoiceTerm[] GetEcInvoiceTerms()
        {
            return Singleton<EcommerceDataProvider>.Inst.GetEcInvoiceTerms();
        }

        public InvoiceTerm GetEcInvoiceTerm(int id)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetEcInvoiceTerm(id);
        }

        /// <summary>
        /// Picks the invoice term that sets when an invoice becomes past due for this user.
        /// </summary>
        public InvoiceTerm GetEcUserInvoiceTerm(int userId)
        {
            InvoiceTerm result = null;
            var list = GetEcInvoiceTerms();

            var anotherSettings = _userController.Value.GetUserSettings(userId, "SettingsEcCreditLimitPolicy");
            // When the credit-limit policy setting names a term id, that term is used if it
            // exists.
            if (anotherSettings["InvoiceTerms"] != null) result = list.Where(x => x.TermId == anotherSettings.GetInt("InvoiceTerms")).FirstOrDefault();
            // Otherwise the default term is used. First throws when no term is marked default.
            if (result == null) result = list.Where(x => x.IsDefault).First(); 
            return result;
        }

        #endregion

        #region Products API

        /// <summary>
        /// Customers see the products of their owner; a user with no owner gets its own products.
        /// </summary>
        public Product[] GetCustomerProducts(int userId, bool isAddon)
        {
            var owner = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;
            return Singleton<EcommerceDataProvider>.Inst.GetProducts((owner == null) ? userId : owner.UserId, isAddon);
        }

        public Product[] GetAddonProducts(int planId, bool includeDomains)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetAddonProducts(planId, includeDomains, null);
        }

        public bool IsDomainProduct(int planId)
        {
            return Singleton<EcommerceDataProvider>.Inst.IsDomainProduct(planId);
        }

        /// <summary>
        /// Same lookup as GetEcProductWitArchivedPrices, but with archived prices left out.
        /// </summary>
        public Product GetEcProduct(int planId)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetProduct(planId, false, null);
        }

        public Product GetEcProductWitArchivedPrices(int planId)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetProduct(planId, true, null);
        }



        /// <summary>
        /// The includeArchivedPrices flag is passed to the data provider unchanged.
        /// </summary>
        public ProductPrice[] GetProductPrices(int planId, bool includeArchivedPrices)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetProductPrices(planId, includeArchivedPrices, null).ToArray();
        }

        public ProductPrice GetProductPrice(int priceId)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetProductPrice(priceId, null);
        }

        /// <summary>
        /// Validation runs before the write, so an invalid product never reaches the data provider.
        /// The same holds for updates.
        /// </summary>
        public void CreateEcProduct(Product product)
        {
            ValidateProduct(product);
            Singleton<EcommerceDataProvider>.Inst.CreateProduct(product, null);
        }

        public void UpdateEcProduct(Product product)
        {
            ValidateProduct(product);
            Singleton<EcommerceDataProvider>.Inst.UpdateProduct(product, null);
        }

        /// <summary>
        /// Throws a business error on the first broken price rule.
        /// </summary>
        private void ValidateProduct(Product product)
        {
            // Every product needs at least one price.
            if (product.Prices == null || product.Prices.Count == 0)
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_PRICES_REQUIRED);

            // Single price don't have own name
            if (product.Prices.First().ParentPriceId == null)
            {
                // Check: Intervals Should Be Unique
                if (product.Prices.GroupBy(o => new { o.IntervalUnit, o.Interval, o.PricingScheme }).Count() != product.Prices.Count)
                    throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_INTERVALS_SHOULD_BE_UNIQUE);

                // Check: Names Should Be Unique
                if (product.Prices.Select(o => o.Name).Distinct().Count() != product.Prices.Count)
                    throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NAMES_SHOULD_BE_UNIQUE);
            }

            // Each price is checked on its own terms, depending on its pricing scheme.
            foreach (var t in product.Prices)
            {
                // A unit price needs a value; every other scheme needs quantity tiers.
                if (t.PricingScheme == PricingScheme.Unit)
                {
                    if (t.Price == null)
                        throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_PRICE_CANNOT_BE_EMPTY);
                }
                else
                {
                    // Tiered schemes need at least one quantity interval.
                    if (t.QuantityIntervals == null || t.QuantityIntervals.Count == 0)
                        throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_QUANTITY_INTERVAL_REQUIRED);

                    // Check: All Intervals Are Not Empty 
                    var intervals = t.QuantityIntervals.Select(o => new { start = (o.StartingQuantity == null) ? 1 : (int)o.StartingQuantity, end = (o.EndingQuantity == null) ? int.MaxValue : (int)o.EndingQuantity }).ToArray();
                    // A missing start counts as 1 and a missing end as int.MaxValue. An interval
                    // whose end is below its start is rejected.
                    if (intervals.Any(o => o.end < o.start))
                        throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_QUANTITY_INTERVAL_OVERLAP_EMPTY);

                    // Check: All Intervals Are Not Overlap
                    foreach (var item in intervals)
                    {
                        // Ranges are inclusive, so 1–10 and 10–20 overlap while 1–10 and 11–20 do
                        // not. != on the anonymous objects compares references, so two identical
                        // ranges still count as overlapping.
                        if (intervals.Any(o => o != item && (item.start >= o.start && item.start <= o.end || o.start >= item.start && o.start <= item.end)))
                            throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_QUANTITY_INTERVAL_OVERLAP);
                    }
                }
            }
        }

        /// <summary>
        /// Products are deleted by plan id, with no validation.
        /// </summary>
        public void DeleteEcProduct(int planId)
        {
            Singleton<EcommerceDataProvider>.Inst.DeleteProduct(planId, null);
        }

        #endregion

        #region Subscriptions

        /// <summary>
        /// Always true, whatever the user. It makes addons follow the parent's billing date in
        /// ReactivateEcSubscription and is passed on in UpdateEcSubscription.
        /// </summary>
        public bool IsSameBillingDates(int userid)
        {
            return true;
        }

        /// <summary>
        /// The same constant for every user; the parameter is not read.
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
        /// Rows of the user's subscriptions, filtered by parent and by cancelled state, behind the
        /// owner check.
        /// </summary>
        public DataTable GetSubscriptionsDataSource(int userId, int? parentId, bool canceled)
        {
            if (!OwnerIsEcommerceOwner(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);
            return Singleton<EcommerceDataProvider>.Inst.GetSubscriptionsDataSource(userId, parentId, canceled);
        }

        public Subscription GetEcSubscription(int userId, int id)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetEcSubscription(userId, id, null);
        }

        public ProductPrice GetSubscriptionPrice(int subscriptionId)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetSubscriptionPrice(subscriptionId);
        }

        public Subscription[] GetEcSubscriptionsByUserId(int userId)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetEcSubscriptionsByUserId(userId);
        }

        /// <summary>
        /// Lists the addon subscriptions under a parent, behind the customer check.
        /// </summary>
        public Subscription[] GetEcSubscriptionAddons(int userId, int parentId)
        {
            if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);
            return Singleton<EcommerceDataProvider>.Inst.GetEcSubscriptionsByUserId(userId, parentId);
        }

        public int? GetEcSubscriptionIdByPackageId(int packageId)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetEcSubscriptionIdByPackageId(packageId);
        }

        /// <summary>
        /// Id 0 returns an empty caption. Otherwise it follows subscription, price, plan and
        /// product to get the product name, then appends the suffix the data provider builds for
        /// the subscription.
        /// </summary>
        public string GetEcSubscriptionCaption(int userId, int id)
        {
            if (id == 0) return string.Empty;
            var s = GetEcSubscription(userId, id);
            return Singleton<EcommerceDataProvider>.Inst.GetProduct(Singleton<EcommerceDataProvider>.Inst.GetProductPrice(s.PriceId, null).PlanId, false, null).Name + Singleton<EcommerceDataProvider>.Inst.GetSubscriptonProductNameSuffix(s.Id);
        }

        public PackageInfo[] GetPackagesWithoutSubscriptions(int userId, int planid)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetPackagesWithoutSubscriptions(userId, planid);
        }

        public PackageAddonInfo[] GetPackageAddonsWithoutSubscriptions(int packageId, int planId)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetPackageAddonsWithoutSubscriptions(packageId, planId);
        }

        public PackageAddonInfo[] GetPackageAddonsWithSubscriptions(int packageId, int planId)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetPackageAddonsWithSubscriptions(packageId, planId);
        }

        /// <summary>
        /// The active package status is passed so the data provider can price the reactivated
        /// subscription.
        /// </summary>
        public decimal GetReactivationSurcharge(int userId, int subscriptionId, int priceId, DateTime nextBillingAt)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetReactivationSurcharge(userId, subscriptionId, priceId, nextBillingAt, GetActivePackageStatus(userId));
        }

        /// <summary>
        /// The first argument is true for a subscription not yet saved: Id 0 and either no package,
        /// or an addon with no package addon. The private-domain count is queried for an addon with
        /// a package addon, is 0 for an addon without one, and is null for a non-addon.
        /// </summary>
        public decimal GetSubscriptionSurcharge(Subscription subscription, int? quantity)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetSubscriptionSurcharge(subscription.Id == 0 && ((subscription.PackageId ?? 0) == 0 || subscription.IsAddon() && (subscription.PackageAddonId ?? 0) == 0), subscription, quantity,
                subscription.IsAddon() ? (int?)(subscription.PackageAddonId.HasValue ? Singleton<EcommerceDataProvider>.Inst.GetPackageAddonPrivateDomainsQuantity(subscription.PackageAddonId.Value) : 0) : null,
                GetActivePackageStatus(subscription.UserId),
                Singleton<EcommerceDataProvider>.Inst.GetOverriddenPrice(subscription.UserId, subscription.Id));
        }

        public int GetPackageAddonPrivateDomainsQuantity(int packageAddonId)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetPackageAddonPrivateDomainsQuantity(packageAddonId);
        }

        public decimal? GetOverriddenPriceValue(int userId, int subscriptionId, ProductPriceValueType valueType)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetOverriddenPriceValue(userId, subscriptionId, valueType);
        }

        public ProductOverriddenPrice GetOverriddenPrice(int userId, int subscriptionId)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetOverriddenPrice(userId, subscriptionId);           
        }

        /// <summary>
        /// Overridden prices may only be set by callers that AllowChangeOverriddenPrice accepts.
        /// The security context is passed on to the data provider.
        /// </summary>
        public void SetOverriddenPriceValue(int userId, int subscriptionId, decimal? price, ProductPriceValueType valueType)
        {
            if (!AllowChangeOverriddenPrice()) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER); 
            Singleton<EcommerceDataProvider>.Inst.SetOverriddenPriceValue(userId, subscriptionId, price, valueType, _securityContext);
        }

        /// <summary>
        /// Says whether the caller may override prices.
        /// </summary>
        public bool AllowChangeOverriddenPrice()
        {
            if (_securityContext.Value.User == null)
                return false;

            // A peer needs the price_override_allowed module on the Ecommerce page with an
            // AccessType of -1 or 1. Other users need the Administrator role.
            if (_securityContext.Value.User.IsPeer)
            {
                var list = _userController.Value.GetPeerRoleModules(_securityContext.Value.User.PeerRoleId);
                return list.Any(o => o.Page == "Ecommerce" && o.Control == "price_override_allowed" && (o.AccessType == -1 || o.AccessType == 1));
            }

            return _securityContext.Value.User.IsInRole("Administrator");
        }

        /// <summary>
        /// Addons must carry a PackageAddonId, because .Value throws when it is null.
        /// </summary>
        public void UpdateEcSubscription(Subscription subscription, int? quantity)
        {
            if (!IsEcommerceCustomer(subscription.UserId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            Singleton<EcommerceDataProvider>.Inst.UpdateSubscription(this, subscription, quantity, 
                subscription.IsAddon() ? (int?)Singleton<EcommerceDataProvider>.Inst.GetPackageAddonPrivateDomainsQuantity(subscription.PackageAddonId.Value) : default(int?),
                GetActivePackageStatus(subscription.UserId), IsSameBillingDates(subscription.UserId));
            // A silent one-time charge task is queued, so any amount due from the change is billed
            // soon.
            AddChargeTask(true, true);
        }

        /// <summary>
        /// Deletes a subscription and the domain registrar records tied to it.
        /// </summary>
        public void DeleteEcSubscription(int userId, int id)
        {
            if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            var owner = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;
            // Only the owner may delete; unlike the balance methods, administrators are not
            // allowed here.
            if (_securityContext.Value.User.UserId != owner.UserId) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            // To avoid Domain Registrar Record was Used for Several Subscriptions
            _domainRegistrarController.Value.DeleteBySubscriptionId(id);
            // Registrar records are removed before the subscription, so no registrar record is
            // left pointing at it.
            Singleton<EcommerceDataProvider>.Inst.DeleteSubscription(userId, id, null);
        }

        public decimal GetSubscriptionBalance(int userId, int id)
        {
            if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);
            // Passes true for whole, so the balance covers all the subscription's transactions.
            return Singleton<EcommerceDataProvider>.Inst.GetTransactionsSum(userId, id, true, null);             
        }

        public decimal GetSubscriptionRevenue(int userId, int id, bool whole)
        {
            if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);
            // Revenue counts only Payment transactions, and the caller chooses whole.
            return Singleton<EcommerceDataProvider>.Inst.GetTransactionsSum(userId, id, whole, null, EsTransactionType.Payment); 
        }

        /// <summary>
        /// Cancels at once or marks the subscription to end with its period.
        /// </summary>
        public void CancelEcSubscription(int userId, int id, bool atEndOfPeriod, bool immediatly)
        {
            if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);
            if (immediatly)
            {
                // Immediate cancellation uses the inactive package status.
                Singleton<EcommerceDataProvider>.Inst.SubscriptionSetCanceled(this, _domainRegistrarController.Value, userId, id, false, GetInactivePackageStatus(userId));
            }
            else
            {
                // The flag can be set or cleared. Charge later cancels flagged subscriptions with
                // the cancelled status when they come due.
                Singleton<EcommerceDataProvider>.Inst.SetSubscriptionCancelAtEndOfPeriod(userId, id, atEndOfPeriod);                
            }
        }

        /// <summary>
        /// Reactivates a subscription with a new price, payment profile and quantity.
        /// </summary>
        public void ReactivateEcSubscription(int userId, int id, int priceId, int paymentProfileId, int? quantity, DateTime nextBillingAt)
        {
            if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);
            var s = Singleton<EcommerceDataProvider>.Inst.GetEcSubscription(userId, id);
            // Since IsSameBillingDates is always true, an addon takes its parent's next billing
            // date instead of the passed one. The ParentId cast throws if it is null.
            if (s.IsAddon() && IsSameBillingDates(s.UserId))
            {
                nextBillingAt = Singleton<EcommerceDataProvider>.Inst.GetEcSubscription(s.UserId, (int)s.ParentId).NextBillingAt;
            }
            // A charge task is queued after reactivation so any amount due is billed soon.
            Singleton<EcommerceDataProvider>.Inst.ReactivateEcSubscription(userId, id, priceId, paymentProfileId, quantity, nextBillingAt, GetActivePackageStatus(userId));
            AddChargeTask(true, true);
        }

        /// <summary>
        /// Refunds part of a subscription's payments.
        /// </summary>
        public void ProcessEcSubscriptionRefund(int userId, int id, int? paymentProfileId, decimal amount, string comment)
        {
            if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            // With no payment profile, the refund is only recorded offline. The amount is passed
            // as given, unlike ProcessEcSubscriptionOfflinePayment, which negates it.
            if(!paymentProfileId.HasValue)
            {
                Singleton<EcommerceDataProvider>.Inst.ProcessEcSubscriptionOfflinePayment(this, userId, id, paymentProfileId,
                    amount, new List<EcInvoicePayments>(), comment, null, EsTransactionType.Refund, null, false);
                return;
            }
            
            // With a profile, CreateTransaction sends a Refund to the gateway for non-local
            // profiles and also queues the payment notification email.
            CreateTransaction(new EsTransaction()
            {
                UserId = userId,
                SubscriptionId = id,
                Amount = amount,
                PaymentProfileId = paymentProfileId,
                TransactionType = EsTransactionType.Refund,
                Comment = comment
            });
        }

        public void ProcessEcSubscriptionOfflinePayment(int userId, int id, int? paymentProfileId, decimal amount, List<EcInvoicePayments> invoiceAmount,string comment, int[] attachmentId, EsTransactionType transactionType,  string checkNumber, bool offlineMode)
        {
            if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            // The amount is negated, the same as for the other payments. The invoice amounts say
            // which invoices the payment settles.
            Singleton<EcommerceDataProvider>.Inst.ProcessEcSubscriptionOfflinePayment(this, userId, id, paymentProfileId, -amount, invoiceAmount, comment, attachmentId, transactionType, checkNumber, offlineMode);
        }

        public void AdjustSubscriptionBalance(int userId, int id, decimal amount, string comment, int[] attachmentId)
        {
            if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            var owner = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;
            // Only the owner or an administrator may adjust a subscription balance; the customer
            // is refused.
            if (_securityContext.Value.User.UserId != owner.UserId && !IsAdmin()) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            Singleton<EcommerceDataProvider>.Inst.AdjustSubscriptionBalance(userId, id, amount, comment, attachmentId);
        }


        /// <summary>
        /// Builds the order lines for a new subscription and its addons, then prices them with tax.
        /// </summary>
        public TaxJarOrderPrice GetNewSubscriptionPrice(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, EcAddonInfo[] addons, int? subscriptionId, TaxJarAddress customerAddress)
        {
            if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);            

            var orderItems = Singleton<EcommerceDataProvider>.Inst.GetNewSubscriptionPriceItems(userId, planId, priceId, overridenPrice, addons, subscriptionId);

            return GetTaxForOrder(userId, orderItems.ToArray(), customerAddress);
        }

        /// <summary>
        /// Builds the surcharge lines for billing up to nextBillingAt, then prices them with tax.
        /// ChargeAndRegisterDomains uses it to decide how much to charge and how much to refund.
        /// </summary>
        public TaxJarOrderPrice GetNewSubscriptionSurcharge(int userId, int planId, int priceId, ProductOverriddenPrice overridenPrice, DateTime nextBillingAt, int packageId, EcAddonInfo[] addons, int? subscriptionId, TaxJarAddress customerAddress)
        {
            if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            var orderItems = Singleton<EcommerceDataProvider>.Inst.GetNewSubscriptionSurchargeItems(userId, planId, priceId, overridenPrice, nextBillingAt, packageId, addons, GetActivePackageStatus(userId), subscriptionId);

            return GetTaxForOrder(userId, orderItems.ToArray(), customerAddress);
        }

        /// <summary>
        /// Creates or extends a subscription under a task-manager task. It creates the package and
        /// addons as the owner, saves subscriptions through the data provider, and lets that call
        /// charge and register domains. On failure it deletes the packages it created and rethrows.
        /// </summary>
        public void NewSubscription(int userId, int planId, int priceId, ProductOverriddenPrice overriddenPrice, int? paymentProfileId, DateTime nextBillingAt, int packageId, EcAddonInfo[] addons, int? subscriptionId, EcSubscriptionBillingAddress address)
        {
            _taskManager.Value.StartTask("ECOMMERCE", "NewSubscription", packageId);
            try
            {
                if (!IsEcommerceCustomer(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);
                // If an overridden price object is passed, its HasValue decides. Otherwise any
                // addon with a set override counts. Either way the caller must then be allowed to
                // override prices.
                if (overriddenPrice != null ? overriddenPrice.HasValue : addons?.Any(o => o?.OverridenPrice?.HasValue == true) == true)
                {
                    if (!AllowChangeOverriddenPrice()) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER); 
                }

                var owner = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;
                var packageAddons = new List<int>();
                var createdPackageAddons = new List<int>();
                int activeStatus = GetActivePackageStatus(userId);
                var createdPackageId = 0;
                List<EcSavedSubscriptionInfo> newSubscriptions = null;

                // createdPackageId and createdPackageAddons record only what this call created, so
                // the catch block can remove those and leave existing packages untouched.
                try
                {
                    // 1. Add Package if Subscription.Id == 0 AND Suscription.PackageId == null, 2. Add PackageAddonInfo if Subscription.Id == 0 AND Suscription.PackageAddonId == null

                    // If we have admin rights or we are adding new plan to own user we allow to attach space
                    var allowAttachSpace = _securityContext.Value.User.IsInRole("Administrator") || new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner.UserId == _securityContext.Value.User.UserId;

                    // An administrator, or an owner adding a plan for its own customer, may attach
                    // an existing package or package addon instead of creating one.
                    var addonsChangedList = new List<EcAddonInfo>();

                    // Runs as the owner, so new packages and addons are created under the owner's
                    // account.
                    _securityContext.Value.ExecuteBehalf(owner.UserId, () =>
                    {
                        // A new subscription attaches the given package when allowed and packageId
                        // is positive; otherwise it creates one. An existing subscription always
                        // reuses its package.
                        if (subscriptionId == null)
                        {
                            if (allowAttachSpace && packageId > 0)
                            {
                                // do nothing (attach package)
                            }
                            else
                            {
                                // A negative result from AddPackage is a business error code and
                                // is thrown as one. A positive result becomes both the package id
                                // and the rollback id.
                                var result = packageId = _packageController.Value.AddPackage(userId, planId, _packageController.Value.GetHostingPlan(planId).PlanName, null, activeStatus, DateTime.Now, true).Result;
                                if (packageId < 0) throw BusinessErrorCodes.Throw(packageId);
                                createdPackageId = result;
                            }
                        }
                        else
                        {
                            // The cast throws if the existing subscription has no package.
                            packageId = (int)Singleton<EcommerceDataProvider>.Inst.GetEcSubscription(userId, subscriptionId.Value).PackageId;
                        }

                        // A null addons array is treated as empty.
                        foreach (var addon in addons ?? new EcAddonInfo[0])
                        {
                            if (!allowAttachSpace || addon.ExistingPackageAddonId <= 0)
                            {
                                var currentAddonPlanId = addon.PlanId;
                                // For top-level-domain quota plans the quantity is the number of
                                // domains requested, so a request with no domains is rejected.
                                if (Singleton<DomainRegistrarDataProvider>.Inst.IsTopLevelDomainQuotaByPlanId(currentAddonPlanId))
                                {
                                    addon.Qty = addon.Domains?.Length ?? 0;
                                    if (addon.Qty == 0)
                                        throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_DOMAIN_QUANTITY_IS_ZERO);   
                                }
                                // Creates a package addon and records its id in both lists.
                                NewSubscriptionAddons(packageId, currentAddonPlanId, addon.Qty, activeStatus, packageAddons, createdPackageAddons);
                                addonsChangedList.Add(addon);
                            }
                            else
                            {
                                // do nothing (attach space)
                                packageAddons.Add(addon.ExistingPackageAddonId);
                                // An attached package addon is linked but not recorded for
                                // rollback, so a failure never deletes it.
                                addonsChangedList.Add(addon);
                            }
                        }
                    });

                    // The data provider saves the subscriptions and calls ChargeAndRegisterDomains
                    // with what it saved. Its return value is the list used below for
                    // notifications.
                    newSubscriptions = Singleton<EcommerceDataProvider>.Inst.
                        NewSubscription(userId, planId, priceId, overriddenPrice, paymentProfileId, nextBillingAt,
                        addonsChangedList.ToArray(), packageId, createdPackageId > 0, 
                        packageAddons.ToArray(), createdPackageAddons.ToArray(), activeStatus, 
                        subscriptionId, address, _taskManager, _securityContext, 
                        savedSubscripts => ChargeAndRegisterDomains(userId, planId, priceId, overriddenPrice, paymentProfileId, nextBillingAt, packageId, addons ?? new EcAddonInfo[0], subscriptionId, address, savedSubscripts));
                }
                catch (Exception ex)
                {
                    // Logs the error, then deletes as the owner only the addons and package this
                    // call created. Errors during that cleanup are swallowed so the original
                    // exception is the one rethrown.
                    _taskManager.Value.WriteError(ex);
                    _securityContext.Value.ExecuteBehalf(owner.UserId, () =>
                    {
                        foreach (var pkgid in createdPackageAddons)
                            try {
                                _packageController.Value.DeletePackageAddon(pkgid);
                            } catch { }
                        try {
                            if (createdPackageId > 0) _packageController.Value.DeletePackage(createdPackageId, null, false);
                        } catch {}
                    });
                    throw;
                }

                // One notification per saved subscription. SendSubscriptionAddedNotification
                // catches its own errors, so a mail failure does not undo the subscription.
                if(newSubscriptions != null)
                    foreach(var newadded in newSubscriptions)
                        SendSubscriptionAddedNotification(userId, newadded.SubscriptionId);
                // A silent charge task is queued for anything the callback did not bill.
                AddChargeTask(true, true);
            }
            finally
            {
                // Runs on every path, so the task started at the top is always completed.
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Called back by the data provider with the saved subscriptions. It charges the surcharge
        /// when a gateway profile is used, then registers or transfers each requested domain. If
        /// the first domain fails, it refunds everything and deletes all saved subscriptions. A
        /// later failure only shrinks that addon and refunds the difference.
        /// </summary>
        List<EcSavedSubscriptionInfo> ChargeAndRegisterDomains(int userId, int planId, int priceId,
            ProductOverriddenPrice overriddenPrice,
            int? paymentProfileId, DateTime nextBillingAt,
            int packageId, EcAddonInfo[] addons,
            int? subscriptionId, EcSubscriptionBillingAddress address, List<EcSavedSubscriptionInfo> savedList)
        {
            // true once at least one domain has been registered or transferred
            bool anyDomainProcessed = false;

            // no payment profile - no payment
            bool paymentRequired = false;
            
            try
            {
                // Without a subscription id, the main subscription is the saved entry with
                // PackageAddonId 0. If there is none, FirstOrDefault gives 0.
                var mainSubscriptionid = subscriptionId ?? savedList.Where(o => o.PackageAddonId == 0).Select(o => o.SubscriptionId).FirstOrDefault();

                // No payment profile id means no charge at all.
                var paymentProfile = paymentProfileId == null ? null : Singleton<EcommerceDataProvider>.Inst.GetCustomerPaymentProfile(userId, (int)paymentProfileId);

                TaxJarOrderPrice price = null;
                var domainPrices = new List<KeyValuePair<ProductPrice, EcSavedSubscriptionInfo>>();

                // Only profiles that are not local are charged here; local profiles are billed
                // later.
                paymentRequired = paymentProfile != null && !paymentProfile.IsLocal();
                TaxJarAddress customerAddress = null;
                if (paymentRequired)
                {
                    // The billing address is copied into the address form the tax service takes.
                    customerAddress = address != null ? new TaxJarAddress() { Zip = address.Zip, Street = address.Street, City = address.City, State = address.State, Country = address.Country } : null;
                    // Pairs each saved addon that carries domains with its price. Entries are
                    // dropped below when such an addon is removed.
                    domainPrices = savedList.Where(o => o.AddonInfo?.Domains?.Length > 0).Select(o => new KeyValuePair<ProductPrice, EcSavedSubscriptionInfo>( Singleton<EcommerceDataProvider>.Inst.GetProductPrice(o.AddonInfo.PriceId), o)).ToList();

                    // The surcharge is priced before anything is registered, so the amount charged
                    // here can be compared after failures.
                    price = GetNewSubscriptionSurcharge(userId, planId, priceId, overriddenPrice, nextBillingAt, packageId,
                        addons, subscriptionId, customerAddress);
                    // Only the saved subscriptions and the main one are charged. Charge returns
                    // true only when it created a payment transaction, so false means nothing was
                    // paid and the whole method fails.
                    if (price.TotalAmount > 0)
                    {
                        if (!Charge(savedList.Select(o => o.SubscriptionId).Union(new[] { mainSubscriptionid }).Distinct().ToArray()))
                            throw new Exception("Failed to charge subscription. Please check Audit Log for details.");
                    }
                    else
                    {
                        // A zero or negative total means nothing was charged, so nothing is
                        // refunded later either.
                        paymentRequired = false;
                    }
                }

                // The loop runs over a copy of the list, so removing a fully failed addon from
                // savedList below is safe.
                foreach (var addon in savedList.Where(o => o.AddonInfo?.Domains?.Length > 0).ToArray())
                {
                    // The foreach keeps the original domains array even when the loop body
                    // replaces addon.AddonInfo.Domains.
                    foreach (var domain in addon.AddonInfo.Domains)
                    {
                        try
                        {
                            // Transfers need the domain's auth code; new registrations do not.
                            if (!domain.IsTransfer)
                            {
                                _domainRegistrarController.Value.RegiseterDomain(packageId, domain.Name, addon.SubscriptionId, domain.IsPrivate);
                            }
                            else
                            {
                                _domainRegistrarController.Value.TransferrDomain(packageId, domain.Name, domain.AuthCode, addon.SubscriptionId, domain.IsPrivate);
                            }
                            anyDomainProcessed = true;
                        }
                        catch (Exception ex)
                        {
                            // A failure before any domain succeeded fails the whole order. The
                            // full charged total is refunded, and the rethrow reaches the outer
                            // catch, which deletes every saved subscription.
                            if (!anyDomainProcessed)
                            {
                                if (paymentRequired)
                                {
                                    // Return money back if at least one of domains failed to register
                                    decimal totalamount = price.TotalAmount;
                                    // The refund goes back to the same payment profile, and the
                                    // subscription balance is lowered by the same amount. A refund
                                    // error is only logged, so the original exception still
                                    // surfaces.
                                    try
                                    {
                                        _taskManager.Value.Write($"Processing refund for userid {userId}, amount={totalamount}");
                                        ProcessEcSubscriptionRefund(userId, mainSubscriptionid, (int)paymentProfileId, totalamount, "Refund for failed domains");
                                        AdjustSubscriptionBalance(userId, mainSubscriptionid, -totalamount, "Balance adjustment for failed domains", null);
                                    }
                                    catch (Exception ex1)
                                    {
                                        _taskManager.Value.WriteWarning($"ProcessEcSubscriptionRefund({userId}, {mainSubscriptionid}, {paymentProfileId}, {totalamount}, null) failed: {ex1}");
                                    }
                                }
                                throw;
                            }
                            // Once a domain has succeeded, a later failure does not end the order;
                            // it only shrinks the addon that failed.
                            _taskManager.Value.WriteWarning($"Domain registrar operation failed: {ex}");

                            // Decrease Quantity in case of failed transfer or registration
                            _securityContext.Value.ExecuteBehalf(1, () =>
                            {
                                try
                                {
                                    // The quantity drops by one and the domain leaves the list. At
                                    // zero, the package addon and its subscription are deleted and
                                    // the addon leaves savedList, so the price recalculated below
                                    // no longer includes it.
                                    addon.AddonInfo.Qty--;
                                    addon.AddonInfo.Domains = addon.AddonInfo.Domains.Where(o => o.Name != domain.Name).ToArray();
                                    if (addon.AddonInfo.Qty == 0)
                                    {
                                        _packageController.Value.DeletePackageAddon(addon.PackageAddonId);
                                        Singleton<EcommerceDataProvider>.Inst.DeleteSubscriptionById(userId, addon.SubscriptionId, paymentRequired, _taskManager);
                                        if (paymentRequired)
                                        {
                                            // Only done when paying, because domainPrices is
                                            // filled only then. First throws if the pair is
                                            // missing.
                                            domainPrices.Remove(domainPrices.First(o => o.Value == addon));
                                        }
                                        savedList.Remove(addon);
                                    }
                                    else
                                    {
                                        // When domains remain, only the subscription's stored
                                        // quantity is lowered.
                                        Singleton<EcommerceDataProvider>.Inst.DecreaseSubscriptionQuantity(addon.SubscriptionId, addon.PackageAddonId);
                                    }
                                }
                                catch(Exception ex2)
                                {
                                    // Errors while shrinking the addon are logged and the loop
                                    // carries on with the next domain.
                                    _taskManager.Value.WriteWarning($"Failed to decrease addon qty: {ex2}");
                                }
                            });
                        }
                    }
                }

                // After a partial failure, the surcharge for what is left is priced again.
                if (paymentRequired)
                {
                    // check for fail within domain registrations
                    var newprice = GetNewSubscriptionSurcharge(userId, planId, priceId, overriddenPrice, nextBillingAt, packageId,
                        savedList.Select(o => o.AddonInfo).ToArray(), subscriptionId, customerAddress);
                    // For example, if 100 was charged and the remaining addons now cost 80, then
                    // 20 is refunded and the balance is adjusted by -20. The refund is skipped
                    // when nothing changed.
                    if (newprice.TotalAmount < price.TotalAmount)
                    {
                        // Return money back if at least one of domains failed to register
                        decimal totalamount = price.TotalAmount - newprice.TotalAmount;
                        try
                        {
                            _taskManager.Value.Write($"Processing refund for userid {userId}, amount={totalamount}");
                            ProcessEcSubscriptionRefund(userId, mainSubscriptionid, (int)paymentProfileId, totalamount, "Refund for failed domains");
                            AdjustSubscriptionBalance(userId, mainSubscriptionid, -totalamount, "Balance adjustment for failed domains", null);
                        }
                        catch (Exception ex)
                        {
                            _taskManager.Value.WriteWarning($"ProcessEcSubscriptionRefund({userId}, {mainSubscriptionid}, {paymentProfileId}, {totalamount}, null) failed: {ex}");
                        }
                    }
                }

                // The list now holds only subscriptions that still exist, so NewSubscription sends
                // notices only for those.
                return savedList;
            }
            catch (Exception ex1)
            {
                // Nothing registered: every saved subscription is deleted, highest id first, and
                // the error is rethrown. Once a domain has succeeded, the error is only logged and
                // the remaining list is returned.
                if (!anyDomainProcessed)
                {
                    foreach (var sub in savedList.OrderByDescending(o => o.SubscriptionId))
                    {
                        Singleton<EcommerceDataProvider>.Inst.DeleteSubscriptionById(userId, sub.SubscriptionId, paymentRequired, _taskManager);
                    }
                    throw;
                }
                _taskManager.Value.WriteWarning(string.Format("{0}", ex1));
                return savedList;
            }
        }



        /// <summary>
        /// Creates a package addon for the addon plan and records its id in both lists.
        /// </summary>
        void NewSubscriptionAddons(int packageId, int addonPlanId, int quantity, int activeStatus, List<int> packageAddons, List<int> createdPackageAddons)
        {
            // The addon is created with the given quantity and status, stamped with the current
            // time.
            var parentResult = _packageController.Value.AddPackageAddon(new PackageAddonInfo()
            {
                PackageId = packageId,
                PlanId = addonPlanId,
                Quantity = quantity,
                PurchaseDate = DateTime.Now,
                StatusId = activeStatus,
                Comments = ""
            }).Result;
            // A negative result is a business error code. It is thrown before either list records
            // the id.
            if (parentResult < 0) throw BusinessErrorCodes.Throw(parentResult);
            // packageAddons links the addon to the subscription; createdPackageAddons marks it for
            // removal if the subscription fails.
            packageAddons.Add(parentResult);
            createdPackageAddons.Add(parentResult);
        }

        /// <summary>
        /// Uses the package's top-level subscription (no ParentId). If there is none, a default,
        /// empty summary is returned.
        /// </summary>
        public SubscriptionsBriefInfo GetSubscriptionBreafInfoByPackageId(int userId, int packageId)
        {
            var subscription = Singleton<EcommerceDataProvider>.Inst.GetEcSubscriptions(userId, packageId).FirstOrDefault(s => !s.ParentId.HasValue);
            return subscription == null ? new SubscriptionsBriefInfo() : GetSubscriptionBriefInfo(userId, subscription.Id);
        }

        /// <summary>
        /// Summarises balance, past-due amount, open invoices and next billing for one
        /// subscription.
        /// </summary>
        public SubscriptionsBriefInfo GetSubscriptionBriefInfo(int userId, int subscriptionId)
        {
            // Unapplied payments are the non-invoice rows with an unpaid remainder. They are set
            // against the overdue invoices.
            var notPaidInvoices = Singleton<EcommerceDataProvider>.Inst.GetSubscriptionNotPaidInvoices(userId, subscriptionId);
            // get not applied payments
            var notAppliedPaymentsAmount = Singleton<EcommerceDataProvider>.Inst.GetTransactionsDataSourceFromDate(userId, subscriptionId, false, null)
                .Where(t => t.Type != "Invoice" && t.Unpaid > 0).Sum(i => i.Unpaid);

            // The term days come from the user's invoice term. An invoice counts as past due only
            // once it is strictly older than that.
            var terms = GetEcUserInvoiceTerm(userId).TermDays;
            // For example, overdue invoices of 300 and unapplied payments of 100 give 200 past
            // due. Unapplied payments of 400 would give a negative value, which Math.Max below
            // turns into 0.
            var invoicesAmountPastDue = notPaidInvoices.Where(x => DateTime.Now.Subtract(x.CreatedAt).Days > terms).Sum(item => item.UnpaidAmount.GetValueOrDefault()) - notAppliedPaymentsAmount;

            var brief = new SubscriptionsBriefInfo()
            {
                UserId = userId,
                CurrentBalance = GetSubscriptionBalance(userId, subscriptionId),
                InvoicesAmountPastDue = Math.Max(invoicesAmountPastDue, 0),
                OpenInvoices = notPaidInvoices.Length,
                NotAppliedPaymentsAmount = notAppliedPaymentsAmount
            };
            // The next-billing fields are filled only when the subscription is found.
            var s = Singleton<EcommerceDataProvider>.Inst.GetEcSubscription(userId, subscriptionId);
            if (s != null)
            {
                brief.NextBillingDateTime = s.NextBillingAt;
                brief.NextBillingAmount = Singleton<EcommerceDataProvider>.Inst.GetNextBillingAmountForSubscription(s);
            }
            return brief;
        }

        /// <summary>
        /// The same summary across all of a user's subscriptions. The balance comes from the
        /// user-wide total, and next billing from the subscription the data provider picks.
        /// </summary>
        public SubscriptionsBriefInfo GetSubscriptionsBriefInfo(int userId)
        {
            var notPaidInvoices = Singleton<EcommerceDataProvider>.Inst.GetNotPaidInvoicesForUser(userId);

            // Passing null for the subscription covers the user's transactions across all
            // subscriptions.
            var notAppliedPaymentsAmount = Singleton<EcommerceDataProvider>.Inst.GetTransactionsDataSourceFromDate(userId, null, false, null)
                .Where(t => t.Type != "Invoice" && t.Unpaid > 0).Sum(i => i.Unpaid);
            var terms = GetEcUserInvoiceTerm(userId).TermDays;
            var invoicesAmountPastDue = notPaidInvoices.Where(x => DateTime.Now.Subtract(x.CreatedAt).Days > terms).Sum(item => item.UnpaidAmount.GetValueOrDefault()) - notAppliedPaymentsAmount;

            var brief = new SubscriptionsBriefInfo()
            {
                UserId = userId,
                CurrentBalance = Singleton<EcommerceDataProvider>.Inst.GetCurrentBalanceForUser(userId, null),
                InvoicesAmountPastDue = Math.Max(invoicesAmountPastDue, 0),
                OpenInvoices = notPaidInvoices.Length,
                NotAppliedPaymentsAmount = notAppliedPaymentsAmount
            };
            var s = Singleton<EcommerceDataProvider>.Inst.GetNextBillingSubscriptionForUser(userId);
            if (s != null)
            {
                brief.NextBillingDateTime = s.NextBillingAt;
                brief.NextBillingAmount = Singleton<EcommerceDataProvider>.Inst.GetNextBillingAmountForSubscription(s);
            }
            return brief;
        }
        #endregion

        #region Transactions API

        /// <summary>
        /// Records a charge or refund on a subscription and returns the local transaction id.
        /// </summary>
        public int? CreateTransaction(EsTransaction transaction)
        {
            if (!IsEcommerceCustomer(transaction.UserId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            var owner = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, transaction.UserId).Owner;

            var customer = Singleton<EcommerceDataProvider>.Inst.GetCustomerProfile(transaction.UserId);
            // The cast throws when the transaction has no payment profile. Callers such as the
            // refund path pass one.
            var paymentProfile = Singleton<EcommerceDataProvider>.Inst.GetCustomerPaymentProfile(transaction.UserId, (int)transaction.PaymentProfileId, null);

            try
            {
                int transactionId = 0;
                // Gateway profiles go through the data provider with a callback that makes the
                // remote transaction. Local profiles book the amount against the customer's credit
                // account instead.
                if (!paymentProfile.IsLocal())
                {
                    Singleton<EcommerceDataProvider>.Inst.CreateTransaction(transaction, (id, t) =>
                    {
                        transactionId = id;

                        // A refund keeps its amount while other types are negated for the gateway.
                        // For example, a charge stored as -30 is sent as a 30 Payment, whose PO
                        // number is the local id.
                        var trans = new Transaction()
                        {
                            PoNumber = id.ToString(CultureInfo.InvariantCulture),
                            Amount = transaction.TransactionType == EsTransactionType.Refund ? transaction.Amount : -transaction.Amount,
                            PaymentProfileId = paymentProfile.CustomerPaymentProfileId,
                            TransactionType = transaction.TransactionType == EsTransactionType.Refund ? TransactionType.Refund : TransactionType.Payment
                        };
                        return owner.GetEcommerceService(service => service.CreateTransaction(customer.CustomerProfileId, trans));
                    });
                }
                else
                {
                    transactionId = Singleton<EcommerceDataProvider>.Inst.CreatePaymentForCreditAccount(transaction, paymentProfile.Id);
                }

                // The notification is queued, not sent, with the amount's sign flipped so a charge
                // shows as a positive payment.
                AddTaskSendEmailPaymentNotification(transaction.UserId, transaction.SubscriptionId, PaymentNotificationType.Success, -transaction.Amount, transaction.Comment, transactionId);
                return transactionId;
            }
            catch (Exception ex)
            {                
                // On failure a Falure notification is queued with no transaction id, and the error
                // is logged and rethrown.
                AddTaskSendEmailPaymentNotification(transaction.UserId, transaction.SubscriptionId, PaymentNotificationType.Falure, -transaction.Amount, transaction.Comment, null);
                _taskManager.Value.WriteError(ex);
                throw;
            }            
        }
        
        /// <summary>
        /// Paged transaction rows for a user, optionally for one subscription or only open
        /// invoices, behind the owner check.
        /// </summary>
        public DataTable GetTransactionsDataSource(int userId, int? subscriptionId, string sortColumn, int startRow, int maximumRows, bool openInvoices)
        {            
            if (!OwnerIsEcommerceOwner(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);

            return Singleton<EcommerceDataProvider>.Inst.GetTransactionsDataSource(userId, subscriptionId, sortColumn,
                startRow, maximumRows, openInvoices);
        }

        /// <summary>
        /// Companion count for the paged data source above; it has no owner check of its own.
        /// </summary>
        public int GetTransactionsDataSourceCount(int userId, int? subscriptionId, bool openInvoices)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetTransactionsDataSourceCount(userId, subscriptionId, openInvoices);
        }

        public DataTable GetTransactionsRow(int userId, int transactionId)
        {
            if (!OwnerIsEcommerceOwner(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);
            return Singleton<EcommerceDataProvider>.Inst.GetTransactionsRow(userId, transactionId);
        }

        /// <summary>
        /// Details come from the gateway through the owner's service, not from the local database.
        /// </summary>
        public TransactionDetails GetEcTransactionDetails(int userId, string id)
        {
            if (!OwnerIsEcommerceOwner(userId)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_ECOMMERCE_NOT_OWNER);
            return new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner.GetEcommerceService(service => service.GetTransactionDetails(id));           
        }

        #endregion

        #region Recurring billing scheduled task

        /// <summary>
        /// Registers the billing schedule, as user 1 because the schedule belongs to package 1.
        /// </summary>
        public void AddChargeTask(bool oneTime, bool silent)
        {
            _securityContext.Value.ExecuteBehalf(1, () =>
            {
                try
                {
                    // A one-time request is dropped if a one-time charge task is already pending,
                    // so repeated calls do not stack runs.
                    if (oneTime && EcommerceDataProvider.AnyOneTimeChargeTask()) return;
                    var schedulerController = _schedulerController.Value;
                    // A one-time run is due a minute in the past, so the scheduler picks it up at
                    // once. A daily run starts five minutes after midnight today and next runs
                    // five minutes after midnight tomorrow.
                    var schedule = new ScheduleInfo()
                    {
                        PackageId = 1,
                        TaskId = "SCHEDULE_TASK_ECOMMERCE_CHARGE",
                        ScheduleName = "Ecommerce Charge Task",
                        ScheduleType = oneTime ? ScheduleType.Once : ScheduleType.Daily,
                        FromTime = new DateTime(2000, 1, 1, 0, 0, 0),
                        ToTime = new DateTime(2000, 1, 1, 23, 59, 59),
                        Interval = 86400,
                        StartTime = oneTime ? DateTime.Now.AddMinutes(-1) : DateTime.Now.Date.AddMinutes(5),
                        NextRun = oneTime ? DateTime.Now.AddMinutes(-1) : DateTime.Now.Date.AddDays(1).AddMinutes(5),
                        MaxExecutionTime = 3600,
                        Priority = SchedulePriority.Highest,
                        Enabled = true,
                        WeekMonthDay = 1,
                        HistoriesNumber = 0
                    };
                    schedulerController.AddSchedule(schedule);

                }
                catch (Exception ex)
                {
                    // In silent mode, scheduling errors are logged and the caller carries on;
                    // otherwise they are rethrown.
                    if (!silent) throw;
                    _taskManager.Value.WriteError(ex);
                }
            });
        }

        /// <summary>
        /// Keeps the daily charge schedule in step with whether any user has ecommerce enabled.
        /// </summary>
        public void UpdateTasks()
        {
            if (Singleton<EcommerceDataProvider>.Inst.AnyEcommerceEnabledUser())
            {
                // Adds a daily task only when none exists, and reports scheduling errors to the
                // caller.
                if (!Singleton<EcommerceDataProvider>.Inst.AnyDaylyChargeTask())
                {
                    AddChargeTask(false, false);
                }
            }
            else
            {
                // With no ecommerce users left, every schedule with the charge task id is removed.
                _schedulerController.Value.DeleteSchedules("SCHEDULE_TASK_ECOMMERCE_CHARGE");
            }
        }

        /// <summary>
        /// Runs billing in four passes: period charges or cancellations, Azure invoice charges, new
        /// invoices, then payments. With subscription ids given, only those are handled. Returns
        /// true once any payment callback has created a transaction.
        /// </summary>
        public bool Charge(int[] subscriptionIds = null)
        {
            bool result = false;
            // The lock covers the whole run as user 1, so two billing runs in this instance never
            // overlap.
            lock(_LockObject)
            _securityContext.Value.ExecuteBehalf(1, () =>
            {
                var failedList = new Dictionary<Subscription, Exception>();
                foreach (var s in Singleton<EcommerceDataProvider>.Inst.GetNeedChargeSubscriptions())
                {
                    // One subscription's error is logged and recorded, and the loop moves on to
                    // the next subscription.
                    if (subscriptionIds == null || subscriptionIds.Contains(s.Id))
                    try
                    {
                        // Subscriptions flagged to cancel at the end of their period are closed
                        // with the cancelled status instead of being charged for a new period.
                        if (s.CancelAtEndOfPeriod)
                        {
                            _taskManager.Value.Write($"SubscriptionSetCanceled (subscriptionId: {s.Id}, UserId: {s.UserId})");
                            Singleton<EcommerceDataProvider>.Inst.SubscriptionSetCanceled(this, _domainRegistrarController.Value, s.UserId, s.Id, true, CancelledPackageStatus);
                        }
                        else
                        {
                            _taskManager.Value.Write($"SubscriptionAddCharge (subscriptionId: {s.Id}, UserId: {s.UserId})");
                            Singleton<EcommerceDataProvider>.Inst.SubscriptionAddCharge(s.UserId, s.Id);
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskManager.Value.WriteError(ex);
                        failedList.Add(s, ex);
                    }
                }

                var invoices = new List<int>();
                var invoiceUsers = new Dictionary<int, int>();

                // we must charge usage subscriptions before we create invoice for it
                foreach (var ainvoice in Singleton<EcommerceDataProvider>.Inst.GetNeedChargeAzureInvoices())
                {
                    // Invoices without a subscription are still collected for the payment pass
                    // without being charged here. Those whose subscription is outside the
                    // requested ids are skipped entirely.
                    _taskManager.Value.Write($"SubscriptionAddAzureInvoiceCharge (invoiceId: {ainvoice.Id}, UserId: {ainvoice.UserId})");
                    if (ainvoice.SubscriptionId != null)
                    {
                        if (subscriptionIds != null && !subscriptionIds.Contains((int) ainvoice.SubscriptionId)) continue;
                        Singleton<EcommerceDataProvider>.Inst.SubscriptionAddAzureInvoiceCharge(ainvoice.UserId, ainvoice.Id);

                        // validate tax
                        CreateTaxTransactionForOrder(ainvoice.UserId, (int) ainvoice.SubscriptionId, ainvoice.Id);
                    }
                    invoices.Add(ainvoice.Id);
                    invoiceUsers[ainvoice.Id] = ainvoice.UserId;
                }

                // An invoice is added only when the data provider returns an id, and tax is worked
                // out for it straight away.
                foreach (var i in Singleton<EcommerceDataProvider>.Inst.GetNeedInvoiceSubscriptions())
                {
                    if (subscriptionIds == null || subscriptionIds.Contains(i.Id))
                    {
                        _taskManager.Value.Write($"SubscriptionAddInvoice (subscriptionId: {i.Id}, UserId: {i.UserId})");
                        var invoiceId = Singleton<EcommerceDataProvider>.Inst.SubscriptionAddInvoice(i.UserId, i.Id);
                        if (invoiceId != null)
                        {
                            invoices.Add((int) invoiceId);
                            invoiceUsers[(int) invoiceId] = i.UserId;

                            // validate tax
                            CreateTaxTransactionForOrder(i.UserId, i.Id, (int)invoiceId);
                        }
                    }
                }

                // Payment pass: subscriptions with a payment profile are charged, and the others
                // get their new invoices emailed.
                foreach (var ps in Singleton<EcommerceDataProvider>.Inst.GetNeedPaymentSubscriptions())
                {
                    if (subscriptionIds == null || subscriptionIds.Contains(ps.Id))
                        try
                        {
                            if (ps.PaymentProfileId != null)
                            {
                                _taskManager.Value.Write($"SubscriptionAddPayment (subscriptionId: {ps.Id}, UserId: {ps.UserId})");
                                // The owner's overdue allowance in days; a missing setting counts
                                // as 0.
                                var days = int.Parse(new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, ps.UserId).Owner.Settings["NumberOfOverduePaymentDays"] ?? "0");

                                Singleton<EcommerceDataProvider>.Inst.SubscriptionAddPayment(this, ps.UserId, ps.Id,
                                    GetActivePackageStatus(ps.UserId), GetInactivePackageStatus(ps.UserId), days,
                                    (item, amount, comment) =>
                                    {
                                        // A positive amount is a refund and anything else is a
                                        // charge. A charge that gives a transaction id is then
                                        // applied to the subscription's unpaid invoices first.
                                        var transactionId = CreateTransaction(new EsTransaction
                                        {
                                            UserId         = item.UserId,
                                            SubscriptionId = item.Id,
                                            Amount         = amount,
                                            PaymentProfileId = item.PaymentProfileId,
                                            TransactionType = amount > 0 ? EsTransactionType.Refund : EsTransactionType.Charge,
                                            Comment        = comment
                                        });
                                        // Set before the invoice step, so any transaction created
                                        // marks the run as having charged something.
                                        result = true;
                                        if (transactionId != null && amount < 0)
                                        {
                                            // Apply Payments_for_Invoices first
                                            Singleton<EcommerceDataProvider>.Inst.ProcessSubscriptionNotPaidInvoicePayments(item.UserId, item.Id, transactionId);
                                        }
                                    });
                            }
                            else if(invoices.Any(invId => invoiceUsers[invId] == ps.UserId))
                            {
                                // Without a payment profile, all invoices collected for this user
                                // go into one invoices-only notice. They are then removed so the
                                // user's other subscriptions do not repeat the notice.
                                AddTaskSendEmailPaymentNotification(ps.UserId, ps.Id, PaymentNotificationType.InvoicesOnly, 0, "", null, invoices.Where(invId => invoiceUsers[invId] == ps.UserId).Distinct().ToArray());
                                invoices.RemoveAll(invId => invoiceUsers[invId] == ps.UserId);
                            }
                        }
                        catch (Exception ex)
                        {
                            _taskManager.Value.WriteError(ex);
                            failedList.Add(ps, ex);
                        }
                }
            });
            return result;
        }

        /// <summary>
        /// Adds tax to a fresh invoice and reports the order to the tax service.
        /// </summary>
        void CreateTaxTransactionForOrder(int userId, int subscriptionId, int invoiceId)
        {
            if (IsTaxJarEnabled())
            {
                var orderItems = Singleton<EcommerceDataProvider>.Inst.GetInvoiceTaxItems(userId, invoiceId);
                var address = Singleton<EcommerceDataProvider>.Inst.GetEcSubscriptionBillingAddress(userId, subscriptionId);
                // Without a billing address no tax is calculated; the invoice stays untaxed and
                // only a warning is logged.
                if (address == null)
                {
                    _taskManager.Value.WriteWarning("Billing Address not found. Unable to calculate taxes.");
                    return;
                }
                var customerAddress = new TaxJarAddress() { Street = address.Street, City = address.City, State = address.State, Country = address.Country, Zip = address.Zip };
                var taxJarOrderPrice = GetTaxForOrder(userId, orderItems.ToArray(), customerAddress);

                // The tax amount is stored on the invoice before the order is sent to the tax
                // service.
                Singleton<EcommerceDataProvider>.Inst.AddInvoiceTaxesAmount(userId, invoiceId, subscriptionId, taxJarOrderPrice.TaxAmount);

                CreateTaxJarOrderTransaction(userId, invoiceId, customerAddress, orderItems.ToArray(), taxJarOrderPrice.TaxAmount);
            }
        }

        /// <summary>
        /// The out value is always set from the policy, even when the limit is disabled, so callers
        /// must check the returned flag as well.
        /// </summary>
        public bool IsUserLevelCreditLimitEnabled(int userId, out decimal creditLimit)
        {
            var creditLimitPolicy = new EcCreditLimitPolicy(userId, _userController);
            
            creditLimit = creditLimitPolicy.CreditLimit;

            return creditLimitPolicy.CreditLimitEnabled;
        }

        /// <summary>
        /// An empty list sends nothing. Otherwise one report goes to user 1, and a mailing error is
        /// only logged.
        /// </summary>
        private void SendFailedChargesReport(Dictionary<Subscription, Exception> failedList)
        {
            if (failedList.Count <= 0) return;

            try
            {
                var hashtable = ChargesLetterExtension.GetModel(failedList, _userController)
                    .GetTemplateHashtable(_userController.Value, _organizationController.Value);

                SendEmail(1, "SettingsEcommerceEmailTemplateFailedCharges", hashtable, null, string.Empty);
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteWarning("Charge error report failed: " + ex);
            }
        }

        /// <summary>
        /// Queues a payment notification as a one-time scheduler task run as user 1. The email is
        /// sent later by that task, not inside the caller's work.
        /// </summary>
        public void AddTaskSendEmailPaymentNotification(int userId, int subscriptionId, PaymentNotificationType notificationType, decimal amount, string comment, int? transactionId, int[] invoiceIds = null)
        {
            try
            {
                _securityContext.Value.ExecuteBehalf(1, () =>
                {
                    var schedulerController = _schedulerController.Value;
                    var schedule = new ScheduleInfo
                    {
                        PackageId        = 1,
                        TaskId           = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION",
                        ScheduleName     = "Ecommerce Payment Notification Task",
                        ScheduleType     = ScheduleType.Once,
                        FromTime         = new DateTime(2000, 1, 1, 0, 0, 0),
                        ToTime           = new DateTime(2000, 1, 1, 23, 59, 59),
                        Interval         = 86400,
                        StartTime        = DateTime.Now.AddMinutes(-1),
                        NextRun          = DateTime.Now.AddMinutes(-1),
                        MaxExecutionTime = 3600,
                        Priority         = SchedulePriority.Highest,
                        Enabled          = true,
                        WeekMonthDay     = 1,
                        HistoriesNumber  = 0,
                        Parameters       = new []{ 
                            new ScheduleTaskParameterInfo
                            {
                                // All values are stored as invariant-culture text. A null
                                // transaction id is stored as null, and invoice ids are
                                // comma-joined, so [5, 7] becomes "5,7" and null becomes "".
                                TaskId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION",
                                DataType = ScheduleTaskParameterType.Integer,
                                ParameterId = "USER_ID",
                                ParameterValue = userId.ToString(CultureInfo.InvariantCulture)
                            },
                            new ScheduleTaskParameterInfo
                            {
                                TaskId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION",
                                DataType = ScheduleTaskParameterType.Integer,
                                ParameterId = "SUBSCRIPTION_ID",
                                ParameterValue = subscriptionId.ToString(CultureInfo.InvariantCulture)
                            },
                            new ScheduleTaskParameterInfo
                            {
                                TaskId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION",
                                DataType = ScheduleTaskParameterType.List,
                                ParameterId = "NOTIFICATION_TYPE",
                                ParameterValue = ((int)notificationType).ToString(CultureInfo.InvariantCulture)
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
                                ParameterValue = transactionId?.ToString(CultureInfo.InvariantCulture)
                            }
                            , new ScheduleTaskParameterInfo
                            {
                                TaskId = "SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION",
                                DataType = ScheduleTaskParameterType.String,
                                ParameterId = "INVOICE_IDS",
                                ParameterValue = invoiceIds?.Aggregate("", (s, i) => s + i.ToString(CultureInfo.InvariantCulture) + ",").TrimEnd(',') ?? ""
                            }
                        }
                    };
                    schedulerController.AddSchedule(schedule);
                });
            }
            catch (Exception ex)
            {
                // Scheduling errors are logged and swallowed, so a payment that went through is
                // not reported as failed because its notice could not be queued.
                _taskManager.Value.WriteError(ex);
            }
        }

        /// <summary>
        /// Sends the queued notice as user 1, with invoices attached where there are any.
        /// </summary>
        public void SendEmailPaymentNotification(int userId, int subscriptionId, PaymentNotificationType notificationType, decimal amount, string comment, int? transactionId, int[] invoiceIds = null)
        {
            _securityContext.Value.ExecuteBehalf(1, () =>
            {
                List<EcInvoice> invoices;
                // Without invoice ids, the invoices are the ones tied to the payment. Otherwise
                // each listed invoice is loaded, and any that is not found is skipped.
                if (invoiceIds == null)
                {
                    invoices = Singleton<EcommerceDataProvider>.Inst.GetPaymentInvoices(userId, subscriptionId, transactionId).ToArray().ToList();
                }
                else
                {
                    invoices = new List<EcInvoice>();
                    foreach (var id in invoiceIds)
                    {
                        var i = Singleton<EcommerceDataProvider>.Inst.GetEcInvoice(userId, id);
                        if (i != null) invoices.Add(i);
                    }
                }

                var billingAddress = GetEcSubscriptionBillingAddress(userId, subscriptionId);
                // An empty email makes SendEmail fall back to the account's own address.
                var email = (billingAddress == null) ? string.Empty : billingAddress.Email;
                // GetInactivePackageStatus returns InactivePackageStatus, so the reason passed to
                // the letter is "suspended".
                string reason = GetInactivePackageStatus(userId) == InactivePackageStatus ? "suspended" : "canceled";

                // Invoices-only notices send one email per invoice. The due date is the creation
                // date plus the term days, so an invoice with 30 term days is due 30 days after it
                // was created.
                if (notificationType == PaymentNotificationType.InvoicesOnly)
                {
                    foreach (var inv in invoices)
                    {
                        var customer = _userController.Value.GetUser(inv.UserId);
                        var owner = _userController.Value.GetUser(customer.OwnerId);
                        var terms = GetEcUserInvoiceTerm(inv.UserId).TermDays;

                        var hashTable = new EcommerceInvoicesLetter
                        {
                            UserId = inv.UserId,
                            User = customer,
                            Number = inv.Id.ToString(),
                            Amount = inv.Amount.GetValueOrDefault(),
                            Company = owner.CompanyName,
                            PrimaryContact = $"{owner.FirstName} {owner.LastName}",
                            Terms = terms,
                            Date = inv.CreatedAt.ToString("d"),
                            DueDate = inv.CreatedAt.AddDays(terms).ToString("d"),
                        }.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                        string itemType = "SettingsEcommerceEmailTemplateInvoices";
                        SendEmail(userId, itemType, hashTable, new[] {inv}, email);
                    }
                }
                else
                {
                    var hashTable = EcommercePaymentLetterExtension.GetModel(userId, subscriptionId, reason, comment, amount, transactionId, _userController, _packageController).GetTemplateHashtable(_userController.Value, _organizationController.Value);

                    // Success and Falure pick their own templates; any other type uses the
                    // package-suspended template.
                    string templateName = (notificationType == PaymentNotificationType.Success)
                        ? "SettingsEcommerceEmailTemplatePaymentSuccess"
                        : notificationType == PaymentNotificationType.Falure
                            ? "SettingsEcommerceEmailTemplatePaymentFailed"
                            : "SettingsEcommerceEmailTemplatePackageSuspended";

                    SendEmail(userId, templateName, hashTable, invoices.ToArray(), email);
                }
            });
        }

        /// <summary>
        /// Fills in a mail template and sends it, with optional invoice PDFs and optional copies to
        /// administrators.
        /// </summary>
        private void SendEmail(int userId, string settingsName, TemplateHashtable hashTable, EcInvoice[] invoices, string billingEmail, bool sendToAdmin = false, string adminEmails = null)
        {
            var user = _userController.Value.GetUser(userId);
            var htmlMail = user.HtmlMail;
            var template = _userController.Value.GetMailTemplate(user.UserId, settingsName);
            string subject = template.Subject;
            // The template's HTML or text body is chosen by the recipient's HtmlMail setting.
            string body = htmlMail ? template.HtmlBody : template.TextBody;
            var priority = template.Priority;
            var from = template.From;         
            string to = string.IsNullOrEmpty(billingEmail) ? user.Email : billingEmail;
            // The template CC and the user's secondary email are merged with semicolons turned
            // into commas and blanks dropped. For example, a CC of "a;b" and no secondary email
            // gives "a,b".
            string cc = String.Join(",", new[] { template.CC, user.SecondaryEmail }.Where(o => o != null).Select(o => o.Replace(";", ",").Trim()).Where(o => o != ""));

            // UserName is filled with the user's first name only when the model has not set it
            // already.
            if (!hashTable.ContainsKey("UserName"))
                hashTable.Add("UserName", user.FirstName);

            subject = _packageController.Value.EvaluateTemplate(subject, hashTable);
            body = _packageController.Value.EvaluateTemplate(body, hashTable);

            Attachment[] attachments = new Attachment[0];
            if (invoices != null && invoices.Length > 0)
            {
                var customer = _userController.Value.GetUserInternally(userId);
                // One PDF per invoice. Azure invoices are built by the Azure subscriptions
                // controller and the others by GetInvoice.
                attachments = invoices.Select(item => new Attachment(new MemoryStream(
                    (new InvoicePdfGenerator(item.IsAzure
                        ? _azureSubscriptionsController.Value.GetAzureInvoice(item.Id, item.UserId)
                        : GetInvoice(item, customer)
                    ,
                        _userController, _organizationController))
                            .GenerateDocument(_packageController, _hostingEnvironment)), $"Invoice_{item.Id}.pdf")).ToArray();
            }

            _taskManager.Value.WriteParameter("to", to);
            _taskManager.Value.WriteParameter("subject", subject);

            // A negative result from the mail helper is a business error code and is thrown.
            int result = _mailHelper.Value.SendMessage(from, to, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(userId), priority, htmlMail, attachments, template.AipLabelId);
            if (result < 0) throw BusinessErrorCodes.Throw(result);

            if (sendToAdmin)
            {
                _taskManager.Value.WriteParameter("sendToAdmin", sendToAdmin);
                // Admin addresses may be separated by semicolons or commas. Each copy is sent
                // separately, and the first failure stops the rest.
                foreach (var email in (adminEmails ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    _taskManager.Value.WriteParameter("email", email);
                    _taskManager.Value.WriteParameter("subject", subject);

                    result = _mailHelper.Value.SendMessage(from, email, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(userId), priority, htmlMail, attachments, template.AipLabelId);
                    if (result < 0) throw BusinessErrorCodes.Throw(result);
                }
            }

        }

        /// <summary>
        /// Loads the invoice record first and builds the model from it.
        /// </summary>
        public Invoice GetInvoice(int userId, int invoiceId, UserInfo customer)
        {
            return GetInvoice(Singleton<EcommerceDataProvider>.Inst.GetEcInvoice(userId, invoiceId), customer);
        }

        /// <summary>
        /// Builds the printable model from invoice lines, payments and the customer's invoice
        /// message. Missing tax counts as 0.
        /// </summary>
        public Invoice GetInvoice(EcInvoice item, UserInfo customer)
        {
            var invoice = new Invoice
            {
                IsAzureInvoice = false,
                InvoiceMessage = _userController.Value.GetUserSettings(customer.UserId, "SettingsEcommercePolicy")["InvoiceMessage"],
                Date = item.CreatedAt,
                Number = item.Id.ToString(),
                Customer = customer,
                ShowUnitColumn = false,
                Items = new System.Collections.Generic.List<InvoiceItem>(Singleton<EcommerceDataProvider>.Inst.GetInvoiceItems(item.UserId, item.Id)),
                PaymentItems = new List<InvoicePaymentItem>(Singleton<EcommerceDataProvider>.Inst.GetInvoicePaymentItems(item.UserId, item.Id)),
                TaxesAmount = item.TaxesAmount ?? 0
            };
            return invoice;
        }

        /// <summary>
        /// Warns each non-administrator user under the given user whose balance is over a positive,
        /// enabled credit limit.
        /// </summary>
        public void SendCreditLimitExceedNotification(UserInfo user, bool notifyToAdmin, string adminEmailAddresses)
        {
            foreach (var userInfo in _userController.Value.GetUsers(user.Id, true, false).Where(info => (UserRole) info.RoleId != UserRole.Administrator))
            {
                var balance = Singleton<EcommerceDataProvider>.Inst.GetCurrentBalanceForUser(userInfo.UserId, null);
                decimal creditLimit;
                var isUserLevelCreditLimitEnabled = IsUserLevelCreditLimitEnabled(userInfo.UserId, out creditLimit);
                // For example, a limit of 100 with a balance of 150 sends a notice; a balance of
                // exactly 100 does not.
                if (!isUserLevelCreditLimitEnabled || !(creditLimit > 0) || !(creditLimit < balance)) continue;

                var hashtable = EcommerceCreditLimitExceedExtension.GetModel(userInfo.UserId, creditLimit, balance, _userController).GetTemplateHashtable(_userController.Value, _organizationController.Value);
                SendEmail(userInfo.UserId, "SettingsEcommerceEmailTemplateCreditLimitExceed", hashtable, null, string.Empty, notifyToAdmin, adminEmailAddresses);
            }
        }

        /// <summary>
        /// Picks the addon or the subscription letter. Errors are only logged, so NewSubscription
        /// does not fail over a notice.
        /// </summary>
        public void SendSubscriptionAddedNotification(int userId, int subscriptionId)
        {
            try
            {
                var letter = EcommerceSubscriptionLetterExtension.GetModel(this, userId, subscriptionId, _userController);
                var hashtable = letter.GetTemplateHashtable(_userController.Value, _organizationController.Value);
                var itemType = letter.IsAddon ? "EcommerceAddonAddedLetter" : "EcommerceSubscriptionAddedLetter";
                var billingAddress = GetEcSubscriptionBillingAddress(userId, subscriptionId);
                var email = (billingAddress == null) ? string.Empty : billingAddress.Email;
                SendEmail(userId, itemType, hashtable, null, email);
            }
            catch(Exception e)
            {
                _taskManager.Value.WriteWarning("Failded to SendSubscriptionAddedNotification" + e.ToString());
            }
        }

        /// <summary>
        /// Addons get no cancellation letter. Unlike the added notice, mail errors here reach the
        /// caller.
        /// </summary>
        public void SendSubscriptionCancelledNotification(int userId, int subscriptionId)
        {
            var letter = EcommerceSubscriptionLetterExtension.GetModel(this, userId, subscriptionId, _userController);
            if (!letter.IsAddon)
            {
                var hashtable = letter.GetTemplateHashtable(_userController.Value, _organizationController.Value);
                var itemType = "EcommerceSubscriptionCancelledLetter";
                var billingAddress = GetEcSubscriptionBillingAddress(userId, subscriptionId);
                var email = (billingAddress == null) ? string.Empty : billingAddress.Email;
                SendEmail(userId, itemType, hashtable, null, email);
            }
        }

        /// <summary>
        /// Sends the letter describing the move from the old price to the new one, to the billing
        /// address email when there is one.
        /// </summary>
        public void SendSubscriptionTermChangedNotification(int userId, int subscriptionId, ProductPrice price, int oldPriceId)
        {
            var hashtable = EcommerceSubscriptionChangeLetterExtension.GetModel(this, userId, subscriptionId, price, oldPriceId, _userController).GetTemplateHashtable(_userController.Value, _organizationController.Value);
            var itemType = "EcommerceTermChangedLetter";
            var billingAddress = GetEcSubscriptionBillingAddress(userId, subscriptionId);
            var email = (billingAddress == null) ? string.Empty : billingAddress.Email;
            SendEmail(userId, itemType, hashtable, null, email);            
        }

        /// <summary>
        /// File calls go straight to the data provider.
        /// </summary>
        public int AddFile(BrilalinFileInfo file)
        {
            return Singleton<EcommerceDataProvider>.Inst.AddFile(file);
        }

        public BrilalinFileInfo GetFile(int id)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetFile(id);
        }

        public string GetFileName(int id)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetFileName(id);
        }

        public BrilalinFileInfo GetFileNameSize(int id)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetFileNameSize(id);
        }

        public decimal GetCurrentBalanceForUser(int userId)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetCurrentBalanceForUser(userId, null);
        }

        /// <summary>
        /// Only administrators, or peers whose owner is an administrator, may read the report. Each
        /// row is then filled with the user's name, company and phone.
        /// </summary>
        public List<BalanceReportItem> GetBalanceReport()
        {
            var userId = _securityContext.Value.User.UserId;
            var user = _userController.Value.GetUser(userId);
            if (user.Role != UserRole.Administrator && !(user.IsPeer && _userController.Value.GetUser(user.OwnerId).Role == UserRole.Administrator))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_USER_NOT_ROLE);

            var list = Singleton<EcommerceDataProvider>.Inst.GetBalanceReport();
            foreach (var item in list)
            {
                user = _userController.Value.GetUser(item.UserId);
                item.UserName = user.UserName;
                item.Name = user.FirstName + " " + user.LastName;
                item.Company = user.CompanyName;
                item.Phone = user.PrimaryPhone;
            }
            return list;
        }

        /// <summary>
        /// Same role check as the balance report. The extended invoices are copied field by field
        /// into plain EcInvoice objects.
        /// </summary>
        public List<EcInvoice> GetPastDueInvoices(int daysPastDue)
        {
            var userId = _securityContext.Value.User.UserId;
            var user = _userController.Value.GetUser(userId);
            if (user.Role != UserRole.Administrator && !(user.IsPeer && _userController.Value.GetUser(user.OwnerId).Role == UserRole.Administrator))
                throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_USER_NOT_ROLE);

            return Singleton<EcommerceDataProvider>.Inst.GetPastDueInvoices(daysPastDue, 0)
                .Select(extended => new EcInvoice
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

        /// <summary>
        /// Sorted newest first.
        /// </summary>
        public EcInvoiceExtended[] GetSubscriptionNotPaidInvoices(int userId, int subscriptionId)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetSubscriptionNotPaidInvoices(userId, subscriptionId).OrderByDescending(pi => pi.CreatedAt).ToArray();
        }

        /// <summary>
        /// Same administrator check as the reports. The PDF is marked paid when the invoice id is
        /// among the paid invoices.
        /// </summary>
        public byte[] GetInvoicePdf(int invoiceId, int userId)
        {
            var adminUserId = _securityContext.Value.User.UserId;
            var adminUser = _userController.Value.GetUser(adminUserId);
            if (adminUser.Role != UserRole.Administrator && !(adminUser.IsPeer && _userController.Value.GetUser(adminUser.OwnerId).Role == UserRole.Administrator)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_USER_NOT_ROLE);

            var paymentInvoices = Singleton<EcommerceDataProvider>.Inst.GetPaidInvoices();

            var invoice = Singleton<EcommerceDataProvider>.Inst.GetEcInvoice(userId, invoiceId);
            Invoice ecInvoice;
            if (invoice.IsAzure)
            {
                ecInvoice = _azureSubscriptionsController.Value.GetAzureInvoice(invoiceId, userId);
            }
            else
            {
                var customer = _userController.Value.GetUser(userId);
                ecInvoice = GetInvoice(userId, invoiceId, customer);
            }
            var isPaid = paymentInvoices.Any(pi => pi.Id == invoice.Id);

            var pdfGenerator = new InvoicePdfGenerator(ecInvoice, isPaid, _userController, _organizationController);
            return pdfGenerator.GenerateDocument(_packageController, _hostingEnvironment);
        }

        /// <summary>
        /// The statement is built for today across the given subscription.
        /// </summary>
        public byte[] GetAccountStatementPdf(int userId, int subscriptionId)
        {
            var adminUserId = _securityContext.Value.User.UserId;
            var adminUser = _userController.Value.GetUser(adminUserId);
            if (adminUser.Role != UserRole.Administrator && !(adminUser.IsPeer && _userController.Value.GetUser(adminUser.OwnerId).Role == UserRole.Administrator)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_USER_NOT_ROLE);

            var accountStatement = GetAccountStatementForUser(DateTime.Today, userId, subscriptionId);
            var pdfGenerator = new AccountStatementPdfGenerator(accountStatement, _userController, _organizationController);
            return pdfGenerator.GenerateDocument(_packageController, _hostingEnvironment);
        }

        /// <summary>
        /// Builds a PDF receipt for one transaction, behind the same administrator check.
        /// </summary>
        public byte[] GetPaymentReceiptPdf(int transactionId, int userId)
        {
            int adminUserId = _securityContext.Value.User.UserId;
            var adminUser = _userController.Value.GetUser(adminUserId);
            if (adminUser.Role != UserRole.Administrator && !(adminUser.IsPeer && _userController.Value.GetUser(adminUser.OwnerId).Role == UserRole.Administrator)) throw BusinessErrorCodes.Throw(BusinessErrorCodes.ERROR_USER_NOT_ROLE);

            var trans = Singleton<EcommerceDataProvider>.Inst.GetTransaction(userId, transactionId, null);
            // Payments are stored negative, so the amount is flipped for the receipt. Checks show
            // their check number as the reference, and other types show the transaction id.
            var paymentReceiptModel = new PaymentReceipt()
            {
                Customer = _userController.Value.GetUser(userId),
                Date = trans.CreatedAt,
                Amount = -trans.Amount,
                TransactionTypeName = trans.TransactionType.ToString(),
                TransactionReferenceId = trans.TransactionType == EsTransactionType.Check ? trans.CheckNumber: trans.TransactionId,
                PaymentItems = new List<ReceiptPaymentItem>(Singleton<EcommerceDataProvider>.Inst.GetReceiptPaymentItems(userId, transactionId))
            };
            // For example, a 120 payment that covered 100 of items shows an overpayment of 20.
            paymentReceiptModel.OverpaymentAmount =  paymentReceiptModel.Amount - paymentReceiptModel.TotalPaymentItemsAmount;
            var pdfGenerator = new PaymentReceiptPdfGenerator(paymentReceiptModel, _userController, _organizationController);
            return pdfGenerator.GenerateDocument(_packageController, _hostingEnvironment);
        }

        /// <summary>
        /// The period runs one month from the start day; for example, a start day of 15 ends on the
        /// 15th of the next month. A day the month lacks throws in the DateTime constructor.
        /// </summary>
        public AccountStatement GetAccountStatement(int userId, int billingYear, int billingMonth, int startDayOfBillingPeriod)
        {
            DateTime billingperiodStarts = new DateTime(billingYear, billingMonth, startDayOfBillingPeriod);
            DateTime billingperiodEnds = billingperiodStarts.AddMonths(1);
            // Repeatable-read isolation keeps the charges, payments and opening balance from one
            // consistent set of reads.
            using (var unitOfWork = new UnitOfWork(IsolationLevel.RepeatableRead))
            {
                var charges = Singleton<EcommerceDataProvider>.Inst.GetAccountStateCharges(userId, billingperiodStarts,
                    billingperiodEnds, unitOfWork);
                var payments = Singleton<EcommerceDataProvider>.Inst.GetAccountStatePayments(userId, billingperiodStarts,
                    billingperiodEnds, unitOfWork);
                var balance = Singleton<EcommerceDataProvider>.Inst.GetAccountStateBalance(userId, billingperiodStarts,
                    unitOfWork);

                return new AccountStatement(_userController.Value.GetUser(userId), billingperiodStarts, billingperiodEnds,
                    balance,  charges, payments);
            }
        }

        /// <summary>
        /// Only plain users under the package owner are included, and users whose statement is
        /// empty are left out.
        /// </summary>
        public Dictionary<UserInfo, AccountStatement> GetAccountstatements(int packageId, int billingYear, int billingMonth,
            int startDayOfBillingPeriod)
        {
            var result = new Dictionary<UserInfo, AccountStatement>();
            var packageOwner = _packageController.Value.GetPackageOwner(packageId);
            var users = _userController.Value.GetUsers(packageOwner.Id, true, false);

            var packages = _packageController.Value.GetPackagePackages(packageId, true);
            foreach (var user in users.Where(user => user.Role == UserRole.User))
            {
                var statement = GetAccountStatement(user.Id, billingYear, billingMonth, startDayOfBillingPeriod);
                if (!statement.IsEmpty)
                {
                    result[user] = statement;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds one statement per subscription for each plain user under the package owner, and
        /// skips subscriptions with nothing to show.
        /// </summary>
        public List<Tuple<UserInfo, AccountStatementViewModel>> GetAccountStatementsSimple(int packageId, DateTime onDate)
        {
            var result = new List<Tuple<UserInfo, AccountStatementViewModel>>();
            var packageOwner = _packageController.Value.GetPackageOwner(packageId);
            var users = _userController.Value.GetUsers(packageOwner.Id, true, false);
            foreach (var user in users.Where(user => user.Role == UserRole.User))
            {
                var list = Singleton<EcommerceDataProvider>.Inst.GetSubscriptionsDataSource(user.Id, null, false).Rows.Cast<DataRow>().Select(t => new { Id = Convert.ToInt32(t["Id"]), ProductName = t["Product"].ToString() }).ToList();
                foreach (var subscription in list)
                {
                    var g = GetAccountStatementForUser(onDate, user.Id, subscription.Id, subscription.ProductName);
                    if (g != null)
                    {
                        result.Add(new Tuple<UserInfo, AccountStatementViewModel>(g.Customer, g));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a statement view from the last 60 days of transactions, plus older items that
        /// still matter. Returns null when there is nothing to list.
        /// </summary>
        private AccountStatementViewModel GetAccountStatementForUser(DateTime onDate, int userId, int? subscriptionId = null, string productName = null)
        {
            const int daysBefore = -60;
            var allTransactions = Singleton<EcommerceDataProvider>.Inst.GetTransactionsDataSourceFromDate(userId, subscriptionId, false, null);
            // The second query passes true and keeps only rows older than the 60-day window. Those
            // rows join the invoice list below.
            var paymentsBefore = Singleton<EcommerceDataProvider>.Inst.GetTransactionsDataSourceFromDate(userId, subscriptionId, true, null).Where(i => i.Date < onDate.AddDays(daysBefore)).ToList();
            // Payments shown are non-invoice rows inside the window, or older ones still not fully
            // applied, newest first.
            var payments = allTransactions.Where(t => t.Type !="Invoice" && (t.Date >= onDate.AddDays(daysBefore) || t.Unpaid > 0)).OrderByDescending(i => i.Id).ToList();
            // Invoices inside the window are merged with the older rows and sorted by id
            // ascending.
            var invoices = allTransactions.Where(t => t.Type == "Invoice" && t.Date >= onDate.AddDays(daysBefore)).Union(paymentsBefore).OrderBy(i => i.Id).ToList();
            AccountStatementViewModel result = null;
            if (invoices.Any() || payments.Any())
            {
                var customer = _userController.Value.GetUser(userId);
                result = new AccountStatementViewModel
                {
                    Customer = customer,
                    Date = onDate,
                    EndBalance = invoices.Sum(i => i.Unpaid) - payments.Sum(p => p.Unpaid),
                    Invoices = invoices,
                    Payments = payments.Select(p =>
                    {
                        // Tidies the comment's comma list. For example, "a,  b" becomes ", a, b",
                        // and after trimming the leading comma and the spaces it is "a, b".
                        var p2 = new AccountStatementItem(p)
                        {
                            Comment =
                                p.Comment.Split(',').Aggregate("", (s, s1) => s + ", " + s1.Trim()).TrimStart(',')
                                    .Trim()
                        };
                        return p2;
                    }).ToList()
                };
                if (subscriptionId.HasValue)
                {
                    result.SubscriptionId = subscriptionId.Value;
                    result.ProductName = productName;
                }
            }
            return result;
        }

        /// <summary>
        /// Suspends every subscription of users who opted into automatic suspension and stay over
        /// their credit limit. Runs as user 1.
        /// </summary>
        public void Suspend()
        {
            _securityContext.Value.ExecuteBehalf(1, () =>
            {
                var admin = _userController.Value.GetUser(1);
                foreach (var user in _userController.Value.GetUsers(1, true, false).Where(info => (UserRole)info.RoleId != UserRole.Administrator))
                {
                    var ecSettings = _userController.Value.GetUserSettings(user.UserId, "SettingsEcCreditLimitPolicy");
                    // A missing AutomaticallySuspendSubscriptions setting counts as off.
                    var ecAutomaticallySuspendSubscriptions = ecSettings["AutomaticallySuspendSubscriptions"] != null && ecSettings.GetBool("AutomaticallySuspendSubscriptions");
                    if (ecAutomaticallySuspendSubscriptions)
                    {
                        var userSettings = _userController.Value.GetUserSettings(user.UserId, "SettingsEcommercePolicy");

                        if (userSettings != null)
                        {
                            // A missing grace period counts as 0, which means suspend at once.
                            var numberOfDaysExceedingCreditlimit = userSettings["NumberOfDaysExceedingCreditLimit"] == null ? 0 : userSettings.GetInt("NumberOfDaysExceedingCreditLimit");

                            // One row from the transactions data source, with an empty sort
                            // column. Its creation date is the start of the grace period.
                            var dataTransactionSource = Singleton<EcommerceDataProvider>.Inst.GetTransactionsDataSource(user.UserId, null, "", 0, 1, false);
                            var firstDate = DateTime.MaxValue;
                            if (dataTransactionSource.Rows.Count > 0)
                            {
                                // With no rows, firstDate stays at DateTime.MaxValue.
                                firstDate = dataTransactionSource.Rows.Cast<DataRow>().Select(t => Convert.ToDateTime(t["CreatedAt"])).FirstOrDefault();
                            };

                            var balance = Singleton<EcommerceDataProvider>.Inst.GetCurrentBalanceForUser(user.UserId, null);
                            decimal creditLimit;
                            var isUserLevelCreditLimitEnabled = IsUserLevelCreditLimitEnabled(user.UserId, out creditLimit);

                            // The same limit test as the credit-limit notice: enabled, positive
                            // and exceeded.
                            if (isUserLevelCreditLimitEnabled && creditLimit > 0 && creditLimit < balance)
                            {
                                // For example, with a 10-day grace period, suspension happens once
                                // 10 days have passed since firstDate.
                                if (numberOfDaysExceedingCreditlimit == 0 || firstDate.AddDays(numberOfDaysExceedingCreditlimit) <= DateTime.Now)
                                {
                                    // Every subscription that is not cancelled is set to the
                                    // inactive package status.
                                    foreach (int id in Singleton<EcommerceDataProvider>.Inst.GetSubscriptionsDataSource(user.UserId, null, false).Rows.Cast<DataRow>().Select(t => Convert.ToInt32(t["Id"])).ToList())
                                    {
                                        Singleton<EcommerceDataProvider>.Inst.InactiveSubscription(user, id, GetInactivePackageStatus(user.UserId));
                                    }
                                    var hashtable = EcommerceSubscriptionsSuspendExtension.GetModel(user.UserId, creditLimit, balance, _userController)
                                        .GetTemplateHashtable(_userController.Value, _organizationController.Value);
                                    // The user is told, and user 1's email gets a copy.
                                    SendEmail(user.UserId, "SettingsEcommerceEmailTemplateAllSuspended", hashtable, null, string.Empty, true, admin.Email);
                                };
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Checks the token and address with the calling user's own service.
        /// </summary>
        public bool VerifyTaxJarSettings(string apiToken, TaxJarAddress address)
        {
            return new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, _securityContext.Value.User).GetEcommerceService(service => service.VerifyTaxJarSettings(apiToken, address));
        }

        /// <summary>
        /// The address is checked through the owner's service.
        /// </summary>
        public TaxJarAddress VerifyTaxJarAddress(int userId, TaxJarAddress address)
        {
            return new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner.GetEcommerceService(service => service.VerifyTaxJarAddress(address));
        }

        /// <summary>
        /// Prices order lines, with tax when TaxJar is enabled for the user.
        /// </summary>
        TaxJarOrderPrice GetTaxForOrder(int userId, TaxJarLineItem[] orderItems, TaxJarAddress customerAddress)
        {
            var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId);
            if (user.TaxJarEnabled())
            {
                var nexusAddresses = Singleton<EcommerceDataProvider>.Inst.GetEcNexusAddresses();
                // The owner's service works out the tax with the stored nexus addresses. The lines
                // are attached to the result so callers can see what was priced.
                var taxJarOrderPrice = user.Owner.GetEcommerceService(service => service.GetTaxForOrder(orderItems, customerAddress, nexusAddresses));
                taxJarOrderPrice.OrderItems = orderItems;
                return taxJarOrderPrice;
            }
            // Without TaxJar the amount is the sum of the UnitPrice values and no tax is added;
            // for example, lines of 10 and 5 give 15.
            return new TaxJarOrderPrice() { Amount = orderItems.Sum(t => t.UnitPrice), TaxAmount = 0, TaxRate = 0, OrderItems = orderItems };
        }

        /// <summary>
        /// Reports the finished invoice to TaxJar using the invoice's creation date. Nothing
        /// happens when TaxJar is disabled.
        /// </summary>
        void CreateTaxJarOrderTransaction(int userId, int invoiceId, TaxJarAddress customerAddress, TaxJarLineItem[] orderItems, decimal taxesAmount)
        {
            var user = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId);
            if (user.TaxJarEnabled())
            {
                var invoice = Singleton<EcommerceDataProvider>.Inst.GetEcInvoice(userId, invoiceId);
                user.Owner.GetEcommerceService(service => service.CreateTaxJarOrderTransaction(invoiceId, invoice.CreatedAt, customerAddress, orderItems, taxesAmount));
            }
        }

        /// <summary>
        /// Categories come from the owner's service when there is an owner, and from the user's own
        /// service otherwise.
        /// </summary>
        public TaxJarCategory[] GetTaxJarCategories(int userId)
        {
            var owner = new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).Owner;
            if (owner != null) userId = owner.UserId;
            return new EcommerceUser(_securityContext, _userController, _dataProvider, _apiEnviromentHelper, _serverController, userId).GetEcommerceService(service => service.GetTaxJarCategories());
        }

        /// <summary>
        /// Says whether a subscription's quantity may be changed.
        /// </summary>
        public bool AllowChangeQuantity(int userId, int subscriptionId)
        {
            // Id 0 is a subscription not yet saved, so its quantity is free.
            if (subscriptionId == 0) return true;

            var sub = GetEcSubscription(userId, subscriptionId);

            if (sub.CanceledAt != null) return false;

            if (sub.PackageAddonId != null)
            {
                // The quantity of a top-level-domain quota addon is its domain count, as
                // NewSubscription sets it, so it cannot be edited.
                if (Singleton<DomainRegistrarDataProvider>.Inst.IsTopLevelDomainQuotaByPackageAddonId((int)sub.PackageAddonId))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The quota name goes to the data provider as given.
        /// </summary>
        public int[] GetHostingPlanIdsWithEnabledBooleanQuota(string quotaName)
        {
            return Singleton<EcommerceDataProvider>.Inst.GetHostingPlanIdsWithEnabledBooleanQuota(quotaName);
        }
        #endregion
        

    }
}
