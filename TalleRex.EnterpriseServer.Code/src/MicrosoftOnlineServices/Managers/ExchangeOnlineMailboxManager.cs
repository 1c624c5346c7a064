/*
 * Exports one mailbox through EWS impersonation into a PST file, skipping items whose ids are in a
 * progress file so an interrupted export can resume. ExportMailboxToPst sets up the connection and
 * repeats whole passes on retryable failures. ProcessEWSMailBox syncs the folder hierarchy,
 * creates matching PST folders and splits non-empty folders across worker threads.
 * ProcessFolderItems pages item ids, loads properties in slices, and PutDataToPst converts each
 * item into a MAPI message, calendar item, contact or task. Converted items go to PstWritingQuery,
 * which writes them in batches of about 20 MiB on a background thread and flushes the rest at the
 * end, while _pstLockObject keeps batch writes apart from folder-id lookups.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Aspose.Email.Mail;
using Aspose.Email.Outlook;
using Aspose.Email.Outlook.Pst;
using Aspose.Email.Recurrences;
using Ionic.Zip;
using Microsoft.Exchange.WebServices.Data;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.Providers.Common;
using TalleRex.Providers.MicrosoftOnline;
using TalleRex.Providers.MicrosoftOnlineServices;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers
{
    /// <summary>
    /// Keeps per-export state in fields, so one instance runs one export at a time; each
    /// ExportMailboxToPst call overwrites the file names, id hash and write queue.
    /// </summary>
    public class ExchangeOnlineMailboxManager
    {
        /// <summary>
        /// Buffers converted messages for one PST file and writes them in batches that reach
        /// PstWriteBatchSize, with at most one background write running at a time. Producers call
        /// WriteToPst from several threads; FinishWriteToPst is called once at the end, after every
        /// producer has stopped.
        /// </summary>
        public class PstWritingQuery
        {
            public PstWritingQuery(TalleRex.Providers.MicrosoftOnline.MicrosoftOnlineServices mos, string pstFileName)
            {
                _mos = mos;
                _pstFileName = pstFileName;
                Messages = new List<MessageForSavingToPst>();
            }
            private readonly TalleRex.Providers.MicrosoftOnline.MicrosoftOnlineServices _mos;
            private readonly string _pstFileName;
            /// <summary>
            /// Holds only messages not yet handed to a write: marked messages are removed under
            /// _lockObject right after they are marked.
            /// </summary>
            private List<MessageForSavingToPst> Messages { get; }

            /// <summary>
            /// Set by the background writer when a batch write fails; each later WriteToPst or
            /// FinishWriteToPst throws it wrapped in WritePstException, so the failure reaches the
            /// producer threads.
            /// </summary>
            private Exception _writePstException;

            private readonly object _lockObject = new object();
            /// <summary>
            /// True while a background batch write runs; it keeps a second batch from starting, and
            /// FinishWriteToPst waits on it.
            /// </summary>
            private bool _isWritingState = false;
            /// <summary>
            /// Snapshot of the batch being written, taken before those messages leave the queue so
            /// the writer thread works on a fixed array.
            /// </summary>
            private MessageForSavingToPst[] _messagesForSavingToPst;
            /// <summary>
            /// Queues the message and, once unsent messages total PstWriteBatchSize or more and no
            /// write is running, starts a background write of a batch taken from the front of the
            /// queue. Returns at once in both cases; pstLockObject is held during the PST write.
            /// </summary>
            public void WriteToPst(MessageForSavingToPst message, object pstLockObject, Action<string> logAction)
            {
                // A failure from an earlier background write stops every producer at its next
                // message.
                if (_writePstException != null)
                    throw new WritePstException(_writePstException);
                lock (_lockObject)
                {
                    Messages.Add(message);
                    // Example with the 20 MiB limit: queued lengths of 8 and 7 MiB total 15 MiB,
                    // so the call only queues; a third message of 6 MiB brings the total to 21 MiB
                    // and the call goes on to start a write.
                    if (Messages.Where(m => !m.SendingState).Sum(m => m.Length) < PstWriteBatchSize)
                        return;
                }
                // Unlocked pre-check; the check is repeated inside the lock so only one caller
                // starts a write. While a write runs, messages keep piling up past the limit and
                // are picked up by the first call after it ends.
                if (_isWritingState)
                    return;
                lock (_lockObject)
                {
                    if (_isWritingState)
                        return;
                    _isWritingState = true;
                    // Marks messages from the front until their total reaches the limit, so the
                    // last one may push the batch over it. Example: 8, 8 and 6 MiB give running
                    // totals 8, 16 and 22 MiB, so all three are marked and the loop stops.
                    var i = 0;
                    decimal batchSize = 0;
                    do
                    {
                        batchSize += Messages[i].Length;
                        Messages[i].SendingState = true;
                        if (batchSize >= PstWriteBatchSize)
                            break;
                        i++;
                    }
                    while (i < Messages.Count);

                    // Thread data slots are per thread, so the background task id is read here on
                    // the producer thread and copied into the writer thread below.
                    var taskGuid =
                        (Guid?)
                        global::System.Threading.Thread.GetData(
                            global::System.Threading.Thread.GetNamedDataSlot("BackgroundTaskGuid"));
                    _messagesForSavingToPst = Messages.Where(m => m.SendingState).ToArray();
                    // Removing the marked messages frees the queue for producers while the batch
                    // is being written.
                    Messages.RemoveAll(m => m.SendingState);
                    var writeThread =
                        new Thread(
                            () =>
                            {
                                try
                                {
                                    if (taskGuid != null)
                                        global::System.Threading.Thread.SetData(
                                            global::System.Threading.Thread.GetNamedDataSlot("BackgroundTaskGuid"), taskGuid.Value);

                                    // Logs the batch size in MiB, e.g. 22020096 bytes / 1024 /
                                    // 1024 = 21.00.
                                    logAction?.Invoke($"{DateTime.Now:O}; Write To PST, batch size {batchSize / 1024 / 1024:N2}Mb.");
                                    // The same lock object guards the manager's folder-id lookups,
                                    // so a batch write does not overlap such a lookup.
                                    lock (pstLockObject)
                                    {
                                        _mos.AddItemsToPst(_pstFileName, _messagesForSavingToPst);
                                    }

                                    logAction?.Invoke($"{DateTime.Now:O}; Write To PST finished");
                                }
                                catch (Exception ex)
                                {
                                    logAction?.Invoke($"{ex}");
                                    // Stored rather than rethrown, since an exception on this
                                    // thread reaches no caller; producers see it on their next
                                    // call.
                                    _writePstException = ex;
                                }
                                finally
                                {
                                    // Cleared after success and failure alike, so FinishWriteToPst
                                    // stops waiting after a failed write too.
                                    _isWritingState = false;
                                }

                            });
                    writeThread.Start();
                }
            }

            /// <summary>
            /// Waits for any running background write, rethrows a stored failure, then writes all
            /// remaining queued messages synchronously in batches that reach PstWriteBatchSize, the
            /// last one possibly smaller. It takes neither lock, so it must run only after every
            /// producer thread has finished.
            /// </summary>
            public void FinishWriteToPst(Action<string> logAction = null)
            {
                while (_isWritingState)
                {
                    // Polls every 5 seconds rather than waiting on a signal.
                    Thread.Sleep(5000);
                }
                if (_writePstException != null)
                    throw new WritePstException(_writePstException);

                // Each pass marks a batch from the front and removes it after writing, so the loop
                // ends when the queue is empty. Example: 30, 5 and 4 MiB left give a 30 MiB batch,
                // then a 9 MiB batch.
                while (Messages.Any(m => !m.SendingState))
                {
                    var i = 0;
                    decimal batchSize = 0;
                    do
                    {
                        batchSize += Messages[i].Length;
                        Messages[i].SendingState = true;
                        if (batchSize >= PstWriteBatchSize)
                            break;
                        i++;
                    }
                    while (i < Messages.Count);

                    logAction?.Invoke($"{DateTime.Now:O}; Finish Write To PST, batch size {batchSize / 1024 / 1024:N2}Mb.");
                    // A failure here propagates straight to the caller instead of going through
                    // _writePstException.
                    _mos.AddItemsToPst(_pstFileName, Messages.Where(m => m.SendingState).ToArray());
                    Messages.RemoveAll(m => m.SendingState);
                }
            }
        }

        private readonly TalleRex.Providers.MicrosoftOnline.MicrosoftOnlineServices _mos;

        /// <summary>
        /// Ids from the progress file; items whose UniqueId is in this set are not written again.
        /// Workers only read it.
        /// </summary>
        private HashSet<string> _processStateHash;
        private string _processInfoFileName;
        private string _pstFileName;
        /// <summary>
        /// Serialises PST folder-id lookups with the batch writes done in PstWritingQuery.
        /// </summary>
        private readonly object _pstLockObject = new object();
        /// <summary>
        /// Folder hierarchy from the last sync; GetFolderFromPst and GetFoldersPathList resolve
        /// parents through it, so they need ProcessEWSMailBox to have run first.
        /// </summary>
        private ChangeCollection<FolderChange> _folderChangeCollection;
        /// <summary>
        /// Plain copy of the hierarchy passed to the PST helpers when creating folders and looking
        /// up folder ids.
        /// </summary>
        private EwsFolderChange[] _ewsFoldersChanges;

        private PstWritingQuery _pstWritingQuery;

        /// <summary>
        /// 60 seconds between retries of a failed EWS call; ExportMailboxToPst waits three times
        /// this, 180 seconds, before repeating a pass.
        /// </summary>
        private const int DelayIfGetEwsException = 60000;
        /// <summary>
        /// Consecutive failures allowed before the error is rethrown; any success resets the count,
        /// so only five failures in a row abort a folder.
        /// </summary>
        private const int MaxRetryAttemptsWhenGetEwsException = 5;
        /// <summary>
        /// Ids are fetched 1000 per page, then their properties are loaded in slices of
        /// LoadItemsPageSize, so one full id page makes up to five load requests.
        /// </summary>
        private const int GetItemsIdPageSize = 1000;
        private const int LoadItemsPageSize = 200;
        private const string ExchangeOnlineServiceUrl = @"https://outlook.office365.com/EWS/Exchange.asmx";

        /// <summary>
        /// 20 MiB (20,971,520 bytes): the queued size that triggers a background PST write, and the
        /// size each batch fills up to.
        /// </summary>
        private const long PstWriteBatchSize = 1024 * 1024 * 20;

        private long _allProcessedMessagesSize = 0;

        /// <summary>
        /// Progress is logged each time a folder's processed size passes another 100 MiB.
        /// </summary>
        private const long SizeOfProcessedItemsPageForLogging = 1024 * 1024 * 100;
        /// <summary>
        /// A failure whose message contains this, or the licence text below, ends the export
        /// without a retry.
        /// </summary>
        public const string TheAccountDoesNotHavePermissionToImpersonateTheRequestedUser = "The account does not have permission to impersonate the requested user";
        public const string MailboxDoesNotHaveValidLicense = "doesn't have a valid license";
        /// <summary>
        /// A failure whose message contains this is retried like an EWS service response.
        /// </summary>
        public const string MaximumRequestsLengthExceed = "Maximum request length exceeded";
        private const string PrimaryPstMailboxFolder = "Primary Mailbox";

        public ExchangeOnlineMailboxManager(TalleRex.Providers.MicrosoftOnline.MicrosoftOnlineServices mos)
        {
            _mos = mos;
        }

        /// <summary>
        /// Cast to int when asking for the stored id hash; ContinuedProcess also makes
        /// ProcessEWSMailBox keep the existing PST and its folders.
        /// </summary>
        private enum ProcessState
        {
            NewProcess,
            ContinuedProcess
        }

        private const long TotalLimitOfProcessingSize = -1;
        /// <summary>
        /// A service response containing this text ends the export without a retry.
        /// </summary>
        private const string AddressHasNoMailboxAssociatedWithIt = "address has no mailbox associated with it";
        /// <summary>
        /// An item-level failure with this text aborts the folder, where other item failures are
        /// only logged.
        /// </summary>
        private const string TheServerCannotServiceThisRequestRightNowTryAgainLater = "The server cannot service this request right now. Try again later.";

        /// <summary>
        /// Exports one mailbox to pstFileName and returns the number of items that could not be
        /// exported. A progress file, named by processInfoFileName or derived from the PST name,
        /// marks an unfinished export: if it exists the export resumes, otherwise the PST must not
        /// exist yet. The progress file is deleted only after a fully successful pass.
        /// </summary>
        public int ExportMailboxToPst(string adminPrincipalName,
            string adminPassword,
            string mailboxSmtpAddress,
            string pstFileName,
            List<Exception> exceptions,
            Action<string> logAction = null,
            Action<long> sizeAction = null,
            Action<long> timeAction = null,
            string processInfoFileName = null)
        {
            _pstFileName = pstFileName;
            // The default progress file name is the PST name with ".process" appended, e.g.
            // box.pst gives box.pst.process.
            _processInfoFileName = processInfoFileName ?? _pstFileName + ".process";
            // Logs only whether the password is empty, not its value.
            logAction?.Invoke("Start ExportMailboxToPst. adminPrincipalName: " + adminPrincipalName +
                      "; mailboxSmtpAddress: " + mailboxSmtpAddress
                      + $"; adminPasswordIsEmpty: {string.IsNullOrEmpty(adminPassword)}");

            var processState =
                _mos.FileExists(new FileNameContainer(_processInfoFileName))
                    ? ProcessState.ContinuedProcess
                    : ProcessState.NewProcess;
            // Refuses to start a new export over an existing PST.
            if (processState == ProcessState.NewProcess && _mos.FileExists(new FileNameContainer(_pstFileName)))
                throw new Exception("File '" + _pstFileName + "' exists. Remove before operation.");

            // Created before the first pass, so a rerun after a crash, or a later retry, is
            // treated as a continued process.
            if (!_mos.FileExists(new FileNameContainer(_processInfoFileName)))
                _mos.FileCreate(new FileNameContainer(_processInfoFileName));

            // Each pass builds a new service connection and a new write queue, so nothing queued by
            // a failed pass is written later, and restarts folder processing. Items already recorded
            // in the progress file are skipped, so a repeated pass resumes rather than duplicates.
            while (true)
            {
                try
                {
                    _pstWritingQuery = new PstWritingQuery(_mos, pstFileName);
                    // Connects with the admin credentials and acts on the mailbox through
                    // impersonation; without impersonation rights the pass fails with the message
                    // checked below.
                    var service = new ExchangeService(ExchangeVersion.Exchange2013_SP1);
                    service.Credentials = new WebCredentials(
                        adminPrincipalName,
                        adminPassword);
                    service.TraceEnabled = false;
                    service.TraceFlags = TraceFlags.EwsResponse;
                    service.ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, mailboxSmtpAddress);
                    service.Url = new Uri(ExchangeOnlineServiceUrl);
                    service.Timeout = 500000;

                    var result = ProcessEWSMailBox(mailboxSmtpAddress, service, logAction, sizeAction, timeAction, processState);
                    // Removing the progress file marks the export complete, so a later call with
                    // the same names starts as new and rejects the existing PST.
                    _mos.FileDelete(new FileNameContainer(_processInfoFileName));
                    return result;
                }
                catch (WritePstException)
                {
                    // A PST write failure is never retried; it propagates to the caller.
                    throw;
                }
                catch (Exception ex)
                {
                    if (ex.Message.Contains(TheAccountDoesNotHavePermissionToImpersonateTheRequestedUser))
                        throw;
                    if (ex.Message.Contains(MailboxDoesNotHaveValidLicense))
                        throw;
                    logAction?.Invoke($"{ex}");
                    if (ex is ServiceResponseException && ex.Message.Contains(AddressHasNoMailboxAssociatedWithIt))
                        throw;
                    // Only a ServiceResponseException, or a message containing the request-length
                    // text, leads to a retry; anything else propagates, so a TimeoutException that
                    // used up the item retries ends the export.
                    if (!(ex is ServiceResponseException) && !ex.Message.Contains(MaximumRequestsLengthExceed))
                        throw;
                    logAction?.Invoke($"{DateTime.Now:O}. Process will be repeated from start point after delay {3 * DelayIfGetEwsException:N0}ms.");
                    Thread.Sleep(3 * DelayIfGetEwsException);
                    // Every later pass resumes, reusing the existing PST and skipping items listed
                    // in the progress file.
                    processState = ProcessState.ContinuedProcess;
                }
            }
        }

        /// <summary>
        /// Runs one pass: prepares the PST, syncs and recreates the folder tree, exports all
        /// non-empty folders on worker threads, flushes the write queue and returns the summed
        /// missed-item count. Worker failures are rethrown only after every worker has stopped.
        /// </summary>
        private int ProcessEWSMailBox(string smtpAddress, ExchangeService service, Action<string> logAction, Action<long> sizeAction, Action<long> timeAction, ProcessState processState = ProcessState.NewProcess)
        {
            if (processState == ProcessState.ContinuedProcess)
            {
                try
                {
                    // A PST that cannot be opened is deleted, FileCreate is called for the
                    // progress file and the pass continues as a new process.
                    _mos.PersonalStorageTryOpen(new FileNameContainer(_pstFileName));
                }
                catch (Exception)
                {
                    _mos.FileDelete(new FileNameContainer(_pstFileName));
                    _mos.FileCreate(new FileNameContainer(_processInfoFileName));
                    processState = ProcessState.NewProcess;
                    logAction?.Invoke($"{DateTime.Now:O}. Corrupted PST file is cleared. Process is starting " +
                                      "from begin.");
                }
            }

            int badItemsNumber = 0;
            // Loaded after the PST check so that a reset export asks for the NewProcess state
            // here.
            _processStateHash =
                _mos.GetExportMailboxProcessStateHash(_processInfoFileName, (int)processState).ToHashSet();
            Exception exceptionInProcess = null;

            try
            {
                // A resumed pass reuses the PST and its Primary Mailbox folder, so both are
                // created only for a new process.
                if (processState == ProcessState.NewProcess)
                    _mos.PersonalStorageCreate(new FileNameContainer(_pstFileName));
                if (processState == ProcessState.NewProcess)
                    _mos.PersonalStorageRootFolderAddSubFolder(_pstFileName, PrimaryPstMailboxFolder);
                var mainbox = new Mailbox(smtpAddress);
                var rootFolderId = new FolderId(WellKnownFolderName.MsgFolderRoot, mainbox);  // The Root of All Folders 
                logAction?.Invoke($"{DateTime.Now:O}; service.SyncFolderHierarchy.");
                // With no sync state given, the call returns the whole folder hierarchy below the
                // message root.
                _folderChangeCollection = service.SyncFolderHierarchy(rootFolderId, PropertySet.FirstClassProperties, null);
                // An empty hierarchy writes nothing, and the pass returns 0 without flushing the
                // queue.
                if (_folderChangeCollection.Any())
                {
                    logAction?.Invoke($"{DateTime.Now:O}; GetNotEmptyFolders.");
                    var notEmptyFolders = GetNotEmptyFolders();
                    logAction?.Invoke($"{DateTime.Now:O}; CreateFoldersInPst. Start");
                    // CreateFoldersInPst gets the non-empty folders and the full change list, both
                    // keyed by EWS unique ids.
                    var ewsFolders = notEmptyFolders.Select(f => new EwsFolder
                    {
                        DisplayName = f.Item1.DisplayName,
                        FolderClass = f.Item1.FolderClass,
                        ParentFolderId = f.Item1.ParentFolderId.UniqueId
                    }).ToArray();

                    _ewsFoldersChanges = _folderChangeCollection.Select(c =>
                        new EwsFolderChange
                        {
                            FolderId = c.FolderId.UniqueId,
                            Folder = new EwsFolder
                            {
                                DisplayName = c.Folder.DisplayName,
                                ParentFolderId = c.Folder.ParentFolderId.UniqueId,
                                FolderClass = c.Folder.FolderClass
                            }
                        }).ToArray();
                    _mos.CreateFoldersInPst(_pstFileName, ewsFolders, _ewsFoldersChanges, PrimaryPstMailboxFolder);
                    logAction?.Invoke($"{DateTime.Now:O}; CreateFoldersInPst. End");

                    // Default of 4 threads when the setting or its value is missing.
                    var maxThreadsNumber = 4;
                    SecurityContext.ExecuteBehalf(
                        1,
                        () =>
                        {
                            maxThreadsNumber =
                            SystemController.GetSystemSettings("MultithreadingSettings")?.GetInt("MaxThreadsNumber") ??
                            4;
                            return;
                        });
                    // One thread is kept for all remaining folders, so the largest
                    // maxThreadsNumber - 1 folders each get their own thread. Example: 4 gives 3
                    // dedicated threads plus one for the rest; 1 gives none, so a single thread
                    // exports every folder.
                    var parallelFoldersToRead = Math.Max(maxThreadsNumber-1, 0);

                    // Largest folders first, by TotalCount, so the dedicated threads take the
                    // biggest ones.
                    notEmptyFolders = notEmptyFolders.OrderByDescending(f => f.Item2).ToList();

                    var threadsCounter = new ThreadsCounter();
                    // Read here and copied into each worker, since new threads do not inherit
                    // thread data slots.
                    var taskGuid = (Guid?)global::System.Threading.Thread.GetData(global::System.Threading.Thread.GetNamedDataSlot("BackgroundTaskGuid"));
                    foreach (var folder in notEmptyFolders.Take(parallelFoldersToRead).Select(f => f.Item1))
                    {
                        var getFoldersDataThread =
                            new Thread(() =>
                            {
                                try
                                {
                                    if (taskGuid != null)
                                        global::System.Threading.Thread.SetData(
                                            global::System.Threading.Thread.GetNamedDataSlot("BackgroundTaskGuid"),
                                            taskGuid.Value);
                                    // A failing worker stores its exception in exceptionInProcess;
                                    // when several fail, the last one stored is rethrown.
                                    badItemsNumber += ProcessFoldersCollection(service, logAction, sizeAction, timeAction, new[] { folder }, threadsCounter);
                                }
                                catch (Exception ex)
                                {
                                    exceptionInProcess = ex;
                                    return;
                                }

                            });
                        // Counted before Start so the wait loop below cannot see zero before the
                        // worker registers; ProcessFoldersCollection calls RemoveThread on each of
                        // its return and throw paths.
                        threadsCounter.AddThread();
                        getFoldersDataThread.Start();
                    }
                    var otherFolders = notEmptyFolders.Skip(parallelFoldersToRead).Select(f => f.Item1).ToArray();
                    if (otherFolders.Any())
                    {
                        var getFoldersDataThread =
                            new Thread(() =>
                            {
                                try
                                {
                                    if (taskGuid != null)
                                        global::System.Threading.Thread.SetData(
                                            global::System.Threading.Thread.GetNamedDataSlot("BackgroundTaskGuid"),
                                            taskGuid.Value);
                                    badItemsNumber += ProcessFoldersCollection(service, logAction, sizeAction, timeAction, otherFolders, threadsCounter);
                                }
                                catch (Exception ex)
                                {
                                    exceptionInProcess = ex;
                                    return;
                                }

                            });
                        threadsCounter.AddThread();
                        getFoldersDataThread.Start();
                    }

                    // Polls every 10 seconds until every worker has called RemoveThread.
                    while (threadsCounter.ThreadsCount > 0)
                    {
                        Thread.Sleep(10000);
                    }

                    // Queued messages are flushed only when every worker succeeded.
                    if(exceptionInProcess == null)
                        _pstWritingQuery.FinishWriteToPst(logAction);
                }
            }
            catch (Exception ex)
            {
                exceptionInProcess = ex;
            }
            if (exceptionInProcess != null)
            {
                logAction?.Invoke(exceptionInProcess.ToString());
                throw exceptionInProcess;
            }

            return badItemsNumber;
        }

        /// <summary>
        /// Loads each synced folder with first-class properties plus its well-known name, falling
        /// back to a default load when that fails, and returns the folders that hold items, paired
        /// with their TotalCount. Folders whose well-known name is Files, or whose display name is
        /// "Files", are left out.
        /// </summary>
        private List<Tuple<Folder, int>> GetNotEmptyFolders()
        {
            var allFolders = new List<Folder>();
            var propertySet = new PropertySet(BasePropertySet.FirstClassProperties)
            {
                FolderSchema.WellKnownFolderName
            };
            foreach (var c in _folderChangeCollection)
            {
                try
                {
                    c.Folder.Load(propertySet);
                    allFolders.Add(c.Folder);

                }
                catch (Exception)
                {
                    c.Folder.Load();
                    allFolders.Add(c.Folder);
                }
            }

            return
                allFolders.Where(
                    f =>
                        f.TotalCount > 0
                        && !(f.WellKnownFolderName.HasValue && f.WellKnownFolderName.Value == WellKnownFolderName.Files)
                        && f.DisplayName != "Files"
                ).Select(f => new Tuple<Folder, int>(f, f.TotalCount)).ToList();
        }
        /// <summary>
        /// Exports the given folders one after another on the calling worker thread and returns the
        /// sum of TotalCount minus processed items. Calls RemoveThread once when it returns or
        /// throws, so the caller's wait loop can end; any failure aborts the rest of the list.
        /// </summary>
        private int ProcessFoldersCollection(ExchangeService service, Action<string> logAction, Action<long> sizeAction, Action<long> timeAction, Folder[] ewsFolders, ThreadsCounter threadsCounter)
        {
            int badItemsNumber = 0;
            var timer = Stopwatch.StartNew();
            foreach (var ewsFolder in ewsFolders)
            {
                int ewsItemsCount;
                int ewsFolderProcessedItems;
                try
                {
                    ewsItemsCount = ewsFolder.TotalCount;
                    logAction?.Invoke($"{DateTime.Now:O}; {ewsFolder.DisplayName}: ItemsCount:{ewsItemsCount};");
                    timer.Restart();
                    string folderIdFromPst;
                    // The lookup reads the PST, so it takes the same lock as batch writes.
                    lock (_pstLockObject)
                    {
                        folderIdFromPst = _mos.GetFolderIdFromPst(_pstFileName, PrimaryPstMailboxFolder,
                            _ewsFoldersChanges, new EwsFolder
                            {
                                DisplayName = ewsFolder.DisplayName,
                                FolderClass = ewsFolder.FolderClass,
                                ParentFolderId = ewsFolder.ParentFolderId.UniqueId
                            });
                    }

                    // A null folder id makes PutDataToPst skip every item in this folder while
                    // they still count as processed.
                    var folderTotalSize = ProcessFolderItems(folderIdFromPst, ewsFolder, service, logAction, out ewsFolderProcessedItems);
                    timer.Stop();
                    // Example: 5 MiB in 2000 ms logs 5120Kb and 5120 / 2 = 2560Kb/s. Missed items
                    // are TotalCount minus processed items.
                    if (folderTotalSize > 0 && logAction != null)
                        logAction($"{DateTime.Now:O}: {ewsFolder.DisplayName} PROCESSED: " +
                                  $"Missed items={ewsItemsCount - ewsFolderProcessedItems}; " +
                                  $"ItemsTotalSize={(folderTotalSize / 1024):N0}Kb; " +
                                  $"Time={timer.ElapsedMilliseconds:N0}ms; " +
                                  $"{(folderTotalSize / 1024f / (timer.ElapsedMilliseconds / 1000f)):N0}Kb/s");
                    if (sizeAction != null)
                        sizeAction(folderTotalSize);
                    if (timeAction != null)
                        timeAction(timer.ElapsedMilliseconds);
                }
                catch (WritePstException)
                {
                    timer.Stop();
                    threadsCounter?.RemoveThread();
                    throw;
                }
                catch (Exception ex)
                {
                    timer.Stop();
                    if (logAction != null)
                        logAction($"#ERROR#.Folder(Item) Level: {DateTime.Now:O}: " + ewsFolder.DisplayName + ": " + ewsFolder.FolderClass + ": " + ex.Message);
                    threadsCounter?.RemoveThread();
                    throw;
                }

                // Reached only when the folder finished; a failed folder adds nothing, because the
                // exception ends the method.
                badItemsNumber += ewsItemsCount - ewsFolderProcessedItems;
            }

            threadsCounter?.RemoveThread();
            return badItemsNumber;
        }

        /// <summary>
        /// Pages item ids 1000 at a time, loads properties 200 at a time and writes each item not
        /// yet in the progress hash. Returns the summed EWS sizes of written items.
        /// ewsFolderProcessedItems counts items skipped through the hash or handled without error,
        /// so items with an error response or a failed conversion count as missed.
        /// </summary>
        private long ProcessFolderItems(string folderIdFromPst, Folder ewsFolder, ExchangeService service, Action<string> logAction, out int ewsFolderProcessedItems)
        {
            ewsFolderProcessedItems = 0;
            var totalTimer = Stopwatch.StartNew();
            var timeoutStopwatch = new Stopwatch();
            var getItemsIdView = new ItemView(GetItemsIdPageSize) { PropertySet = PropertySet.IdOnly, Offset = 0 };
            var getItemsPropertySet = new PropertySet(BasePropertySet.FirstClassProperties);
            // Consecutive failures of either the id search or a property load; shared by both and
            // reset after each success.
            int errorCounter = 0;
            long processedItemsSize = 0;
            int sizeOfProcessedItemsPageForLoggingMultiplier = 1;
            bool moreAvailable = true;
            do
            {
                FindItemsResults<Item> results;
                try
                {
                    // Returns ids only; properties are loaded per slice below.
                    results = ewsFolder.FindItems(getItemsIdView);
                    errorCounter = 0;
                }
                catch (Exception hResultException)
                {
                    if (logAction != null)
                        logAction($"#EWSERROR#1: {DateTime.Now:O}: {ewsFolder.DisplayName}: {ewsFolder.FolderClass}: {hResultException.Message}");
                    if (++errorCounter >= MaxRetryAttemptsWhenGetEwsException)
                        throw;
                    Thread.Sleep(DelayIfGetEwsException);
                    // Continue jumps to the outer loop test, where moreAvailable is still true, so
                    // the same offset is searched again after the delay. The fifth consecutive
                    // failure is rethrown.
                    continue;
                }

                var skippedItemsCount = 0;
                do
                {
                    // Slices of 200: a page of 1000 ids is read at offsets 0, 200, 400, 600 and
                    // 800.
                    var items = results.Items.Skip(skippedItemsCount).Take(LoadItemsPageSize).ToArray();
                    // A slice whose ids are all in the progress hash is skipped without a request.
                    // An empty page also lands here, since All is true for no items, and ends the
                    // inner loop.
                    if (items.All(item => _processStateHash.Contains(item.Id.UniqueId)))
                    {
                        skippedItemsCount += items.Length;
                        ewsFolderProcessedItems += items.Length;
                        // Continue goes to the loop test after skippedItemsCount has already moved
                        // past this slice.
                        continue;
                    }

                    try
                    {
                        timeoutStopwatch.Start();
                        var serviceResponseCollection = service.LoadPropertiesForItems(items, getItemsPropertySet);
                        // Error responses are dropped from items, so those items are neither
                        // written nor counted as processed.
                        items = serviceResponseCollection.Where(r => r.Result != ServiceResult.Error).Select(r => (((r as GetItemResponse)?.Item))).ToArray();
                        foreach (var badResult in serviceResponseCollection.Where(r => r.Result == ServiceResult.Error))
                        {
                            if (logAction != null)
                                logAction($"#BAD_ITEM# error: " + badResult.ErrorMessage);
                            // A timed-out item response fails the whole slice, which is then
                            // retried below like a failed request.
                            if (badResult.ErrorMessage.Contains("The request timed out"))
                            {
                                throw new TimeoutException(badResult.ErrorMessage);
                            }

                            foreach (var detail in badResult.ErrorDetails)
                            {
                                if (logAction != null)
                                    logAction($"#BAD_ITEM# details: " + detail.Key + ":" + detail.Value);
                            }
                        }

                        errorCounter = 0;
                        timeoutStopwatch.Reset();
                    }
                    catch (Exception loadPropertiesReqTimeoutEx)
                    {
                        timeoutStopwatch.Stop();
                        if (logAction != null)
                            logAction($"#EWSERROR#2: {DateTime.Now:O}: {ewsFolder.DisplayName}: {ewsFolder.FolderClass}: {loadPropertiesReqTimeoutEx.Message}: " +
                                      $"timeoutStopwatch={timeoutStopwatch.ElapsedMilliseconds:N0}ms: " +
                                      $"pageSize={LoadItemsPageSize} " +
                                      $"ewsFolderProcessedItems={ewsFolderProcessedItems}");
                        timeoutStopwatch.Reset();
                        if (++errorCounter >= MaxRetryAttemptsWhenGetEwsException)
                            throw;
                        Thread.Sleep(DelayIfGetEwsException);
                        continue;
                    }

                    foreach (Item item in items)
                    {
                        try
                        {
                            // Checked again per item because a slice only partly in the hash is
                            // loaded whole.
                            if (!_processStateHash.Contains(item.Id.UniqueId))
                            {
                                int itemSavedToPstLength = 0;
                                itemSavedToPstLength = PutDataToPst(folderIdFromPst, item, service, logAction);
                                processedItemsSize += itemSavedToPstLength;
                            }

                            ewsFolderProcessedItems += 1;
                        }
                        catch (WritePstException)
                        {
                            throw;
                        }
                        catch (Exception ex)
                        {

                            // This server-busy message ends the folder instead of being logged as
                            // a single bad item.
                            if (ex.Message.Contains(TheServerCannotServiceThisRequestRightNowTryAgainLater))
                            {
                                if (logAction != null)
                                    logAction($"#ERROR#.ItemLevel: {DateTime.Now:O}: {ewsFolder.DisplayName}" + ":" + item.ItemClass + ":" +
                                              item.Subject + ":" + ex.Message);
                                throw;
                            }

                            if (logAction != null)
                                logAction($"#WARNING#1.ItemLevel: {DateTime.Now:O}: {ewsFolder.DisplayName}" + ":" + item.ItemClass + ":" +
                                          item.Subject + ":" + ex.Message);
                        }

                        // Example: the first log comes once the size passes 100 MiB, the next past
                        // 200 MiB. An item that jumps several steps logs once, and each following
                        // item raises the threshold by one more step until it catches up.
                        if (processedItemsSize > sizeOfProcessedItemsPageForLoggingMultiplier * SizeOfProcessedItemsPageForLogging)
                        {
                            sizeOfProcessedItemsPageForLoggingMultiplier++;
                            if (logAction != null)
                            {
                                logAction($"{DateTime.Now:O}: {ewsFolder.DisplayName}: " +
                                          $"TempResult: Items={ewsFolderProcessedItems} " +
                                          $"Items size={(processedItemsSize / 1024 / 1024):N0}Mb; " +
                                          $"Time={totalTimer.ElapsedMilliseconds:N0}ms; " +
                                          $"{(processedItemsSize / 1024f / (totalTimer.ElapsedMilliseconds / 1000f)):N0}Kb/s");
                            }
                        }

                    }

                    skippedItemsCount += LoadItemsPageSize;
                } while (results.Items.Count > skippedItemsCount);
                timeoutStopwatch.Stop();
                // Moves the search past this page; MoreAvailable from the server decides whether
                // another page is read.
                getItemsIdView.Offset += results.Items.Count;
                moreAvailable = results.MoreAvailable;
            } while (moreAvailable);

            totalTimer.Stop();
            return processedItemsSize;
        }

        /// <summary>
        /// Converts one item by its ItemClass, queues the serialised result for the PST and returns
        /// the item's EWS Size. Returns 0 without writing when folderIdFromPst is null or the class
        /// is not one of the four handled; classes must match exactly, so e.g. "IPM.Note.SMIME" is
        /// not written.
        /// </summary>
        private int PutDataToPst(string folderIdFromPst, Item item, ExchangeService service, Action<string> logAction)
        {
            if (folderIdFromPst != null)
            {
                MapiCalendar mclMapiCalendar;
                MapiContact mclMapiContact;
                Item mclItemData;
                MapiTask mclMapiTask;

                var itemClass = item.ItemClass;
                switch (itemClass)
                {
                    case "IPM.Note":
                        try
                        {
                            // The first try builds the message from loaded properties; any failure
                            // other than a PST write error repeats the conversion from the item's
                            // MIME content.
                            var mapiMessage = GetMapiMessage(item as EmailMessage);
                            using (var st = new MemoryStream())
                            {
                                mapiMessage.Save(st);

                                _pstWritingQuery.WriteToPst(
                                    new MessageForSavingToPst { FolderId = folderIdFromPst, SendingState = false, Message = st.ToArray(), FolderClass = "IPF.Note", MessageClass = "IPM.Note", MessageId = item.Id.UniqueId },
                                    _pstLockObject, logAction);
                            }
                        }
                        catch (WritePstException)
                        {
                            // Rethrown so a stored write failure is not taken for a conversion
                            // failure and retried through the MIME path.
                            throw;
                        }
                        catch (Exception)
                        {
                            // Binds again with MimeContent, since the first-class property set
                            // used for the slice does not include it.
                            var mapiMessage = GetMapiMessageFromMimeContent(Item.Bind(service, item.Id, new PropertySet(BasePropertySet.FirstClassProperties, ItemSchema.MimeContent)) as EmailMessage);
                            using (var st = new MemoryStream())
                            {
                                mapiMessage.Save(st);

                                _pstWritingQuery.WriteToPst(
                                new MessageForSavingToPst { FolderId = folderIdFromPst, SendingState = false, Message = st.ToArray(), FolderClass = "IPF.Note", MessageClass = "IPM.Note", MessageId = item.Id.UniqueId },
                                _pstLockObject, logAction);
                            }
                        }

                        break;
                    case "IPM.Appointment":
                        // Rebuilt from the item's MIME calendar data, with attendees, attachments,
                        // organizer and recurrence taken from the EWS item.
                        mclMapiCalendar =
                            GetMapiCalendar(Item.Bind(service, item.Id,
                                new PropertySet(BasePropertySet.FirstClassProperties, ItemSchema.MimeContent)).MimeContent.Content,
                                item as Microsoft.Exchange.WebServices.Data.Appointment);

                        using (var st = new MemoryStream())
                        {
                            mclMapiCalendar.Save(st, AppointmentSaveFormat.Msg);
                            _pstWritingQuery.WriteToPst(
                                new MessageForSavingToPst { FolderId = folderIdFromPst, SendingState = false, Message = st.ToArray(), FolderClass = "IPF.Appointment", MessageClass = "IPM.Appointment", MessageId = item.Id.UniqueId },
                                _pstLockObject, logAction);
                        }

                        break;
                    case "IPM.Contact":
                        mclItemData = Item.Bind(service, item.Id,
                            new PropertySet(BasePropertySet.FirstClassProperties, ItemSchema.MimeContent));
                        // Parsed from the MIME content as a vCard and stored in vCard form.
                        mclMapiContact = GetMapiContact(mclItemData.MimeContent.Content);

                        using (var st = new MemoryStream())
                        {
                            mclMapiContact.Save(st, ContactSaveFormat.Vcf);
                            _pstWritingQuery.WriteToPst(
                                new MessageForSavingToPst { FolderId = folderIdFromPst, SendingState = false, Message = st.ToArray(), FolderClass = "IPF.Contact", MessageClass = "IPM.Contact", MessageId = item.Id.UniqueId },
                                _pstLockObject, logAction);
                        }

                        break;
                    case "IPM.Task":
                        mclItemData = Item.Bind(service, item.Id,
                                new PropertySet(BasePropertySet.FirstClassProperties, ItemSchema.MimeContent));
                        // Task fields come from the EWS item; the body is replaced from the MIME
                        // content.
                        mclMapiTask = GetMapiTask(item as Microsoft.Exchange.WebServices.Data.Task, mclItemData.MimeContent.Content);

                        using (var st = new MemoryStream())
                        {
                            mclMapiTask.Save(st, TaskSaveFormat.Msg);
                            _pstWritingQuery.WriteToPst(
                                new MessageForSavingToPst { FolderId = folderIdFromPst, SendingState = false, Message = st.ToArray(), FolderClass = "IPF.Task", MessageClass = "IPM.Task", MessageId = item.Id.UniqueId },
                                _pstLockObject, logAction);
                        }

                        break;
                    default:
                        return 0;
                }

                // The EWS item Size, not the serialised length, feeds the processed-size totals.
                return item.Size;
            }
            return 0;
        }

        #region Common methods using ews for geting FolderInfo, MapiTask, MapiCalendar, MapiMessage
        /// <summary>
        /// Finds the PST folder for an EWS folder by display name under the PST path of its parent,
        /// or directly under primaryPstMailbox when the parent is not in the synced hierarchy or
        /// its path lookup gives null. Returns null when no subfolder has that name.
        /// </summary>
        public FolderInfo GetFolderFromPst(FolderInfo primaryPstMailbox, Folder fcFolder)
        {
            var parentFolder = _folderChangeCollection.FirstOrDefault(f => f.FolderId.Equals(fcFolder.ParentFolderId));

            FolderInfo folder = null;
            if (parentFolder != null)
                folder = GetPstFolderWithPath(primaryPstMailbox, parentFolder.Folder);
            folder = GetPstExistingSubFolder(folder ?? primaryPstMailbox, fcFolder.DisplayName);
            return folder;
        }
        /// <summary>
        /// Maps EWS task fields onto a new MapiTask, adds file attachments, then replaces the body
        /// from the MIME content. Null start, due and completion dates become DateTime.MinValue,
        /// and PercentComplete is truncated, e.g. 42.7 becomes 42.
        /// </summary>
        private static MapiTask GetMapiTask(Microsoft.Exchange.WebServices.Data.Task ewsTask, byte[] itemMimeContent)
        {
            var task = new MapiTask
            {
                // MapiMessageItemBase fields
                Subject = ewsTask.Subject,
                Body = ewsTask.Body.Text,

                // MapiTask fields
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
            //set body from mimeContent
            using (var stream = new MemoryStream(itemMimeContent))
            {
                // Overwrites the plain Body set above with HTML body text taken from the MIME
                // form.
                var message = MailMessage.Load(stream, new EmlLoadOptions());
                task.Body = message.HtmlBodyText;
            }
            return task;
        }

        /// <summary>
        /// Maps each EWS recurrence to the matching calendar pattern. Yearly patterns are written
        /// as monthly patterns with a 12-month period. Returns null for any other type,
        /// including null.
        /// </summary>
        private static MapiCalendarRecurrencePattern CreateMapiRecurrence(Microsoft.Exchange.WebServices.Data.Recurrence recurrence)
        {
            // Type checks run in this order and the first match wins. For daily patterns
            // OccurrenceCount starts at 1 and is replaced by SetRecurrenceEnd when the pattern has
            // a count.
            var dailyPattern = recurrence as Microsoft.Exchange.WebServices.Data.Recurrence.DailyPattern;
            if (dailyPattern != null)
            {
                var result = new MapiCalendarDailyRecurrencePattern
                {
                    StartDate = dailyPattern.StartDate,
                    PatternType = MapiCalendarRecurrencePatternType.Day,
                    Period = (uint)dailyPattern.Interval,
                    OccurrenceCount = (uint)(dailyPattern.NumberOfOccurrences ?? 1),
                };
                SetRecurrenceEnd(dailyPattern, result);
                return result;
            }

            var monthlyDatePattern = recurrence as Microsoft.Exchange.WebServices.Data.Recurrence.MonthlyPattern;
            if (monthlyDatePattern != null)
            {
                var result = new MapiCalendarMonthlyRecurrencePattern
                {
                    StartDate = monthlyDatePattern.StartDate,
                    PatternType = MapiCalendarRecurrencePatternType.Month,
                    Period = (uint)monthlyDatePattern.Interval,
                    Day = (uint)monthlyDatePattern.DayOfMonth
                };

                SetRecurrenceEnd(monthlyDatePattern, result);
                return result;
            }

            var monthlyWeekDayPattern = recurrence as Microsoft.Exchange.WebServices.Data.Recurrence.RelativeMonthlyPattern;
            if (monthlyWeekDayPattern != null)
            {
                var result = new MapiCalendarMonthlyNthRecurrencePattern
                {
                    StartDate = monthlyWeekDayPattern.StartDate,
                    PatternType = MapiCalendarRecurrencePatternType.MonthNth,
                    Period = (uint)monthlyWeekDayPattern.Interval,
                    Position = (DayPosition)((int)monthlyWeekDayPattern.DayOfTheWeekIndex + 1),
                    DayOfWeek = GetMapiCalendarDayOfWeek(monthlyWeekDayPattern.DayOfTheWeek)
                };

                SetRecurrenceEnd(monthlyWeekDayPattern, result);
                return result;
            }

            var weeklyPattern = recurrence as Microsoft.Exchange.WebServices.Data.Recurrence.WeeklyPattern;
            if (weeklyPattern != null)
            {
                var result = new MapiCalendarWeeklyRecurrencePattern
                {
                    StartDate = weeklyPattern.StartDate,
                    PatternType = MapiCalendarRecurrencePatternType.Week,
                    Period = (uint)weeklyPattern.Interval,
                    WeekStartDay = weeklyPattern.FirstDayOfWeek
                };

                foreach (var day in weeklyPattern.DaysOfTheWeek)
                {
                    // Each selected day is ORed into the flag set, e.g. Monday and Wednesday give
                    // Monday | Wednesday.
                    result.DayOfWeek |= GetMapiCalendarDayOfWeek(day);
                }

                SetRecurrenceEnd(weeklyPattern, result);
                return result;
            }

            var yearlyPattern = recurrence as Microsoft.Exchange.WebServices.Data.Recurrence.YearlyPattern;
            if (yearlyPattern != null)
            {
                var result = new MapiCalendarMonthlyRecurrencePattern
                {
                    StartDate = yearlyPattern.StartDate,
                    Period = 12,
                    PatternType = MapiCalendarRecurrencePatternType.Month,
                    Day = (uint)yearlyPattern.DayOfMonth
                };

                SetRecurrenceEnd(yearlyPattern, result);
                return result;
            }

            var yearlyWeekDayPattern = recurrence as Microsoft.Exchange.WebServices.Data.Recurrence.RelativeYearlyPattern;
            if (yearlyWeekDayPattern != null)
            {
                var result = new MapiCalendarMonthlyNthRecurrencePattern
                {
                    StartDate = yearlyWeekDayPattern.StartDate,
                    Period = 12,
                    PatternType = MapiCalendarRecurrencePatternType.MonthNth,
                    DayOfWeek = GetMapiCalendarDayOfWeek(yearlyWeekDayPattern.DayOfTheWeek),
                    Position = (DayPosition)((int)yearlyWeekDayPattern.DayOfTheWeekIndex + 1)
                };

                SetRecurrenceEnd(yearlyWeekDayPattern, result);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Maps the seven single days; any other value, such as the grouped Day, Weekday or
        /// WeekendDay values, becomes Sunday.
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
            }

            return MapiCalendarDayOfWeek.Sunday;
        }

        /// <summary>
        /// Copies the end condition. When both an end date and an occurrence count are set, the
        /// count wins because it is applied last; with neither, EndType keeps the pattern's
        /// default.
        /// </summary>
        private static void SetRecurrenceEnd(Microsoft.Exchange.WebServices.Data.Recurrence pattern, MapiCalendarRecurrencePattern result)
        {
            if (pattern.EndDate.HasValue)
            {
                result.EndDate = pattern.EndDate.Value;
                result.EndType = MapiCalendarRecurrenceEndType.EndAfterDate;
            }
            if (pattern.NumberOfOccurrences.HasValue)
            {
                result.OccurrenceCount = (uint)pattern.NumberOfOccurrences.Value;
                result.EndType = MapiCalendarRecurrenceEndType.EndAfterNOccurrences;
            }
        }
        /// <summary>
        /// Parses the item's MIME content as a vCard.
        /// </summary>
        private static MapiContact GetMapiContact(byte[] itemMimeContent)
        {
            using (var stream = new MemoryStream(itemMimeContent))
            {
                return MapiContact.FromVCard(stream);
            }
        }

        /// <summary>
        /// Loads the MIME calendar data with the local time zone applied, wraps its request in a
        /// mail message and converts that to a MAPI calendar item. The EWS appointment then
        /// supplies attachments, required attendees only as To recipients marked Tentative, the
        /// organizer as sender, sent-representing and creator, and the recurrence when it maps.
        /// </summary>
        private static MapiCalendar GetMapiCalendar(byte[] itemMimeContent, Microsoft.Exchange.WebServices.Data.Appointment appointment)
        {
            var recipientCollection = new MapiRecipientCollection();
            foreach (var attendee in appointment.RequiredAttendees)
            {
                recipientCollection.Add(attendee.Address, attendee.Name, MapiRecipientType.To);
            }
            using (var stream = new MemoryStream(itemMimeContent))
            {
                var appt = Aspose.Email.Mail.Appointment.Load(stream, new AppointmentLoadOptions { ApplyLocalTZ = true });
                var msg = new MailMessage();
                msg.AddAlternateView(appt.RequestApointment());

                // The cast expects a calendar item; any other converted kind throws, and the item
                // is then logged as a warning and counted as missed.
                var item = (MapiCalendar)MapiMessage
                    .FromMailMessage(msg, MapiConversionOptions.UnicodeFormat).ToMapiMessageItem();
                AddAttachments(appointment, item.Attachments);
                item.Attendees = new MapiCalendarAttendees { AppointmentRecipients = recipientCollection };
                foreach (var recipient in item.Attendees.AppointmentRecipients)
                {
                    recipient.RecipientTrackStatus = MapiRecipientTrackStatus.Tentative;
                }

                // MAPI _W properties hold UTF-16 text, hence Encoding.Unicode.
                item.SetProperty(new MapiProperty(MapiPropertyTag.PR_SENDER_NAME_W,
                    Encoding.Unicode.GetBytes(appointment.Organizer.Name)));
                item.SetProperty(new MapiProperty(MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS_W,
                    Encoding.Unicode.GetBytes(appointment.Organizer.Address)));
                item.SetProperty(new MapiProperty(MapiPropertyTag.PR_SENT_REPRESENTING_NAME_W,
                    Encoding.Unicode.GetBytes(appointment.Organizer.Name)));
                item.SetProperty(new MapiProperty(MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS_W,
                    Encoding.Unicode.GetBytes(appointment.Organizer.Address)));
                item.SetProperty(new MapiProperty(MapiPropertyTag.PR_CREATOR_NAME_W,
                    Encoding.Unicode.GetBytes(appointment.Organizer.Name)));
                var recurrencePattern = CreateMapiRecurrence(appointment.Recurrence);
                if (recurrencePattern != null)
                    item.Recurrence = new MapiCalendarEventRecurrence { RecurrencePattern = recurrencePattern };

                return item;
            }
        }
        /// <summary>
        /// Adds each file attachment of the EWS item to the MAPI collection by name and content.
        /// </summary>
        private static void AddAttachments(Item ewsItem, MapiAttachmentCollection mapiAttachmentCollection)
        {
            foreach (var kvp in GetMapiAttachments(ewsItem))
            {
                mapiAttachmentCollection.Add(kvp.Key, kvp.Value);
            }
        }
        /// <summary>
        /// Collects name and content of file attachments only; item attachments are skipped. Each
        /// file attachment is loaded separately to get its content, one request per attachment.
        /// </summary>
        private static List<KeyValuePair<string, byte[]>> GetMapiAttachments(Item ewsItem)
        {
            var result = new List<KeyValuePair<string, byte[]>>();
            if (ewsItem.HasAttachments)
            {
                foreach (var ewsAttachment in ewsItem.Attachments)
                {
                    if (ewsAttachment is FileAttachment)
                    {
                        var fileAttachment = ewsAttachment as FileAttachment;
                        fileAttachment.Load();
                        result.Add(new KeyValuePair<string, byte[]>(fileAttachment.Name, fileAttachment.Content));
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Builds a mail message from the EWS properties, with the creation time as its date and an
        /// HTML or text body, adds file attachments, saves it as a Unicode MSG and reads that back
        /// as a MapiMessage. PutDataToPst switches to the MIME route if anything here throws.
        /// </summary>
        private static MapiMessage GetMapiMessage(EmailMessage item)
        {
            //Build MainMessage object
            var from = new MailAddress(item.From.Address, item.From.Name, Encoding.UTF8, true);
            var emailMessage = new MailMessage { From = @from };

            emailMessage.To.AddRange(item.ToRecipients.Select(m => new MailAddress(m.Address, m.Name, Encoding.UTF8, true)));
            if (item.BccRecipients != null)
                emailMessage.CC.AddRange(item.CcRecipients.Select(m => new MailAddress(m.Address, m.Name, Encoding.UTF8, true)));
            if (item.BccRecipients != null)
                emailMessage.Bcc.AddRange(item.BccRecipients.Select(m => new MailAddress(m.Address, m.Name, Encoding.UTF8, true)));
            emailMessage.Subject = item.Subject;
            emailMessage.Date = item.DateTimeCreated;
            emailMessage.IsDraft = false;
            if (item.Body.BodyType == BodyType.HTML)
            {
                emailMessage.HtmlBody = item.Body.Text ?? "";
                emailMessage.IsBodyHtml = true;
            }
            else
            {
                emailMessage.Body = item.Body.Text ?? "";
            }

            //Attachments
            foreach (var itemAttachment in item.Attachments)
            {
                // Loaded before the type check, so item attachments are fetched too and then
                // skipped.
                itemAttachment.Load();
                var fileAttachment = itemAttachment as FileAttachment;
                if (fileAttachment == null)
                    continue;

                // attachment
                if (!fileAttachment.IsInline)
                    emailMessage.Attachments.Add(new Aspose.Email.Mail.Attachment(new MemoryStream(fileAttachment.Content), fileAttachment.Name, fileAttachment.ContentType));
                else
                {
                    var newAttachment = new Aspose.Email.Mail.Attachment(new MemoryStream(fileAttachment.Content), fileAttachment.ContentType)
                    {
                        ContentId = fileAttachment.ContentId,
                        ContentDisposition = { DispositionType = "inline", Inline = true }
                    };
                    emailMessage.AddAttachment(newAttachment);
                }
            }

            //Convert the MainMessage object in MapiMessage object
            using (var stream = new MemoryStream())
            {
                emailMessage.Save(stream, SaveOptions.DefaultMsgUnicode);
                // Rewound so FromStream reads the saved MSG from its start.
                stream.Seek(0, SeekOrigin.Begin);
                return MapiMessage.FromStream(stream);
            }
        }

        /// <summary>
        /// Converts the full MIME form of the message to a Unicode MSG and reads it back; the item
        /// must have been bound with MimeContent.
        /// </summary>
        private static MapiMessage GetMapiMessageFromMimeContent(EmailMessage item)
        {
            //Build MainMessage object
            using (Stream stream = new MemoryStream(item.MimeContent.Content))
            {
                var emailMessage = MailMessage.Load(stream, new EmlLoadOptions());

                //Convert the MainMessage object in MapiMessage object
                using (var ms = new MemoryStream())
                {
                    emailMessage.Save(ms, SaveOptions.DefaultMsgUnicode);
                    ms.Seek(0, SeekOrigin.Begin);
                    return MapiMessage.FromStream(ms);
                }
            }
        }
        #endregion

        /// <summary>
        /// Descends from psRootFolder by display name along the folder's path, ending at the folder
        /// itself. Example: path A/B/C looks up A under the root, B under A, then C under B.
        /// </summary>
        private FolderInfo GetPstFolderWithPath(FolderInfo psRootFolder, Folder ewsFolder)
        {
            var foldersPathList = GetFoldersPathList(ewsFolder);
            var folder = psRootFolder;
            foreach (var f in foldersPathList)
            {
                // Each step searches the folder found by the previous step.
                folder = GetPstExistingSubFolder(folder, f.DisplayName);
            }
            return folder;
        }

        /// <summary>
        /// Builds the chain from the topmost ancestor found in the synced hierarchy down to
        /// ewsFolder by prepending each parent; the walk stops at the first parent id not in
        /// _folderChangeCollection.
        /// </summary>
        private List<Folder> GetFoldersPathList(Folder ewsFolder)
        {
            var foldersPathList = new List<Folder> { ewsFolder };
            var parentFolder = _folderChangeCollection.FirstOrDefault(f => f.FolderId.Equals(ewsFolder.ParentFolderId));
            while (parentFolder != null)
            {
                foldersPathList.Insert(0, parentFolder.Folder);
                parentFolder = _folderChangeCollection.FirstOrDefault(f => f.FolderId.Equals(parentFolder.Folder.ParentFolderId));
            }
            return foldersPathList;
        }

        /// <summary>
        /// Returns the first direct subfolder whose display name matches exactly, case included, or
        /// null when none does.
        /// </summary>
        private static FolderInfo GetPstExistingSubFolder(FolderInfo psFolder, string ewsFolderDisplayName)
        {
            var pstExSubFolders = psFolder.GetSubFolders();
            foreach (var psSubFolder in pstExSubFolders)
            {
                if (psSubFolder.DisplayName == ewsFolderDisplayName)
                    return psSubFolder;
            }
            return null;
        }
    }
}
