/*
 * Exports one Exchange Online mailbox, main or archive, into a PST file over Microsoft Graph, and
 * keeps a process file of finished folders and item ids so that an interrupted export can resume.
 * ExportMailboxToPst drives ProcessMailbox, which resolves the mailbox, lists and filters its
 * folders and creates them in the PST. It then spreads the folders over worker threads that page
 * item ids, export them in batches of 20 and pass the converted MAPI messages to a shared PST
 * writing queue. The worker threads share the progress manager, the failed-item map and the PST
 * lock, and they report exceptions through fields that the main thread rethrows once they finish.
 * A reconciliation phase then lists the mailbox again, exports items missing from the process
 * record and returns how many are still not in the PST.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving.ApiClients;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving.FastTransfer;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.MicrosoftOnlineServices;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving
{
	/// <summary>
	/// Exports an Exchange Online mailbox into a PST file through the Microsoft Graph API.
	/// Every item is exported as a FastTransfer stream, converted to a MAPI message of its own class
	/// and written to the PST folder that matches its mailbox folder.
	/// </summary>
	public partial class MailboxArchiveServiceGraphExport
	{
		/// <summary>
		/// Five minutes, in milliseconds, slept before a whole mailbox pass is repeated after an
		/// unexpected exception.
		/// </summary>
		private const int DelayIfGetGraphException = 300000;
		/// <summary>
		/// Number of repeats allowed; the eleventh unexpected exception is rethrown.
		/// </summary>
		private const int MaxRetryAttemptsWhenGetGraphException = 10;
		private const long BytesInKb = 1024L;
		/// <summary>
		/// Bytes of exported message data in one folder between intermediate log lines: 104,857,600
		/// bytes, that is 100 MiB.
		/// </summary>
		private const long SizeOfProcessedItemsPageForLogging = 104857600L; //100Mb
		private const float MillisecondsInSec = 1000f;
		/// <summary>
		/// Page size for listing item ids, and also the chunk size used when reconciliation exports
		/// missing ids.
		/// </summary>
		private const int ItemIdsPageSize = 200;
		/// <summary>
		/// Reconciliation exports in passes 1 to 3; a fourth pass only reports.
		/// </summary>
		private const int MaxReconciliationPasses = 3;
		/// <summary>
		/// Number of full listings of a folder tried while fewer distinct ids come back than its
		/// TotalItemCount.
		/// </summary>
		private const int MaxListingAttempts = 3;
		/// <summary>
		/// Size of _exportSlots: at most two batches are exported and written at once, across all
		/// worker threads and whatever the thread count.
		/// </summary>
		private const int MaxExportRequestsInFlight = 2;
		private const int MaxTransientBatchRetries = 3;

		/// <summary>
		/// Subfolder created under the PST root; every exported mailbox folder is created below it.
		/// </summary>
		private const string PrimaryPstMailboxFolder = "Primary Mailbox";
		private const string DefaultFolderClass = "IPF.Note";
		private const string DefaultMessageClass = "IPM.Note";
		/// <summary>
		/// Prefix of process-file entries that mark a whole folder as done; item ids are looked up
		/// without it.
		/// </summary>
		private const string MailFolderIdPrefix = "Folder#";

		/// <summary>
		/// Written to the process file of a main mailbox export, so that a continued export can tell
		/// progress recorded by this service from progress recorded by the previous one.
		/// </summary>
		internal const string ProcessFormatMarker = "Format#GraphExport";

		/// <summary>
		/// Well-known folder names that, with all their descendants, are left out of the export.
		/// </summary>
		private const string SearchFoldersWellKnownName = "searchfolders";
		private const string RecoverableItemsWellKnownNamePrefix = "recoverableitems";
		/// <summary>
		/// MAPI property tags read from the parsed FastTransfer message to label each item.
		/// </summary>
		private const ushort PidTagMessageClass = 0x001A;
		private const ushort PidTagSubject = 0x0037;

		private readonly MicrosoftOnlineServicesProxy _mos;
		private readonly ITaskManager _taskManager;
		private readonly IGraphMailboxExportClient _graph;
		private readonly int _maxThreadsNumber;
		/// <summary>
		/// Shared by all worker threads and by reconciliation; it limits concurrent Graph export
		/// requests, not folder threads.
		/// </summary>
		private readonly SemaphoreSlim _exportSlots = new SemaphoreSlim(MaxExportRequestsInFlight);

		/// <summary>
		/// Serializes PST folder lookups and counts, and is handed to the writing queue with every
		/// batch.
		/// </summary>
		private readonly object _pstLockObject = new object();
		/// <summary>
		/// Maps an item id to its error text. Worker threads write to it concurrently. It is
		/// cleared at the start of each mailbox pass, and entries are removed once an item is
		/// written.
		/// </summary>
		private readonly ConcurrentDictionary<string, string> _failedItems = new ConcurrentDictionary<string, string>();

		private Action<string, LogActionSeverity>? _logAction;
		private string _pstFileName = "";
		private string _processInfoFileName = "";
		private string _mailboxSmtpAddress = "";
		private ExchangeOnlineMailboxType _mailboxType;
		private GraphMailbox? _mailbox;
		/// <summary>
		/// Entries read from the process file: finished folders with MailFolderIdPrefix, the format
		/// marker, and item ids; on a continued export these let work be skipped.
		/// </summary>
		private HashSet<string> _processStateHash = new HashSet<string>();
		private ProcessState _processState;
		private PstWritingQuery? _pstWritingQuery;
		private ProgressManager? _progressManager;
		private Action<int>? _totalItemsNumberAction;
		private ThreadsCounter _threadsCounter = new ThreadsCounter();
		private List<GraphMailboxFolder> _folders = new List<GraphMailboxFolder>();
		/// <summary>
		/// PST folder descriptions of every exported folder, empty ones included, passed with each
		/// folder creation and lookup call.
		/// </summary>
		private EwsFolderChange[] _allFoldersForPst = [];
		/// <summary>
		/// Set by worker threads; after all threads end, ProcessMailbox rethrows the cancellation
		/// first, then this exception.
		/// </summary>
		private Exception? _threadException;
		private OperationCanceledException? _operationCanceledException;
		/// <summary>
		/// Time when a worker saw cancellation; one minute later, the wait loop calls
		/// InterruptionPoint on the main thread.
		/// </summary>
		private DateTime? _timeOfCancelation;
		/// <summary>
		/// Sum of TotalItemCount over folders with items; reconciliation raises it by the number of
		/// missing items it exports.
		/// </summary>
		private int _totalItemsNumber;

		/// <summary>
		/// Builds the Graph client from app credentials; the internal constructor below accepts any
		/// client.
		/// </summary>
		public MailboxArchiveServiceGraphExport(
			string tenantId,
			string appClientId,
			string appClientSecret,
			int maxThreadsNumber,
			MicrosoftOnlineServicesProxy mos,
			ITaskManager taskManager)
			: this(new GraphMailboxExportClient(appClientId, appClientSecret, tenantId), maxThreadsNumber,
				mos, taskManager)
		{
		}

		internal MailboxArchiveServiceGraphExport(
			IGraphMailboxExportClient graph,
			int maxThreadsNumber,
			MicrosoftOnlineServicesProxy mos,
			ITaskManager taskManager)
		{
			_mos = mos;
			_taskManager = taskManager;
			_maxThreadsNumber = maxThreadsNumber;
			_graph = graph;
		}

		/// <summary>
		/// Runs the export to its end and returns the count from ReconcileWithMailbox, that is, the
		/// items in the mailbox but not in the PST. Cancellation, archiving and PST write errors
		/// end it at once, and PST corruption is wrapped in PstFileCorruptedException. After any
		/// other exception it waits five minutes and runs ProcessMailbox again as a continued
		/// export, up to 10 times.
		/// </summary>
		public int ExportMailboxToPst(
			ExportMailboxOptions exportMailboxOptions,
			Action<string, LogActionSeverity> logAction,
			Action<int>? nextItemsNumberAction,
			Action<int>? totalItemsNumberAction)
		{
			ArgumentNullException.ThrowIfNull(exportMailboxOptions);
			_logAction = logAction;
			_pstFileName = exportMailboxOptions.PstFileName;
			_processInfoFileName = exportMailboxOptions.ProcessInfoFileName;
			_mailboxSmtpAddress = exportMailboxOptions.MailboxSmtpAddress;
			_mailboxType = exportMailboxOptions.MailboxType;
			// A new writing queue for each call; all worker threads write to the PST and add
			// process-file entries through it.
			_pstWritingQuery = new PstWritingQuery(_mos, _pstFileName,
				new FileNameContainer(_processInfoFileName), _taskManager);
			_progressManager = new ProgressManager(nextItemsNumberAction);
			_totalItemsNumberAction = totalItemsNumberAction;
			_logAction?.Invoke(
				$"Start {MailboxLabel} export (Graph). mailboxSmtpAddress: {_mailboxSmtpAddress}; ",
				LogActionSeverity.Info);
			// Decided once here; each retry below sets the state itself.
			_processState = GetProcessState();
			// Once the process file exists, a restarted export is treated as a continued one.
			CreateProcessInfoFile();
			var getGraphExceptionRetryCounter = 0;
			while (true)
			{
				try
				{
					var writtenItems = ProcessMailbox();
					_logAction?.Invoke("Deleting processInfo file '" + _processInfoFileName + "'",
						LogActionSeverity.Info);
					// The process file is removed only on success, so a failed or cancelled export
					// can resume from it.
					_mos.FileDelete(new FileNameContainer(_processInfoFileName));
					return writtenItems;
				}
				catch (OperationCanceledException)
				{
					throw;
				}
				catch (MailboxArchivingException)
				{
					throw;
				}
				catch (PstFileCorruptedException)
				{
					throw;
				}
				catch (WritePstException e) when (PstFileCorruptedException.IsPstCorruption(e))
				{
					_logAction?.Invoke(
						"PST file is corrupted. Aborting archive. Re-run with 'Archive from scratch' to recreate the PST.",
						LogActionSeverity.Error);
					throw new PstFileCorruptedException(e);
				}
				catch (WritePstException)
				{
					throw;
				}
				catch (Exception e) when (PstFileCorruptedException.IsPstCorruption(e))
				{
					_logAction?.Invoke(
						"PST file is corrupted. Aborting archive. Re-run with 'Archive from scratch' to recreate the PST.",
						LogActionSeverity.Error);
					throw new PstFileCorruptedException(e);
				}
				catch (Exception e)
				{
					getGraphExceptionRetryCounter++;
					// Example: the counter reaches 11 on the eleventh failure, which is logged as
					// an error and rethrown; the first ten are logged as warnings and retried.
					var exitProcess = getGraphExceptionRetryCounter > MaxRetryAttemptsWhenGetGraphException;
					_logAction?.Invoke($"{e}",
						exitProcess ? LogActionSeverity.Error : LogActionSeverity.Warning);
					if (exitProcess)
					{
						throw;
					}

					_logAction?.Invoke(
						$"Process will be repeated from start point after delay {DelayIfGetGraphException:N0}ms.",
						LogActionSeverity.Info);
					Thread.Sleep(DelayIfGetGraphException);
					// The repeated pass reuses the PST and the process file written so far.
					_processState = ProcessState.ContinuedProcess;
				}
			}
		}

		/// <summary>
		/// A process file means an earlier run was interrupted. Without one, an existing PST is an
		/// error rather than something to overwrite.
		/// </summary>
		private ProcessState GetProcessState()
		{
			var processState = _mos.FileExists(new FileNameContainer(_processInfoFileName))
				? ProcessState.ContinuedProcess
				: ProcessState.NewProcess;
			if (processState == ProcessState.NewProcess &&
			    _mos.FileExists(new FileNameContainer(_pstFileName)))
			{
				throw new FileExistsException("File '" + _pstFileName + "' exists. Remove before operation.");
			}

			return processState;
		}

		private void CreateProcessInfoFile()
		{
			if (!_mos.FileExists(new FileNameContainer(_processInfoFileName)))
			{
				_mos.FileCreate(new FileNameContainer(_processInfoFileName));
			}
		}

		/// <summary>
		/// Runs one full pass. It checks and loads the recorded progress, resolves the mailbox,
		/// prepares the PST and its folders, then runs the folder threads and finally reconciles.
		/// The writing queue is flushed and finished folders are saved before worker errors are
		/// rethrown, so a retry keeps what was already written.
		/// </summary>
		private int ProcessMailbox()
		{
			_processState = CheckProcessState(_processState);
			//Failures of a previous attempt are recorded again when their items are exported again.
			_failedItems.Clear();
			// Loaded again on each pass, so a retry skips the folders and items recorded by the
			// failed attempt.
			_processStateHash = _mos.GetExportMailboxProcessStateHash(_processInfoFileName, (int)_processState)
				.ToHashSet();
			if (_processState == ProcessState.ContinuedProcess &&
			    IsWrittenByPreviousService(_mailboxType, _processStateHash))
			{
				_logAction?.Invoke(
					"The interrupted export was started by the previous export service; its progress cannot " +
					"be reused. Exporting the mailbox again from the beginning.",
					LogActionSeverity.Warning);
				_mos.FileDelete(new FileNameContainer(_pstFileName));
				_mos.FileCreate(new FileNameContainer(_processInfoFileName));
				_processState = ProcessState.NewProcess;
				_processStateHash = new HashSet<string>();
			}

			// Cleared so that errors stored by an earlier attempt's threads are not rethrown for
			// this one.
			_threadException = null;
			_operationCanceledException = null;

			// A null result means the requested mailbox kind does not exist; the
			// MailboxArchivingException ends the export without a retry.
			var mailbox = Run(() => _graph.GetMailboxAsync(_mailboxSmtpAddress, _mailboxType));
			if (mailbox == null)
			{
				throw new MailboxArchivingException(
					_mailboxType == ExchangeOnlineMailboxType.Archive
						? "'" + _mailboxSmtpAddress + "' has no In-Place Archive mailbox."
						: "'" + _mailboxSmtpAddress + "' has no Exchange Online mailbox.");
			}

			_mailbox = mailbox;
			CreatePersonalStorage();
			MarkProcessFileAsWrittenByThisService();
			_logAction?.Invoke("GetAllFolders.", LogActionSeverity.Info);
			_folders = GetFoldersToExport();
			// Empty folders keep their description in _allFoldersForPst, but they are neither
			// created in the PST nor processed.
			var folders = _folders.Where(f => f.TotalItemCount > 0).ToArray();
			CreateFoldersInPst(folders);
			if (folders.Length > 0)
			{
				// Blocks until the folder threads are done; their errors surface only through the
				// fields checked below.
				WaitingTillThreadsFinished(StartFoldersArchivingThreads(folders));
			}

			_taskManager.InterruptionPoint();
			// Flushes queued writes and saves the folder entries even when a worker failed, so the
			// next attempt can skip those folders.
			_pstWritingQuery!.FinishWriteToPst(_logAction);
			_pstWritingQuery.SaveProcessedFolders();
			if (_operationCanceledException != null)
			{
				throw _operationCanceledException;
			}

			if (_threadException != null)
			{
				throw _threadException;
			}

			// Runs only when every folder thread finished without an error or a cancellation.
			return ReconcileWithMailbox();
		}

		/// <summary>
		/// A continued export whose PST cannot be opened starts over. The PST is deleted, the
		/// process file is created again and the state becomes new, so that CreatePersonalStorage
		/// builds a fresh PST.
		/// </summary>
		private ProcessState CheckProcessState(ProcessState processState)
		{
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
					_logAction?.Invoke("Corrupted PST file is cleared. Process is starting from begin.",
						LogActionSeverity.Info);
				}
			}

			return processState;
		}

		private string MailboxLabel => _mailboxType == ExchangeOnlineMailboxType.Archive
			? "archive mailbox"
			: "main mailbox";

		/// <summary>
		/// True when the interrupted main mailbox export over the same PST was recorded by the previous
		/// mailbox export service: its progress must be thrown away. Progress written by this service
		/// carries <see cref="ProcessFormatMarker"/>.
		/// </summary>
		internal static bool IsWrittenByPreviousService(
			ExchangeOnlineMailboxType mailboxType,
			IReadOnlyCollection<string> processEntries)
			=> mailboxType == ExchangeOnlineMailboxType.Main && processEntries.Count > 0 &&
			   !processEntries.Contains(ProcessFormatMarker);

		/// <summary>
		/// True when the process file of a main mailbox export does not hold
		/// <see cref="ProcessFormatMarker"/> yet.
		/// </summary>
		internal static bool NeedsProcessFormatMarker(
			ExchangeOnlineMailboxType mailboxType,
			IReadOnlyCollection<string> processEntries)
			=> mailboxType == ExchangeOnlineMailboxType.Main && !processEntries.Contains(ProcessFormatMarker);

		/// <summary>
		/// Search folders and Recoverable Items are not exported, nor is any folder below them.
		///
		/// The folder and its ancestors among the listed folders are checked: exported children of a
		/// skipped folder would otherwise reference a nonexistent PST folder. A folder whose parent is
		/// not listed is exported.
		/// </summary>
		internal static bool ShouldExportFolder(
			GraphMailboxFolder folder,
			IReadOnlyDictionary<string, GraphMailboxFolder> foldersById)
		{
			// Guards against a cycle in parent ids: a folder reached twice ends the walk, and the
			// folder is exported.
			var seen = new HashSet<string>();
			GraphMailboxFolder? current = folder;
			while (current != null)
			{
				// Example: for Inbox/Sub, Sub is checked, then Inbox, then the lookup of Inbox's
				// unlisted parent fails, and true is returned. For a child of a recoverableitems
				// folder, the walk reaches that ancestor and false is returned.
				if (IsSkippedFolderKind(current.WellKnownName))
				{
					return false;
				}

				if (current.ParentFolderId == null || !seen.Add(current.Id))
				{
					return true;
				}

				if (!foldersById.TryGetValue(current.ParentFolderId, out current))
				{
					return true;
				}
			}

			return true;
		}

		/// <summary>
		/// Matches searchfolders exactly, and any name starting with recoverableitems, ignoring
		/// case.
		/// </summary>
		private static bool IsSkippedFolderKind(string? wellKnownName)
			=> wellKnownName != null &&
			   (wellKnownName.Equals(SearchFoldersWellKnownName, StringComparison.OrdinalIgnoreCase) ||
			    wellKnownName.StartsWith(RecoverableItemsWellKnownNamePrefix,
				    StringComparison.OrdinalIgnoreCase));

		private List<GraphMailboxFolder> GetFoldersToExport()
		{
			var allFolders = Run(() => _graph.GetAllFoldersAsync(_mailbox!));
			// When ids are duplicated, the lookup keeps the first folder, but every listed folder
			// is still checked and returned.
			var foldersById = allFolders
				.GroupBy(f => f.Id)
				.ToDictionary(g => g.Key, g => g.First());
			var result = new List<GraphMailboxFolder>();
			foreach (var folder in allFolders)
			{
				if (ShouldExportFolder(folder, foldersById))
				{
					result.Add(folder);
				}
				else
				{
					_logAction?.Invoke("Folder '" + folder.DisplayName + "' skipped: search folder or Recoverable Items",
						LogActionSeverity.Info);
				}
			}

			return result;
		}

		/// <summary>
		/// Records <see cref="ProcessFormatMarker"/> in the process file.
		/// Runs after the mailbox is resolved: a mailbox with no archive fails first instead of
		/// leaving a PST marked by a service that never exported it.
		/// </summary>
		private void MarkProcessFileAsWrittenByThisService()
		{
			// The entry is saved immediately rather than with the folder entries, so that even an
			// attempt that fails right away leaves the marker behind.
			if (NeedsProcessFormatMarker(_mailboxType, _processStateHash))
			{
				_pstWritingQuery!.AddProcessedFolder(ProcessFormatMarker);
				_pstWritingQuery.SaveProcessedFolders();
			}
		}

		/// <summary>
		/// Only a new export creates the PST and its primary subfolder; a continued export writes
		/// into the existing file.
		/// </summary>
		private void CreatePersonalStorage()
		{
			if (_processState == ProcessState.NewProcess)
			{
				_mos.PersonalStorageCreate(new FileNameContainer(_pstFileName));
				_mos.PersonalStorageRootFolderAddSubFolder(_pstFileName, PrimaryPstMailboxFolder);
			}
		}

		private void CreateFoldersInPst(GraphMailboxFolder[] folders)
		{
			_logAction?.Invoke("CreateFoldersInPst. Start", LogActionSeverity.Info);
			_taskManager.InterruptionPoint();
			// Built from all exported folders, while only the folders with items are passed for
			// creation.
			_allFoldersForPst = _folders.Select(f => new EwsFolderChange
			{
				Folder = ToEwsFolder(f),
				FolderId = f.Id
			}).ToArray();
			if (folders.Length > 0)
			{
				_mos.CreateFoldersInPst(_pstFileName, folders.Select(ToEwsFolder).ToArray(),
					_allFoldersForPst, PrimaryPstMailboxFolder);
			}

			_logAction?.Invoke("CreateFoldersInPst. End", LogActionSeverity.Info);
		}

		private static EwsFolder ToEwsFolder(GraphMailboxFolder folder) => new EwsFolder
		{
			DisplayName = folder.DisplayName,
			FolderClass = FolderClass(folder),
			ParentFolderId = folder.ParentFolderId
		};

		private static string FolderClass(GraphMailboxFolder folder)
		{
			// A folder with no class is treated as a mail folder.
			return string.IsNullOrEmpty(folder.FolderClass) ? DefaultFolderClass : folder.FolderClass;
		}

		/// <summary>
		/// Example: with _maxThreadsNumber 4 and folders of 900, 500, 300, 40 and 10 items, three
		/// threads take the 900, 500 and 300 folders, and a fourth takes the 40 and 10 folders in
		/// that order. With 1 or less, one thread processes every folder.
		/// </summary>
		private List<Thread> StartFoldersArchivingThreads(GraphMailboxFolder[] folders)
		{
			var threadsCount = Math.Max(_maxThreadsNumber - 1, 0);
			//The largest folders get a thread of their own each; all remaining folders are
			//processed one after another by one more thread.
			folders = folders.OrderByDescending(f => f.TotalItemCount).ToArray();
			_totalItemsNumber = folders.Sum(f => f.TotalItemCount);
			_logAction?.Invoke(
				$"Total number of items in all {MailboxLabel} folders = {_totalItemsNumber:N0}",
				LogActionSeverity.Info);
			// Reported once before the threads start; reconciliation may report a larger total
			// later.
			_totalItemsNumberAction?.Invoke(_totalItemsNumber);

			_threadsCounter = new ThreadsCounter();
			var result = new List<Thread>();

			foreach (var folder in folders.Take(threadsCount))
			{
				StartThreadForProcess(result, () => ProcessFolders([folder]));
			}

			var otherFolders = folders.Skip(threadsCount).ToArray();
			if (otherFolders.Length > 0)
			{
				StartThreadForProcess(result, () => ProcessFolders(otherFolders));
			}

			return result;
		}

		/// <summary>
		/// Exceptions never escape the worker: a cancellation and any other error are stored in
		/// shared fields, a later error overwriting an earlier one of the same kind. The counter is
		/// decremented in every case.
		/// </summary>
		private void StartThreadForProcess(ICollection<Thread> threads, Action processAction)
		{
			var thread = _taskManager.CreateSubThread(() =>
			{
				try
				{
					processAction();
					_taskManager.InterruptionPoint();
				}
				catch (OperationCanceledException e)
				{
					_operationCanceledException = e;
					_timeOfCancelation = DateTime.Now;
				}
				catch (Exception e)
				{
					_threadException = e;
				}

				_threadsCounter.RemoveThread();
			});
			// Incremented before Start, so the wait loop cannot see zero before the thread has
			// even run.
			_threadsCounter.AddThread();
			threads.Add(thread);
			thread.Start();
		}

		private void WaitingTillThreadsFinished(List<Thread> threads)
		{
			// Polls every 10 seconds until the counter reaches zero or no started thread is alive.
			while (_threadsCounter.GetThreadsCount() > 0 && threads.Exists(t => t.IsAlive))
			{
				Thread.Sleep(10000);
				if (_timeOfCancelation != null && (DateTime.Now - _timeOfCancelation) > TimeSpan.FromMinutes(1))
				{
					/*
					 * Force abort of main thread, because one of sub thread has raised an OperationCanceledException (user canceled an operation)
					 * and all threads does not abort within a minute
					 */
					_taskManager.InterruptionPoint();
				}
			}
		}

		/// <summary>
		/// Handles folders in order. A folder recorded as done only advances progress by its
		/// TotalItemCount. Any non-cancellation error is logged and rethrown, which abandons this
		/// thread's remaining folders.
		/// </summary>
		private void ProcessFolders(GraphMailboxFolder[] folders)
		{
			var stopwatch = new Stopwatch();
			foreach (var folder in folders)
			{
				Thread.SetData(Thread.GetNamedDataSlot("MailFolderName"), folder.DisplayName);
				try
				{
					_logAction?.Invoke(
						$"Folder '{folder.DisplayName}'. Total Folder Items number:{folder.TotalItemCount};",
						LogActionSeverity.Info);
					stopwatch.Restart();
					if (_processStateHash.Contains(MailFolderIdPrefix + folder.Id))
					{
						_progressManager!.IncreaseProgressIndicatorCounter(folder.TotalItemCount);
						continue;
					}

					var folderIdFromPst = GetFolderIdFromPst(folder);
					var (exported, exportedBytes) = ProcessFolderItems(folderIdFromPst, folder, stopwatch);

					// A folder is marked done only after all of its pages were written; the entry
					// is saved later by SaveProcessedFolders.
					_pstWritingQuery!.AddProcessedFolder(MailFolderIdPrefix + folder.Id);
					stopwatch.Stop();
					_logAction?.Invoke(
						"Folder is PROCESSED: " +
						$"Items exported={exported:N0}; " +
						$"Items total size={exportedBytes / BytesInKb:N0}Kb; " +
						$"Spent time={stopwatch.ElapsedMilliseconds:N0}ms; " +
						$"{KbPerSecond(exportedBytes, stopwatch):N0}Kb/s",
						LogActionSeverity.Info);
				}
				catch (OperationCanceledException)
				{
					throw;
				}
				catch (Exception e)
				{
					stopwatch.Stop();
					_logAction?.Invoke($"FoldersLevel: '{folder.DisplayName}' {e.Message}. {e.GetType().FullName}",
						LogActionSeverity.Warning);
					throw;
				}
			}
		}

		/// <summary>
		/// Lookups share the lock used for PST writes, so they never overlap a batch being written.
		/// </summary>
		private string GetFolderIdFromPst(GraphMailboxFolder folder)
		{
			lock (_pstLockObject)
			{
				return _mos.GetFolderIdFromPst(_pstFileName, PrimaryPstMailboxFolder, _allFoldersForPst,
					ToEwsFolder(folder));
			}
		}

		/// <summary>
		/// One folder, all of its content, without listing all of it first.
		///
		/// Every page of item ids is exported into the PST as soon as it is listed, so the progress
		/// indicator keeps moving and the item ids of a folder are never all held together.
		/// </summary>
		private (int exported, long exportedBytes) ProcessFolderItems(
			string folderIdFromPst, GraphMailboxFolder folder, Stopwatch stopwatch)
		{
			var exported = 0;
			long exportedBytes = 0;
			var logPageNumber = 1;
			string? nextLink = null;
			do
			{
				// Each page is a cancellation point, and its message names the folder and the
				// count exported so far.
				_taskManager.InterruptionPoint($"'{folder.DisplayName}', exportedItems: {exported}, ");
				// Copied so the lambda captures this page's link rather than the variable that
				// changes after the call.
				var loadedLink = nextLink;
				var (pageIds, followingLink) = Run(() =>
					_graph.GetItemIdsPageAsync(folder, loadedLink, ItemIdsPageSize));
				// Ids recorded by an earlier attempt are not exported again, but they still count
				// toward progress.
				var pageItemsToExportIds = pageIds.Where(id => !_processStateHash.Contains(id)).ToList();
				_progressManager!.IncreaseProgressIndicatorCounter(pageIds.Count - pageItemsToExportIds.Count);
				var (pageExported, pageExportedBytes) =
					ExportToPst(folderIdFromPst, folder, pageItemsToExportIds);
				exported += pageExported;
				exportedBytes += pageExportedBytes;
				// Example: after pages totalling 120 MiB, 120 MiB > 1 × 100 MiB, so a line is
				// logged and logPageNumber becomes 2; the next line waits for more than 200 MiB.
				// At most one line is logged per page.
				if (exportedBytes > logPageNumber * SizeOfProcessedItemsPageForLogging)
				{
					logPageNumber++;
					_logAction?.Invoke($"Folder intermediate result: Items exported={exported} " +
					                   $"Total items size={exportedBytes / BytesInKb / BytesInKb:N0}Mb; " +
					                   $"Spent time={stopwatch.ElapsedMilliseconds:N0}ms; " +
					                   $"{KbPerSecond(exportedBytes, stopwatch):N0}Kb/s",
						LogActionSeverity.Info);
				}

				nextLink = followingLink;
			} while (nextLink != null);

			return (exported, exportedBytes);
		}

		private (int exported, long exportedBytes) ExportToPst(
			string folderIdFromPst, GraphMailboxFolder folder, IReadOnlyCollection<string> itemIds)
		{
			var exported = 0;
			long exportedBytes = 0;
			// Chunks of 20 ids. Each chunk holds one of the two export slots while it is exported
			// and written, so the wait blocks when two other batches are in progress. Returns the
			// sums of written items and message bytes.
			foreach (var batch in itemIds.Chunk(20))
			{
				_taskManager.InterruptionPoint();
				_exportSlots.Wait();
				try
				{
					var (batchExported, batchBytes) =
						WritePrepared(folderIdFromPst, folder, ExportBatch(folder, batch));
					exported += batchExported;
					exportedBytes += batchBytes;
				}
				finally
				{
					// Released in finally, so a failing batch never keeps its slot.
					_exportSlots.Release();
				}
			}

			return (exported, exportedBytes);
		}

		/// <summary>
		/// Writes one PST row per exported item. Items that failed to export are recorded in
		/// <see cref="_failedItems"/>; items written to the PST are removed from it.
		/// </summary>
		private (int exported, long exportedBytes) WritePrepared(
			string folderIdFromPst, GraphMailboxFolder folder, List<PreparedItem> prepared)
		{
			var toWrite = new List<PreparedItem>();
			foreach (var item in prepared)
			{
				// A failed item is logged and left out, and the rest of the batch continues.
				if (item.Message == null)
				{
					_failedItems[item.ItemId] = item.Error ?? "unknown error";
					_logAction?.Invoke($":Details for next error: {item.ErrorDetails}",
						LogActionSeverity.Warning);
					_logAction?.Invoke(
						"#WARNING#1.ItemLevel:" + item.MessageClass + ":" +
						(item.Subject ?? item.ItemId) + ":" + item.Error,
						LogActionSeverity.Warning);
					continue;
				}

				if (item.PropertiesNotCopied != null)
				{
					_logAction?.Invoke(
						"'" + item.Subject + "': properties not copied: " + item.PropertiesNotCopied,
						LogActionSeverity.Info);
				}

				toWrite.Add(item);
			}

			try
			{
				// All successful items of the batch go to the queue in one call under the shared
				// lock. On a write failure, the error is logged and rethrown, and neither progress
				// nor _failedItems is updated for the batch.
				_pstWritingQuery!.WriteBatchToPst(
					toWrite.Select(item => new MessageForSavingToPst
					{
						FolderId = folderIdFromPst,
						SendingState = false,
						Message = item.Message!,
						FolderClass = FolderClass(folder),
						MessageClass = item.MessageClass,
						MessageId = item.ItemId,
						IsMapiMessage = true
					}).ToArray(), _pstLockObject, _logAction);
			}
			catch (WritePstException e)
			{
				_logAction?.Invoke(":" + e.Message + ":" + e.InnerException?.Message, LogActionSeverity.Error);
				throw;
			}

			long exportedBytes = 0;
			foreach (var item in toWrite)
			{
				// Clears an earlier failure of the same item, for example from a previous
				// reconciliation pass.
				_failedItems.TryRemove(item.ItemId, out _);
				// Exported bytes are the lengths of the serialized MAPI messages.
				exportedBytes += item.Message!.Length;
				_progressManager!.IncreaseProgressIndicatorCounter(1);
			}

			return (toWrite.Count, exportedBytes);
		}

		/// <summary>
		/// Exports one request of item ids; when the request fails as a whole (other than by cancellation or a
		/// transient error), its items are exported one by one to tell the broken ones from the intact ones.
		/// </summary>
		private List<PreparedItem> ExportBatch(GraphMailboxFolder folder, string[] itemIds)
		{
			try
			{
				// Transient errors and cancellation propagate. From a folder thread, a transient
				// error fails the pass, which ExportMailboxToPst then repeats.
				return _graph.ExportItemsAsync(folder, itemIds).GetAwaiter().GetResult().Select(Prepare).ToList();
			}
			catch (Exception e) when (e is not OperationCanceledException &&
			                          !GraphMailboxExportClient.IsTransient(e))
			{
				return ExportOneByOneAsync(folder, itemIds, e).GetAwaiter().GetResult();
			}
		}

		/// <summary>
		/// Items of a request that failed as a whole are then exported one request per item to tell
		/// the broken ones from the intact ones; an item that fails on its own carries its error.
		/// </summary>
		private async Task<List<PreparedItem>> ExportOneByOneAsync(
			GraphMailboxFolder folder, string[] itemIds, Exception batchError)
		{
			var result = new List<PreparedItem>();
			foreach (var itemId in itemIds)
			{
				try
				{
					result.AddRange((await _graph.ExportItemsAsync(folder, [itemId])).Select(Prepare));
				}
				catch (Exception e) when (e is not OperationCanceledException &&
				                          !GraphMailboxExportClient.IsTransient(e))
				{
					// The failed item keeps both its own error and the batch error in
					// ErrorDetails; a transient error on a single item still propagates.
					result.Add(new PreparedItem(itemId, null, DefaultMessageClass, null, null,
						"Export failed: " + e.Message, new AggregateException(e, batchError)));
				}
			}

			return result;
		}

		/// <summary>
		/// Converts one Graph result into a PreparedItem and never throws. A missing payload or a
		/// parse or conversion failure becomes an item with no Message and the error text, keeping
		/// any subject and class read before the failure.
		/// </summary>
		private static PreparedItem Prepare(GraphExportedItem item)
		{
			string? subject = null;
			var messageClass = DefaultMessageClass;
			try
			{
				if (item.Error != null || item.Data == null)
				{
					throw new MailboxArchivingException(item.Error ?? "Item was not exported.");
				}

				var ftsMessage = FtsReader.ParseExportedItem(item.Data);
				subject = ftsMessage.Get(PidTagSubject) as string;
				messageClass = ftsMessage.Get(PidTagMessageClass) as string ?? DefaultMessageClass;
				var converter = new FtsToMapi();
				// The MAPI message is saved to memory and disposed; only its bytes are kept.
				using var mapiMessage = converter.Convert(ftsMessage);
				using var stream = new MemoryStream();
				mapiMessage.Save(stream);
				// Names at most 10 properties the converter failed on or does not support; the
				// value is null when there are none, so WritePrepared logs only real losses.
				var lostProperties = converter.Stats.Failed.Concat(converter.Stats.Unsupported)
					.Take(MaxRetryAttemptsWhenGetGraphException).ToList();
				return new PreparedItem(item.ItemId, subject, messageClass, stream.ToArray(),
					lostProperties.Count > 0 ? string.Join("; ", lostProperties) : null, null, null);
			}
			catch (Exception e)
			{
				return new PreparedItem(item.ItemId, subject, messageClass, null, null, e.Message, e);
			}
		}

		/// <summary>
		/// A null Message means the item failed, and Error says why.
		/// </summary>
		private sealed record PreparedItem(
			string ItemId,
			string? Subject,
			string MessageClass,
			byte[]? Message,
			string? PropertiesNotCopied,
			string? Error,
			Exception? ErrorDetails);

		/// <summary>
		/// Compares the mailbox with the items recorded as archived and exports the items that are in
		/// the mailbox but not in the PST, such as items that arrived during the export, in up to
		/// <see cref="MaxReconciliationPasses"/> further passes. Returns the number of items not in the PST.
		/// </summary>
		private int ReconcileWithMailbox()
		{
			// Ids that still failed after the previous pass.
			var previousFailures = new HashSet<string>();
			for (var pass = 1;; pass++)
			{
				_taskManager.InterruptionPoint();
				_pstWritingQuery!.FinishWriteToPst(_logAction);
				// Read after flushing, so the items written in the previous pass count as
				// archived.
				var archived = _mos.GetExportMailboxProcessStateHash(_processInfoFileName,
						(int)ProcessState.ContinuedProcess)
					.ToHashSet();

				// Folders are listed again so that folders added during the export are also
				// created and checked.
				_folders = GetFoldersToExport();
				var folders = _folders.Where(f => f.TotalItemCount > 0).ToArray();
				CreateFoldersInPst(folders);
				var report = folders.Select(folder =>
				{
					var mailboxItems = ListAllItemIds(folder);
					return new FolderReconciliation(folder, mailboxItems.Count,
						mailboxItems.Where(id => !archived.Contains(id)).ToList());
				}).ToList();

				var missing = report.SelectMany(r => r.NotArchived).ToList();
				// Stops when nothing is missing, when every missing id already failed in the
				// previous pass, or after the third exporting pass. Example: pass 1 finds 5
				// missing ids and exports them, and 2 fail. Pass 2 finds only those 2, both in
				// previousFailures, so it reports.
				var hopelessRetry = missing.Count > 0 && missing.TrueForAll(previousFailures.Contains);
				if (missing.Count == 0 || hopelessRetry || pass > MaxReconciliationPasses)
				{
					return ReportReconciliation(report);
				}

				_logAction?.Invoke(
					$"Reconciliation pass {pass}: {missing.Count:N0} item(s) in the mailbox are not in " +
					"the PST (arrived during the export, or skipped while listing). Exporting them.",
					LogActionSeverity.Info);
				// The progress total is raised by the extra exports.
				_totalItemsNumber += missing.Count;
				_totalItemsNumberAction?.Invoke(_totalItemsNumber);
				previousFailures.Clear();
				foreach (var folderReconciliation in report.Where(r => r.NotArchived.Count > 0))
				{
					var folderIdFromPst = GetFolderIdFromPst(folderReconciliation.Folder);
					foreach (var batch in folderReconciliation.NotArchived.Chunk(ItemIdsPageSize))
					{
						_taskManager.InterruptionPoint("Reconciliation '" +
						                               folderReconciliation.Folder.DisplayName + "', ");
						ExportToPst(folderIdFromPst, folderReconciliation.Folder, batch);
					}

					// Keeps only the ids that failed in this pass; written ids were already
					// removed from _failedItems.
					previousFailures.UnionWith(
						folderReconciliation.NotArchived.Where(_failedItems.ContainsKey));
				}
			}
		}

		private List<string> ListAllItemIds(GraphMailboxFolder folder)
		{
			// Collects ids across attempts, so ids seen in any listing are kept.
			var allIds = new HashSet<string>();
			for (var attempt = 1; attempt <= MaxListingAttempts; attempt++)
			{
				string? nextLink = null;
				do
				{
					_taskManager.InterruptionPoint("Listing '" + folder.DisplayName + "', ");
					var loadedLink = nextLink;
					var (pageIds, followingLink) = Run(() =>
						_graph.GetItemIdsPageAsync(folder, loadedLink, ItemIdsPageSize));
					allIds.UnionWith(pageIds);
					nextLink = followingLink;
				} while (nextLink != null);

				// Example: for a folder of 1,000 items, if 990 ids are listed first and 1,000 on
				// attempt 2, listing stops after two attempts. If the count is still short after
				// three attempts, the ids found are returned.
				if (allIds.Count >= folder.TotalItemCount)
				{
					break;
				}

				_logAction?.Invoke(
					$"Folder '{folder.DisplayName}': listed {allIds.Count:N0} of {folder.TotalItemCount:N0} " +
					$"items (attempt {attempt}); listing again.", LogActionSeverity.Warning);
			}

			return allIds.ToList();
		}

		/// <summary>
		/// Returns the ids not recorded as written plus, for each folder, how many recorded items
		/// its PST folder lacks. Example: InMailbox 100 and NotArchived 3, with 1 failed, and a PST
		/// folder count of 95. Then archived is 97 and missingInPst is 2, the folder adds 5 to the
		/// total, and the log shows failed=1 and not exported=2.
		/// </summary>
		private int ReportReconciliation(List<FolderReconciliation> report)
		{
			var totalNotArchived = 0;
			foreach (var folderReconciliation in report)
			{
				var failed = folderReconciliation.NotArchived.Count(_failedItems.ContainsKey);
				var archived = folderReconciliation.InMailbox - folderReconciliation.NotArchived.Count;
				int inFolder;
				var folderIdFromPst = GetFolderIdFromPst(folderReconciliation.Folder);
				lock (_pstLockObject)
				{
					inFolder = _mos.GetPstFolderItemsCount(_pstFileName, folderIdFromPst);
				}

				//Items recorded as written but missing from the PST folder are counted as not
				//archived too.
				var missingInPst = Math.Max(archived - inFolder, 0);
				totalNotArchived += folderReconciliation.NotArchived.Count + missingInPst;
				var severity = folderReconciliation.NotArchived.Count + missingInPst > 0
					? LogActionSeverity.Warning
					: LogActionSeverity.Info;
				_logAction?.Invoke(
					$"Reconciled folder '{folderReconciliation.Folder.DisplayName}': " +
					$"in mailbox={folderReconciliation.InMailbox:N0}; " +
					$"archived={archived:N0}; in PST folder={inFolder:N0}; failed={failed:N0}; " +
					$"not exported={folderReconciliation.NotArchived.Count - failed:N0}", severity);
				if (missingInPst > 0)
				{
					_logAction?.Invoke(
						$"PST folder '{folderReconciliation.Folder.DisplayName}' holds {missingInPst:N0} " +
						"item(s) fewer than were recorded as written.", LogActionSeverity.Warning);
				}

				// At most 20 failed ids are logged with their errors for each folder.
				foreach (var itemId in folderReconciliation.NotArchived.Where(_failedItems.ContainsKey)
					         .Take(20))
				{
					_logAction?.Invoke(
						$"Not archived: '{folderReconciliation.Folder.DisplayName}' {itemId}: " +
						$"{_failedItems[itemId]}", LogActionSeverity.Warning);
				}
			}

			_logAction?.Invoke(
				$"Reconciliation: {report.Sum(r => r.InMailbox):N0} item(s) in the mailbox, " +
				$"{totalNotArchived:N0} not in the PST.",
				totalNotArchived > 0 ? LogActionSeverity.Warning : LogActionSeverity.Info);
			return totalNotArchived;
		}

		/// <summary>
		/// InMailbox is the number of listed ids; NotArchived holds the listed ids absent from the
		/// process record.
		/// </summary>
		private sealed record FolderReconciliation(
			GraphMailboxFolder Folder,
			int InMailbox,
			List<string> NotArchived);

		/// <summary>
		/// Elapsed time is clamped to at least a millisecond, so an instant folder does not divide
		/// by zero. Example: 2,048,000 bytes in 4,000 ms gives 2,000 / 4 = 500 Kb/s.
		/// </summary>
		private static float KbPerSecond(long bytes, Stopwatch stopwatch)
		{
			return (bytes / 1024f) / Math.Max(stopwatch.ElapsedMilliseconds / MillisecondsInSec, 0.001f);
		}

		/// <summary>
		/// Runs the async Graph call on a thread-pool thread and blocks for its result, so callers
		/// stay synchronous; GetAwaiter().GetResult() rethrows the original exception rather than
		/// an AggregateException.
		/// </summary>
		private static T Run<T>(Func<Task<T>> request) => Task.Run(request).GetAwaiter().GetResult();
	}
}
