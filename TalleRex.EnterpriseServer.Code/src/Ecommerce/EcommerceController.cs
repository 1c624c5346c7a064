/*
 * Runs the e-commerce billing side of the enterprise server: Azure billing start dates,
 * credit-limit suspension, ConnectWise invoices and checks on who may see or change customer
 * payment data. Most public methods check the caller through the shared security context, then
 * read or write through the e-commerce data provider. Helper services sit behind Defer wrappers
 * and are reached through Value only when a call needs them. Per-user e-commerce facts such as
 * ownership, TaxJar use and the payment-gateway client come from a fresh EcommerceUser built from
 * the same dependencies. Writes that change billing run inside a task-manager task, so the task
 * log records each change and any failure.
 */
using Microsoft.Extensions.Caching.Memory;
#nullable disable
using TalleRex.Base;
using TalleRex.Base.Access;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Ecommerce;
using TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.DomainRegistrar;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.Web;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Hosting;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using PeerRoles = TalleRex.EnterpriseServer.Base.Users.PeerRoles;

namespace TalleRex.EnterpriseServer.Code.Ecommerce
{
  public partial class EcommerceController : IEcommerceController
  {
    private readonly ApiEnviromentHelper _apiEnviromentHelper;

    private readonly Defer<IAzureSubscriptionsController>
      _azureSubscriptionsController;

    private readonly IDataProvider _dataProvider;

    private readonly Defer<IDomainRegistrarController>
      _domainRegistrarController;

    private readonly IWebHostEnvironment _hostingEnvironment;

    private readonly EcommerceDataProvider _ecommerceDataProvider;

    private readonly DomainRegistrarDataProvider
      _domainRegistrarDataProvider;

    private readonly Defer<IMailHelper> _mailHelper;

    private readonly Defer<IOrganizationController>
      _organizationController;

    private readonly Defer<IPackageController> _packageController;
    private readonly Defer<ISchedulerController> _schedulerController;
    private readonly SecurityContext _securityContext;
    private readonly Defer<IServerController> _serverController;
    private readonly ITaskManager _taskManager;
    private readonly Defer<IUserController> _userController;

    private readonly Defer<IConnectWiseController>
      _connectWiseController;

    private const int ActivePackageStatus = 1;
    private const int InactivePackageStatus = 2;
    private const int CancelledPackageStatus = 3;
    private const string EmptyCustomerProfileId = "000000000";

    /// <summary>
    /// Lists the customer's organizations in the package that have an Azure plan, with each one's
    /// billing start date and whether Azure invoices already exist for it. Throws business error
    /// -4100 if the user is not an e-commerce customer or does not own the package, so a package id
    /// cannot be used to read another customer's data.
    /// </summary>
    public EcAzureBillingStartDate[] GetAzureBillingStartDates(
      int userId,
      int packageId)
    {
      if (!IsEcommerceCustomer(userId))
        throw BusinessErrorCodes.Exception(-4100);
      PackageInfo package = _packageController.Value.GetPackage(packageId);
      if (package == null || package.UserId != userId)
        throw BusinessErrorCodes.Exception(-4100);
      // Organizations whose O365 settings, Azure settings or AzurePlanId are null or empty are
      // filtered out before the projection, so the later Settings.OrganizationAzureSettings access
      // cannot hit a null.
      return _organizationController.Value
        .GetOrganizations(packageId, false)
        .Select(organization =>
          new
          {
            Organization = organization,
            Settings = _organizationController.Value.GetOrganizationO365Settings(organization.Id)
          })
        .Where(o => !string.IsNullOrEmpty(o.Settings == null
          ? null
          : o.Settings.OrganizationAzureSettings == null
            ? (string)null
            : o.Settings.OrganizationAzureSettings.AzurePlanId))
        .Select(o => new EcAzureBillingStartDate
        {
          OrganizationItemId = o.Organization.Id,
          OrganizationName = o.Organization.Name,
          StartDate = o.Settings.OrganizationAzureSettings.MinUsageStartTime,
          HasAzureInvoices = _azureSubscriptionsController.Value
            .HasAzureEcInvoices(o.Organization.Id)
        })
        .ToArray();
    }

    /// <summary>
    /// Changes the date from which Azure usage is billed for one organization. The checks run in
    /// order: billing permission, e-commerce customer, ownership of the organization's package, a
    /// non-blank reason (-4129), an Azure plan (-4130), then no existing Azure invoices (-4128).
    /// Once invoices exist, the start date can no longer be moved.
    /// </summary>
    public void SetAzureBillingStartDate(
      int userId,
      int itemId,
      DateTime startDate,
      string reason)
    {
      DemandBillingAuthority(PeerPerm.BillingBilling);
      if (!IsEcommerceCustomer(userId))
        throw BusinessErrorCodes.Exception(-4100);
      Organization organization = _organizationController.Value
        .GetOrganization(itemId);
      PackageInfo packageInfo = organization == null
        ? null
        : _packageController.Value.GetPackage(organization.PackageId);
      if (packageInfo == null || packageInfo.UserId != userId)
        throw BusinessErrorCodes.Exception(-4100);
      if (string.IsNullOrWhiteSpace(reason))
        throw BusinessErrorCodes.Exception(-4129);
      // Fresh settings are read without the cache because the whole object is written back below,
      // so a stale cached copy would overwrite newer values.
      OrganizationO365Settings o365SettingsWithoutCache =
        _organizationController.Value
          .GetOrganizationO365SettingsWithoutCache(itemId);
      if (string.IsNullOrEmpty(o365SettingsWithoutCache == null
        ? null
        : o365SettingsWithoutCache.OrganizationAzureSettings == null
          ? null
          : o365SettingsWithoutCache.OrganizationAzureSettings
          .AzurePlanId))
        throw BusinessErrorCodes.Exception(-4130);
      if (_azureSubscriptionsController.Value
        .HasAzureEcInvoices(itemId))
        throw BusinessErrorCodes.Exception(-4128);
      using (RunningBackgroundTask runningBackgroundTask =
        _taskManager.StartTask("ECOMMERCE", "SET_AZURE_BILLING_START_DATE",
          organization.Name, itemId))
      {
        try
        {
          DateTime? originalDate = o365SettingsWithoutCache
            .OrganizationAzureSettings.MinUsageStartTime;
          // Only the calendar day is kept and the kind is set to Unspecified. For example, an
          // input of 15:30 UTC on some day is stored as midnight of that day with no time zone
          // attached.
          DateTime dateTime = DateTime.SpecifyKind(startDate.Date,
            DateTimeKind.Unspecified);
          // The audit line is written before the update. If the update fails, the log still shows
          // the attempted change, followed by the error written in the catch.
          _taskManager.Write(
            $"Azure billing start date changed from {FormatDate(originalDate)} to {FormatDate(dateTime)} " +
            $"(organization itemId {itemId}, customer userId {userId}) by userId {_securityContext.User.UserId} " +
            $"({_securityContext.User.Identity?.Name}), effectiveUserId {_securityContext.User.EffectiveUserId}. " +
            $"Reason: {reason.Trim()}");
          o365SettingsWithoutCache.OrganizationAzureSettings
            .MinUsageStartTime = dateTime;
          _organizationController.Value.UpdateOrganizationO365Settings(itemId,
            o365SettingsWithoutCache);
        }
        catch (Exception ex)
        {
          // WriteError returns the exception that is then thrown, so the caller still sees the
          // failure after it has been logged on the running task.
          throw _taskManager
            .WriteError(ex, "SetAzureBillingStartDate failed");
        }
      }
    }

    /// <summary>
    /// Prints the date as yyyy-MM-dd in the invariant culture so audit lines look the same whatever
    /// the server locale is; a null date prints "not set".
    /// </summary>
    private static string FormatDate(DateTime? date) =>
      date?.ToString("yyyy-MM-dd",
        global::System.Globalization.CultureInfo.InvariantCulture) ??
      "not set";

    /// <summary>
    /// Returns true only when the subscription exists, has a payment profile id, and that profile
    /// is found and is of the ConnectWise type. A missing subscription, a missing profile id or a
    /// missing profile all give false.
    /// </summary>
    private bool IsSubscriptionPaymentProfileConnectWise(
      int userId,
      int subscriptionId)
    {
      Subscription subscription = this._ecommerceDataProvider
        .GetEcSubscription(userId, subscriptionId);
      if (subscription == null || !subscription.PaymentProfileId.HasValue)
        return false;
      return this._ecommerceDataProvider.GetCustomerPaymentProfile(userId,
        subscription.PaymentProfileId.Value) is
      {
        ProfileType: ProfileType.ConnectWise
      };
    }

    /// <summary>
    /// Creates the ConnectWise invoice that matches a local invoice, then stamps each local invoice
    /// item's transaction with the remote id and invoice number inside the caller's SQL
    /// transaction.
    /// </summary>
    private void CreateConnectWiseInvoice(
      EcInvoice invoice,
      UserInfo customer,
      Microsoft.Data.SqlClient.SqlTransaction transaction,
      Invoice azureInvoice,
      string customerPo)
    {
      var invoice1 = this.GetInvoice(invoice.UserId, invoice.Id, customer,
        transaction);
      var list = this._ecommerceDataProvider
        .GetInvoiceItems(invoice.UserId, invoice.Id, transaction).ToList();
      var apiClient = this._connectWiseController.Value
        .GetConnectWiseApiClient();
      // For Azure invoices the separately built azureInvoice is what gets sent. If it is null, the
      // method returns without creating anything. Every Azure line takes the ConnectWise product
      // id of the stored invoice's first item, so that invoice needs at least one item.
      if (invoice.IsAzure)
      {
        if (azureInvoice == null)
          return;
        string cwProductId = invoice1.Items[0].ConnectWiseProductId;
        foreach (InvoiceItem invoiceItem in azureInvoice.Items)
          invoiceItem.ConnectWiseProductId = cwProductId;
        azureInvoice.CustomerPo = customerPo;
        // The remote invoice is created before the local updates, and it is not covered by the SQL
        // transaction.
        var cwInvoice = apiClient.CreateInvoiceExt(azureInvoice,
          customer.ConnectWiseCompanyId);
        try
        {
          list.ForEach(item =>
          {
            int transactionId = item.TransactionId;
            this._ecommerceDataProvider.UpdateConnectWiseTransaction(
              transactionId, invoice.UserId,
              $"CW{cwInvoice.Id}", cwInvoice.InvoiceNumber, transaction);
          });
        }
        catch (Exception)
        {
          // Deletes the remote invoice that was just created before rethrowing, so a failed local
          // update does not leave a ConnectWise invoice that no local transaction points to.
          apiClient.DeleteInvoice(cwInvoice.Id);
          throw;
        }
      }
      else
      {
        // For non-Azure invoices, the stored invoice itself is sent, carrying the customer PO.
        invoice1.CustomerPo = customerPo;
        var cwInvoice = apiClient.CreateInvoice(invoice1,
          customer.ConnectWiseCompanyId);
        try
        {
          list.ForEach(item =>
          {
            int transactionId = item.TransactionId;
            this._ecommerceDataProvider.UpdateConnectWiseTransaction(
              transactionId, invoice.UserId,
              $"CW{cwInvoice.Id}", cwInvoice.InvoiceNumber, transaction);
          });
        }
        catch (Exception)
        {
          // Same compensation as the Azure branch: the remote invoice is deleted and the original
          // exception is rethrown.
          apiClient.DeleteInvoice(cwInvoice.Id);
          throw;
        }
      }
    }

    private static string CloseConnectWiseInvoice(int ecTransactionId) =>
      $"CW{ecTransactionId}";

    /// <summary>
    /// Checks access before fetching the PDF, so the invoice id alone does not expose the document.
    /// </summary>
    public async Task<byte[]> GetConnectWiseInvoicePdf(string invoiceId)
    {
      this._securityContext.CheckAccessToConnectWiseInvoice(invoiceId);
      return await this._connectWiseController.Value
        .GetConnectWiseApiClient().GetInvoicePdf(invoiceId);
    }

    private readonly object _lockObject = new object();

    /// <summary>
    /// Only stores the dependencies. The Defer-wrapped ones are reached through Value when a method
    /// runs, not here.
    /// </summary>
    public EcommerceController(
      SecurityContext securityContext,
      Defer<IUserController> userController,
      Defer<IPackageController> packageController,
      Defer<ISchedulerController> schedulerController,
      Defer<IServerController> serverController,
      Defer<IOrganizationController> organizationController,
      Defer<IAzureSubscriptionsController> azureSubscriptionsController,
      ITaskManager taskManager,
      Defer<IMailHelper> mailHelper,
      IDataProvider dataProvider,
      ApiEnviromentHelper apiEnviromentHelper,
      Defer<IDomainRegistrarController> domainRegistrarController,
      IWebHostEnvironment hostingEnvironment,
      EcommerceDataProvider ecommerceDataProvider,
      DomainRegistrarDataProvider domainRegistrarDataProvider,
      Defer<IConnectWiseController> connectWiseController)
    {
      this._domainRegistrarController = domainRegistrarController;
      this._hostingEnvironment = hostingEnvironment;
      this._ecommerceDataProvider = ecommerceDataProvider;
      this._domainRegistrarDataProvider = domainRegistrarDataProvider;
      this._connectWiseController = connectWiseController;
      this._apiEnviromentHelper = apiEnviromentHelper;
      this._dataProvider = dataProvider;
      this._organizationController = organizationController;
      this._serverController = serverController;
      this._securityContext = securityContext;
      this._userController = userController;
      this._packageController = packageController;
      this._schedulerController = schedulerController;
      this._azureSubscriptionsController = azureSubscriptionsController;
      this._taskManager = taskManager;
      this._mailHelper = mailHelper;
    }

    /// <summary>
    /// A user id of 0 returns false at once, without building an EcommerceUser.
    /// </summary>
    public bool IsEcommerceOwner(int userId)
    {
      return userId != 0 && new EcommerceUser(_securityContext,
        _userController, _dataProvider, _apiEnviromentHelper,
        _serverController, userId).IsEcommerceOwner();
    }

    /// <summary>
    /// Checks the given gateway credentials through the authorize client of the current caller's
    /// e-commerce user and returns what that client reports.
    /// </summary>
    public bool VerifySettings(string apiLoginId, string apiTransactionKey,
      string environment)
    {
      return new EcommerceUser(_securityContext, _userController,
        _dataProvider, _apiEnviromentHelper,
        _serverController, _securityContext.User)
        .GetAuthorizeClient(service => service.VerifySettings(apiLoginId,
          apiTransactionKey, environment));
    }

    public bool IsTaxJarEnabled()
    {
      return new EcommerceUser(_securityContext, _userController,
        _dataProvider, _apiEnviromentHelper,
        _serverController, _securityContext.User).TaxJarEnabled();
    }

    /// <summary>
    /// Goes through every user returned for user 1 whose RoleId is not 1, running on behalf of user
    /// 1. It suspends all subscriptions of each customer who has opted into automatic suspension
    /// and whose balance is over their own credit limit, then emails them.
    /// </summary>
    public void Suspend()
    {
      this._securityContext.ExecuteBehalf(1, () =>
      {
        var userInfo = this._userController.Value.GetUser(1);
        using (var enumerator =
          this._userController.Value.GetUsers(1, true, false, false)
          .Where(info => info.RoleId != 1).GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            UserInfo customer = enumerator.Current;
            UserSettings userSettings = this._userController.Value
              .GetUserSettings(customer.UserId,
                UserSettings.EC_CREDIT_LIMIT_POLICY);
            if (userSettings[
                  UserSettings.EC_CREDIT_LIMIT_POLICY_AutomaticallySuspendSubscriptions] !=
                null &&
                userSettings.GetBool(
                  UserSettings.EC_CREDIT_LIMIT_POLICY_AutomaticallySuspendSubscriptions))
            {
              UserSettings settings =
                this._userController.Value
                  .GetUserSettings(customer.UserId,
                    UserSettings.ECOMMERCE_POLICY);
              if (settings != null)
              {
                // Grace period in days; it is 0 when the setting is absent, and 0 means suspend as
                // soon as the limit is exceeded.
                int day = settings[UserSettings.ECOMMERCE_POLICY_NumberOfDaysExceedingCreditLimit]
                  != null
                    ? settings.GetInt(
                      UserSettings.ECOMMERCE_POLICY_NumberOfDaysExceedingCreditLimit)
                    : 0;
                // The date comes from the first row of the transactions data source, read as
                // CreatedAt. It stays DateTime.MaxValue when there are no rows.
                var transactionsDataSource = this._ecommerceDataProvider
                  .GetTransactionsDataSource(customer.UserId,
                    new int?(), "", 0, 1, false);
                var dateTime = DateTime.MaxValue;
                if (transactionsDataSource.Rows.Count > 0)
                  dateTime = transactionsDataSource.Rows.Cast<DataRow>()
                    .Select(t => Convert.ToDateTime(t["CreatedAt"]))
                    .FirstOrDefault();
                var balanceForUser = this._ecommerceDataProvider
                  .GetCurrentBalanceForUser(customer.UserId);
                decimal limit;
                // Suspends only when a positive user-level limit exists and the balance is
                // strictly above it. For example, with a limit of 500, a balance of 650 and a
                // 10-day grace period, a customer whose transaction date was 12 days ago is
                // suspended, because that date plus 10 days is already past; at 8 days ago they
                // are not.
                if (this.IsUserLevelCreditLimitEnabled(customer.UserId,
                      out limit) && limit > Decimal.Zero &&
                    limit < balanceForUser &&
                    (day == 0 || dateTime.AddDays(day) <= DateTime.Now))
                {
                  // The subscription ids are read into a list first, then each one is made
                  // inactive inside AuditSpaceStatusChange, which records it under
                  // "SuspendSubscriptionForCreditLimit".
                  foreach (var subscriptionId in this._ecommerceDataProvider
                    .GetSubscriptionsDataSource(customer.UserId,
                      new int?(), false).Rows.Cast<DataRow>()
                    .Select(t => Convert.ToInt32(t["Id"])).ToList())
                    this.AuditSpaceStatusChange(
                      "SuspendSubscriptionForCreditLimit",
                      customer.UserId, subscriptionId, () =>
                      {
                        this._ecommerceDataProvider
                          .InactiveSubscription(customer,
                            subscriptionId,
                            GetInactivePackageStatus(customer.UserId));
                      });
                  var templateHashtable = EcommerceSubscriptionsSuspendExtension
                    .GetModel(customer.UserId, limit, balanceForUser, this._userController)
                    .GetTemplateHashtable(
                      this._userController.Value, this._organizationController.Value);
                  // One email is sent per suspended customer, built from the limit and the
                  // balance. The address of user 1 is passed as the last argument.
                  SendEmail(customer.UserId,
                    "SettingsEcommerceEmailTemplateAllSuspended",
                    templateHashtable, null, string.Empty, true, userInfo.Email);
                }
              }
            }
          }
        }
      });
    }

    /// <summary>
    /// A subscription id of 0 is allowed without a lookup. Canceled subscriptions are refused. An
    /// add-on subscription is refused when its add-on is a top-level-domain quota, and any other
    /// subscription is allowed.
    /// </summary>
    public bool AllowChangeQuantity(int userId, int subscriptionId)
    {
      if (subscriptionId == 0)
        return true;
      var subscription = GetEcSubscription(userId, subscriptionId);
      if (subscription.CanceledAt.HasValue)
        return false;
      if (subscription.PackageAddonId.HasValue)
        return !_domainRegistrarDataProvider
          .IsTopLevelDomainQuotaByPackageAddonId(
            subscription.PackageAddonId.Value);
      return true;
    }

    public int[] GetHostingPlanIdsWithEnabledBooleanQuota(string quotaName)
    {
      return this._ecommerceDataProvider
        .GetHostingPlanIdsWithEnabledBooleanQuota(quotaName);
    }

    /// <summary>
    /// Allowed only when the user's owner exists and is an e-commerce owner, and the caller's
    /// effective user is that owner, the user themselves, or an administrator.
    /// </summary>
    public bool AllowUpdateCustomerProfile(int userId)
    {
      var owner = new EcommerceUser(_securityContext,
          _userController, _dataProvider, _apiEnviromentHelper,
          _serverController, userId)
        .Owner;
      var effectiveUserId = _securityContext.User.EffectiveUserId;
      return owner != null && owner.IsEcommerceOwner() &&
             (effectiveUserId == owner.UserId || effectiveUserId == userId ||
              IsAdmin());
    }

    public bool ECommerceEnabled(int userId)
    {
      var policy = new ECommercePolicy(userId, _userController);
      return policy.ECommerceEnabled;
    }

    public bool EcommerceServiceExists()
    {
      return this._serverController.Value.CheckServiceExists("Ecommerce");
    }

    /// <summary>
    /// Same owner check as AllowUpdateCustomerProfile, but without checking who the caller is.
    /// </summary>
    private bool OwnerIsEcommerceOwner(int userId)
    {
      var ecUser = new EcommerceUser(_securityContext, _userController,
        _dataProvider, _apiEnviromentHelper,
        _serverController, userId);
      var owner = ecUser.Owner;
      return owner != null && owner.IsEcommerceOwner();
    }

    private bool IsAdmin()
    {
      return this._securityContext.User.IsInRole("Administrator");
    }

    /// <summary>
    /// Throws -4100 unless the caller has billing authority. A non-peer must be in the
    /// Administrator role. A peer must have an owner who is an Administrator and must hold the
    /// given peer permission with administrator access type.
    /// </summary>
    private void DemandBillingAuthority(PeerPerm permission)
    {
      var user = this._securityContext.User;
      if (!user.IsPeer)
      {
        if (!this.IsAdmin())
          throw BusinessErrorCodes.Exception(-4100);
      }
      else
      {
        var owner = this._userController.Value.GetUserInternally(user.OwnerId);
        if (owner == null || owner.Role != UserRole.Administrator ||
            !this._securityContext.HasPeerPerm(permission,
              PeerRoles.RoleAccessType.Administrator))
          throw BusinessErrorCodes.Exception(-4100);
      }
    }

    /// <summary>
    /// Refuses with -4100 under the same rule as AllowUpdateCustomerProfile before reading the
    /// stored profile.
    /// </summary>
    public CustomerProfile GetCustomerProfile(int userId)
    {
      if (!this.AllowUpdateCustomerProfile(userId))
        throw BusinessErrorCodes.Exception(-4100);
      return _ecommerceDataProvider
        .GetCustomerProfile(userId);
    }

    /// <summary>
    /// Asks the user's payment gateway for customer profiles, leaving out every profile id already
    /// linked to a stored customer, so only unassigned profiles come back.
    /// </summary>
    public CustomerProfile[] GetFreeCustomerProfiles(int userId)
    {
      try
      {
        var exclude = (this._ecommerceDataProvider.GetAllCustomers())
          .Select(o => o.CustomerProfileId).ToArray<string>();
        return new EcommerceUser(_securityContext, _userController,
          _dataProvider, _apiEnviromentHelper,
          _serverController, userId).GetAuthorizeClient(o =>
          o.GetCustomerProfiles(exclude).ToArray<CustomerProfile>());
      }
      catch
      {
      }

      // Any exception above, from the data provider or the gateway, ends up here and gives an
      // empty array instead of an error.
      return new CustomerProfile[0];
    }
  }
}
