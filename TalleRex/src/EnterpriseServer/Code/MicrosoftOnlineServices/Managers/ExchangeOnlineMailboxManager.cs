/*
 * Exports one Exchange Online mailbox into a PST file over EWS, impersonating the mailbox owner,
 * and can resume an interrupted run. ExportMailboxToPst builds the service and reruns the whole
 * process on some errors. ProcessEWSMailBox syncs the folder hierarchy, mirrors it into the PST
 * and spreads the non-empty folders over worker threads. ProcessFolderItems pages item ids and
 * loads their properties, and SaveDataToPst converts each item by class into a serialized MAPI
 * object queued in PstWritingQuery, which writes batches of about 20 MB and records
 * finished-folder markers in a process file. That file's ids let a rerun skip finished folders and
 * items, while one RequestsLimiter and the shared _backOffMilliseconds pace the EWS calls of all
 * threads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Aspose.Email.Calendar;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Microsoft.Exchange.WebServices.Data;
using TalleRex.Core.Common;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.Extensions;
using EwsFolder = TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.EwsFolder;
using EwsFolderChange = TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.EwsFolderChange;
using Task = System.Threading.Tasks.Task;
using CoreMimeContent = TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MimeContent;
using MessageForSavingToPst = TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MessageForSavingToPst;
using EwsMimeContent = Microsoft.Exchange.WebServices.Data.MimeContent;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers
{
    /// <summary>
    /// Its fields are reset at the start of each ExportMailboxToPst call and then shared by all
    /// worker threads of that call, so one export runs per instance at a time.
    /// </summary>
    public class ExchangeOnlineMailboxManager
    {
        private readonly MicrosoftOnlineServices _mos;
        /// <summary>
        /// Guards PST folder lookups, the background PST batch write (it is handed to
        /// PstWritingQuery.WriteToPst) and every assignment to _backOffMilliseconds.
        /// </summary>
        private readonly object _pstLockObject = new object();
        /// <summary>
        /// Filled once from the process file before any worker starts, then only read. It holds
        /// item unique ids and "Folder#"+folder id markers of work already done.
        /// </summary>
        private HashSet<string> _processStateHash;
        private string _processInfoFileName;
        private string _pstFileName;
        /// <summary>
        /// Result of SyncFolderHierarchy under the message folder root with no sync state, so it
        /// describes the whole hierarchy. Parent folders are looked up in it by id.
        /// </summary>
        private ChangeCollection<FolderChange> _folderChangeCollection;
        /// <summary>
        /// Plain copies of the folder changes, passed to the PST helpers so they can rebuild folder
        /// paths from EWS unique ids.
        /// </summary>
        private EwsFolderChange[] _ewsFoldersChanges;
        private PstWritingQuery _pstWritingQuery;
        /// <summary>
        /// Pause before the whole export is rerun: 300000 ms is five minutes.
        /// </summary>
        private const int DelayIfGetEwsException = 300000;
        /// <summary>
        /// Back-off after a ServiceResponseException inside an AggregateException; also the polling
        /// interval while waiting for worker threads.
        /// </summary>
        private const int DelayIfServiceResponseException = 10000;
        /// <summary>
        /// Used when the server reports a busy error but suggests a back-off of 0 ms.
        /// </summary>
        private const int DefaultDelayIfServerBusyException = 300000;
        /// <summary>
        /// Retry cap. The whole export uses "&gt; 5", so it fails on the sixth failure, while
        /// ProcessFolderItems uses "&gt;= 5" and fails on the fifth consecutive one.
        /// </summary>
        private const int MaxRetryAttemptsWhenGetEwsException = 5;
        /// <summary>
        /// Number of item ids fetched per FindItems page.
        /// </summary>
        private const int GetItemsIdPageSize = 1000;
        /// <summary>
        /// Slice of an id page whose properties are loaded in one LoadPropertiesForItems call; a
        /// 1000-id page makes five slices.
        /// </summary>
        private const int LoadItemsPageSize = 200;
        private const string ExchangeOnlineServiceUrl = "https://outlook.office365.com/EWS/Exchange.asmx";
        private const long PstWriteBatchSize = 20971520; //20Mb
        /// <summary>
        /// Intermediate folder progress is logged each time the folder byte total passes another
        /// multiple of this.
        /// </summary>
        private const long SizeOfProcessedItemsPageForLogging = 104857600; //100Mb
        /// <summary>
        /// This and the next message fragments are matched with Contains against exception messages
        /// to choose between rethrowing and retrying.
        /// </summary>
        public const string TheAccountDoesNotHavePermissionToImpersonateTheRequestedUser = "The account does not have permission to impersonate the requested user";
        public const string MailboxDoesNotHaveValidLicense = "doesn't have a valid license";
        public const string MaximumRequestsLengthExceed = "Maximum request length exceeded";
        private const string PrimaryPstMailboxFolder = "Primary Mailbox";
        private const long TotalLimitOfProcessingSize = -1L;
        private const string AddressHasNoMailboxAssociatedWithIt = "address has no mailbox associated with it";
        private long _allProcessedMessagesSize;
        private readonly Lazy<SecurityContext> _securityContext;
        private readonly Lazy<ISystemController> _systemController;
        /// <summary>
        /// Pending pause in ms, shared by all worker threads; 0 means no pause. Written under
        /// _pstLockObject and cleared by the next thread that sleeps on it.
        /// </summary>
        private int _backOffMilliseconds;
        /// <summary>
        /// Recreated per export, so the request window starts empty each time.
        /// </summary>
        private RequestsLimiter _requestsLimiter;

        public ExchangeOnlineMailboxManager(MicrosoftOnlineServices mos, Lazy<SecurityContext> securityContext, Lazy<ISystemController> systemController)
        {
            _mos = mos;
            _securityContext = securityContext;
            _systemController = systemController;
        }

        /// <summary>
        /// Returns the count produced by ProcessEWSMailBox, which is the folder totals minus the
        /// items handled, not the items written. PST write failures, permission or licence errors
        /// and most other exceptions propagate. Only service-response and request-length errors
        /// cause a full rerun in resume mode.
        /// </summary>
        public int ExportMailboxToPst(
            string adminPrincipalName,
            string adminPassword,
            string mailboxSmtpAddress,
            string pstFileName,
            List<Exception> exceptions,
            Action<string, LogActionSeverity> logAction = null,
            Action<int> totalItemNumber = null,
            Action<int> nextItemsNumber = null,
            string processInfoFileName = null)
        {
            _pstFileName = pstFileName;
            // Default process file sits beside the PST: "box.pst" gives "box.pst.process".
            _processInfoFileName = processInfoFileName ?? _pstFileName + ".process";
            _pstWritingQuery = new PstWritingQuery(_mos, pstFileName, new FileNameContainer(_processInfoFileName));
            _requestsLimiter = new RequestsLimiter();
            logAction?.Invoke("Start ExportMailboxToPst. adminPrincipalName: " + adminPrincipalName + "; mailboxSmtpAddress: " + mailboxSmtpAddress + "; " +
                string.Format("adminPasswordIsEmpty: {0}", string.IsNullOrEmpty(adminPassword)), LogActionSeverity.Info);

            // A leftover process file means an earlier run did not finish, so this run resumes and
            // skips the ids recorded in it.
            var processState =
                _mos.FileExists(new FileNameContainer(_processInfoFileName))
                ? ProcessState.ContinuedProcess
                : ProcessState.NewProcess;
            // A new run never overwrites an existing PST; the caller must remove it first.
            if (processState == ProcessState.NewProcess && _mos.FileExists(new FileNameContainer(_pstFileName)))
            {
                throw new Exception("File '" + _pstFileName + "' exists. Remove before operation.");
            }
            // The process file exists during the whole run and is deleted only on success, so a
            // crash leaves it in place and the next call resumes.
            if (!_mos.FileExists(new FileNameContainer(_processInfoFileName)))
            {
                _mos.FileCreate(new FileNameContainer(_processInfoFileName));
            }

            var retryAttemptsCount = 0;
            int processedMessagesNumber;
            // Each pass builds a fresh service; break leaves the loop only after a full successful
            // pass.
            while (true)
            {
                try
                {
                    // Impersonates the mailbox by SMTP address, with a request timeout of 500000
                    // ms.
                    var service = new ExchangeService(
                        ExchangeVersion.Exchange2013_SP1)
                    {
                        Credentials = new WebCredentials(adminPrincipalName, adminPassword),
                        TraceEnabled = false,
                        TraceFlags = TraceFlags.EwsResponse,
                        ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, mailboxSmtpAddress),
                        Url = new Uri(ExchangeOnlineServiceUrl),
                        Timeout = 500000
                    };
                    // The anchor-mailbox header routes impersonated requests to the server that
                    // hosts that mailbox.
                    service.HttpHeaders.Add("X-AnchorMailbox", mailboxSmtpAddress);
                    processedMessagesNumber = ProcessEWSMailBox(mailboxSmtpAddress, service, logAction, totalItemNumber, nextItemsNumber, processState);
                    // Success removes the resume state, so a later call with the same names starts
                    // a new export and then refuses because the PST exists.
                    _mos.FileDelete(new FileNameContainer(_processInfoFileName));
                }
                catch (WritePstException)
                {
                    // A failed PST write is not retried here; it reaches the caller unchanged.
                    throw;
                }
                catch (Exception e)
                {
                    // Permission and licence errors cannot be fixed by waiting, so they end the
                    // export at once.
                    if (e.Message.Contains(ExchangeOnlineMailboxManager.TheAccountDoesNotHavePermissionToImpersonateTheRequestedUser))
                        throw;
                    if (e.Message.Contains(ExchangeOnlineMailboxManager.MailboxDoesNotHaveValidLicense))
                        throw;
                    logAction?.Invoke(string.Format("{0}", e), LogActionSeverity.Error);

                    var exServiceResponseException = e as ServiceResponseException;
                    if (exServiceResponseException != null && e.Message.Contains(AddressHasNoMailboxAssociatedWithIt))
                        throw; //Такое сообщение об ошибке получаем на одном из типов ошибок. Повторения приводят к разрыву SSL

                    // Only ServiceResponseException or a "Maximum request length exceeded" message
                    // is retried; all other failures, including a failed worker thread, propagate.
                    if (!(e is ServiceResponseException) && !e.Message.Contains(MaximumRequestsLengthExceed))
                        throw;
                    // With the ">" check, failures 1 to 5 wait and retry, and the sixth rethrows.
                    if (++retryAttemptsCount > MaxRetryAttemptsWhenGetEwsException)
                        throw;

                    logAction?.Invoke(string.Format("Process will be repeated from start point after delay {0:N0}ms.",
                        DelayIfGetEwsException), LogActionSeverity.Info);
                    Thread.Sleep(DelayIfGetEwsException);
                    // The retry resumes, so items already recorded in the process file are skipped
                    // instead of being written twice.
                    processState = ProcessState.ContinuedProcess;
                    continue;
                }
                break;
            }
            return processedMessagesNumber;
        }


        /// <summary>
        /// Returns how many items were not handled over all folders. Worker failures are collected
        /// in a flag and raised only after all threads stop and the queue is flushed.
        /// </summary>
        private int ProcessEWSMailBox(
            string smtpAddress,
            ExchangeService service,
            Action<string, LogActionSeverity> logAction,
            Action<int> totalItemsNumber,
            Action<int> nextItemsNumber,
            ProcessState processState = ProcessState.NewProcess)
        {
            // When resuming, the PST must still open; if it does not, the export starts over with
            // an empty PST.
            if (processState == ProcessState.ContinuedProcess)
            {
                try
                {
                    _mos.PersonalStorageTryOpen(new FileNameContainer(_pstFileName));
                }
                catch (Exception)
                {
                    //файл битый - убить, начать сначала.
                    _mos.FileDelete(new FileNameContainer(_pstFileName));
                    // The process file is created again and the state switches to NewProcess, so
                    // the PST and its primary folder are rebuilt below.
                    _mos.FileCreate(new FileNameContainer(_processInfoFileName));
                    processState = ProcessState.NewProcess;
                    logAction?.Invoke(
                        "Corrupted PST file is cleared. Process is starting from begin.",
                        LogActionSeverity.Info);
                }
            }

            // Captured by every worker lambda; each thread adds its own folder-level missed count.
            var badItemsNumber = 0;
            // The process state is passed as an int, and the loaded ids become the skip set read
            // by all threads.
            _processStateHash = _mos.GetExportMailboxProcessStateHash(_processInfoFileName, (int)processState)
                .ToHashSet();

            // Set by any worker that throws; checked only after all workers finish.
            var exceptionInProcess = false;

            try
            {
                //---open/create a PST file
                if (processState == ProcessState.NewProcess)
                {
                    // A new PST gets a "Primary Mailbox" folder under its root, and the mailbox
                    // tree is created under it.
                    _mos.PersonalStorageCreate(new FileNameContainer(_pstFileName));
                }
                if (processState == ProcessState.NewProcess)
                {
                    _mos.PersonalStorageRootFolderAddSubFolder(_pstFileName, PrimaryPstMailboxFolder);
                }

                var mailbox = new Microsoft.Exchange.WebServices.Data.Mailbox(smtpAddress);
                var msgFolderRoot = new FolderId(
                    WellKnownFolderName.MsgFolderRoot,
                    mailbox);

                //---Folders
                logAction?.Invoke("service.SyncFolderHierarchy.", LogActionSeverity.Info);
                // Calls made through .Result block, and their failures surface as
                // AggregateException, which ProcessEwsException inspects.
                _folderChangeCollection =
                    _requestsLimiter.RunRequest(() => service.SyncFolderHierarchy(msgFolderRoot, PropertySet.FirstClassProperties,
                        null).Result);
                // With no folders nothing is written and the result is 0.
                if (_folderChangeCollection.Any())
                {
                    logAction?.Invoke("GetNotEmptyFolders.", LogActionSeverity.Info);
                    // Each entry pairs a loaded folder with its item count at load time.
                    var ewsFolders = GetNotEmptyFolders();
                    logAction?.Invoke("CreateFoldersInPst. Start", LogActionSeverity.Info);
                    // Only plain names, classes and unique ids go to the PST helpers, not EWS
                    // objects.
                    var ewsFoldersList = ewsFolders.Select(f => new EwsFolder()
                    {
                        DisplayName = f.Item1.DisplayName,
                        FolderClass = f.Item1.FolderClass,
                        ParentFolderId = f.Item1.ParentFolderId.UniqueId
                    }).ToArray();
                    _ewsFoldersChanges = _folderChangeCollection.Select(c =>
                        new EwsFolderChange
                        {
                            Folder = new EwsFolder
                            {
                                DisplayName = c.Folder.DisplayName,
                                ParentFolderId = c.Folder.ParentFolderId.UniqueId,
                                FolderClass = c.Folder.FolderClass
                            },
                            FolderId = c.FolderId.UniqueId
                        }).ToArray();
                    _mos.CreateFoldersInPst(_pstFileName, ewsFoldersList, _ewsFoldersChanges, PrimaryPstMailboxFolder);
                    logAction?.Invoke("CreateFoldersInPst. End", LogActionSeverity.Info);

                    //---load Messages
                    int maxThreadsNumber = 4;
                    // Reads the thread limit from the system settings as user 1. A missing setting
                    // or value keeps the default of 4.
                    _securityContext.Value.ExecuteBehalf(1, () => {
                        maxThreadsNumber = _systemController.Value.GetSystemSettings("MultithreadingSettings")?.GetInt("MaxThreadsNumber") ?? 4;
                    });
                    // One thread is kept for the leftover folders. With 4 there are 3
                    // single-folder threads plus one thread for the rest; a limit of 0 or 1 gives
                    // 0, so every folder goes to that last thread.
                    var totalThreads = Math.Max(maxThreadsNumber - 1, 0);
                    // Largest folders first, so the biggest get their own threads. For counts 900,
                    // 50, 5000, 10, 300 and a limit of 4, threads take 5000, 900 and 300, and one
                    // thread takes 50 and 10.
                    ewsFolders = ewsFolders.OrderByDescending(f => f.Item2).ToList();
                    // Totals use the counts loaded for the folder list, before any paging.
                    var totalItemNumbers = ewsFolders.Sum(f => f.Item1.TotalCount);
                    logAction?.Invoke(
                        $"Total number of messages in all Mailbox folders = {totalItemNumbers:N0}",
                        LogActionSeverity.Info);
                    totalItemsNumber?.Invoke(totalItemNumbers);

                    var threadsCounter = new ThreadsCounter();

                    // Named data slots are per thread, so the task guid is read here and copied
                    // into every new thread.
                    var taskGuid = (Guid?)Thread.GetData(Thread.GetNamedDataSlot("BackgroundTaskGuid"));
                    foreach (var folder in ewsFolders.Take(totalThreads).Select(f => f.Item1))
                    {
                        var t = new Thread(() =>
                        {
                            try
                            {
                                if (taskGuid.HasValue)
                                {
                                    Thread.SetData(Thread.GetNamedDataSlot("BackgroundTaskGuid"), taskGuid);
                                }
                                // A failure inside the folder was already logged below; here it
                                // only sets the flag, so the other threads keep running.
                                badItemsNumber += ProcessFoldersCollection(service, logAction, nextItemsNumber, new[] { folder }, threadsCounter);
                            }
                            catch (Exception)
                            {
                                exceptionInProcess = true;
                            }
                            // Sits after the try/catch, so the counter drops whether the folder
                            // succeeded or failed.
                            threadsCounter.RemoveThread();
                        });
                        // Registered before Start, so the wait loop below cannot see a zero count
                        // before this thread has begun.
                        threadsCounter.AddThread();
                        t.Start();
                    }

                    //---other Folders
                    var otherFolders = ewsFolders.Skip(totalThreads).Select(f => f.Item1).ToArray();
                    if (otherFolders.Any())
                    {
                        var t = new Thread(() =>
                        {
                            try
                            {
                                if (taskGuid.HasValue)
                                {
                                    Thread.SetData(Thread.GetNamedDataSlot("BackgroundTaskGuid"), taskGuid);
                                }
                                badItemsNumber += ProcessFoldersCollection(service, logAction, nextItemsNumber, otherFolders, threadsCounter);
                            }
                            catch (Exception)
                            {
                                exceptionInProcess = true;
                            }
                            threadsCounter.RemoveThread();
                        });
                        threadsCounter.AddThread();
                        t.Start();
                    }

                    // Polls every 10 seconds until all workers have called RemoveThread.
                    while (threadsCounter.GetThreadsCount() > 0)
                    {
                        Thread.Sleep(DelayIfServiceResponseException);
                    }

                    // Runs after all workers stop. It waits for any background write, rethrows a
                    // stored write failure, then writes the remaining queue on this thread.
                    _pstWritingQuery.FinishWriteToPst(logAction);
                }
            }
            catch (Exception e)
            {
                // Adds the inner exception types to the log line and rethrows to the retry logic
                // in ExportMailboxToPst.
                var logActionMessage = GetExceptionTypeWithInner(e);
                logAction?.Invoke($"{e.Message} {logActionMessage}", LogActionSeverity.Error);
                throw;
            }

            if (exceptionInProcess)
            {
                // This message matches none of the retry cases in ExportMailboxToPst, so a failed
                // worker ends the export.
                throw new ApplicationException("One of Threads failed by exception. Look log for details.");
            }
            return badItemsNumber;
        }

        private List<Tuple<Folder, int>> GetNotEmptyFolders()
        {
            var ewsFolders = new List<Folder>();
            var propertySet = new PropertySet(BasePropertySet.FirstClassProperties)
            {
                FolderSchema.WellKnownFolderName
            };
            foreach (var fc in _folderChangeCollection)
            {
                try
                {
                    _requestsLimiter.RunRequest(() => fc.Folder.Load(propertySet));
                    ewsFolders.Add(fc.Folder);
                }
                catch (Exception)
                {
                    _requestsLimiter.RunRequest(() => fc.Folder.Load());
                    ewsFolders.Add(fc.Folder);
                }
            }
            return ewsFolders
                .Where(f =>
                    f.TotalCount > 0 &&
                    !(f.WellKnownFolderName.HasValue && f.WellKnownFolderName.Value == WellKnownFolderName.ToDoSearch) &&
                    (f.DisplayName != "Files") //OLM - Онлайн почта - Вложение
                )
                .Select(f => new Tuple<Folder, int>(f, f.TotalCount))
                .ToList();
        }

        /// <summary>
        /// Processes the given folders one after another on the calling thread and returns the sum
        /// of each folder's total minus its handled items. Any folder-level exception is logged and
        /// rethrown, which stops the remaining folders of this thread.
        /// </summary>
        private int ProcessFoldersCollection(
            ExchangeService service,
            Action<string, LogActionSeverity> logAction,
            Action<int> nextItemsNumber,
            Folder[] ewsFolders,
            ThreadsCounter threadsCounter)
        {
            var badItemsNumber = 0;
            var sw = Stopwatch.StartNew();
            foreach (var ewsFolder in ewsFolders)
            {
                // Puts the folder name in a per-thread slot for the current folder.
                Thread.SetData(Thread.GetNamedDataSlot("MailFolderName"), ewsFolder.DisplayName);
                int ewsFolderItemsNumber;
                int ewsFolderProcessedItems = 0;
                try
                {
                    // The total comes from the folder as loaded before the threads started.
                    ewsFolderItemsNumber = ewsFolder.TotalCount;
                    logAction?.Invoke($"Total Folder Items number:{ewsFolderItemsNumber};", LogActionSeverity.Info);

                    sw.Restart();
                    long folderSize = 0;
                    // A folder marker in the skip set means the whole folder was finished in an
                    // earlier run; its items are only counted for progress.
                    if (!_processStateHash.Contains("Folder#" + ewsFolder.Id.UniqueId))
                    {
                        string folderIdFromPst;
                        // Folder lookup in the PST shares _pstLockObject with the background batch
                        // write, so the two never touch the PST at the same time.
                        lock (_pstLockObject)
                        {
                            folderIdFromPst = _mos.GetFolderIdFromPst(
                                _pstFileName, PrimaryPstMailboxFolder, _ewsFoldersChanges, new EwsFolder
                                {
                                    DisplayName = ewsFolder.DisplayName,
                                    FolderClass = ewsFolder.FolderClass,
                                    ParentFolderId = ewsFolder.ParentFolderId.UniqueId
                                });
                        }
                        folderSize = ProcessFolderItems(folderIdFromPst, ewsFolder, service, logAction,
                            out ewsFolderProcessedItems, nextItemsNumber);
                        // A folder is marked done only after all of its items were handed to the
                        // queue. The marker reaches the process file with a later batch write that
                        // leaves no item queued.
                        _pstWritingQuery.AddProcessedFolder("Folder#" + ewsFolder.Id.UniqueId);
                    }
                    else
                    {
                        // Progress still advances by the folder total, so the overall count
                        // reaches the total announced earlier.
                        nextItemsNumber?.Invoke(ewsFolderItemsNumber);
                    }
                    sw.Stop();

                    // Logged only when bytes were written; a resumed folder whose items were all
                    // done gives 0 and no line.
                    if (folderSize > 0)
                    {
                        logAction?.Invoke(
                            "Folder is PROCESSED: " +
                            $"Missed items={(ewsFolderItemsNumber - ewsFolderProcessedItems)}; " +
                            $"Items total size={folderSize / 1024:N0}Kb; " +
                            $"Spent time={sw.ElapsedMilliseconds:N0}ms; " +
                            $"{(folderSize / 1024F) / (sw.ElapsedMilliseconds / 1000F):N0}Kb/s",
                            LogActionSeverity.Info);
                    }
                }
                catch (Exception e)
                {
                    sw.Stop();
                    var exceptionType = GetExceptionTypeWithInner(e);
                    logAction?.Invoke($"FoldersLevel: {e.Message}. {exceptionType}", LogActionSeverity.Error);
                    throw;
                }

                // For a TotalCount of 120 with 117 items handled, 3 are added. Skipped folders add
                // 0, because both values equal the total.
                badItemsNumber += (ewsFolderItemsNumber - ewsFolderProcessedItems);
            }
            sw.Reset();
            return badItemsNumber;
        }

        /// <summary>
        /// Pages item ids with FindItems by offset, splits each page into slices, loads the slice
        /// properties and saves each item. The out parameter counts items handled, including ones
        /// skipped as already done. The return value sums item.Size of the saved items.
        /// </summary>
        private long ProcessFolderItems(
            string folderIdFromPst,
            Folder ewsFolder,
            ExchangeService service,
            Action<string, LogActionSeverity> logAction,
            out int ewsFolderProcessedItems,
            Action<int> nextItemsNumber)
        {
            ewsFolderProcessedItems = 0;
            var sw = Stopwatch.StartNew();
            var itemView = new ItemView(GetItemsIdPageSize)
            {
                PropertySet = PropertySet.IdOnly,
                Offset = 0
            };
            var propertySet = new PropertySet(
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
            );
            var retryAttemptsCount = 0;
            long ewsFolderSize = 0;
            // Multiplier for the logging step. A folder total of 105 MB is more than 1 × 100 MB,
            // so a line is logged and the next comes only after more than 200 MB.
            var sizeForLogging = 1;
            var isMoreAvailable = true;
            while (isMoreAvailable)
            {
                FindItemsResults<Item> findResult;
                try
                {
                    // Every request first waits out any pause set by another thread's server-busy
                    // error.
                    DelayThreadIfServerBusy(logAction);
                    findResult = _requestsLimiter.RunRequest(() => ewsFolder.FindItems(itemView).Result);
                    // A success resets the counter, so only consecutive failures count toward the
                    // cap.
                    retryAttemptsCount = 0;
                }
                catch(Exception e)
                {
                    // The same offset is requested again. Failures 1 to 4 retry, and the fifth
                    // consecutive one rethrows.
                    ProcessEwsException(e, "#EWSERROR#1: " + ewsFolder.FolderClass, logAction,
                        out var repeatRequired, LogActionSeverity.Error);
                    if (++retryAttemptsCount >= MaxRetryAttemptsWhenGetEwsException)
                        throw;
                    continue;
                }

                // Position within the current id page. The do-while runs at least once, and an
                // empty page gives an empty slice that ends the loop.
                var skipItems = 0;
                do
                {
                    DelayThreadIfServerBusy(logAction);
                    var items = findResult.Items.Skip(skipItems).Take(LoadItemsPageSize).ToArray();
                    // A slice whose ids are all in the skip set is counted as handled without
                    // loading anything; an empty slice also passes this check.
                    if (items.All(item => _processStateHash.Contains(item.Id.UniqueId)))
                    {
                        nextItemsNumber?.Invoke(items.Length);

                        skipItems += items.Length;
                        ewsFolderProcessedItems += items.Length;
                    }
                    else
                    {
                        try
                        {
                            //получить данные папки о письмах, загруженных на клиента
                            var response = _requestsLimiter.RunRequest(() =>
                                service.LoadPropertiesForItems(items, propertySet).Result);
                            //обнулить данные до фактических
                            items = response.Where(r => r.Result != ServiceResult.Error).Select(r => r as GetItemResponse).Select(r => r?.Item).ToArray();
                            //отдебажить проблемные
                            foreach (var i in response.Where(r => r.Result == ServiceResult.Error))
                            {
                                nextItemsNumber?.Invoke(1);
                                logAction?.Invoke($"#BAD_ITEM# error: {i.ErrorMessage}", LogActionSeverity.Warning);
                                foreach (var errorDetail in i.ErrorDetails)
                                {
                                    logAction?.Invoke($"#BAD_ITEM# details: {errorDetail.Key}:{errorDetail.Value}",
                                        LogActionSeverity.Warning);
                                }
                            }
                            // A successful load resets the shared counter.
                            retryAttemptsCount = 0;
                        }
                        catch (Exception e)
                        {
                            ProcessEwsException(e, "#EWSERROR#2: " + ewsFolder.FolderClass + ": " +
                                $"pageSize={LoadItemsPageSize} " +
                                $"Folder processed items={ewsFolderProcessedItems}",
                                logAction, out var repeatRequired, LogActionSeverity.Error);
                            if (++retryAttemptsCount >= MaxRetryAttemptsWhenGetEwsException)
                                throw;
                            // In a do-while, continue goes to the loop condition with skipItems
                            // unchanged, so the same slice is loaded again.
                            continue;
                        }

                        foreach (var item in items)
                        {
                            // Retries one item until it is saved, found done, or skipped.
                            while (true)
                            {
                                try
                                {
                                    // Items already recorded in the process file are counted as
                                    // handled without being saved again.
                                    if (!_processStateHash.Contains(item.Id.UniqueId))
                                    {
                                        DelayThreadIfServerBusy(logAction);
                                        var length = 0;
                                        // Returns item.Size, or 0 when the item class is not
                                        // converted or no PST folder id was found.
                                        length = SaveDataToPst(folderIdFromPst, item, service, logAction);
                                        ewsFolderSize += length;
                                    }

                                    // Counted as handled even when SaveDataToPst returned 0 for an
                                    // unknown class.
                                    ewsFolderProcessedItems++;
                                    nextItemsNumber?.Invoke(1);
                                    break;
                                }
                                catch (Exception e)
                                {
                                    // ProcessEwsException rethrows a WritePstException. It asks
                                    // for a repeat only for busy or service-response errors inside
                                    // an AggregateException.
                                    ProcessEwsException(e,
                                        "#WARNING#1.ItemLevel: :" + item.ItemClass + ":" + item.Subject, logAction,
                                        out bool repeatRequired, LogActionSeverity.Warning);
                                    // Any other failure skips the item without counting it, so it
                                    // becomes missed.
                                    if (!repeatRequired)
                                        break;
                                    // This counter is shared with the page and slice retries and
                                    // is reset only by their successes.
                                    if (++retryAttemptsCount >= MaxRetryAttemptsWhenGetEwsException)
                                        throw;
                                    continue;
                                }
                            }

                            if (ewsFolderSize > sizeForLogging * SizeOfProcessedItemsPageForLogging)
                            {
                                sizeForLogging++;
                                logAction?.Invoke(
                                    $"Folder intermediate result: Items processed={ewsFolderProcessedItems} " +
                                    $"Total items size={ewsFolderSize / 1024 / 1024:N0}Mb; " +
                                    $"Spent time={sw.ElapsedMilliseconds:N0}ms; " +
                                    $"{(ewsFolderSize / 1024F) / (sw.ElapsedMilliseconds / 1000F):N0}Kb/s",
                                    LogActionSeverity.Info);
                            }
                        }
                        // Moves past the slice by 200 even when fewer items came back; the loop
                        // condition ends the page.
                        skipItems += LoadItemsPageSize;
                    }
                } while (findResult.Items.Count > skipItems);
                // The next FindItems starts after the ids already returned; MoreAvailable false
                // ends the folder.
                itemView.Offset += findResult.Items.Count;
                isMoreAvailable = findResult.MoreAvailable;
            }
            sw.Reset();
            return ewsFolderSize;
        }

        /// <summary>
        /// Logs the exception with its type chain. A WritePstException is rethrown. For an
        /// AggregateException, busy and service-response inner errors set a shared back-off and
        /// request a repeat; all other cases leave repeatRequired false.
        /// </summary>
        private void ProcessEwsException(
            Exception exception, 
            string messageForLog, 
            Action<string, 
            LogActionSeverity> logAction, 
            out bool repeatRequired,
            LogActionSeverity messageSeverity)
        {
            repeatRequired = false;
            switch(exception)
            {
                case WritePstException writePstException:
                    logAction?.Invoke($"{writePstException.Message} {writePstException.GetType().FullName}", LogActionSeverity.Error);
                    throw writePstException;
                case ServiceObjectPropertyException serviceObjectPropertyException:
                    messageForLog += $"; property '{serviceObjectPropertyException.Name}'";
                    break;
                // Wrapping by .Result means the EWS errors arrive as inner exceptions here. A bare
                // ServiceResponseException reaches none of these cases and gets no repeat.
                case AggregateException aggregateException:
                    {
                        foreach (var se in aggregateException.InnerExceptions)
                        {
                            if (se is ServerBusyException serverBusyException)
                            {
                                lock (_pstLockObject)
                                {
                                    // The server's suggestion replaces any pending pause; a
                                    // suggestion of 0 becomes 300000 ms.
                                    _backOffMilliseconds = serverBusyException.BackOffMilliseconds;
                                    if (_backOffMilliseconds == 0)
                                    {
                                        _backOffMilliseconds = DefaultDelayIfServerBusyException;
                                    }
                                }
                                messageForLog += $" suggested BackOffMilliseconds={serverBusyException.BackOffMilliseconds}";
                                repeatRequired = true;
                            }

                            // In the EWS API ServerBusyException derives from
                            // ServiceResponseException, so it matches here too. Because a non-zero
                            // back-off is already set, the 10000 ms default does not replace the
                            // server value.
                            if (se is ServiceResponseException)
                            {
                                if (_backOffMilliseconds == 0)
                                {
                                    lock (_pstLockObject)
                                    {
                                        _backOffMilliseconds = DelayIfServiceResponseException;
                                    }
                                }
                                repeatRequired = true;
                            }
                        }

                        break;
                    }
            }
            var logActionMessage = GetExceptionTypeWithInner(exception);
            logAction?.Invoke(
                $"{messageForLog}. {logActionMessage}. {exception.Message}",
                messageSeverity);
        }

        /// <summary>
        /// Any thread that sees a pending pause sleeps for it and then clears it. Threads that read
        /// the value before it is cleared sleep as well.
        /// </summary>
        private void DelayThreadIfServerBusy(Action<string, LogActionSeverity> logAction)
        {
            if (_backOffMilliseconds > 0)
            {
                logAction?.Invoke($"Thread will sleep {_backOffMilliseconds}ms",
                    LogActionSeverity.Info);
                Thread.Sleep(_backOffMilliseconds);
                lock (_pstLockObject)
                {
                    _backOffMilliseconds = 0;
                }
            }
        }

        /// <summary>
        /// Builds a type string such as
        /// "System.AggregateException-&gt;Microsoft.Exchange.WebServices.Data.ServerBusyException;"
        /// for log lines.
        /// </summary>
        private static string GetExceptionTypeWithInner(Exception exception)
        {
            var exceptionType = exception.GetType().FullName;
            if (exception is AggregateException aggregateException)
            {
                exceptionType += "->";
                foreach (var se in aggregateException.InnerExceptions)
                {
                    exceptionType += se.GetType().FullName + ";";
                }
            }

            return exceptionType;
        }

        /// <summary>
        /// Converts one item by its exact ItemClass and queues it for the PST. It returns item.Size
        /// as reported by EWS, not the serialized length. A null PST folder id or a class other
        /// than these four returns 0 and queues nothing, so derived classes such as
        /// "IPM.Note.SMIME" fall to the default case.
        /// </summary>
        private int SaveDataToPst(string folderIdFromPst,
            Item item, 
            ExchangeService service, 
            Action<string, LogActionSeverity> logAction
            )
        {
            if (folderIdFromPst != null)
            {
                switch (item.ItemClass)
                {
                    case "IPM.Note":
                        try
                        {
                            // First builds the message from the properties already loaded. Any
                            // failure except a PST write failure switches to the full MIME content
                            // below.
                            var aspEmMessage = GetMapiMessage(item as EmailMessage);
                            using (var stream = new MemoryStream())
                            {
                                aspEmMessage.Save(stream);
                                _pstWritingQuery.WriteToPst(new MessageForSavingToPst()
                                {
                                    FolderId = folderIdFromPst,
                                    SendingState = false,
                                    Message = stream.ToArray(),
                                    FolderClass = "IPF.Note",
                                    MessageClass = "IPM.Note",
                                    MessageId = item.Id.UniqueId
                                }, _pstLockObject, logAction);
                            }
                        }
                        catch (WritePstException)
                        {
                            throw;
                        }
                        catch (Exception)
                        {
                            // Fetches the item's MIME content in a separate request and converts
                            // it as an EML message.
                            var server = GetMapiMessageFromMimeContent(
                                _requestsLimiter
                                 .RunRequest(() => Item
                                             .Bind(
                                                 service, 
                                                 item.Id,
                                                 new PropertySet(ItemSchema.MimeContent)).Result)
                                .MimeContent.Content
                            );
                            using (var stream = new MemoryStream())
                            {
                                server.Save(stream);
                                _pstWritingQuery.WriteToPst(new MessageForSavingToPst()
                                {
                                    FolderId = folderIdFromPst,
                                    SendingState = false,
                                    Message = stream.ToArray(),
                                    FolderClass = "IPF.Note",
                                    MessageClass = "IPM.Note",
                                    MessageId = item.Id.UniqueId
                                }, _pstLockObject, logAction);
                            }
                        }
                        return item.Size;
                    case "IPM.Appointment":
                        // Appointments need MIME plus organizer, recurrence and attachments, which
                        // the earlier slice load did not fetch.
                        var realItem = _requestsLimiter.RunRequest(() => Microsoft.Exchange.WebServices.Data.Item
                            .Bind(service, item.Id, new PropertySet(
                                ItemSchema.MimeContent,
                                AppointmentSchema.Organizer,
                                AppointmentSchema.Recurrence,
                                ItemSchema.Attachments,
                                ItemSchema.HasAttachments)).Result);
                        var calendar = GetMapiCalendar(realItem.MimeContent.Content, realItem as Microsoft.Exchange.WebServices.Data.Appointment);
                        using (var stream = new MemoryStream())
                        {
                            // The calendar is stored as ICS bytes; the PST helper gets the class
                            // names to place it.
                            calendar.Save(stream, AppointmentSaveFormat.Ics);
                            _pstWritingQuery.WriteToPst(new MessageForSavingToPst()
                            {
                                FolderId = folderIdFromPst,
                                SendingState = false,
                                Message = stream.ToArray(),
                                FolderClass = "IPF.Appointment",
                                MessageClass = "IPM.Appointment",
                                MessageId = item.Id.UniqueId
                            }, _pstLockObject, logAction);
                        }
                        return item.Size;
                    case "IPM.Contact":
                        // Contacts are rebuilt from their MIME content and stored as vCard bytes.
                        var content = _requestsLimiter.RunRequest(() => Item
                            .Bind(service, item.Id, new PropertySet(BasePropertySet.FirstClassProperties, ItemSchema.MimeContent)).Result);
                        var contact = GetMapiContact(content.MimeContent.Content);
                        using (var stream = new MemoryStream())
                        {
                            contact.Save(stream, ContactSaveFormat.VCard);
                            _pstWritingQuery.WriteToPst(new MessageForSavingToPst()
                            {
                                FolderId = folderIdFromPst,
                                SendingState = false,
                                Message = stream.ToArray(),
                                FolderClass = "IPF.Contact",
                                MessageClass = "IPM.Contact",
                                MessageId = item.Id.UniqueId
                            }, _pstLockObject, logAction);
                        }
                        return item.Size;
                    case "IPM.Task":
                         // Tasks use first-class properties for the fields and MIME for the HTML
                         // body, and are stored in the VCalTask format.
                         realItem = _requestsLimiter.RunRequest(() => Microsoft.Exchange.WebServices.Data.Item
                             .Bind(service, item.Id, new PropertySet(BasePropertySet.FirstClassProperties, ItemSchema.MimeContent)).Result);
                        var task = GetMapiTask(realItem as Microsoft.Exchange.WebServices.Data.Task, realItem.MimeContent.Content);
                        using (var stream = new MemoryStream())
                        {
                            task.Save(stream, TaskSaveFormat.VCalTask);
                            _pstWritingQuery.WriteToPst(new MessageForSavingToPst()
                            {
                                FolderId = folderIdFromPst,
                                SendingState = false,
                                Message = stream.ToArray(),
                                FolderClass = "IPF.Task",
                                MessageClass = "IPM.Task",
                                MessageId = item.Id.UniqueId
                            }, _pstLockObject, logAction);
                        }
                        return item.Size;
                    default:
                        // The caller still counts this item as handled, so it is not missed.
                        logAction?.Invoke($"item Class = '{item.ItemClass}' is missed from converting to PST. Subject = '{item.Subject}'", LogActionSeverity.Warning);
                        break;
                }
            }
            return 0;
        }

        /// <summary>
        /// Resolves the PST folder of fcFolder by walking its parent's path from primaryPstMailbox
        /// by display name. A folder whose parent is not in the synced set is looked up directly
        /// under primaryPstMailbox. Returns null when no subfolder has that name.
        /// </summary>
        public FolderInfo GetFolderFromPst(FolderInfo primaryPstMailbox, Folder fcFolder)
        {
            var parentFolder = _folderChangeCollection.FirstOrDefault(f => f.FolderId.Equals(fcFolder.ParentFolderId));
            FolderInfo slFolder = null;
            if (parentFolder != null) //bypass inbox
            {
                slFolder = GetPstFolderWithPath(primaryPstMailbox, parentFolder.Folder);
            }
            slFolder = GetPstExistingSubFolder(slFolder ?? primaryPstMailbox, fcFolder.DisplayName);
            return slFolder;
        }

        /// <summary>
        /// Missing EWS dates become DateTime.MinValue, and PercentComplete is truncated to int.
        /// </summary>
        private static MapiTask GetMapiTask(Microsoft.Exchange.WebServices.Data.Task ewsTask, byte[] itemMimeContent)
        {
            var task = new MapiTask
            {
                Subject = ewsTask.Subject,
                Body = ewsTask.Body.Text,
                ReminderSet = ewsTask.IsReminderSet,
                ReminderTime = ewsTask.ReminderDueBy,
                DateCompleted = ewsTask.CompleteDate ?? DateTime.MinValue,
                Billing = ewsTask.BillingInformation,
                Mileage = ewsTask.Mileage,
                Companies = ewsTask.Companies.ToArray(),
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
            AddAttachments(ewsTask, task.Attachments);
            using (var stream = new MemoryStream(itemMimeContent))
            {
                var msg = Aspose.Email.MailMessage.Load(stream, new Aspose.Email.EmlLoadOptions());
                // The plain body set above is replaced by the HTML body read from the MIME
                // content.
                task.Body = msg.HtmlBodyText;
            }
            return task;
        }

        /// <summary>
        /// Maps an EWS recurrence to a MAPI pattern. It returns null for an absent or unsupported
        /// pattern. Yearly patterns become monthly ones with a period of 12 months.
        /// </summary>
        private static MapiCalendarRecurrencePattern CreateMapiRecurrence(Microsoft.Exchange.WebServices.Data.Recurrence recurrence)
        {
            if (recurrence is Microsoft.Exchange.WebServices.Data.Recurrence.DailyPattern pattern)
            {
                var result = new MapiCalendarDailyRecurrencePattern
                {
                    StartDate = pattern.StartDate,
                    PatternType = MapiCalendarRecurrencePatternType.Daily,
                    Period = (uint) pattern.Interval,
                    OccurrenceCount = (uint) (pattern.NumberOfOccurrences ?? 1)
                };
                SetRecurrenceEnd(pattern, result);
                return result;
            }
            if (recurrence is Microsoft.Exchange.WebServices.Data.Recurrence.MonthlyPattern monthlyPattern)
            {
                var result = new MapiCalendarMonthlyRecurrencePattern
                {
                    StartDate = monthlyPattern.StartDate,
                    PatternType = MapiCalendarRecurrencePatternType.Monthly,
                    Period = (uint) monthlyPattern.Interval,
                    Day = (uint) monthlyPattern.DayOfMonth,
                };
                SetRecurrenceEnd(monthlyPattern, result);
                return result;
            }
            if (recurrence is Microsoft.Exchange.WebServices.Data.Recurrence.RelativeMonthlyPattern relativeMonthlyPattern)
            {
                var result = new MapiCalendarMonthlyNthRecurrencePattern
                {
                    StartDate = relativeMonthlyPattern.StartDate,
                    PatternType = MapiCalendarRecurrencePatternType.MonthlyNth,
                    Period = (uint)relativeMonthlyPattern.Interval,
                    Position = (Aspose.Email.Calendar.Recurrences.DayPosition)(((int)relativeMonthlyPattern.DayOfTheWeekIndex) + 1),
                    DayOfWeek = GetMapiCalendarDayOfWeek(relativeMonthlyPattern.DayOfTheWeek)
                };
                SetRecurrenceEnd(relativeMonthlyPattern, result);
                return result;
            }
            if (recurrence is Microsoft.Exchange.WebServices.Data.Recurrence.WeeklyPattern weeklyPattern)
            {
                var result = new MapiCalendarWeeklyRecurrencePattern
                {
                    StartDate = weeklyPattern.StartDate,
                    PatternType = MapiCalendarRecurrencePatternType.Weekly,
                    Period = (uint) weeklyPattern.Interval,
                    WeekStartDay = weeklyPattern.FirstDayOfWeek,
                };
                // Days are ORed into one flag value, so Monday and Wednesday give
                // Monday|Wednesday.
                foreach (var dayOfWeek in weeklyPattern.DaysOfTheWeek)
                    result.DayOfWeek |= GetMapiCalendarDayOfWeek(dayOfWeek);
                SetRecurrenceEnd(weeklyPattern, result);
                return result;
            }
            if (recurrence is Microsoft.Exchange.WebServices.Data.Recurrence.YearlyPattern yearlyPattern)
            {
                var result = new MapiCalendarMonthlyRecurrencePattern
                {
                    StartDate = yearlyPattern.StartDate,
                    Period = 12,
                    PatternType = MapiCalendarRecurrencePatternType.Monthly,
                    Day = (uint)yearlyPattern.DayOfMonth
                };
                SetRecurrenceEnd(yearlyPattern, result);
                return result;
            }
            if (recurrence is Microsoft.Exchange.WebServices.Data.Recurrence.RelativeYearlyPattern relativeYearlyPattern)
            {
                var result = new MapiCalendarMonthlyNthRecurrencePattern
                {
                    StartDate = relativeYearlyPattern.StartDate,
                    Period = 12,
                    PatternType = MapiCalendarRecurrencePatternType.MonthlyNth,
                    DayOfWeek = GetMapiCalendarDayOfWeek(relativeYearlyPattern.DayOfTheWeek),
                    Position = (Aspose.Email.Calendar.Recurrences.DayPosition)(((int)relativeYearlyPattern.DayOfTheWeekIndex) + 1)
                };
                SetRecurrenceEnd(relativeYearlyPattern, result);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Maps single weekdays one to one. Combined EWS values such as Day, Weekday and WeekendDay
        /// fall to the default and become Sunday.
        /// </summary>
        private static MapiCalendarDayOfWeek GetMapiCalendarDayOfWeek(Microsoft.Exchange.WebServices.Data.DayOfTheWeek day)
        {
            switch (day)
            {
                case Microsoft.Exchange.WebServices.Data.DayOfTheWeek.Sunday:
                    return MapiCalendarDayOfWeek.Sunday;
                case Microsoft.Exchange.WebServices.Data.DayOfTheWeek.Monday:
                    return MapiCalendarDayOfWeek.Monday;
                case Microsoft.Exchange.WebServices.Data.DayOfTheWeek.Tuesday:
                    return MapiCalendarDayOfWeek.Tuesday;
                case Microsoft.Exchange.WebServices.Data.DayOfTheWeek.Wednesday:
                    return MapiCalendarDayOfWeek.Wednesday;
                case Microsoft.Exchange.WebServices.Data.DayOfTheWeek.Thursday:
                    return MapiCalendarDayOfWeek.Thursday;
                case Microsoft.Exchange.WebServices.Data.DayOfTheWeek.Friday:
                    return MapiCalendarDayOfWeek.Friday;
                case Microsoft.Exchange.WebServices.Data.DayOfTheWeek.Saturday:
                    return MapiCalendarDayOfWeek.Saturday;
                default:
                    return MapiCalendarDayOfWeek.Sunday;
            }
        }

        /// <summary>
        /// An end date sets an end-after-date rule. A count, when present, wins because it is
        /// applied last. With neither, the end type keeps its default.
        /// </summary>
        private static void SetRecurrenceEnd(Microsoft.Exchange.WebServices.Data.Recurrence pattern, MapiCalendarRecurrencePattern result)
        {
            if (pattern.EndDate != null)
            {
                result.EndDate = pattern.EndDate.Value;
                result.EndType = MapiCalendarRecurrenceEndType.EndAfterDate;
            }
            if (pattern.NumberOfOccurrences != null)
            {
                result.OccurrenceCount = (uint) pattern.NumberOfOccurrences.Value;
                result.EndType = MapiCalendarRecurrenceEndType.EndAfterNOccurrences;
            }
        }

        /// <summary>
        /// The stream is disposed after FromVCard returns, so parsing must finish within this call.
        /// </summary>
        private static MapiContact GetMapiContact(byte[] itemMimeContent)
        {
            using (var ms = new MemoryStream(itemMimeContent))
            {
                return MapiContact.FromVCard(ms);
            }
        }

        /// <summary>
        /// Loads the appointment from MIME in local time and turns it into a MAPI calendar through
        /// a request view in a mail message. It then adds file attachments and the required
        /// attendees, all marked Organized. The organizer becomes sender, sent-representing and
        /// creator as UTF-16 properties, and the recurrence comes from CreateMapiRecurrence.
        /// </summary>
        private static MapiCalendar GetMapiCalendar(byte[] itemMimeContent, Microsoft.Exchange.WebServices.Data.Appointment appointment)
        {
            var recipients = new MapiRecipientCollection();
            foreach (var re in appointment.RequiredAttendees)
            {
                recipients.Add(re.Address, re.Name, MapiRecipientType.MAPI_TO);
            }
            using (var memoryStream = new MemoryStream(itemMimeContent))
            {
                var appointment2 = Aspose.Email.Calendar.Appointment.Load(memoryStream,
                    new AppointmentLoadOptions {ApplyLocalTZ = true});
                var mm = new Aspose.Email.MailMessage();
                mm.AddAlternateView(appointment2.RequestApointment());
                var calendar = (MapiCalendar)MapiMessage.FromMailMessage(mm, MapiConversionOptions.UnicodeFormat).ToMapiMessageItem();
                AddAttachments(appointment, calendar.Attachments);

                var attendees = new MapiCalendarAttendees
                {
                    AppointmentRecipients = recipients
                };
                foreach (var recipient in attendees.AppointmentRecipients)
                {
                    recipient.RecipientTrackStatus = MapiRecipientTrackStatus.Organized;
                }
                calendar.Attendees = attendees;
                calendar.SetProperty(new MapiProperty(MapiPropertyTag.PR_SENDER_NAME_W, Encoding.Unicode.GetBytes(appointment.Organizer.Name)));
                calendar.SetProperty(new MapiProperty(MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W, Encoding.Unicode.GetBytes(appointment.Organizer.Address)));
                calendar.SetProperty(new MapiProperty(MapiPropertyTag.PR_SENT_REPRESENTING_NAME_W, Encoding.Unicode.GetBytes(appointment.Organizer.Name)));
                calendar.SetProperty(new MapiProperty(MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W, Encoding.Unicode.GetBytes(appointment.Organizer.Address))); 
                calendar.SetProperty(new MapiProperty(MapiPropertyTag.PR_CREATOR_NAME_W, Encoding.Unicode.GetBytes(appointment.Organizer.Name))); 
                calendar.Recurrence = new MapiCalendarEventRecurrence
                {
                    RecurrencePattern = CreateMapiRecurrence(appointment.Recurrence)
                };
                return calendar;
            }
        }

        /// <summary>
        /// Copies each file attachment of the EWS item into the MAPI collection by name.
        /// </summary>
        private static void AddAttachments(Item ewsItem, MapiAttachmentCollection mapiAttachmentCollection)
        {
            foreach (var attachment in GetMapiAttachments(ewsItem))
            {
                mapiAttachmentCollection.Add(attachment.Key, attachment.Value);
            }
        }

        /// <summary>
        /// Only file attachments are kept, and each Load is its own EWS request outside the
        /// RequestsLimiter. Missing content becomes an empty byte array.
        /// </summary>
        private static List<KeyValuePair<string, byte[]>> GetMapiAttachments(Item ewsItem)
        {
            var attachments = new List<KeyValuePair<string, byte[]>>();
            if (ewsItem.HasAttachments)
            {
                foreach (var attachment in ewsItem.Attachments)
                {
                    if (attachment is FileAttachment)
                    {
                        var fileAttachment = attachment as FileAttachment;
                        fileAttachment.Load();
                        attachments.Add(new KeyValuePair<string, byte[]>(fileAttachment.Name, fileAttachment.Content ?? new byte[0]));
                    }
                }
            }
            return attachments;
        }

        /// <summary>
        /// Rebuilds a mail message from the loaded properties, saves it as a Unicode MSG and parses
        /// that stream back as a MapiMessage. The date is the creation time. Inline file
        /// attachments keep their content id so HTML references still resolve.
        /// </summary>
        private static MapiMessage GetMapiMessage(EmailMessage item)
        {
            var from = new Aspose.Email.MailAddress(item.From.Address, item.From.Name, Encoding.UTF8, true);
            var mailMessage = new Aspose.Email.MailMessage { From = @from };
            mailMessage.To.AddRange(item.ToRecipients.Select(m =>
                new Aspose.Email.MailAddress(m.Address, m.Name, Encoding.UTF8, true)));
            //Microsoft дает свойства с бэкапа.
            if (item.BccRecipients != null)
            {
                mailMessage.CC.AddRange(item.CcRecipients.Select(m =>
                    new Aspose.Email.MailAddress(m.Address, m.Name, Encoding.UTF8, true)));
            }
            if (item.BccRecipients != null)
            {
                mailMessage.Bcc.AddRange(item.BccRecipients.Select(m =>
                    new Aspose.Email.MailAddress(m.Address, m.Name, Encoding.UTF8, true)));
            }
            mailMessage.Subject = item.Subject;
            mailMessage.Date = item.DateTimeCreated;
            mailMessage.IsDraft = false;
            if (item.Body.BodyType == BodyType.HTML)
            {
                // A null body becomes an empty string, so the HTML and text branches never set
                // null.
                mailMessage.HtmlBody = item.Body.Text ?? "";
                mailMessage.IsBodyHtml = true;
            }
            else
                mailMessage.Body = item.Body.Text ?? "";
            foreach (var attachment in item.Attachments)
            {
                // Each attachment is loaded before its type is checked; only file attachments are
                // copied.
                attachment.Load();
                var fileAttachment = attachment as FileAttachment;
                if (fileAttachment != null)
                {
                    if (!fileAttachment.IsInline)
                        mailMessage.Attachments.Add(new Aspose.Email.Attachment(
                            new MemoryStream(fileAttachment.Content),
                            fileAttachment.Name, fileAttachment.ContentType));
                    else
                    {
                        var fileInlineAttachment = new Aspose.Email.Attachment(
                            new MemoryStream(fileAttachment.Content),
                            fileAttachment.ContentType)
                        {
                            ContentId = fileAttachment.ContentId,
                            ContentDisposition = { DispositionType = "inline", Inline = true }
                        };
                        mailMessage.AddAttachment(fileInlineAttachment);
                    }
                }
            }
            using (var stream = new MemoryStream())
            {
                mailMessage.Save(stream, Aspose.Email.SaveOptions.DefaultMsgUnicode); //файл .msg
                stream.Seek(0, SeekOrigin.Begin); //сбросить поток
                return MapiMessage.FromStream(stream);
            }
        }

        /// <summary>
        /// Reads the MIME bytes as EML and converts them through a Unicode MSG stream into a
        /// MapiMessage.
        /// </summary>
        private static MapiMessage GetMapiMessageFromMimeContent(byte[] mimeContent)
        {
            using (Stream stream = new MemoryStream(mimeContent))
            {
                var mailMessage = Aspose.Email.MailMessage.Load(stream, new Aspose.Email.EmlLoadOptions());
                using (var m = new MemoryStream())
                {
                    mailMessage.Save(m, Aspose.Email.SaveOptions.DefaultMsgUnicode); //файл .msg
                    m.Seek(0, SeekOrigin.Begin); //сбросить поток
                    return MapiMessage.FromStream(m);
                }
            }
        }

        /// <summary>
        /// Walks the folder's path from the PST root, choosing at each level the subfolder with the
        /// same display name.
        /// </summary>
        private FolderInfo GetPstFolderWithPath(FolderInfo psRootFolder, Folder ewsFolder)
        {
            var ewsParentFoldersPath = GetFoldersPathList(ewsFolder);
            var psParentFolder = psRootFolder;
            foreach (var folder in ewsParentFoldersPath)
            {
                psParentFolder = GetPstExistingSubFolder(psParentFolder, folder.DisplayName);
            }
            return psParentFolder;
        }

        /// <summary>
        /// Returns the ancestors from the top down, ending with the folder itself. For
        /// Inbox/Projects/A it yields [Inbox, Projects, A]; the walk stops at the first parent
        /// missing from the synced set, such as the root.
        /// </summary>
        private List<Folder> GetFoldersPathList(Folder ewsFolder)
        {
            var folderIn = new List<Folder> { ewsFolder };
            var folderChangeFrom = _folderChangeCollection.FirstOrDefault(f => f.FolderId.Equals(ewsFolder.ParentFolderId));
            while (folderChangeFrom != null)
            {
                folderIn.Insert(0, folderChangeFrom.Folder);
                folderChangeFrom = _folderChangeCollection.FirstOrDefault(f => f.FolderId.Equals(folderChangeFrom.Folder.ParentFolderId));
            }
            return folderIn;
        }

        /// <summary>
        /// Returns the first subfolder whose display name equals the given one (case-sensitive), or
        /// null if none does.
        /// </summary>
        private static FolderInfo GetPstExistingSubFolder(FolderInfo psFolder, string ewsFolderDisplayName)
        {
            foreach (FolderInfo subFolder in psFolder.GetSubFolders())
            {
                if (subFolder.DisplayName == ewsFolderDisplayName)
                    return subFolder;
            }
            return null;
        }

        public enum LogActionSeverity
        {
            Info,
            Warning,
            Error
        }

        /// <summary>
        /// NewProcess builds a new PST; ContinuedProcess reopens it and skips recorded ids.
        /// </summary>
        private enum ProcessState
        {
            NewProcess,
            ContinuedProcess
        }
        
        /// <summary>
        /// Queues serialized items from all worker threads. WriteToPst starts a background batch
        /// write once the unsent bytes reach the batch size and no write is running;
        /// FinishWriteToPst drains the rest on the caller's thread. A background failure is stored
        /// and raised as WritePstException on the next call.
        /// </summary>
        public class PstWritingQuery
        {
            private readonly MicrosoftOnlineServices _mos;
            private readonly string _pstFileName;
            /// <summary>
            /// Set by a failed background write and never cleared, so every later WriteToPst or
            /// FinishWriteToPst call throws.
            /// </summary>
            private Exception _writePstException;
            /// <summary>
            /// True while a background batch thread runs; at most one runs at a time.
            /// </summary>
            private bool _isWritingState;
            /// <summary>
            /// The batch handed to the running background writer, detached from Messages.
            /// </summary>
            private MessageForSavingToPst[] _messagesForSavingToPst;
            private List<MessageForSavingToPst> Messages { get; }
            private readonly object _lockObject = new object();
            /// <summary>
            /// Folder markers waiting to be written to the process file, guarded by _lockObject.
            /// </summary>
            private readonly List<string> _processedFolders;
            private FileNameContainer _processedFileName;

            public PstWritingQuery(MicrosoftOnlineServices mos, string pstFileName, FileNameContainer processedFileName)
            {
                _mos = mos;
                _pstFileName = pstFileName;
                _processedFileName = processedFileName;
                Messages = new List<MessageForSavingToPst>();
                _processedFolders = new List<string>();
            }

            public void AddProcessedFolder(string folderId)
            {
                lock (_lockObject)
                {
                    _processedFolders.Add(folderId);
                }
            }

            public void WriteToPst(
                MessageForSavingToPst message, 
                object pstLockObject,
                Action<string, LogActionSeverity> logAction)
            {
                // After a failed write no new items are queued.
                if (_writePstException != null)
                {
                    throw new WritePstException(_writePstException);
                }
                lock (_lockObject)
                {
                    Messages.Add(message);
                }

                // Below 20 MB of unsent bytes the message only waits in the queue.
                if (Messages.Where(m => !m.SendingState).Sum(m => m.Length) < PstWriteBatchSize)
                    return;
                if (_isWritingState)
                    return;
                lock (_lockObject)
                {
                    // Checked again under the lock, so only one caller starts a writer.
                    if (_isWritingState)
                        return;
                    _isWritingState = true;
                    var index = 0;
                    //находим batch
                    decimal pstBatchSize = 0;
                    // Marks messages from the head until the batch size is reached, and the
                    // crossing message is included. For lengths of 8, 8, 8 and 8 MB, the first
                    // three (24 MB) go and the fourth stays.
                    do
                    {
                        pstBatchSize += Messages[index].Length;
                        Messages[index].SendingState = true;
                        if (pstBatchSize >= PstWriteBatchSize)
                            break;
                        index++;
                    } while (index < Messages.Count);

                    //запись и асинхронный старт процесса
                    var taskGuid = (Guid?)Thread.GetData(Thread.GetNamedDataSlot("BackgroundTaskGuid"));
                    // The batch is detached before the thread starts, so workers can keep adding
                    // to Messages during the write.
                    _messagesForSavingToPst = Messages.Where(m => m.SendingState).ToArray();
                    Messages.RemoveAll(m => m.SendingState);
                    var t = new Thread(() =>
                    {
                        try
                        {
                            if (taskGuid.HasValue)
                            {
                                Thread.SetData(Thread.GetNamedDataSlot("BackgroundTaskGuid"), taskGuid);
                            }
                            var sw = Stopwatch.StartNew();
                            // Locks the manager's PST lock, so folder lookups on the worker
                            // threads wait for the write.
                            lock (pstLockObject)
                            {
                                _mos.AddItemsToPst(_pstFileName, _messagesForSavingToPst);
                                // Folders added since the last write are saved with this batch
                                // only if no item is still queued for a later batch.
                                SaveProcessedFoldersToStore();
                            }
                            sw.Stop();
                            logAction?.Invoke($"Written To PST, batch size {pstBatchSize / 1024 / 1024:N2}Mb. ({sw.ElapsedMilliseconds:N0}ms)", LogActionSeverity.Info);
                        }
                        catch (Exception e)
                        {
                            logAction?.Invoke($"{e}", LogActionSeverity.Error);
                            // Stored instead of thrown, because no caller waits on this thread.
                            _writePstException = e;
                        }
                        finally
                        {
                            // Cleared in finally, so a failed write does not block later batches
                            // or FinishWriteToPst.
                            _isWritingState = false;
                        }
                    });
                    t.Start();
                }
            }

            /// <summary>
            /// Must run after all producers stop. It waits for the running write, rethrows its
            /// failure, then writes the remaining messages in batches of up to about 20 MB, the
            /// last possibly smaller.
            /// </summary>
            public void FinishWriteToPst(Action<string, LogActionSeverity> logAction = null)
            {
                while (_isWritingState)
                {
                    Thread.Sleep(5000);
                }

                if (_writePstException != null)
                {
                    throw new WritePstException(_writePstException);
                }

                // Each pass marks one batch, writes it and removes it, until no unsent message is
                // left.
                while (Messages.Any(m => !m.SendingState))
                {
                    var index = 0;
                    decimal pstBatchSize = 0;
                    do
                    {
                        pstBatchSize += Messages[index].Length;
                        Messages[index].SendingState = true;
                        if (pstBatchSize >= PstWriteBatchSize)
                            break;
                        index++;
                    } while (index < Messages.Count);
                    //запись и старт процесса, без асинхрона
                    var sw = Stopwatch.StartNew();
                    _mos.AddItemsToPst(_pstFileName,
                        Messages.Where(m => m.SendingState).ToArray());
                    // While unsent messages remain, the markers stay queued; they are written
                    // after the last batch, when every queued message is marked as sent.
                    SaveProcessedFoldersToStore();
                    sw.Stop();
                    logAction?.Invoke($"Finish Written To PST, batch size {pstBatchSize / 1024 / 1024:N2}Mb. ({sw.ElapsedMilliseconds:N0}ms)", LogActionSeverity.Info);
                    Messages.RemoveAll(m => m.SendingState);
                }
            }

            /// <summary>
            /// The list is read and cleared under _lockObject. Markers wait while any queued
            /// message is not yet written.
            /// </summary>
            private void SaveProcessedFoldersToStore()
            {
                string[] processedFolders;
                lock (_lockObject)
                {
                    if (!Messages.All(m => m.SendingState))
                        return;
                    processedFolders = _processedFolders.ToArray();
                    _processedFolders.Clear();
                }
                foreach (var f in processedFolders)
                {
                    // Each marker is appended to the process file, so a rerun skips that folder.
                    _mos.WriteExportMailboxProcessItem(_processedFileName, f);
                }
            }
        }

        /// <summary>
        /// Serializes the wrapped requests under one lock and allows at most 25 in a 60 s window. A
        /// request's own run time is spent inside the lock, so the threads' EWS calls go out one at
        /// a time.
        /// </summary>
        public class RequestsLimiter
        {
            private readonly HashSet<DateTime> _requestsTimes = new HashSet<DateTime>();
            private readonly object _lockObject = new object();

            private const int TimeIntervalInMilliSeconds = 60000;
            private const int MaxRequestPerTimeInterval = 25;

            public T RunRequest<T>(Func<T> requestAction)
            {
                lock (_lockObject)
                {
                    ProcessRequest();
                    // Runs inside the lock, so a waiting or slow request holds up every other
                    // thread's request.
                    return requestAction();
                }
            }

            public void RunRequest(Action requestAction)
            {
                lock (_lockObject)
                {
                    ProcessRequest();
                    requestAction();
                }
            }

            /// <summary>
            /// Records the time of each request. When 25 are recorded and the oldest is 40000 ms
            /// old, it sleeps 20000 ms, then starts a new window holding only this request's time
            /// from before the sleep.
            /// </summary>
            private void ProcessRequest()
            {
                var requestTime = DateTime.Now;
                if (_requestsTimes.Count >= MaxRequestPerTimeInterval)
                {
                    var minTime = _requestsTimes.Min();
                    var timeInterval = (int)requestTime.Subtract(minTime).TotalMilliseconds;
                    if (timeInterval > TimeIntervalInMilliSeconds)
                    {
                        // The oldest request is more than a minute old, so a new window starts
                        // without waiting.
                        _requestsTimes.Clear();
                        _requestsTimes.Add(requestTime);
                    }
                    else
                    {
                        Thread.Sleep(TimeIntervalInMilliSeconds - timeInterval);
                        _requestsTimes.Clear();
                        _requestsTimes.Add(requestTime);
                    }
                }
                else
                {
                    _requestsTimes.Add(requestTime);
                }
            }
        }
    }
}
