/*
 * Exports one Exchange Online mailbox over EWS into a PST file. Progress is kept in a process-info
 * file, so an interrupted export can resume. GetExchangeCredentials stores the OAuth client
 * application and scopes. GetExchangeService then hands these to a new RequestsLimiter, so that
 * call comes first when OAuth is wanted. ExportMailboxToPst decides between a new and a continued
 * run and retries the whole export on some service errors. ProcessEwsMailBox syncs the folder
 * hierarchy, mirrors it into the PST and spreads folders over sub-threads. Each thread pages item
 * ids, loads properties in smaller windows, converts each item by class to an Aspose MAPI object
 * and passes it to PstWritingQuery. The threads share _backOffMilliseconds, _loadItemsPageSize,
 * _processStateHash and _pstLockObject.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Aspose.Email.Calendar;
using Aspose.Email.Calendar.Recurrences;
using Aspose.Email.Mapi;
using Microsoft.EntityFrameworkCore;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using Appointment = Microsoft.Exchange.WebServices.Data.Appointment;
using MailAddress = Aspose.Email.MailAddress;
using MailMessage = Aspose.Email.MailMessage;
using Task = System.Threading.Tasks.Task;
using Utils = TalleRex.Base.Common.Utils;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving;

/// <summary>
/// Most fields are set at the start of an export and then read and written by several worker
/// threads. An instance therefore holds the state of one running export, not shared configuration.
/// </summary>
public class MailboxArchiveServiceEws
{
    /// <summary>
    /// Five minutes. ExportMailboxToPst waits this long before starting the whole export again as a
    /// continued process.
    /// </summary>
    private const int DelayIfGetEwsException = 300000;
    /// <summary>
    /// Ten seconds, used three ways: as the sleep step in DelayThreadIfServerBusy, as the poll
    /// interval while ProcessEwsMailBox waits for its threads, and as the back-off set after a
    /// TimeoutException.
    /// </summary>
    private const int DelayIfServiceResponseException = 10000;
    /// <summary>
    /// One minute. It is the back-off used when a ServerBusyException suggests zero milliseconds or
    /// an error message looks transient, and it is also passed to RequestsLimiter.
    /// </summary>
    private const int DefaultDelayIfServerBusyException = 60000;
    /// <summary>
    /// The outer loop in ExportMailboxToPst tests this with "&gt;", so the export may run eleven
    /// times in all. The item, page and id-page loops test it with "&gt;=", so they give up on the
    /// tenth consecutive failure.
    /// </summary>
    private const int MaxRetryAttemptsWhenGetEwsException = 10;
    /// <summary>
    /// Number of item ids asked for per FindItems call. It is also passed as the numeric argument
    /// to Utils.RepeatingRunAttempts in IncrementMissedItemClassCounter.
    /// </summary>
    private const int GetItemsIdPageSize = 1000;

    private const string ExchangeOnlineServiceUrl = @"https://outlook.office365.com/EWS/Exchange.asmx";

    /// <summary>
    /// 1024 * 1024 * 100 = 104,857,600 bytes. ProcessFolderItems writes an intermediate log line
    /// each time the bytes processed in a folder pass the next multiple of this.
    /// </summary>
    private const long SizeOfProcessedItemsPageForLogging = 1024 * 1024 * 100;
    /// <summary>
    /// This and the next two strings are matched case-insensitively against exception messages in
    /// ExportMailboxToPst. They decide whether an error is rethrown at once or the export is
    /// retried.
    /// </summary>
    public const string TheAccountDoesNotHavePermissionToImpersonateTheRequestedUser = "The account does not have permission to impersonate the requested user";

    public const string MailboxDoesNotHaveValidLicense = "doesn't have a valid license";
    public const string MaximumRequestsLengthExceed = "Maximum request length exceeded";
    /// <summary>
    /// Name of the subfolder added under the PST root on a new run. Every mailbox folder is created
    /// and looked up beneath it.
    /// </summary>
    private const string PrimaryPstMailboxFolder = "Primary Mailbox";
    private const long TotalLimitOfProcessingSize = -1;
    /// <summary>
    /// When a ServiceResponseException message contains this text, ExportMailboxToPst rethrows it
    /// instead of retrying.
    /// </summary>
    private const string AddressHasNoMailboxAssociatedWithIt = "address has no mailbox associated with it";
    private const string ExchangeOnlineResource = "https://outlook.office365.com";

    private readonly MicrosoftOnlineServicesProxy _mos;
    private readonly SecurityContext _securityContext;
    private readonly Defer<ISystemController> _systemController;
    private readonly ITaskManager _taskManager;

    private readonly IDbContextFactory _dbContextFactory;

    private long _allProcessedMessagesSize;
    /// <summary>
    /// Shared back-off in milliseconds. A nonzero value makes the next DelayThreadIfServerBusy call
    /// on any thread sleep. Writers take _pstLockObject, but the reads are not locked.
    /// </summary>
    private int _backOffMilliseconds;
    private IConfidentialClientApplication _confidentialClientApplication;
    /// <summary>
    /// Projection of the whole synced folder hierarchy, built once in CreateFoldersInPst. It is
    /// passed to every GetFolderIdFromPst call to match an EWS folder to its PST folder.
    /// </summary>
    private EwsFolderChange[] _ewsFoldersChanges;
    private string[] _ewsScopes;
    private ChangeCollection<FolderChange> _folderChangeCollection;

    /// <summary>
    /// Starts at 1000 / 5 = 200 items per property-load request. A timeout halves it while it is
    /// above 10: 200, 100, 50, 25, 12, then 6, where it stops. Nothing in this class raises it
    /// again, so the reduced size holds for all later folders and threads.
    /// </summary>
    private int _loadItemsPageSize = GetItemsIdPageSize / 5; // 200;

    /// <summary>
    /// One lock guards PST folder-id lookups, the writes handed to PstWritingQuery, and every
    /// assignment of _backOffMilliseconds.
    /// </summary>
    private readonly object _pstLockObject = new();
    private string _processInfoFileName;
    private HashSet<string> _processStateHash;
    /// <summary>
    /// Holds the ids recorded by earlier runs: item UniqueIds, and folder ids prefixed with
    /// "Folder#". Any item or folder found here is skipped without a server call.
    /// </summary>
    private string _pstFileName;
    private long _pstFileMaxSize;
    private PstWritingQuery _pstWritingQuery;
    private RequestsLimiter _requestsLimiter;
    private ThreadsCounter _threadsCounter;
    private DateTime? _timeOfCancelation;
    /// <summary>
    /// When false, a successful export deletes the process-info file, so the next run for the same
    /// names starts as a new process.
    /// </summary>
    private bool _dataForNextPstFileExists;

    /// <summary>
    /// Options for the current attempt. ProcessFolderItems and LoadPropertiesForNextItemsPage read
    /// the service, log action and progress manager from this field, not from parameters.
    /// </summary>
    private ProcessEwsMailboxOptions _processEwsMailboxOptions;

    public MailboxArchiveServiceEws(MicrosoftOnlineServicesProxy mos, SecurityContext securityContext,
        Defer<ISystemController> systemController, ITaskManager taskManager,
        IDbContextFactory dbContextFactory, long pstFileMaxSize)
    {
        _mos = mos;
        _securityContext = securityContext;
        _systemController = systemController;
        _taskManager = taskManager;
        _dbContextFactory = dbContextFactory;
        _pstFileMaxSize = pstFileMaxSize;
        _dataForNextPstFileExists = false;
    }

    // ReSharper disable once UnusedParameter.Global
    public ExchangeCredentials GetExchangeCredentials(AzurePolicyParameters azurePolicyParameters, OrganizationO365Settings o365Settings, IPasswordsController passwordController, int itemId)
    {
        if (passwordController == null)
        {
            throw new ArgumentNullException(nameof(passwordController));
        }

        // Both fields are cleared first, so a call without a tenant id leaves no client
        // application from an earlier call. GetExchangeService then hands nulls to
        // RequestsLimiter.
        _ewsScopes = null;
        _confidentialClientApplication = null;
        if (o365Settings != null)
        {
            if (o365Settings.TenantId.HasValue)
            {
                // The "D" format gives 32 hex digits in hyphen-separated groups, the form MSAL
                // accepts as a tenant id.
                var tenantId = o365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);
                var clientId = o365Settings.TenantApplicationClientId;
                // The client secret is looked up by item id and client id in the password store.
                var secret = passwordController.GetApplicationSecret(itemId, clientId);

                _confidentialClientApplication = ConfidentialClientApplicationBuilder.Create(clientId)
                    .WithClientSecret(secret)
                    .WithTenantId(tenantId)
                    .Build();
                // The "/.default" suffix asks Entra ID for every application permission already
                // granted to this app for the Outlook resource.
                _ewsScopes = new[]
                {
                    "https://outlook.office.com/.default"
                };
                _taskManager.Write("Authenticate an EWS application by using OAuth");
            }
        }

        // The result is null. What the call leaves behind is the two fields that
        // GetExchangeService reads later.
        return null;
    }

    /// <summary>
    /// Returns the number of items that could not be archived. A ServiceResponseException, or a
    /// message containing "Maximum request length exceeded", restarts the export after a delay.
    /// Each restart is a continued process, so finished folders and items are skipped.
    /// </summary>
    public int ExportMailboxToPst(ExportMailboxOptions exportMailboxOptions)
    {
        if (exportMailboxOptions == null)
        {
            throw new ArgumentNullException(nameof(exportMailboxOptions));
        }


        // These fields must be set before GetProcessState and CreateProcessInfoFile, because both
        // read them.
        _pstFileName = exportMailboxOptions.PstFileName;
        _processInfoFileName = exportMailboxOptions.ProcessInfoFileName;
        _pstWritingQuery = new PstWritingQuery(_mos, exportMailboxOptions.PstFileName, new FileNameContainer(_processInfoFileName), _taskManager);

        exportMailboxOptions.LogAction?.Invoke("Start ExportMailboxToPst. mailboxSmtpAddress: " + exportMailboxOptions.MailboxSmtpAddress + "; ", LogActionSeverity.Info);

        // The order matters. The state is read before the info file is created. Otherwise the file
        // would already exist and every run would look like a continued process.
        var processState = GetProcessState();
        CreateProcessInfoFile();

        var ewsExceptionCounter = 0;
        do
        {
            try
            {
                // A new service is built on every attempt. This also replaces _requestsLimiter, so
                // the retried run does not reuse the limiter of the failed one.
                var service = GetExchangeService(exportMailboxOptions.MailboxSmtpAddress, exportMailboxOptions.ExchangeCredentials);

                _processEwsMailboxOptions = new ProcessEwsMailboxOptions
                {
                    SmtpAddress = exportMailboxOptions.MailboxSmtpAddress,
                    Service = service,
                    LogAction = exportMailboxOptions.LogAction,
                    TotalItemsNumber = exportMailboxOptions.TotalItemNumber,
                    ProgressManager = new ProgressManager(exportMailboxOptions.NextItemsNumber),
                    MailboxType = exportMailboxOptions.MailboxType,
                    ProcessState = processState
                };

                var processEwsMailBox = ProcessEwsMailBox(_processEwsMailboxOptions);
                // Deleting the info file ends resumability. A later run with the same names is
                // then a new process, and GetProcessState throws FileExistsException if the PST is
                // still there.
                if (!_dataForNextPstFileExists)
                {
                    exportMailboxOptions.LogAction?.Invoke($"Deleting processInfo file '{_processInfoFileName}'", LogActionSeverity.Info);
                    _mos.FileDelete(new FileNameContainer(_processInfoFileName));
                }

                return processEwsMailBox;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (PstFileCorruptedException)
            {
                throw;
            }
            catch (WritePstException ex) when (PstFileCorruptedException.IsPstCorruption(ex))
            {
                exportMailboxOptions.LogAction?.Invoke("PST file is corrupted. Aborting archive. " +
                                                       "Re-run with 'Archive from scratch' to recreate the PST.", LogActionSeverity.Error);
                throw new PstFileCorruptedException(ex);
            }
            catch (WritePstException)
            {
                throw;
            }
            catch (Exception ex) when (PstFileCorruptedException.IsPstCorruption(ex))
            {
                exportMailboxOptions.LogAction?.Invoke("PST file is corrupted. Aborting archive. " +
                                                       "Re-run with 'Archive from scratch' to recreate the PST.", LogActionSeverity.Error);
                throw new PstFileCorruptedException(ex);
            }
            catch (Exception ex)
            {
                // Missing impersonation rights or a missing license do not change between
                // attempts, so these errors are rethrown before any logging or retry.
                if (ex.Message.Contains(TheAccountDoesNotHavePermissionToImpersonateTheRequestedUser, StringComparison.InvariantCultureIgnoreCase) ||
                    ex.Message.Contains(MailboxDoesNotHaveValidLicense, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw;
                }

                exportMailboxOptions.LogAction?.Invoke($"{ex}", LogActionSeverity.Error);

                // When the address has no mailbox, the error is logged and then rethrown without a
                // retry.
                if (ex is ServiceResponseException && ex.Message.Contains(AddressHasNoMailboxAssociatedWithIt, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw;
                }

                // Only ServiceResponseException, or any exception whose message says the request
                // length was exceeded, goes on to a retry. For example, an IOException with
                // another message is rethrown here.
                if (!(ex is ServiceResponseException) && !ex.Message.Contains(MaximumRequestsLengthExceed, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw;
                }

                // Pre-increment: failures 1 to 10 retry and the eleventh rethrows, so the export
                // runs at most eleven times.
                if (++ewsExceptionCounter > MaxRetryAttemptsWhenGetEwsException)
                {
                    throw;
                }

                exportMailboxOptions.LogAction?.Invoke($"Process will be repeated from start point after delay {DelayIfGetEwsException:N0}ms.", LogActionSeverity.Info);

                // This sleep makes no interruption point calls, so a cancellation is only noticed
                // once the five minutes are over.
                Thread.Sleep(DelayIfGetEwsException);
                // The retry resumes from the process-state file. CheckProcessState reopens or
                // rebuilds the PST first.
                processState = ProcessState.ContinuedProcess;
            }
        } while (true);
    }

    private void CreateProcessInfoFile()
    {
        // The file is created empty only when it is missing. Entries already in it from an
        // interrupted run are kept.
        if (!_mos.FileExists(new FileNameContainer(_processInfoFileName)))
        {
            _mos.FileCreate(new FileNameContainer(_processInfoFileName));
        }
    }

    private ProcessState GetProcessState()
    {
        // An existing info file means an earlier run did not finish, so this run continues it.
        var processStateInt =
            _mos.FileExists(new FileNameContainer(_processInfoFileName))
            ? ProcessState.ContinuedProcess
            : ProcessState.NewProcess;

        // A new run refuses to overwrite a PST left by a finished export. The caller has to remove
        // the file first.
        if (processStateInt == ProcessState.NewProcess && _mos.FileExists(new FileNameContainer(_pstFileName)))
        {
            throw new FileExistsException("File '" + _pstFileName + "' exists. Remove before operation.");
        }

        return processStateInt;
    }

    private ExchangeService GetExchangeService(string mailboxSmtpAddress, ExchangeCredentials exchangeCredentials)
    {
        // The service impersonates the target mailbox by SMTP address against the Exchange Online
        // endpoint. Its timeout is 500,000 ms, which is 500 seconds per request.
        var service = new ExchangeService(ExchangeVersion.Exchange2013_SP1)
        {
            Credentials = exchangeCredentials,
            TraceEnabled = false,
            TraceFlags = TraceFlags.EwsResponse,
            ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, mailboxSmtpAddress),
            Url = new Uri(ExchangeOnlineServiceUrl),
            Timeout = 500000
        };

        // The X-AnchorMailbox header routes Exchange Online requests to the server that hosts the
        // impersonated mailbox.
        service.HttpHeaders.Add("X-AnchorMailbox", mailboxSmtpAddress);

        // Every EWS request below goes through this limiter. Creating it here ties it to the
        // service of the current attempt.
        _requestsLimiter = new RequestsLimiter(service, _ewsScopes, _confidentialClientApplication, DefaultDelayIfServerBusyException, 25);

        return service;
    }

    private int ProcessEwsMailBox(ProcessEwsMailboxOptions options)
    {
        // This must come before the hash is loaded. A PST that cannot be opened turns the run into
        // a new process, and the state passed to GetExportMailboxProcessStateHash changes with it.
        options.ProcessState = CheckProcessState(options.LogAction, options.ProcessState);
        var badItemsNumber = 0;
        // Loaded into a HashSet so the per-item lookups in the worker threads are constant-time.
        _processStateHash = _mos.GetExportMailboxProcessStateHash(_processInfoFileName, (int)options.ProcessState).ToHashSet();
        var exceptionInProcess = false;
        OperationCanceledException operationCanceledException = null;

        try
        {
            // Only a new run creates the PST and the root subfolder. A continued run writes into
            // the existing structure.
            if (options.ProcessState == ProcessState.NewProcess)
            {
                _mos.PersonalStorageCreate(new FileNameContainer(_pstFileName));
                _mos.PersonalStorageRootFolderAddSubFolder(_pstFileName, PrimaryPstMailboxFolder);
            }

            var mailbox = new Mailbox(options.SmtpAddress);

            // A user mailbox is read from the message folder root. Any other mailbox type is read
            // from the archive recoverable-items root.
            var wellKnownFolderName = options.MailboxType == ExchangeOnlineMailboxType.UserMailbox ? WellKnownFolderName.MsgFolderRoot : WellKnownFolderName.ArchiveRecoverableItemsRoot;

            var folderId = new FolderId(wellKnownFolderName, mailbox);
            options.LogAction?.Invoke($"service.SyncFolderHierarchy.", LogActionSeverity.Info);
            // With a null sync state, SyncFolderHierarchy reports every folder under the given
            // root as a change. The result is stored because CreateFoldersInPst and
            // GetNotEmptyEwsFolders both walk it.
            _folderChangeCollection = _requestsLimiter.RunRequest(() => options.Service.SyncFolderHierarchy(folderId, PropertySet.FirstClassProperties, null));

            options.LogAction?.Invoke($"GetNotEmptyFolders.", LogActionSeverity.Info);
            var notEmptyFolders = GetNotEmptyEwsFolders();
            // Folders are created in the PST before any thread starts, so every later
            // GetFolderIdFromPst call finds its target.
            CreateFoldersInPst(options.LogAction, notEmptyFolders);

            if (notEmptyFolders.Any())
            {
                var maxThreadsNumber = 4;
                // If the settings object is null, 4 is used. If the key is missing, GetInt returns
                // 0. With 0, otherThreadsCount becomes Math.Max(-1, 0) = 0, and every folder goes
                // to the single thread for the remaining folders.
                _securityContext.ExecuteBehalf(1, () => maxThreadsNumber = _systemController.Value.GetSystemSettings("MultithreadingSettings")?.GetInt("MaxThreadsNumber", 0) ?? 4);

                var otherThreadsCount = Math.Max(maxThreadsNumber - 1, 0); // all threads number without current thread

                // Largest folders come first, so the ones given a thread of their own are the
                // biggest. Example with a setting of 4 and 10 folders: the 3 largest get one
                // thread each, and the other 7 share a fourth thread.
                notEmptyFolders = notEmptyFolders.OrderByDescending(f => f.TotalCount).ToList();
                var totalItemsNumber = notEmptyFolders.Sum(f => f.Folder.TotalCount);
                // The IPF.Note total is only logged. The full total is what gets reported through
                // TotalItemsNumber.
                var mailFoldersItemsNumber = notEmptyFolders.Where(f => f.Folder.FolderClass == @"IPF.Note").Sum(f => f.Folder.TotalCount);

                options.LogAction?.Invoke($"Total number of messages in all Mailbox folders = {totalItemsNumber:N0}, " +
                                          $"in MailFolders = {mailFoldersItemsNumber}", LogActionSeverity.Info);
                options.TotalItemsNumber?.Invoke(totalItemsNumber);

                _threadsCounter = new ThreadsCounter();
                var threads = new List<Thread>();
                // One thread per folder, for the first otherThreadsCount folders in size order.
                foreach (var folder in notEmptyFolders.Take(otherThreadsCount).Select(f => f.Folder))
                {
                    var thread = _taskManager.CreateSubThread(() =>
                    {
                        try
                        {
                            // Exceptions are not allowed to leave the thread. They are recorded in
                            // the captured flags and turned into an exception on this thread once
                            // the wait loop ends.
                            badItemsNumber += ProcessFoldersCollection(options.Service, options.LogAction, new[] { folder });
                            _taskManager.InterruptionPoint();
                        }
                        catch (OperationCanceledException opEx)
                        {
                            exceptionInProcess = true;
                            operationCanceledException = opEx;
                            // The time of cancellation lets the wait loop call InterruptionPoint
                            // on this thread a minute later, even if other workers are still
                            // running.
                            _timeOfCancelation = DateTime.Now;
                        }
                        catch (Exception)
                        {
                            exceptionInProcess = true;
                        }

                        // This runs after either catch block, so the counter drops whether the
                        // folder finished or failed.
                        _threadsCounter.RemoveThread();
                    });
                    // AddThread runs before Start, so a fast thread cannot call RemoveThread
                    // before it has been counted.
                    _threadsCounter.AddThread();
                    threads.Add(thread);
                    thread.Start();
                }


                // Every folder beyond the first otherThreadsCount is processed in order on one
                // more thread.
                var otherFolders = notEmptyFolders.Skip(otherThreadsCount).Select(f => f.Folder).ToArray();
                if (otherFolders.Any())
                {
                    var thread = _taskManager.CreateSubThread(() =>
                    {
                        try
                        {
                            badItemsNumber += ProcessFoldersCollection(options.Service, options.LogAction, otherFolders);
                            _taskManager.InterruptionPoint();
                        }
                        catch (OperationCanceledException opEx)
                        {
                            exceptionInProcess = true;
                            operationCanceledException = opEx;
                            _timeOfCancelation = DateTime.Now;
                        }
                        catch (Exception)
                        {
                            exceptionInProcess = true;
                        }

                        _threadsCounter.RemoveThread();
                    });
                    _threadsCounter.AddThread();
                    threads.Add(thread);
                    thread.Start();
                }

                // The current thread does no folder work. It polls every 10 seconds until the
                // counter reaches zero or no thread is alive.
                while (_threadsCounter.GetThreadsCount() > 0 && threads.Exists(t => t.IsAlive))
                {
                    Thread.Sleep(DelayIfServiceResponseException);
                    if (_timeOfCancelation.HasValue && DateTime.Now - _timeOfCancelation > TimeSpan.FromMinutes(1))
                    {
                        _taskManager.InterruptionPoint();
                    }
                }

                // FinishWriteToPst runs only after every worker has stopped, so no thread hands it
                // a message afterwards. It also runs when a worker failed, before that failure is
                // rethrown below.
                _taskManager.InterruptionPoint();
                _pstWritingQuery.FinishWriteToPst(options.LogAction);
            }
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            // The log line adds the exception type and, for an AggregateException, the types of
            // its inner exceptions.
            var exceptionTypeWithInner = GetExceptionTypeWithInner(ex);

            options.LogAction?.Invoke($"{ex.Message} {exceptionTypeWithInner}", LogActionSeverity.Error);
            throw;
        }

        // A cancellation captured from a worker takes priority. Any other worker failure becomes a
        // generic ApplicationException, and its details are only in the log.
        if (exceptionInProcess)
        {
            if (operationCanceledException != null)
            {
                throw operationCanceledException;
            }
            throw new ApplicationException("One of Threads failed by exception. Look log for details.");
        }

        return badItemsNumber;
    }

    private void CreateFoldersInPst(Action<string, LogActionSeverity> logAction, IEnumerable<FolderWithMessageCounter> folders)
    {
        logAction?.Invoke("CreateFoldersInPst. Start", LogActionSeverity.Info);

        _taskManager.InterruptionPoint();
        // Only non-empty folders are created. The change array built next covers the whole
        // hierarchy, empty folders included, and is kept in _ewsFoldersChanges for later id
        // lookups.
        var ewsFolders = folders.Select(f => new EwsFolder
        {
            DisplayName = f.Folder.DisplayName,
            FolderClass = f.Folder.FolderClass,
            ParentFolderId = f.Folder.ParentFolderId.UniqueId
        }).ToArray();

        _ewsFoldersChanges = _folderChangeCollection.Select(c => new EwsFolderChange
        {
            Folder = new EwsFolder { DisplayName = c.Folder.DisplayName, ParentFolderId = c.Folder.ParentFolderId.UniqueId, FolderClass = c.Folder.FolderClass },
            FolderId = c.FolderId.UniqueId
        }).ToArray();

        // When no folder has items, the PST is left untouched, but _ewsFoldersChanges is still
        // set.
        if (ewsFolders.Any())
        {
            _mos.CreateFoldersInPst(_pstFileName, ewsFolders, _ewsFoldersChanges, PrimaryPstMailboxFolder);
        }
        logAction?.Invoke("CreateFoldersInPst. End", LogActionSeverity.Info);
    }

    private ProcessState CheckProcessState(Action<string, LogActionSeverity> logAction, ProcessState processState)
    {
        // A continued run first checks that the existing PST opens. Any failure deletes the PST,
        // keeps or recreates the info file, and restarts as a new process.
        if (processState == ProcessState.ContinuedProcess)
        {
            try
            {
                _mos.PersonalStorageTryOpen(new FileNameContainer(_pstFileName));
            }
            catch (Exception)
            {
                _mos.FileDelete(new FileNameContainer(_pstFileName));
                _mos.FileCreate(new FileNameContainer(_processInfoFileName));
                processState = ProcessState.NewProcess;
                logAction?.Invoke("Corrupted PST file is cleared. Process is starting from begin.", LogActionSeverity.Info);
            }
        }

        return processState;
    }

    private List<FolderWithMessageCounter> GetNotEmptyEwsFolders()
    {
        var folders = new List<Folder>();
        // The default first-class properties plus WellKnownFolderName, which ActualFoldersFilter
        // tests.
        var propertySet = new PropertySet(BasePropertySet.FirstClassProperties) { FolderSchema.WellKnownFolderName };
        foreach (var fc in _folderChangeCollection)
        {
            _taskManager.InterruptionPoint();
            try
            {
                // The async Load is run to completion synchronously, inside the request limiter.
                _requestsLimiter.RunRequest(() => Task.Run(async () => await fc.Folder.Load(propertySet)).Wait());
                folders.Add(fc.Folder);
            }
            catch (Exception ex)
            {
                // Folders that report an uninitialized search folder are dropped. For any other
                // error the folder is loaded again with its default properties. If that second
                // load also fails, the exception leaves this method.
                if (!ex.Message.Contains("The search folder is not initialized", StringComparison.InvariantCultureIgnoreCase))
                {
                    _requestsLimiter.RunRequest(() => Task.Run(async () => await fc.Folder.Load()).Wait());
                    folders.Add(fc.Folder);
                }
            }
        }

        // The filter runs after loading, because TotalCount, WellKnownFolderName and DisplayName
        // are only filled in by Load.
        return folders.Where(ActualFoldersFilter).Select(f => new FolderWithMessageCounter(f, f.TotalCount)).ToList();
    }

    private static bool ActualFoldersFilter(Folder f)
    {
        // A folder is kept only if it has items, is not the admin audit log folder, and is not
        // named "Files" or "AllItems". For example, an "AllItems" folder holding 5,000 items is
        // still skipped.
        return f.TotalCount > 0 &&
               f.WellKnownFolderName != WellKnownFolderName.AdminAuditLogs &&
               f.DisplayName != "Files" &&
               f.DisplayName != "AllItems";
    }

    /// <summary>
    /// Returns the number of items not archived across the given folders, computed per folder as
    /// total count minus processed count. The folders are processed one after another on the
    /// calling thread.
    /// </summary>
    private int ProcessFoldersCollection(ExchangeService service, Action<string, LogActionSeverity> logAction, Folder[] ewsFolders)
    {
        var badItemsNumber = 0;
        var sw = Stopwatch.StartNew();
        foreach (var ewsFolder in ewsFolders)
        {
            _taskManager.InterruptionPoint("MailFolderName: " + ewsFolder.DisplayName);
            // Stores the folder name in a named per-thread data slot, where any code running on
            // this thread can read it.
            Thread.SetData(Thread.GetNamedDataSlot("MailFolderName"), ewsFolder.DisplayName);

            var folderTotalItemsCount = 0;
            var ewsFolderProcessedItems = 0;
            try
            {
                folderTotalItemsCount = ewsFolder.TotalCount;
                logAction?.Invoke($"Total Folder Items number:{folderTotalItemsCount};", LogActionSeverity.Info);
                sw.Restart();
                long totalProcessedItemsSize = 0;

                // A folder recorded with the "Folder#" prefix counts as finished, and its items
                // are not read again.
                if (!_processStateHash.Contains("Folder#" + ewsFolder.Id.UniqueId))
                {
                    string folderIdFromPst;
                    // The PST lookup shares the lock used for writes, since several threads use
                    // the same PST file.
                    lock (_pstLockObject)
                    {
                        folderIdFromPst = _mos.GetFolderIdFromPst(_pstFileName, PrimaryPstMailboxFolder, _ewsFoldersChanges, new EwsFolder
                        {
                            DisplayName = ewsFolder.DisplayName, FolderClass = ewsFolder.FolderClass, ParentFolderId = ewsFolder.ParentFolderId.UniqueId
                        });
                    }

                    totalProcessedItemsSize = ProcessFolderItems(folderIdFromPst, ewsFolder, service, logAction, out ewsFolderProcessedItems);
                    // The folder is marked finished only after all its items have been handled. If
                    // a run stops partway through, the folder is read again and only its items
                    // already in the hash are skipped.
                    _pstWritingQuery.AddProcessedFolder("Folder#" + ewsFolder.Id.UniqueId);
                }
                else
                {
                    // A finished folder counts as fully processed, adds nothing to the missed
                    // count, and moves progress forward by its whole total.
                    ewsFolderProcessedItems = folderTotalItemsCount;
                    _processEwsMailboxOptions.ProgressManager.IncreaseProgressIndicatorCounter(folderTotalItemsCount);
                }

                sw.Stop();

                // Rate example: 10,240,000 bytes in 5,000 ms gives 10,000 Kb / 5 s = 2,000 Kb/s.
                // Nothing is logged when no bytes were written, for example in a skipped folder.
                if (totalProcessedItemsSize > 0)
                {
                    logAction?.Invoke("Folder is PROCESSED: " +
                                      $"Missed items={folderTotalItemsCount - ewsFolderProcessedItems}; " +
                                      $"Items total size={totalProcessedItemsSize / 1024:N0}Kb; " +
                                      $"Spent time={sw.ElapsedMilliseconds:N0}ms; " +
                                      $"{totalProcessedItemsSize / 1024f / (sw.ElapsedMilliseconds / 1000f):N0}Kb/s", LogActionSeverity.Info);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                sw.Stop();
                var exceptionTypeWithInner = GetExceptionTypeWithInner(ex);
                logAction?.Invoke($"FoldersLevel: {ex.Message}. {exceptionTypeWithInner}", LogActionSeverity.Error);
                throw;
            }
            // Example: a folder of 500 items where 497 were handled adds 3. Items skipped because
            // of errors are never counted as processed, so they end up here.
            badItemsNumber += folderTotalItemsCount - ewsFolderProcessedItems;
        }

        sw.Reset();

        return badItemsNumber;
    }

    /// <summary>
    /// Pages through the folder by offset, 1,000 ids at a time. Each page is then loaded in windows
    /// of _loadItemsPageSize and each item is saved in turn. Returns the sum of item.Size for the
    /// items written, and returns the processed count through the out parameter.
    /// </summary>
    private long ProcessFolderItems(string folderIdFromPst, Folder ewsFolder, ExchangeService service, Action<string, LogActionSeverity> logAction, out int ewsFolderProcessedItems)
    {
        ewsFolderProcessedItems = 0;
        var sw = Stopwatch.StartNew();
        // FindItems only needs ids. The full properties below are loaded later per window, which
        // keeps each id page small.
        var itemView = new ItemView(GetItemsIdPageSize) { PropertySet = PropertySet.IdOnly, Offset = 0 };
        // The properties needed to rebuild a mail message in GetMapiMessage without binding to the
        // item again. Other item classes bind again with MIME content in their own save methods.
        var propertySet = new PropertySet(BasePropertySet.IdOnly)
        {
            ItemSchema.Subject,
            ItemSchema.InReplyTo,
            ItemSchema.Body,
            ItemSchema.DateTimeSent,
            ItemSchema.DisplayTo,
            ItemSchema.Importance,
            EmailMessageSchema.From,
            EmailMessageSchema.ToRecipients,
            EmailMessageSchema.BccRecipients,
            ItemSchema.DateTimeCreated,
            EmailMessageSchema.CcRecipients,
            ItemSchema.UniqueBody,
            ItemSchema.HasAttachments,
            ItemSchema.Attachments,
            ItemSchema.ItemClass,
            ItemSchema.Size
        };

        var ewsExceptionCounter = 0;
        long totalItemsSize = 0;
        // Starts at 1, so the first intermediate log line appears after more than 100 MB.
        var pageCounter = 1;
        var hasElementsToProcess = true;
        while (hasElementsToProcess)
        {
            // A failed id page returns false with the offset unchanged, so the same page is asked
            // for again. GetNextItemsIdsPage throws after ten consecutive failures.
            if (GetNextItemsIdsPage(ewsFolder, logAction, itemView, out var findResults, ref ewsExceptionCounter))
            {
                var processedItems = 0;
                do
                {
                    // Waits out any back-off set by another thread before this window's request.
                    DelayThreadIfServerBusy(logAction);
                    // When this returns false, the do loop repeats with processedItems unchanged,
                    // unless every item in the window was already recorded.
                    if (LoadPropertiesForNextItemsPage(ewsFolder, ref ewsFolderProcessedItems, findResults, propertySet, out var pageItems, ref processedItems, ref ewsExceptionCounter))
                    {
                        foreach (var item in pageItems)
                        {
                            var repeatProcessItem = false;
                            do
                            {
                                // Current folder, folder count, position in the id page, window
                                // size and page size are included in the interruption message.
                                var onTimeoutMessage = $"'{ewsFolder.DisplayName}', {ewsFolderProcessedItems}, {processedItems}, {pageItems.Length}, {findResults.Items.Count}";
                                try
                                {
                                    _taskManager.InterruptionPoint(onTimeoutMessage);
                                    // Items recorded by an earlier run are not written again, but
                                    // they still count as processed and still advance progress.
                                    if (!_processStateHash.Contains(item.Id.UniqueId))
                                    {
                                        DelayThreadIfServerBusy(logAction);
                                        var processButSize = 0;
                                        processButSize = SaveDataToPst(folderIdFromPst, item, service, logAction);
                                        totalItemsSize += processButSize;
                                    }
                                    ewsFolderProcessedItems++;
                                    _processEwsMailboxOptions.ProgressManager.IncreaseProgressIndicatorCounter(1);
                                    //prevent many executions one item in cycle
                                    repeatProcessItem = true;
                                }
                                catch (OperationCanceledException)
                                {
                                    throw;
                                }
                                catch (Exception ex)
                                {
                                    // Classifies the error. A property error gives isCatch false
                                    // and no repeat. A ServerBusyException, a timeout, or a
                                    // transient message asks for a repeat after the shared
                                    // back-off.
                                    var isCatch = ProcessEwsException(ex, "#WARNING#1.ItemLevel: :" + item.ItemClass + ":" + item.Subject, logAction, out var repeatRequired, LogActionSeverity.Warning);

                                    // Leaving without setting repeatProcessItem skips the item. It
                                    // is not counted as processed, so it shows up in the folder's
                                    // missed count.
                                    if (!repeatRequired)
                                    {
                                        break;
                                    }

                                    if (isCatch)
                                    {
                                        ewsExceptionCounter++;
                                    }

                                    // This counter is shared with the page-level requests and is
                                    // reset by the next successful property load. Once it reaches
                                    // 10 the item is given up.
                                    if (ewsExceptionCounter >= MaxRetryAttemptsWhenGetEwsException)
                                    {
                                        break;
                                    }
                                }
                            } while (!repeatProcessItem);

                            // Example: 105 MB processed with pageCounter at 1 passes 104,857,600,
                            // so a line is logged and the next one waits for more than 200 MB.
                            if (totalItemsSize > pageCounter * SizeOfProcessedItemsPageForLogging)
                            {
                                pageCounter++;
                                logAction?.Invoke($"Folder intermediate result: Items processed={ewsFolderProcessedItems} " +
                                                  $"Total items size={totalItemsSize / 1024 / 1024:N0}Mb; " +
                                                  $"Spent time={sw.ElapsedMilliseconds:N0}ms; {(totalItemsSize) / 1024f / (sw.ElapsedMilliseconds / 1000f):N0}Kb/s",
                                    LogActionSeverity.Info);
                            }
                        }
                        // LoadPropertiesForNextItemsPage advances the cursor by the size of the
                        // window it took, not by the number of items actually returned, so a page
                        // that lost errored items still counts as fully covered. When the
                        // TimeoutException branch halves _loadItemsPageSize and returns false, the
                        // cursor is not advanced, and the same window is retried with the smaller size.
                    }
                } while (findResults.Items.Count > processedItems);

                // The offset advances by the number of ids actually returned, so a short last page
                // still ends at the right position.
                itemView.Offset += findResults.Items.Count;
                hasElementsToProcess = findResults.MoreAvailable;
            }
        }
        sw.Reset();

        return totalItemsSize;
    }

    private bool LoadPropertiesForNextItemsPage(Folder ewsFolder, ref int ewsFolderProcessedItems, FindItemsResults<Item> findResults, PropertySet propertySet,
        out Item[] pageItems, ref int processedItems, ref int ewsExceptionCounter)
    {
        // Example: with 1,000 ids found, 400 already handled and a window of 200, this takes ids
        // 400 to 599.
        pageItems = findResults.Items.Skip(processedItems).Take(_loadItemsPageSize).ToArray();
        var windowLength = pageItems.Length;
        // If every item in the window is already recorded in the process-state file from an
        // earlier run, no server request is made. The counters move forward here and false is
        // returned, so they are not advanced a second time. This is how a resumed export skips
        // finished pages cheaply.
        if (Array.TrueForAll(pageItems, item => _processStateHash.Contains(item.Id.UniqueId)))
        {
            _processEwsMailboxOptions.ProgressManager.IncreaseProgressIndicatorCounter(pageItems.Length);
            processedItems += pageItems.Length;
            ewsFolderProcessedItems += pageItems.Length;
            return false;
        }

        try
        {
            var items = pageItems;
            var ewsResult = _requestsLimiter.RunRequest(() =>
            {
                DelayThreadIfServerBusy(_processEwsMailboxOptions.LogAction);
                return _processEwsMailboxOptions.Service.LoadPropertiesForItems(items, propertySet);
            });
            // Failed responses are dropped from the window. They are counted in progress but not
            // as processed, so they add to the missed count.
            pageItems = ewsResult.Where(r => r.Result != ServiceResult.Error).Select(r => (r as GetItemResponse)?.Item).ToArray();

            // If an error says the request timed out, this throws TimeoutException. The throw is
            // inside the try, so it reaches the TimeoutException handler below and the window size
            // is halved.
            LogResultErrorsIfExists(_processEwsMailboxOptions.LogAction, _processEwsMailboxOptions.ProgressManager, ewsResult);
            // Any successful load ends a run of failures, including the item-level retries that
            // share this counter.
            ewsExceptionCounter = 0;
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (TimeoutException)
        {
            // At 10 or fewer the handler does nothing. Control then falls through to the end of
            // the method: the window counts as covered and true is returned, with pageItems still
            // holding the items as FindItems returned them.
            if (_loadItemsPageSize > 10)
            {
                _loadItemsPageSize = _loadItemsPageSize / 2;
                _processEwsMailboxOptions.LogAction?.Invoke($"Load properties for next page of Items will be repeated with PageSize={_loadItemsPageSize}", LogActionSeverity.Warning);
                return false;
            }
        }
        catch (Exception ex)
        {
            // Once ten consecutive failures are reached, the log entry becomes an Error and the
            // exception is rethrown to the folder level.
            ewsExceptionCounter++;
            ProcessEwsException(ex,
                $"#EWSERROR#2: {ewsFolder.FolderClass}: " +
                $"pageSize={_loadItemsPageSize} " +
                $"Folder processed items={ewsFolderProcessedItems}",
                _processEwsMailboxOptions.LogAction,
                out _, ewsExceptionCounter >= 10 ? LogActionSeverity.Error : LogActionSeverity.Warning);

            if (ewsExceptionCounter >= MaxRetryAttemptsWhenGetEwsException)
            {
                throw;
            }

            // Returns false without moving processedItems, so the same window is requested again.
            return false;
        }

        processedItems += windowLength;
        return true;
    }

    private bool GetNextItemsIdsPage(Folder ewsFolder, Action<string, LogActionSeverity> logAction, ItemView itemView, out FindItemsResults<Item> findResults, ref int ewsExceptionCounter)
    {
        try
        {
            DelayThreadIfServerBusy(logAction);
            // The back-off wait runs again inside the delegate, so it also covers the moment the
            // request is actually made.
            findResults = _requestsLimiter.RunRequest(() =>
            {
                DelayThreadIfServerBusy(logAction);
                return ewsFolder.FindItems(itemView);
            });
            // A successful id page resets the counter shared with the property loads and item
            // saves of this folder.
            ewsExceptionCounter = 0;
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            ewsExceptionCounter++;
            ProcessEwsException(ex,
                "#EWSERROR#1: " + ewsFolder.FolderClass, logAction, out _, ewsExceptionCounter >= MaxRetryAttemptsWhenGetEwsException ? LogActionSeverity.Error : LogActionSeverity.Warning);
            if (ewsExceptionCounter >= MaxRetryAttemptsWhenGetEwsException)
            {
                throw;
            }

            findResults = null;
            return false;
        }

        return true;
    }

    private static void LogResultErrorsIfExists(Action<string, LogActionSeverity> logAction, ProgressManager progressManager, ServiceResponseCollection<ServiceResponse> result)
    {
        // Each failed response counts as one progress step. The first error whose message contains
        // "request timed out" stops the loop by throwing, and later errors in the same response
        // are not logged.
        foreach (var resultItem in result.Where(r => r.Result == ServiceResult.Error))
        {
            progressManager.IncreaseProgressIndicatorCounter(1);

            var msg = $"#BAD_ITEM# error: {resultItem.ErrorMessage}. Requested page size = {result.Count}";
            logAction?.Invoke(msg, LogActionSeverity.Warning);
            if (msg.Contains("request timed out", StringComparison.InvariantCultureIgnoreCase))
            {
                throw new TimeoutException(msg);
            }

            LogErrorDetailsAndProperties(logAction, resultItem);
        }
    }

    private static void LogErrorDetailsAndProperties(Action<string, LogActionSeverity> logAction, ServiceResponse response)
    {
        // Logs each error detail and each error property of a failed response as a separate
        // warning.
        foreach (var pair in response.ErrorDetails)
        {
            logAction?.Invoke($"#BAD_ITEM# detail: " + pair.Key + ":" + pair.Value, LogActionSeverity.Warning);
        }

        foreach (var prop in response.ErrorProperties)
        {
            logAction?.Invoke($"#BAD_ITEM# property: {prop}", LogActionSeverity.Warning);
        }
    }

    /// <summary>
    /// Returns false only for ServiceObjectPropertyException, which the item loop uses to keep that
    /// failure off the retry counter. repeatRequired reports whether the caller should try again
    /// after the shared back-off.
    /// </summary>
    private bool ProcessEwsException(Exception exception, string messageForLog,
        Action<string, LogActionSeverity> logAction, out bool repeatRequired, LogActionSeverity messageSeverity)
    {
        var isCatchedExceptionLogSeverity = messageSeverity;
        repeatRequired = false;
        var isCatch = true;
        switch (exception)
        {
            // PST write failures are never absorbed here. They are logged as errors and thrown
            // back to the folder and export levels.
            case WritePstException:
            {
                logAction?.Invoke(exception.Message + " " + exception.GetType().FullName, LogActionSeverity.Error);
                throw exception;
            }
            // A missing or unreadable property will not change on a retry, so repeatRequired stays
            // false.
            case ServiceObjectPropertyException opEx:
                messageForLog += "; property '" + opEx.Name + "'";
                isCatch = false;
                break;
            case AggregateException aggregateException:
                ProcessAggregateException(exception, messageForLog, ref repeatRequired, aggregateException);
                break;
            // A timeout asks for a repeat and sets a 10-second back-off, unless a back-off is
            // already pending.
            case TimeoutException:
                SetCurrentDelayValue(DelayIfServiceResponseException);
                repeatRequired = true;
                break;
            default:
                repeatRequired = OtherExceptionsDelayRequired(exception, repeatRequired);
                break;
        }

        var exceptionTypeWithInner = GetExceptionTypeWithInner(exception);
        // The log entry uses the severity chosen by the caller, even when a PST error has been
        // logged separately.
        logAction?.Invoke($"{messageForLog}. {exceptionTypeWithInner}. {exception.Message}", isCatchedExceptionLogSeverity);
        return isCatch;
    }

    private void ProcessAggregateException(Exception exception, string messageForLog, ref bool repeatRequired,
        AggregateException aggregateException)
    {
        // Each inner exception is checked. Once repeatRequired is true it stays true, because
        // OtherExceptionsDelayRequired returns its input when no message matches.
        foreach (var innerException in aggregateException.InnerExceptions)
        {
            switch (innerException)
            {
                case ServerBusyException busyEx:
                    lock (_pstLockObject)
                    {
                        // The server's suggestion replaces any pending back-off, even a longer
                        // one. A suggestion of 0 becomes 60,000 ms.
                        _backOffMilliseconds = busyEx.BackOffMilliseconds;
                        if (_backOffMilliseconds == 0)
                        {
                            _backOffMilliseconds = DefaultDelayIfServerBusyException;
                        }
                    }

                    messageForLog += $" suggested BackOffMilliseconds={busyEx.BackOffMilliseconds}";
                    repeatRequired = true;
                    break;
                default:
                    // The message tested here is the outer AggregateException's message, not the
                    // inner exception's.
                    repeatRequired = OtherExceptionsDelayRequired(exception, repeatRequired);
                    break;
            }
        }
    }

    private bool OtherExceptionsDelayRequired(Exception exception, bool repeatRequired)
    {
        // These messages mark conditions that usually pass, so the caller is asked to repeat after
        // a 60-second back-off.
        if (exception.Message.Contains("Try again later", StringComparison.InvariantCultureIgnoreCase) ||
            exception.Message.Contains("Unable to read data from the transport connection", StringComparison.InvariantCultureIgnoreCase) ||
            exception.Message.Contains("connected host has failed to respond", StringComparison.InvariantCultureIgnoreCase) ||
            exception.Message.Contains("(The mailbox database is temporarily unavailable", StringComparison.InvariantCultureIgnoreCase))
        {
            SetCurrentDelayValue(DefaultDelayIfServerBusyException);
            return true;
        }

        return repeatRequired;
    }

    private void SetCurrentDelayValue(int defaultDelay)
    {
        // Only an empty back-off is filled in, so a longer value suggested by the server is not
        // shortened. The check happens before the lock is taken.
        if (_backOffMilliseconds == 0)
        {
            lock (_pstLockObject)
            {
                _backOffMilliseconds = defaultDelay;
            }
        }
    }

    private void DelayThreadIfServerBusy(Action<string, LogActionSeverity> logAction)
    {
        // Sleeps in 10-second steps, calling InterruptionPoint after each step. The condition
        // reads the shared field on every step, so a back-off cleared or changed by another thread
        // ends or stretches this wait. Example: 15,000 ms gives two steps, about 20 seconds.
        if (_backOffMilliseconds > 0)
        {
            var message = $"Thread will sleep {_backOffMilliseconds}ms";
            logAction?.Invoke(message, LogActionSeverity.Info);
            var currentBackOff = 0;
            while (currentBackOff < _backOffMilliseconds)
            {
                Thread.Sleep(DelayIfServiceResponseException);
                currentBackOff += DelayIfServiceResponseException;
                _taskManager.InterruptionPoint(message ?? "");
            }

            // Clearing after the wait lets the next request go ahead. Other threads still in their
            // own wait loop then stop after their current step.
            lock (_pstLockObject)
            {
                _backOffMilliseconds = 0;
            }
        }
    }

    private static string GetExceptionTypeWithInner(Exception exception)
    {
        // Example result for a busy server:
        // "System.AggregateException->Microsoft.Exchange.WebServices.Data.ServerBusyException;".
        var exceptionTypeWithInner = new StringBuilder(exception.GetType().FullName);
        switch (exception)
        {
            case AggregateException aggregateException:
                exceptionTypeWithInner.Append(@"->");
                foreach (var innerException in aggregateException.InnerExceptions)
                {
                    exceptionTypeWithInner.Append(innerException.GetType().FullName + ";");
                }

                break;
        }

        return exceptionTypeWithInner.ToString();
    }


    private int SaveDataToPst(string folderIdFromPst, Item item, ExchangeService service, Action<string, LogActionSeverity> logAction)
    {
        // When no PST folder was found, nothing is written and 0 is returned. The caller still
        // counts the item as processed.
        if (folderIdFromPst != null)
        {
            // Classes must match exactly. For example, "IPM.Note.SMIME" is not handled as mail and
            // goes to the default branch.
            switch (item.ItemClass)
            {
                case "IPM.Note":
                    SaveMailMessageToPst(folderIdFromPst, item, service, logAction);
                    return item.Size;
                case "IPM.Appointment":
                    SaveCalendarToPst(folderIdFromPst, item, service, logAction);
                    return item.Size;
                case "IPM.Contact":
                    SaveContactToPst(folderIdFromPst, item, service, logAction);
                    return item.Size;
                case "IPM.Task":
                    SaveTaskToPst(folderIdFromPst, item, service, logAction);
                    return item.Size;
                // An unsupported class is bound with its MIME content and recorded in the
                // database. It is not written to the PST and adds 0 bytes.
                default:
                    try
                    {
                        var itemForSaving = _requestsLimiter.RunRequest(() =>
                        {
                            DelayThreadIfServerBusy(logAction);
                            return Item.Bind(service, item.Id, new PropertySet(BasePropertySet.FirstClassProperties, ItemSchema.MimeContent));
                        });
                        IncrementMissedItemClassCounter(itemForSaving, logAction);
                    }
                    catch (Exception ex) when (ex.Message.Contains("The mailbox database is temporarily unavailable", StringComparison.InvariantCultureIgnoreCase))
                    {
                        //do nothing
                    }

                    break;
            }
        }

        return 0;
    }

    private void SaveTaskToPst(string folderIdFromPst, Item item, ExchangeService service, Action<string, LogActionSeverity> logAction)
    {
        // ReminderDueBy is asked for along with the MIME content. The result is cast to an EWS
        // Task, so GetMapiTask gets the task-specific properties.
        var task = _requestsLimiter.RunRequest(() =>
        {
            DelayThreadIfServerBusy(logAction);
            var propertySet = new PropertySet(BasePropertySet.FirstClassProperties, ItemSchema.MimeContent, ItemSchema.ReminderDueBy);
            return Item.Bind(service, item.Id, propertySet);
        }) as Microsoft.Exchange.WebServices.Data.Task;

        using var mapiTask = GetMapiTask(task, task.MimeContent.Content);
        using (var stream = new MemoryStream())
        {
            mapiTask.Save(stream, TaskSaveFormat.Msg);
            // The write is passed the shared lock object, so several threads writing to one PST
            // are serialized.
            _pstWritingQuery.WriteToPst(new MessageForSavingToPst
            {
                FolderId = folderIdFromPst,
                SendingState = false,
                Message = stream.ToArray(),
                FolderClass = "IPF.Task",
                MessageClass = "IPM.Task",
                MessageId = item.Id.UniqueId,
            }, _pstLockObject, logAction);
        }
    }

    private void SaveContactToPst(string folderIdFromPst, Item item, ExchangeService service, Action<string, LogActionSeverity> logAction)
    {
        // The MIME content of a contact is read as a vCard, as GetMapiContact expects.
        using var mapiContact = GetMapiContact(_requestsLimiter.RunRequest(() =>
        {
            DelayThreadIfServerBusy(logAction);
            var propertySet = new PropertySet(BasePropertySet.FirstClassProperties, ItemSchema.MimeContent);
            return Item.Bind(service, item.Id, propertySet);
        }).MimeContent.Content);
        using (var stream = new MemoryStream())
        {
            mapiContact.Save(stream, ContactSaveFormat.Msg);
            _pstWritingQuery.WriteToPst(new MessageForSavingToPst
            {
                FolderId = folderIdFromPst,
                SendingState = false,
                Message = stream.ToArray(),
                FolderClass = "IPF.Contact",
                MessageClass = "IPM.Contact",
                MessageId = item.Id.UniqueId,
            }, _pstLockObject, logAction);
        }
    }

    private void SaveCalendarToPst(string folderIdFromPst, Item item, ExchangeService service, Action<string, LogActionSeverity> logAction)
    {
        // The organizer, recurrence, attachments and required attendees are bound along with the
        // MIME content because GetMapiCalendar reads each of them.
        var calendarSourceItem = _requestsLimiter.RunRequest(() =>
        {
            DelayThreadIfServerBusy(logAction);
            return Item.Bind(service, item.Id,
                new PropertySet(BasePropertySet.IdOnly, ItemSchema.MimeContent, AppointmentSchema.Organizer, AppointmentSchema.Recurrence, ItemSchema.Attachments,
                    ItemSchema.HasAttachments, AppointmentSchema.RequiredAttendees));
        });

        using var mapiCalendar = GetMapiCalendar(calendarSourceItem.MimeContent.Content, calendarSourceItem as Appointment);
        using (var stream = new MemoryStream())
        {
            mapiCalendar.Save(stream, AppointmentSaveFormat.Msg);
            _pstWritingQuery.WriteToPst(new MessageForSavingToPst
            {
                FolderId = folderIdFromPst,
                SendingState = false,
                Message = stream.ToArray(),
                FolderClass = "IPF.Appointment",
                MessageClass = "IPM.Appointment",
                MessageId = item.Id.UniqueId
            }, _pstLockObject, logAction);
        }
    }

    private void SaveMailMessageToPst(string folderIdFromPst, Item item, ExchangeService service, Action<string, LogActionSeverity> logAction)
    {
        // The first attempt builds the message from properties already loaded for the window. Any
        // failure other than a PST write falls back to binding the raw MIME content and converting
        // that instead.
        try
        {
            using var mapiMessage = GetMapiMessage(item as EmailMessage);
            // The client submit time is set to the delivery time before saving, in both branches.
            mapiMessage.ClientSubmitTime = mapiMessage.DeliveryTime;
            using (var stream = new MemoryStream())
            {
                mapiMessage.Save(stream);
                _pstWritingQuery.WriteToPst(new MessageForSavingToPst
                {
                    FolderId = folderIdFromPst,
                    SendingState = false,
                    Message = stream.ToArray(),
                    FolderClass = "IPF.Note",
                    MessageClass = "IPM.Note",
                    MessageId = item.Id.UniqueId,
                }, _pstLockObject, logAction);
            }
        }
        catch(WritePstException)
        {
            throw;
        }
        catch (Exception)
        {
            // compliance item store
            var mime = (_requestsLimiter.RunRequest(() =>
            {
                DelayThreadIfServerBusy(logAction);
                var propertySet = new PropertySet(BasePropertySet.IdOnly, ItemSchema.MimeContent);
                return Item.Bind(service, item.Id, propertySet);
            })).MimeContent.Content;
            using var mapiMessage = GetMapiMessageFromMimeContent(mime);
            mapiMessage.ClientSubmitTime = mapiMessage.DeliveryTime;
            using (var stream = new MemoryStream())
            {
                mapiMessage.Save(stream);

                _pstWritingQuery.WriteToPst(new MessageForSavingToPst
                {
                    FolderId = folderIdFromPst,
                    SendingState = false,
                    Message = stream.ToArray(),
                    FolderClass = "IPF.Note",
                    MessageClass = "IPM.Note",
                    MessageId = item.Id.UniqueId,
                }, _pstLockObject, logAction);
            }
        }
    }

    private void IncrementMissedItemClassCounter(Item item, Action<string, LogActionSeverity> logAction)
    {
        // The database context is shared by both retried blocks below. Any failure is logged as a
        // warning and swallowed, so it never fails the item.
        using var db = _dbContextFactory.Create();
        try
        {
            // The first block adds or increments a counter per item class. Example: the first
            // unsupported item of a class creates a row with Counter 1, and the fourth occurrence
            // raises it to 4.
            Utils.RepeatingRunAttempts(typeof(DbUpdateConcurrencyException), 3, GetItemsIdPageSize, () =>
            {
                //save item class into MissedMailboxItemClasses
                var missedMailboxItemClassesEntity = db.MissedMailboxItemClasses.Find(item.ItemClass);
                if (missedMailboxItemClassesEntity != null)
                {
                    missedMailboxItemClassesEntity.Counter++;
                }
                else
                {
                    missedMailboxItemClassesEntity = new MissedMailboxItemClassesEntity
                    {
                        ClassName = item.ItemClass,
                        Counter = 1
                    };
                    db.MissedMailboxItemClasses.Add(missedMailboxItemClassesEntity);
                }
                db.SaveChanges();
            });
            // The second block keeps up to three MIME samples per class. The fourth and later
            // items of a class store no content.
            Utils.RepeatingRunAttempts(typeof(DbUpdateConcurrencyException), 3, GetItemsIdPageSize, () =>
            {
                //save item body into MissedMailboxItemContents
                if (db.MissedMailboxItemContents.Count(c => c.ClassName == item.ItemClass) < 3)
                {
                    db.MissedMailboxItemContents.Add(new MissedMailboxItemContentsEntity
                    {
                        ClassName = item.ItemClass,
                        Content = Encoding.Default.GetString(item.MimeContent.Content)
                    });
                    db.SaveChanges();
                }
            });
        }
        catch (Exception ex)
        {
            logAction?.Invoke(ex.Message + " " + ex.InnerException?.Message, LogActionSeverity.Warning);
        }
    }

    private static MapiTask GetMapiTask(Microsoft.Exchange.WebServices.Data.Task ewsTask, byte[] itemMimeContent)
    {
        // A null completion, start or due date becomes DateTime.MinValue. PercentComplete is
        // truncated to an int, so 50.0 becomes 50.
        var mapiTask = new MapiTask
        {
            Subject = ewsTask.Subject,
            Body = ewsTask.Body.Text,
            ReminderSet = ewsTask.IsReminderSet,
            DateCompleted = ewsTask.CompleteDate ?? DateTime.MinValue,
            StartDate = ewsTask.StartDate ?? DateTime.MinValue,
            DueDate = ewsTask.DueDate ?? DateTime.MinValue,
            PercentComplete = (int)ewsTask.PercentComplete,
            LastUpdate = ewsTask.LastModifiedTime,
            Users =
            {
                Owner = ewsTask.Owner,
                LastAssigner = ewsTask.LastModifiedName,
                LastDelegate = ewsTask.Delegator
            },
            Recurrence = CreateMapiRecurrence(ewsTask.Recurrence)
        };
        AddAttachments(ewsTask, mapiTask.Attachments);

        using var stream = new MemoryStream(itemMimeContent);
        var mailMessage = MailMessage.Load(stream, new Aspose.Email.EmlLoadOptions());
        // The body set from the plain Body text above is replaced by the HTML body text parsed
        // from the task's MIME content.
        mapiTask.Body = mailMessage.GetHtmlBodyText(true);
        return mapiTask;
    }

    /// <summary>
    /// Maps EWS recurrence to MAPI patterns. Yearly patterns become monthly ones with Period 12.
    /// Returns null for a null recurrence or any other pattern type, and GetMapiCalendar then sets
    /// no recurrence.
    /// </summary>
    private static MapiCalendarRecurrencePattern CreateMapiRecurrence(Recurrence recurrence)
    {
        if (recurrence is Recurrence.DailyPattern dailyPattern)
        {
            var calendarPattern = new MapiCalendarDailyRecurrencePattern
            {
                StartDate = dailyPattern.StartDate,
                PatternType = MapiCalendarRecurrencePatternType.Day,
                Period = (uint)dailyPattern.Interval,
                OccurrenceCount = (uint)(dailyPattern.NumberOfOccurrences ?? 1)
            };
            SetRecurrenceEnd(dailyPattern, calendarPattern);

            return calendarPattern;
        }

        if (recurrence is Recurrence.MonthlyPattern monthlyPattern)
        {
            var calendarPattern = new MapiCalendarMonthlyRecurrencePattern
            {
                StartDate = monthlyPattern.StartDate,
                PatternType = MapiCalendarRecurrencePatternType.Month,
                Period = (uint)monthlyPattern.Interval,
                Day = (uint)monthlyPattern.DayOfMonth,
            };
            SetRecurrenceEnd(monthlyPattern, calendarPattern);

            return calendarPattern;
        }

        if (recurrence is Recurrence.RelativeMonthlyPattern relativeMonthlyPattern)
        {
            var calendarPattern = new MapiCalendarMonthlyNthRecurrencePattern
            {
                StartDate = relativeMonthlyPattern.StartDate,
                PatternType = MapiCalendarRecurrencePatternType.MonthNth,
                Period = (uint)relativeMonthlyPattern.Interval,
                Position = (DayPosition)(relativeMonthlyPattern.DayOfTheWeekIndex + 1),
                DayOfWeek = GetMapiCalendarDayOfWeek(relativeMonthlyPattern.DayOfTheWeek)
            };
            SetRecurrenceEnd(relativeMonthlyPattern, calendarPattern);

            return calendarPattern;
        }

        if (recurrence is Recurrence.WeeklyPattern weeklyPattern)
        {
            var calendarPattern = new MapiCalendarWeeklyRecurrencePattern
            {
                StartDate = weeklyPattern.StartDate,
                PatternType = MapiCalendarRecurrencePatternType.Week,
                Period = (uint)weeklyPattern.Interval,
                WeekStartDay = weeklyPattern.FirstDayOfWeek
            };
            // The selected days are combined with a bitwise OR into one flag value. For example,
            // Monday and Wednesday give one value holding both flags.
            foreach (var dayOfTheWeek in weeklyPattern.DaysOfTheWeek)
            {
                calendarPattern.DayOfWeek |= GetMapiCalendarDayOfWeek(dayOfTheWeek);
            }

            SetRecurrenceEnd(weeklyPattern, calendarPattern);

            return calendarPattern;
        }

        if (recurrence is Recurrence.YearlyPattern yearlyPattern)
        {
            var calendarPattern = new MapiCalendarMonthlyRecurrencePattern
            {
                StartDate = yearlyPattern.StartDate,
                Period = 12,
                PatternType = MapiCalendarRecurrencePatternType.Month,
                Day = (uint)yearlyPattern.DayOfMonth
            };
            SetRecurrenceEnd(yearlyPattern, calendarPattern);

            return calendarPattern;
        }

        if (recurrence is Recurrence.RelativeYearlyPattern relativeYearlyPattern)
        {
            var calendarPattern = new MapiCalendarMonthlyNthRecurrencePattern
            {
                StartDate = relativeYearlyPattern.StartDate,
                Period = 12,
                PatternType = MapiCalendarRecurrencePatternType.MonthNth,
                DayOfWeek = GetMapiCalendarDayOfWeek(relativeYearlyPattern.DayOfTheWeek),
                Position = (DayPosition)(relativeYearlyPattern.DayOfTheWeekIndex + 1)
            };
            SetRecurrenceEnd(relativeYearlyPattern, calendarPattern);

            return calendarPattern;
        }

        return null;
    }

    private static MapiCalendarDayOfWeek GetMapiCalendarDayOfWeek(DayOfTheWeek day)
    {
        // Any value other than the seven named days falls back to Sunday.
        return day switch
        {
            DayOfTheWeek.Sunday => MapiCalendarDayOfWeek.Sunday,
            DayOfTheWeek.Monday => MapiCalendarDayOfWeek.Monday,
            DayOfTheWeek.Tuesday => MapiCalendarDayOfWeek.Tuesday,
            DayOfTheWeek.Wednesday => MapiCalendarDayOfWeek.Wednesday,
            DayOfTheWeek.Thursday => MapiCalendarDayOfWeek.Thursday,
            DayOfTheWeek.Friday => MapiCalendarDayOfWeek.Friday,
            DayOfTheWeek.Saturday => MapiCalendarDayOfWeek.Saturday,
            _ => MapiCalendarDayOfWeek.Sunday
        };
    }

    private static void SetRecurrenceEnd(Recurrence pattern, MapiCalendarRecurrencePattern result)
    {
        // Precedence: an end date wins over an occurrence count, and with neither the pattern
        // never ends.
        if (pattern.EndDate.HasValue)
        {
            result.EndDate = pattern.EndDate.Value;
            result.EndType = MapiCalendarRecurrenceEndType.EndAfterDate;
        }
        else if (pattern.NumberOfOccurrences.HasValue)
        {
            result.OccurrenceCount = (uint)pattern.NumberOfOccurrences.Value;
            result.EndType = MapiCalendarRecurrenceEndType.EndAfterNOccurrences;
        }
        else
        {
            result.EndType = MapiCalendarRecurrenceEndType.NeverEnd;
        }
    }

    private static MapiContact GetMapiContact(byte[] itemMimeContent)
    {
        using var stream = new MemoryStream(itemMimeContent);
        return MapiContact.FromVCard(stream);
    }

    private static MapiCalendar GetMapiCalendar(byte[] itemMimeContent, Appointment appointment)
    {
        // Required attendees are collected before the ICS content is parsed, then attached below
        // with the status Tentative.
        var mapiRecipients = new MapiRecipientCollection();
        foreach (var item in appointment.RequiredAttendees)
        {
            mapiRecipients.Add(item.Address, item.Name, MapiRecipientType.MAPI_TO);
        }

        using var stream = new MemoryStream(itemMimeContent);
        // Times from the ICS content are loaded with the local time zone applied.
        var calendar = Aspose.Email.Calendar.Appointment.Load(stream, new AppointmentLoadOptions {ApplyLocalTZ = true});

        var mailMessage = new MailMessage();
        // The appointment is wrapped as an alternate view in a MailMessage, because that is the
        // path through which it is converted to a MapiMessage and then cast to MapiCalendar.
        mailMessage.AddAlternateView(calendar.RequestApointment());
        var mapiCalendar = (MapiCalendar)MapiMessage.FromMailMessage(mailMessage, MapiConversionOptions.UnicodeFormat).ToMapiMessageItem();

        AddAttachments(appointment, mapiCalendar.Attachments);

        var attendees = new MapiCalendarAttendees {AppointmentRecipients = mapiRecipients};
        foreach (var a in attendees.AppointmentRecipients)
        {
            a.RecipientTrackStatus = MapiRecipientTrackStatus.Tentative;
        }

        mapiCalendar.Attendees = attendees;
        // The organizer's name and address are written as UTF-16 bytes into the sender,
        // sent-representing and creator properties. The MAPI _W tags hold Unicode strings.
        mapiCalendar.SetProperty(new MapiProperty(MapiPropertyTag.PR_SENDER_NAME_W, Encoding.Unicode.GetBytes(appointment.Organizer.Name)));
        mapiCalendar.SetProperty(new MapiProperty(MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W, Encoding.Unicode.GetBytes(appointment.Organizer.Address)));
        mapiCalendar.SetProperty(new MapiProperty(MapiPropertyTag.PR_SENT_REPRESENTING_NAME_W, Encoding.Unicode.GetBytes(appointment.Organizer.Name)));
        mapiCalendar.SetProperty(new MapiProperty(MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W, Encoding.Unicode.GetBytes(appointment.Organizer.Address)));
        mapiCalendar.SetProperty(new MapiProperty(MapiPropertyTag.PR_CREATOR_NAME_W, Encoding.Unicode.GetBytes(appointment.Organizer.Name)));
        // The recurrence is rebuilt from the EWS object rather than the ICS content. It is set
        // only when CreateMapiRecurrence returns a pattern.
        var recurrencePattern = CreateMapiRecurrence(appointment.Recurrence);
        if (recurrencePattern != null)
        {
            mapiCalendar.Recurrence = new MapiCalendarEventRecurrence {RecurrencePattern = recurrencePattern};
        }

        return mapiCalendar;
    }

    // ReSharper disable once SuggestBaseTypeForParameter
    private static void AddAttachments(Item ewsItem, MapiAttachmentCollection mapiAttachmentCollection)
    {
        // Each file attachment is added by name with its full content.
        foreach (var fileAttachmentKeyValue in GetMapiAttachments(ewsItem))
        {
            mapiAttachmentCollection.Add(fileAttachmentKeyValue.Key, fileAttachmentKeyValue.Value);
        }
    }

    private static List<KeyValuePair<string, byte[]>> GetMapiAttachments(Item ewsItem)
    {
        var fileAttachments = new List<KeyValuePair<string, byte[]>>();
        // Only file attachments are collected, and item attachments are skipped. Each one is
        // loaded synchronously, and null content becomes an empty byte array.
        if (ewsItem.HasAttachments)
        {
            foreach (var item in ewsItem.Attachments)
            {
                if (item is FileAttachment fileAttachment)
                {
                    Task.Run(async () => await fileAttachment.Load()).Wait();
                    fileAttachments.Add(new KeyValuePair<string, byte[]>(fileAttachment.Name, fileAttachment.Content ?? Array.Empty<byte>()));
                }
            }
        }

        return fileAttachments;
    }

    private static MapiMessage GetMapiMessage(EmailMessage item)
    {
        // The message is built from the loaded EWS properties, saved as a Unicode MSG into memory,
        // and read back as a MapiMessage.
        var mailAddress = new MailAddress(item.From.Address, item.From.Name, Encoding.UTF8, true);

        using var mailMessage = new MailMessage();
        mailMessage.From = mailAddress;
        mailMessage.To.AddRange(item.ToRecipients.Select(m => new MailAddress(m.Address, m.Name, Encoding.UTF8, true)));

        if (item.BccRecipients != null)
        {
            mailMessage.CC.AddRange(item.CcRecipients.Select(m => new MailAddress(m.Address, m.Name, Encoding.UTF8, true)));
            mailMessage.Bcc.AddRange(item.BccRecipients.Select(m => new MailAddress(m.Address, m.Name, Encoding.UTF8, true)));
        }

        mailMessage.Subject = item.Subject;
        // The message date comes from the item's creation time, not from DateTimeSent.
        mailMessage.Date = item.DateTimeCreated;
        mailMessage.IsDraft = false;

        if (item.Body.BodyType == BodyType.HTML)
        {
            mailMessage.HtmlBody = item.Body.Text ?? @"";
            mailMessage.IsBodyHtml = true;
        }
        else
        {
            mailMessage.Body = item.Body.Text ?? @"";
        }

        foreach (var attachment in item.Attachments)
        {
            // Every attachment is loaded before its type is checked. Only file attachments are
            // copied, and item attachments are dropped after loading.
            Task.Run(async () => await attachment.Load()).Wait();

            if (attachment is not FileAttachment fileAttachment)
            {
                continue;
            }

            if (!fileAttachment.IsInline)
            {
                mailMessage.Attachments.Add(new Aspose.Email.Attachment(new MemoryStream(fileAttachment.Content), fileAttachment.Name, fileAttachment.ContentType));
            }
            else
            {
                // Inline attachments keep their ContentId, so cid: references in the HTML body
                // still resolve to them.
                var attach = new Aspose.Email.Attachment(new MemoryStream(fileAttachment.Content), fileAttachment.ContentType)
                {
                    ContentId = fileAttachment.ContentId
                };
                attach.ContentDisposition.DispositionType = @"inline";
                attach.ContentDisposition.Inline = true;
                mailMessage.AddAttachment(attach);
            }
        }

        using var mailStream = new MemoryStream();
        mailMessage.Save(mailStream, Aspose.Email.SaveOptions.DefaultMsgUnicode);
        // The stream is rewound because Save leaves the position at the end and MapiMessage.Load
        // reads from the current position.
        mailStream.Seek(0, SeekOrigin.Begin);
        return MapiMessage.Load(mailStream);
    }

    private static MapiMessage GetMapiMessageFromMimeContent(byte[] mimeContent)
    {
        using Stream mailStream = new MemoryStream(mimeContent);
        // The raw MIME is parsed as EML and converted to a Unicode MSG through the same
        // save-and-load path used by GetMapiMessage.
        var mailMessage = MailMessage.Load(mailStream, new Aspose.Email.EmlLoadOptions());
        using var memoryStream = new MemoryStream();
        mailMessage.Save(memoryStream, Aspose.Email.SaveOptions.DefaultMsgUnicode);
        memoryStream.Seek(0, SeekOrigin.Begin);
        return MapiMessage.Load(memoryStream);
    }
}
