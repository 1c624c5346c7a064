using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.EmailSecurity;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;

using System.Collections;
using System.Drawing;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.Managers;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.EmailSecurity;
using TalleRex.Providers.Base.HostedSolution.Journaling;
using Font = System.Drawing.Font;
using O365 = TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using ExchangeMailboxRuleInstance = TalleRex.Providers.HostedSolution.ExchangeMailboxRuleInstance;
namespace TalleRex.EnterpriseServer.Code.ExchangeServer;

/// <summary>
/// The enterprise server's on-premises Exchange logic: organizations, accounts, mailboxes, contacts,
/// lists, public folders, plans and policies are kept through the data provider and carried out on
/// the managed Exchange service through the server agent's Exchange proxy.
/// </summary>
public partial class ExchangeServerController : IExchangeServerController
{
    private const string TaskSource = "EXCHANGE";

    // The type name TalleRex.EnterpriseServer.DataBase's ServiceItemTypes row stores for a hosted organization item.
    private const string OrganizationItemTypeName = "TalleRex.Providers.HostedSolution.Organization, TalleRex.Providers.Base";

    private readonly SecurityContext _securityContext;
    private readonly IDataProvider _dataProvider;
    private readonly ITaskManager _taskManager;
    private readonly IDbContextFactory _dbContextFactory;
    private readonly ApiEnviromentHelper _apiEnviromentHelper;
    private readonly Defer<IPackageController> _packageController;
    private readonly Defer<IServerController> _serverController;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<IEmailSecurityController> _emailSecurityController;
    private readonly Defer<IBackgroundController> _backgroundController;
    private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
    private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
    private readonly Defer<IDistributionListsExcelReportManager> _distributionListsExcelReportManager;
    private readonly Defer<IFilesController> _filesController;
    private readonly Defer<TalleRex.EnterpriseServer.Code.Users.IUserController> _userController;
    private readonly Defer<IMailHelper> _mailHelper;

    public ExchangeServerController(SecurityContext securityContext, IDataProvider dataProvider, ITaskManager taskManager, IDbContextFactory dbContextFactory, ApiEnviromentHelper apiEnviromentHelper, Defer<IPackageController> packageController, Defer<IServerController> serverController, Defer<IOrganizationController> organizationController, Defer<IEmailSecurityController> emailSecurityController, Defer<IBackgroundController> backgroundController, Defer<IExchangeOnlineController> exchangeOnlineController, Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController, Defer<IDistributionListsExcelReportManager> distributionListsExcelReportManager, Defer<IFilesController> filesController, Defer<TalleRex.EnterpriseServer.Code.Users.IUserController> userController, Defer<IMailHelper> mailHelper)
    {
        _securityContext = securityContext;
        _dataProvider = dataProvider;
        _taskManager = taskManager;
        _dbContextFactory = dbContextFactory;
        _apiEnviromentHelper = apiEnviromentHelper;
        _packageController = packageController;
        _serverController = serverController;
        _organizationController = organizationController;
        _emailSecurityController = emailSecurityController;
        _backgroundController = backgroundController;
        _exchangeOnlineController = exchangeOnlineController;
        _microsoftOnlineServicesController = microsoftOnlineServicesController;
        _distributionListsExcelReportManager = distributionListsExcelReportManager;
        _filesController = filesController;
        _userController = userController;
        _mailHelper = mailHelper;
    }

    public IDataProvider GetDataProvider()
    {
        return _dataProvider;
    }

    #region Service Items

    /// <summary>
    /// A proxy of the Exchange service. The organization service's settings (its directory root and
    /// domain controller) fill the keys the Exchange service's own settings lack.
    /// </summary>
    public ExchangeServerProxy GetExchangeServer(int exchangeServiceId, int organizationServiceId)
    {
        var proxy = new ExchangeServerProxy();
        ServiceProviderHelper.Init(_apiEnviromentHelper, _serverController.Value, proxy, exchangeServiceId,
            GetOrganizationServiceSettings(exchangeServiceId, organizationServiceId));
        return proxy;
    }

    public ServiceProviderProxy GetServiceProvider(int exchangeServiceId, int organizationServiceId)
    {
        var proxy = new ServiceProviderProxy();
        ServiceProviderHelper.Init(_apiEnviromentHelper, _serverController.Value, proxy, exchangeServiceId,
            GetOrganizationServiceSettings(exchangeServiceId, organizationServiceId));
        return proxy;
    }

    public ServiceProviderProxy GetExchangeServiceProvider(int exchangeServiceId, int organizationServiceId)
    {
        return GetServiceProvider(exchangeServiceId, organizationServiceId);
    }

    public bool CheckIfExchangeServiceExist(int packageId)
    {
        return _packageController.Value.GetPackageServiceId(packageId, ResourceGroups.Exchange) > 0;
    }

    private StringDictionary GetOrganizationServiceSettings(int exchangeServiceId, int organizationServiceId)
    {
        var result = new StringDictionary();
        if (organizationServiceId <= 0)
        {
            return result;
        }

        StringDictionary exchangeSettings = _serverController.Value.GetServiceSettings(exchangeServiceId);
        StringDictionary organizationSettings = _serverController.Value.GetServiceSettings(organizationServiceId);
        foreach (string key in organizationSettings.Keys)
        {
            if (!exchangeSettings.ContainsKey(key))
            {
                result[key] = organizationSettings[key];
            }
        }

        return result;
    }

    /// <summary>
    /// The Exchange proxy of an organization: the Exchange service of its space together with the
    /// organization's own service.
    /// </summary>
    private ExchangeServerProxy GetExchangeServerForOrganization(Organization org)
    {
        int exchangeServiceId = _packageController.Value.GetPackageServiceId(org.PackageId, ResourceGroups.Exchange);
        return GetExchangeServer(exchangeServiceId, org.ServiceId);
    }

    /// <summary>
    /// The account and package checks that every changing member makes first: a negative status
    /// when the current account or the organization's space may not be changed; 0 and the
    /// organization otherwise.
    /// </summary>
    private int CheckOrganizationChange(int itemId, out Organization org)
    {
        org = null;
        int accountCheck = _securityContext.CheckAccount(DemandAccount.NotDemo | DemandAccount.IsActive);
        if (accountCheck < 0)
        {
            return accountCheck;
        }

        org = GetOrganization(itemId);
        if (org == null)
        {
            return -1;
        }

        int packageCheck = _securityContext.CheckPackage(org.PackageId, DemandPackage.IsActive);
        return packageCheck < 0 ? packageCheck : 0;
    }

    #endregion

    #region Organizations

    public DataSet GetRawExchangeOrganizationsPaged(int packageId, bool recursive, string filterColumn, string filterValue,
        string sortColumn, int startRow, int maximumRows)
    {
        return _dataProvider.GetServiceItemsPaged(_securityContext.User.UserId, packageId, ResourceGroups.Exchange,
            OrganizationItemTypeName, 0, recursive, filterColumn, filterValue, sortColumn, startRow, maximumRows);
    }

    /// <summary>
    /// The first table of the raw set holds the total count, the second the page of items.
    /// </summary>
    public OrganizationsPaged GetExchangeOrganizationsPaged(int packageId, bool recursive, string filterColumn,
        string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        DataSet ds = GetRawExchangeOrganizationsPaged(packageId, recursive, filterColumn, filterValue, sortColumn, startRow, maximumRows);

        var result = new OrganizationsPaged
        {
            RecordsCount = (int)ds.Tables[0].Rows[0][0]
        };

        var organizations = new List<Organization>();
        ObjectUtils.FillCollectionFromDataView(organizations, ds.Tables[1].DefaultView);
        result.PageItems = organizations.ToArray();
        return result;
    }

    public List<Organization> GetExchangeOrganizations(int packageId, bool recursive)
    {
        return GetExchangeOrganizationsInternal(packageId, recursive);
    }

    public List<Organization> GetExchangeOrganizationsInternal(int packageId, bool recursive)
    {
        return _packageController.Value
            .GetPackageItemsByType(packageId, ResourceGroups.Exchange, typeof(Organization), recursive)
            .OfType<Organization>()
            .ToList();
    }

    public Organization GetOrganization(int itemId, bool withLog = false)
    {
        return _organizationController.Value.GetOrganization(itemId, withLog);
    }

    /// <summary>
    /// The organization of the account that signs in with the given principal name; null when no
    /// account has it.
    /// </summary>
    public Organization GetOrganizationByLogin(string login)
    {
        ExchangeAccount account = GetAccountByAccountName(login);
        return account == null ? null : GetOrganization(account.ItemId);
    }

    public OrganizationStatistics GetOrganizationStatisticsByOrganization(int itemId)
    {
        return _organizationController.Value.GetOrganizationStatisticsByOrganization(itemId);
    }

    public OrganizationStatistics GetOrganizationStatistics(int itemId)
    {
        return _organizationController.Value.GetOrganizationStatistics(itemId);
    }

    /// <summary>
    /// All Exchange organizations the data provider holds, each with its default mailbox plan.
    /// </summary>
    public List<ExchangeOrganizationExt> GetAllExchangeOrganizations()
    {
        return ObjectUtils.CreateListFromDataReader<ExchangeOrganizationExt>(_dataProvider.GetAllExchangeOrganizations());
    }

    #endregion

    #region Accounts

    public ExchangeAccount GetAccount(int itemId, int accountId, bool withLog = false)
    {
        return ObjectUtils.FillObjectFromDataReader<ExchangeAccount>(_dataProvider.GetExchangeAccount(itemId, accountId));
    }

    public ExchangeAccount GetAccountById(int accountId)
    {
        return ObjectUtils.FillObjectFromDataReader<ExchangeAccount>(_dataProvider.GetExchangeAccountById(accountId));
    }

    public ExchangeAccount GetAccountByAzureObjectId(string azureObjectId)
    {
        return ObjectUtils.FillObjectFromDataReader<ExchangeAccount>(_dataProvider.GetExchangeAccountByAzureObjectId(azureObjectId));
    }

    /// <summary>
    /// The first account with the principal name in any organization; null when none has it.
    /// </summary>
    public ExchangeAccount GetAccountByAccountName(string userPrincipalName)
    {
        return GetAccountsByAccountName(userPrincipalName).FirstOrDefault();
    }

    public List<ExchangeAccount> GetAccountsByAccountName(string userPrincipalName)
    {
        return ObjectUtils.CreateListFromDataReader<ExchangeAccount>(_dataProvider.GetExchangeAccountByUserPrincipalName(userPrincipalName));
    }

    public ExchangeAccount GetExchangeAccountByUpn(int itemId, string upn)
    {
        return ObjectUtils.CreateListFromDataReader<ExchangeAccount>(_dataProvider.GetExchangeAccountByUserPrincipalName(upn, itemId)).FirstOrDefault();
    }

    public ExchangeAccount GetAccountByAccountNameWoId(string accountName)
    {
        return ObjectUtils.FillObjectFromDataReader<ExchangeAccount>(_dataProvider.GetExchangeAccountByAccountNameWoId(accountName));
    }

    public ExchangeAccount GetAccountByAccountNameInOrg(int itemId, string accountName)
    {
        return ObjectUtils.FillObjectFromDataReader<ExchangeAccount>(_dataProvider.GetExchangeAccountByAccountName(itemId, accountName));
    }

    public FullExchangeAccount GetUserByAccountName(string userPrincipalName)
    {
        return ObjectUtils.CreateListFromDataSet<FullExchangeAccount>(_dataProvider.GetFullExchangeAccountsByAccountName(userPrincipalName)).FirstOrDefault();
    }

    public FullExchangeAccount GetUserById(int accountId)
    {
        return ObjectUtils.CreateListFromDataSet<FullExchangeAccount>(_dataProvider.GetFullExchangeAccountsById(accountId)).FirstOrDefault();
    }

    public SimpleExchangeAccountLite GetSimpleExchangeAccountLite(string userPrincipalName)
    {
        return ToLite(GetUserByAccountName(userPrincipalName));
    }

    /// <summary>
    /// Like GetSimpleExchangeAccountLite, but an account kept as a deleted user does not count.
    /// </summary>
    public SimpleExchangeAccountLite GetNotDeletedSimpleExchangeAccountLite(string userPrincipalName)
    {
        return ToLite(GetNotDeletedUserByAccountName(userPrincipalName));
    }

    public SimpleExchangeAccount GetNotDeletedSimpleExchangeAccount(string userPrincipalName)
    {
        FullExchangeAccount account = GetNotDeletedUserByAccountName(userPrincipalName);
        return account == null ? null : new SimpleExchangeAccount(account);
    }

    /// <summary>
    /// The account by principal name for the shared-folders client. A lookup that fails returns
    /// null unless throwOnError asks for the failure.
    /// </summary>
    public SimpleExchangeAccount GetSharedFoldersUserByAccountName(string userPrincipalName, bool throwOnError = false)
    {
        try
        {
            FullExchangeAccount account = GetUserByAccountName(userPrincipalName);
            return account == null ? null : new SimpleExchangeAccount(account);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Could not read the account {0}", userPrincipalName);
            if (throwOnError)
            {
                throw;
            }

            return null;
        }
    }

    private FullExchangeAccount GetNotDeletedUserByAccountName(string userPrincipalName)
    {
        return ObjectUtils.CreateListFromDataSet<FullExchangeAccount>(_dataProvider.GetFullExchangeAccountsByAccountName(userPrincipalName))
            .FirstOrDefault(a => a.AccountType != (int)ExchangeAccountType.DeletedUser);
    }

    private static SimpleExchangeAccountLite ToLite(FullExchangeAccount account)
    {
        if (account == null)
        {
            return null;
        }

        return new SimpleExchangeAccountLite
        {
            AccountID = account.AccountID,
            ItemID = account.ItemID,
            AccountType = account.AccountType,
            TwoFactorProvider = account.TwoFactorProvider,
            DeviceProfileOverride = account.DeviceProfileOverride,
            IsO365Account = account.IsO365Account,
            IsO365PasswordSynced = account.IsO365PasswordSynced,
            O365WrongAccount = account.O365WrongAccount
        };
    }

    /// <summary>
    /// Accounts of one type in the organization. Without loadAdData the stored rows are returned
    /// as they are; with it each security group also gets its notes from the organization's
    /// directory (the notes hold what the directory keeps for the group, e.g. its cloud object id).
    /// </summary>
    public List<ExchangeAccount> GetAccounts(int itemId, ExchangeAccountType accountType, bool loadAdData = true)
    {
        List<ExchangeAccount> accounts = ObjectUtils.CreateListFromDataReader<ExchangeAccount>(
            _dataProvider.GetExchangeAccounts(_securityContext.User.UserId, itemId, (int)accountType));

        if (!loadAdData || accounts.Count == 0
            || (accountType != ExchangeAccountType.SecurityGroup && accountType != ExchangeAccountType.DefaultSecurityGroup))
        {
            return accounts;
        }

        Organization org = GetOrganization(itemId);
        if (org == null)
        {
            return accounts;
        }

        OrganizationsProxy organizationProxy = _organizationController.Value.GetOrganizationProxy(org.ServiceId);
        foreach (ExchangeAccount account in accounts)
        {
            OrganizationSecurityGroup group = organizationProxy.GetSecurityGroupGeneralSettings(account.AccountName, org.OrganizationId, true);
            if (group != null)
            {
                account.Notes = group.Notes;
            }
        }

        return accounts;
    }

    public int GetAccountsCount(int itemId, ExchangeAccountType? accountType = null)
    {
        if (accountType.HasValue)
        {
            return GetAccounts(itemId, accountType.Value, false).Count;
        }

        return GetAccountsPagedFromDb(itemId, null, null, null, null, 0, 0, false).RecordsCount;
    }

    public List<ExchangeAccount> GetExchangeAccountByMailboxPlanId(int itemId, int mailboxPlanId)
    {
        return ObjectUtils.CreateListFromDataReader<ExchangeAccount>(_dataProvider.GetExchangeAccountByMailboxPlanId(itemId, mailboxPlanId));
    }

    public List<ExchangeAccount> GetExchangeMailboxes(int itemId)
    {
        return ObjectUtils.CreateListFromDataReader<ExchangeAccount>(_dataProvider.GetExchangeMailboxes(itemId));
    }

    public List<ExchangeAccount> SearchAccounts(int itemId, int userid, bool includeMailboxes, bool includeSharedMailboxes,
        bool includeContacts, bool includeDistributionLists, bool includeRooms, bool includeEquipment,
        bool includeSecurityGroups, string filterColumn, string filterValue, string sortColumn)
    {
        return ObjectUtils.CreateListFromDataReader<ExchangeAccount>(_dataProvider.SearchExchangeAccounts(
            _securityContext.User.UserId, itemId, userid, includeMailboxes, includeSharedMailboxes, includeContacts,
            includeDistributionLists, includeRooms, includeEquipment, includeSecurityGroups,
            filterColumn, filterValue, sortColumn));
    }

    public List<ExchangeAccount> SearchAccountsByTypes(int itemId, ExchangeAccountType[] types,
        string filterColumn, string filterValue, string sortColumn)
    {
        return SearchAccountsByTypes(itemId, string.Join(",", types.Select(t => ((int)t).ToString())),
            filterColumn, filterValue, sortColumn);
    }

    public List<ExchangeAccount> SearchAccountsByTypes(int itemId, string accountTypes,
        string filterColumn, string filterValue, string sortColumn)
    {
        return ObjectUtils.CreateListFromDataReader<ExchangeAccount>(_dataProvider.SearchExchangeAccountsByTypes(
            _securityContext.User.UserId, itemId, accountTypes, filterColumn, filterValue, sortColumn));
    }

    public ExchangeAccount SearchAccount(ExchangeAccountType accountType, string primaryEmailAddress)
    {
        return ObjectUtils.FillObjectFromDataReader<ExchangeAccount>(
            _dataProvider.SearchExchangeAccount(_securityContext.User.UserId, (int)accountType, primaryEmailAddress));
    }

    /// <summary>
    /// A page of the organization's accounts as the data provider returns it: the first table holds
    /// the total count, the second the page.
    /// </summary>
    public ExchangeAccountsPaged GetAccountsPagedFromDb(int itemId, string accountTypes, string filterColumn,
        string filterValue, string sortColumn, int startRow, int maximumRows, bool archiving,
        int organizationLocationId = -1)
    {
        DataSet ds = _dataProvider.GetExchangeAccountsPaged(_securityContext.User.UserId, itemId, accountTypes,
            filterColumn, filterValue, sortColumn, startRow, maximumRows, archiving, organizationLocationId);

        var result = new ExchangeAccountsPaged
        {
            RecordsCount = (int)ds.Tables[0].Rows[0][0]
        };

        var accounts = new List<ExchangeAccount>();
        ObjectUtils.FillCollectionFromDataView(accounts, ds.Tables[1].DefaultView);
        result.PageItems = accounts.ToArray();
        return result;
    }

    /// <summary>
    /// The stored page; with populateEmailSecurity each account also gets whether email security
    /// and the daily journal email are on for it.
    /// </summary>
    public ExchangeAccountsPaged GetAccountsPaged(int itemId, string accountTypes, string filterColumn, string filterValue,
        string sortColumn, int startRow, int maximumRows, bool archiving, int organizationLocationId,
        bool populateEmailSecurity = false)
    {
        ExchangeAccountsPaged result = GetAccountsPagedFromDb(itemId, accountTypes, filterColumn, filterValue, sortColumn,
            startRow, maximumRows, archiving, organizationLocationId);

        if (populateEmailSecurity)
        {
            foreach (ExchangeAccount account in result.PageItems)
            {
                account.Security = IsEmailSecurityEnabled(itemId, account.AccountId);
                account.DailyJournalEmailEnabled = IsDailyJournalEmailEnabled(itemId, account.AccountId, true);
            }
        }

        return result;
    }

    /// <summary>
    /// Checks the pair on the organization's Exchange service; false for an unknown organization.
    /// </summary>
    public bool CheckAccountCredentials(int itemId, string email, string password)
    {
        Organization org = GetOrganization(itemId);
        if (org == null)
        {
            return false;
        }

        return GetExchangeServerForOrganization(org).CheckAccountCredentials(email, password);
    }

    #endregion
}
