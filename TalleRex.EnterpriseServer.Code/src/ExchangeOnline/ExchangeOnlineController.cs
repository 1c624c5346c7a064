/*
 * Lists and reads Exchange Online data for a hosted organization by resolving the organization
 * from an item id, building its Exchange Online credentials and a Microsoft Online Services proxy
 * for the service bound to its package, and forwarding calls through that proxy.
 * GetExchangeOnlineService and GetExchangeOnlineServer carry this shared path: organization
 * lookup, then credentials, then the package's service id, then proxy initialisation with
 * per-service settings. The paged listing methods run inside a task-manager task, then filter,
 * page and enrich the provider results with database data. The error-translation wrappers turn
 * provider exceptions that the translator recognises into BusinessErrorException. The audit
 * helpers record events against account ids.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.EmailSecurity;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.ErrorHandling;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.ObjectAuditLog;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Base.ObjectAuditLog;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Common.Filtering;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline;

public partial class ExchangeOnlineController : IExchangeOnlineController
{
    private const string ExchangeOnlineTaskSourceName = "EXCHANGE_ONLINE";

    private const string EnableArchiveTaskName = "ENABLE_ARCHIVE_FOR_MULTIPLE_MAILBOXES";

    private const string ExchangeOnlineErrorJsonConversionFailed = "Conversion from JSON failed with error";

    private const string ExchangeOnlineErrorCantConnect = "Can't connect to Online Exchange";

    private const string ExchangeOnlineServerErrorMessage = "A server side error has occurred";

    private readonly ApiEnviromentHelper _apiEnviromentHelper;

    private readonly Defer<IBackgroundController> _backgroundController;

    private readonly IDbContextFactory _dbContextFactory;

    private readonly IDataProvider _dataProvider;

    private readonly Defer<IEmailSecurityController> _emailSecurityController;

    private readonly Defer<IExchangeServerController> _exchangeServerController;

    private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;

    private readonly Defer<IMicrosoftOnlineServiceUtils> _microsoftOnlineServiceUtils;

    private readonly Defer<IOffice365SyncController> _office365SyncController;

    private readonly Defer<IOrganizationController> _organizationController;

    private readonly Defer<IPackageController> _packageController;

    private readonly SecurityContext _securityContext;

    private readonly Defer<IServerController> _serverController;

    private readonly Defer<ISystemController> _systemController;

    private readonly ITaskManager _taskManager;

    private readonly IObjectAuditLogController _objectAuditLogController;

    private readonly IExchangeOnlineErrorTranslator _errorTranslator;

    private readonly Defer<IUserController> _userController;

    private readonly Defer<ISchedulerController> _schedulerController;

    private readonly Defer<IMailHelper> _mailHelper;

    /// <summary>
    /// Only stores the injected dependencies and does no null checks, so a missing dependency
    /// surfaces only when a method first uses it.
    /// </summary>
    public ExchangeOnlineController(SecurityContext securityContext, Defer<IPackageController> packageController, Defer<IEmailSecurityController> emailSecurityController, Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController, Defer<IExchangeServerController> exchangeServerController, Defer<IOrganizationController> organizationController, Defer<IMicrosoftOnlineServiceUtils> microsoftOnlineServiceUtils, ITaskManager taskManager, Defer<ISystemController> systemController, IDataProvider dataProvider, Defer<IServerController> serverController, ApiEnviromentHelper apiEnviromentHelper, Defer<IOffice365SyncController> office365SyncController, Defer<IBackgroundController> backgroundController, IDbContextFactory dbContextFactory, IObjectAuditLogController objectAuditLogController, IExchangeOnlineErrorTranslator errorTranslator, Defer<IUserController> userController, Defer<ISchedulerController> schedulerController, Defer<IMailHelper> mailHelper)
    {
        _office365SyncController = office365SyncController;
        _backgroundController = backgroundController;
        _dbContextFactory = dbContextFactory;
        _objectAuditLogController = objectAuditLogController;
        _apiEnviromentHelper = apiEnviromentHelper;
        _serverController = serverController;
        _dataProvider = dataProvider;
        _securityContext = securityContext;
        _packageController = packageController;
        _emailSecurityController = emailSecurityController;
        _microsoftOnlineServicesController = microsoftOnlineServicesController;
        _exchangeServerController = exchangeServerController;
        _organizationController = organizationController;
        _microsoftOnlineServiceUtils = microsoftOnlineServiceUtils;
        _taskManager = taskManager;
        _systemController = systemController;
        _errorTranslator = errorTranslator;
        _userController = userController;
        _schedulerController = schedulerController;
        _mailHelper = mailHelper;
    }

    /// <summary>
    /// Resolves the organization and proxy before the try block, so ItemNotFoundException or proxy
    /// setup failures propagate untranslated; only exceptions raised by the call itself go through
    /// the translator.
    /// </summary>
    private T ExecuteOnExchangeOnlineWithErrorTranslation<T>(int itemId, Func<MicrosoftOnlineServicesProxy, ExchangeOnlineCredentials, T> call)
    {
        MicrosoftOnlineServicesProxy exchangeOnlineService = GetExchangeOnlineService(itemId, out var credentials);
        try
        {
            return call(exchangeOnlineService, credentials);
        }
        catch (Exception ex) when (_errorTranslator.TryTranslate(ex, out BusinessErrorException translated))
        {
            throw translated;
        }
    }

    /// <summary>
    /// Same flow as the generic overload, for calls that return nothing.
    /// </summary>
    private void ExecuteOnExchangeOnlineWithErrorTranslation(int itemId, Action<MicrosoftOnlineServicesProxy, ExchangeOnlineCredentials> call)
    {
        MicrosoftOnlineServicesProxy exchangeOnlineService = GetExchangeOnlineService(itemId, out var credentials);
        try
        {
            call(exchangeOnlineService, credentials);
        }
        catch (Exception ex) when (_errorTranslator.TryTranslate(ex, out BusinessErrorException translated))
        {
            throw translated;
        }
    }

    /// <summary>
    /// Because the task is awaited inside the try, faults from the asynchronous work also pass
    /// through the filter. Errors from service resolution before the first await are stored in the
    /// returned task rather than thrown to the caller directly.
    /// </summary>
    private async Task<T> ExecuteOnExchangeOnlineWithErrorTranslationAsync<T>(int itemId, Func<MicrosoftOnlineServicesProxy, ExchangeOnlineCredentials, Task<T>> call)
    {
        MicrosoftOnlineServicesProxy exchangeOnlineService = GetExchangeOnlineService(itemId, out var credentials);
        try
        {
            return await call(exchangeOnlineService, credentials);
        }
        catch (Exception ex) when (_errorTranslator.TryTranslate(ex, out BusinessErrorException translated))
        {
            throw translated;
        }
    }

    /// <summary>
    /// Looks up the package's service under the "MicrosoftOnlineServices" group;
    /// GetExchangeOnlineMailboxesByItemId treats a result of zero or less as "no such service".
    /// </summary>
    public int GetMosServiceId(int packageId)
    {
        return _packageController.Value.GetPackageServiceId(packageId, "MicrosoftOnlineServices");
    }

    /// <summary>
    /// Additional settings are fetched for this service and item before Init configures the proxy,
    /// so the settings can differ per organization item; itemId defaults to 0 when no item applies.
    /// </summary>
    public MicrosoftOnlineServicesProxy GetExchangeOnlineServer(int serviceId, int itemId = 0, TimeSpan? timeout = null)
    {
        MicrosoftOnlineServicesProxy microsoftOnlineServicesProxy = new MicrosoftOnlineServicesProxy();
        var serviceSettingsSoapProxyParameters = _microsoftOnlineServiceUtils.Value.GetMsolServiceAdditionalSettings(serviceId, itemId);
        
        TalleRex.EnterpriseServer.Code.Common.ServiceProviderHelper.Init(_apiEnviromentHelper, _serverController.Value, microsoftOnlineServicesProxy, serviceId, serviceSettingsSoapProxyParameters);
        
        // Without a timeout argument the proxy keeps whatever timeout Init or its default gave it.
        if (timeout.HasValue)
        {
            microsoftOnlineServicesProxy.Timeout = timeout.Value;
        }
        return microsoftOnlineServicesProxy;
    }

    /// <summary>
    /// The credentials object is built fresh here and given the runspace suffix before the proxy
    /// call, so the suffix affects only this request.
    /// </summary>
    public ExchangeOnlineMailbox GetExchangeOnlineMailbox(int itemId, string identity, bool withUsingOwnRunSpace)
    {
        Organization organization = GetOrganizationOrException(itemId);
        ExchangeOnlineCredentials exchangeOnlineCredentials = GetExchangeOnlineCredentials(organization);

        SetRunSpaceKeySuffix(identity, withUsingOwnRunSpace, exchangeOnlineCredentials);

        return GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId).GetExchangeOnlineMailbox(exchangeOnlineCredentials, identity);
    }

    private static void SetRunSpaceKeySuffix(string identity, bool withUsingOwnRunSpace, ExchangeOnlineCredentials credentials)
    {
        if (!withUsingOwnRunSpace)
        {
            return;
        }
        credentials.KeySuffix = "-" + identity.Split('@')[0];
    }

    /// <summary>
    /// Resolves the account by its name before logging; when no account matches, the event is
    /// silently dropped instead of raising an error.
    /// </summary>
    private void LogAccountAuditEvent<T>(string mailboxIdentity, ObjectAuditLogActionType actionType, string message, T payload)
    {
        var account = _exchangeServerController.Value.GetAccountByAccountName(mailboxIdentity);
        if (account == null)
        {
            return; // Cannot log without account ID
        }

        _objectAuditLogController.Log(ObjectAuditLogObjectType.Account, account.AccountId.ToString(CultureInfo.InvariantCulture), actionType, message, payload);
    }

    /// <summary>
    /// Skips the name lookup of LogAccountAuditEvent, so it logs even when no account could be
    /// found by name.
    /// </summary>
    private void LogAccountAuditEventById<T>(int accountId, ObjectAuditLogActionType actionType, string message, T payload)
    {
        _objectAuditLogController.Log(ObjectAuditLogObjectType.Account, accountId.ToString(CultureInfo.InvariantCulture), actionType, message, payload);
    }
    /// <summary>
    /// Uses the shared runspace key, since no suffix is set.
    /// </summary>
    public ExchangeOnlineMailbox GetExchangeOnlineMailbox(int itemId, string identity)
    {
        return GetExchangeOnlineMailbox(itemId, identity, false);
    }
    /// <summary>
    /// Returns one page of mailboxes together with TotalCount, the number left after type and text
    /// filtering and before paging. simpleVariant skips all database user and email-security
    /// enrichment.
    /// </summary>
    public ExchangeOnlineMailboxesPaged GetExchangeOnlineMailboxes(int itemId, string accountTypes, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool writeErrorToLog = true, bool populateEmailSecurity = false, bool simpleVariant = false)
    {
        using (_taskManager.StartTask("EXCHANGE_ONLINE", "GET_EXCHANGE_ONLINE_MAILBOXES"))
        {
            try
            {
                Organization organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    // Thrown inside the try, so it is written to the task log when writeErrorToLog
                    // is true and then rethrown.
                    throw new ItemNotFoundException("Organization not found");
                }
                ExchangeOnlineCredentials onlineCredentials = GetExchangeOnlineCredentials(organization);
                var exchangeOnlineService = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
                // The first timing covers both the Exchange Online call and the merge with
                // on-premises account data.
                var stopWatch = global::System.Diagnostics.Stopwatch.StartNew();
                if (accountTypes == null)
                {
                    accountTypes = "";
                }

                // A null or empty accountTypes gives an empty array, so no type filter is applied.
                // Example: "1,,2" yields ["1","2"], because empty entries are dropped.
                var accountTypesArray = accountTypes.Split(new char[]{',',}, StringSplitOptions.RemoveEmptyEntries);

                ExchangeOnlineMailboxTableItem[] mailboxes;
                bool fallbackToDb;
                try
                {
                    mailboxes = exchangeOnlineService.GetExchangeOnlineMailBoxes(onlineCredentials);

                    if (accountTypesArray.Any())
                    {
                        // TypeDetails is cast to its integer value and compared as an
                        // invariant-culture string, so entries in accountTypes must be numeric;
                        // non-numeric entries match nothing.
                        mailboxes = mailboxes.Where(mailbox => accountTypesArray.Contains(((int) mailbox.TypeDetails).ToString(CultureInfo.InvariantCulture))).ToArray();
                    }

                    fallbackToDb = false;
                }
                catch (Exception ex)
                {
                    _taskManager.Write("EXO mailboxes unavailable, using DB fallback: " + ex.Message);
                    mailboxes = Array.Empty<ExchangeOnlineMailboxTableItem>();
                    fallbackToDb = true;
                }

                // Materialised once as the input to filtering and sorting.
                var mailboxesWithInfo = AddInfoFromPremisesAccounts(itemId, mailboxes, fallbackToDb).ToList();
                _taskManager.Write($"Exchange Online Request {stopWatch.ElapsedMilliseconds:N0}ms");
                stopWatch.Restart();

                // The text filter is limited to DisplayName, UserPrincipalName and
                // PrimaryEmailAddress.
                var filteredMailboxes = ReflectionFilter.ApplyFilter(mailboxesWithInfo, filterColumn, filterValue, new string[]{"DisplayName", "UserPrincipalName", "PrimaryEmailAddress"});
                var sortedMailboxes = SortMailboxes(filteredMailboxes, sortColumn).ToList();
                // Example: 45 filtered mailboxes with startRow 40 and maximumRows 10 give
                // TotalCount 45 and 5 items; a startRow past the end gives an empty page.
                var mailboxPaged = new ExchangeOnlineMailboxesPaged
                {
                    TotalCount = sortedMailboxes.Count,
                    Items = sortedMailboxes.Skip(startRow).Take(maximumRows).ToList()
                };

                if (!simpleVariant)
                {
                    // Database settings are fetched only for the account ids on the current page,
                    // keeping the query as small as the page.
                    var dbUsers = _organizationController.Value.GetUsersGeneralSettings(itemId, mailboxPaged.Items.Select(i => i.AccountId).ToList());
                    foreach (var item in mailboxPaged.Items)
                    {
                        // A page item with no matching database row gets a null OrganizationUser.
                        item.OrganizationUser = dbUsers.Find(u => u.AccountId == item.AccountId);
                    }

                    if (populateEmailSecurity)
                    {
                        // Enriches the paged object in place, so it must run after Items has been
                        // built.
                        _emailSecurityController.Value.GetExchangeOnlineMailboxesInfo(organization.Id, organization.PackageId, mailboxPaged);
                    }
                    stopWatch.Stop();
                    _taskManager.Write($"Users Info Request {stopWatch.ElapsedMilliseconds:N0}ms");
                }
                else
                {
                    stopWatch.Stop();
                }

                return mailboxPaged;
            }
            catch (Exception ex)
            {
                // The error is logged only when asked, but it is rethrown either way with its
                // original stack.
                if (writeErrorToLog)
                {
                    _taskManager.WriteError(ex);
                }
                throw;
            }
        }
    }

    /// <summary>
    /// When the organization exists but its package has no Microsoft Online Services service, an
    /// empty array is returned without contacting the provider. A missing organization skips this
    /// check, and GetExchangeOnlineService then throws ItemNotFoundException.
    /// </summary>
    public async Task<ExchangeOnlineMailboxTableItem[]> GetExchangeOnlineMailboxesByItemId(int itemId)
    {
        var organization = _organizationController.Value.GetOrganization(itemId);

        if (organization != null && GetMosServiceId(organization.PackageId) <= 0)
        {
            return Array.Empty<ExchangeOnlineMailboxTableItem>();
        }

        var exchangeOnlineService = GetExchangeOnlineService(itemId, out var credentials);
        var mailboxes = await exchangeOnlineService.GetExchangeOnlineMailBoxesAsync(credentials);

        // Only mailboxes that IntersectWithPremisesAccounts yields are kept, and the collection
        // expression copies them into a new array.
        mailboxes = [.. IntersectWithPremisesAccounts(itemId, mailboxes, "")];

        return mailboxes;
    }

    /// <summary>
    /// Of the credentials, only TenantId is passed, and the result is returned without any premises
    /// intersection or filtering.
    /// </summary>
    public async Task<ExchangeOnlineMailboxTableItem[]> GetExchangeOnlineMailboxesFromGraph(int itemId)
    {
        var exchangeOnlineService = GetExchangeOnlineService(itemId, out var credentials);
        return await exchangeOnlineService.GetExchangeOnlineMailBoxesFromGraphAsync(credentials.TenantId);
    }

    /// <summary>
    /// Returns the provider's list as is, with no premises merge, filtering or paging;
    /// userPrincipalName is passed straight through to the provider.
    /// </summary>
    public ExchangeOnlineMailboxTableItem[] GetExchangeOnlineMailboxes(int itemId, string userPrincipalName = null)
    {
        var exchangeOnlineService = GetExchangeOnlineService(itemId, out var credentials);
        return exchangeOnlineService.GetExchangeOnlineMailBoxes(credentials, userPrincipalName);
    }

    /// <summary>
    /// Like the following permission listings, this resolves the service, forwards
    /// userPrincipalName to the matching provider call and copies the result into an array.
    /// </summary>
    public ExchangeOnlineMailboxSendOnBehalfItem[] GetMailboxesSendOfBehalfUsers(int itemId, string userPrincipalName = null)
    {
        var exchangeOnlineService = GetExchangeOnlineService(itemId, out var credentials);
        return exchangeOnlineService.GetMailboxesSendOfBehalfUsers(credentials, userPrincipalName).ToArray();
    }

    public ExchangeOnlineMailboxSendAsItem[] GetMailboxesSensAsUsers(int itemId, string userPrincipalName = null)
    {
        var exchangeOnlineService = GetExchangeOnlineService(itemId, out var credentials);
        return exchangeOnlineService.GetMailboxesSensAsUsers(credentials, userPrincipalName).ToArray();
    }

    public ExchangeOnlineMailboxFullAccessItem[] GetMailboxesFullAccessUsers(int itemId, string userPrincipalName = null)
    {
        var exchangeOnlineService = GetExchangeOnlineService(itemId, out var credentials);
        return exchangeOnlineService.GetMailboxesFullAccessUsers(credentials, userPrincipalName).ToArray();
    }

    public ExchangeOnlineMailboxFolderAccessItem[] GetMailboxesCalendarAccessUsers(int itemId, string userPrincipalName = null)
    {
        var exchangeOnlineService = GetExchangeOnlineService(itemId, out var credentials);
        return exchangeOnlineService.GetMailboxesCalendarAccessUsers(credentials, userPrincipalName).ToArray();
    }

    public ExchangeOnlineMailboxFolderAccessItem[] GetMailboxesContactsAccessUsers(int itemId, string userPrincipalName = null)
    {
        var exchangeOnlineService = GetExchangeOnlineService(itemId, out var credentials);
        return exchangeOnlineService.GetMailboxesContactsAccessUsers(credentials, userPrincipalName).ToArray();
    }

    /// <summary>
    /// The single shared resolution path for most methods here. It throws ItemNotFoundException for
    /// an unknown item, and it returns the credentials through the out parameter so callers pair
    /// them with the proxy built for the same organization.
    /// </summary>
    private MicrosoftOnlineServicesProxy GetExchangeOnlineService(int itemId, out ExchangeOnlineCredentials credentials)
    {
        var organization = _organizationController.Value.GetOrganization(itemId);
        if (organization == null)
        {
            throw new ItemNotFoundException("Organization not found");
        }

        credentials = GetExchangeOnlineCredentials(organization);
        return GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId);
    }

    /// <summary>
    /// Fetches every public folder, filters them on Name only and pages the result. TotalCount is
    /// the count after filtering, and no sorting is applied.
    /// </summary>
    public ExchangeOnlinePublicFoldersPaged GetExchangeOnlinePublicFolders(int itemId, string filterColumn,
    string filterValue, string sortColumn, int startRow, int maximumRows)
    {
        using (_taskManager.StartTask("EXCHANGE_ONLINE", "GetExchangeOnlinePublicFolders"))
        {
            try
            {
                var organization = _organizationController.Value.GetOrganization(itemId);
                if (organization == null)
                {
                    // A missing organization raises NullReferenceException on this path, which the
                    // catch below logs before rethrowing.
                    throw new NullReferenceException("Organization not found");
                }
                var onlineCredentials = GetExchangeOnlineCredentials(organization);
                var publicFolders = GetExchangeOnlineServer(GetMosServiceId(organization.PackageId), itemId).GetExchangeOnlinePublicFolders(onlineCredentials);

                var filteredFolders = ReflectionFilter.ApplyFilter(publicFolders, filterColumn, filterValue, new string[]{"Name"}).ToList();
                var publicFoldersPaged = new ExchangeOnlinePublicFoldersPaged
                {
                    TotalCount = filteredFolders.Count,
                    Items = filteredFolders.Skip(startRow).Take(maximumRows).ToList()
                };

                return publicFoldersPaged;
            }
            catch (Exception ex)
            {
                // Unlike the mailbox listing, every error here is written to the task log before
                // it is rethrown.
                _taskManager.WriteError(ex);
                throw;
            }
        }
    }
}
