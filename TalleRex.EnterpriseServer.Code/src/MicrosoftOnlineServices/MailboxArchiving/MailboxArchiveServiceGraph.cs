/*
 * Exports one mailbox to a PST file through Microsoft Graph: mail folders first, then To Do task
 * lists, then calendars and contacts. Mail and task items are converted with Aspose.Email to MSG
 * bytes and handed to a PST writing queue. ExportMailboxToPst decides whether the run is new or
 * resumed from a progress file, then repeats ProcessMailBox after other failures. A hash set
 * loaded from that progress file holds finished folder keys and item ids, so resumed runs skip
 * them. Mail folders are spread over worker threads that share a PST lock, a bad-item counter and
 * failure flags that the main thread reads once all work ends.
 */
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Email;
using Aspose.Email.Calendar;
using Aspose.Email.Calendar.Recurrences;
using Aspose.Email.Mapi;
using Microsoft.Graph.Models;
using Microsoft.Graph.Models.ODataErrors;
using TalleRex.Base.Common;
using TalleRex.Core.Server.Client;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using Utils = TalleRex.Providers.Base.Common.Utils;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving.ApiClients;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving;

public partial class MailboxArchiveServiceGraph
{
	/// <summary>
	/// Number of messages requested per Graph page when walking a folder.
	/// </summary>
	private const int PageLength = 10;
	/// <summary>
	/// Pause before a whole-mailbox retry: 5 * 60 * 1000 = 300,000 ms, five minutes.
	/// </summary>
	private const int DelayIfGetGraphException = 5 * 60 * 1000;
	/// <summary>
	/// ShouldNotContinue compares with '&gt;', so attempts 1 to 10 are retried and the 11th failure
	/// is rethrown.
	/// </summary>
	private const int MaxRetryAttemptsWhenGetGraphException = 10;
	private const long BytesInKb = 1024;
	private const float MillisecondsInSec = 1000;
	/// <summary>
	/// Size step for intermediate folder logging: 100 * 1024 * 1024 = 104,857,600 bytes; a log line
	/// is written each time the running folder size passes the next multiple.
	/// </summary>
	private const long SizeOfProcessedItemsPageForLogging = 100 * BytesInKb * BytesInKb; // 100Mb;
	/// <summary>
	/// Prefixes keep folder keys in the process-state hash apart from the bare item ids stored in
	/// the same set.
	/// </summary>
	private const string MailFolderIdPrefix = "Folder#";
	private const string TasksListIdPrefix = "TasksList:";
	private const string CalendarIdPrefix = "Calendar:";
	private const string ContactFolderIdPrefix = "Contacts:";
	/// <summary>
	/// Name of the PST subfolder under which all exported folders are created.
	/// </summary>
	private const string PrimaryPstMailboxFolder = "Primary Mailbox";
	private const string MailFolderClass = "IPF.Note";
	private const string MessageItemClass = "IPM.Note";
	private const string TaskFolderClass = "IPF.Task";
	private const string TaskItemClass = "IPM.Task";
	private const string CalendarFolderClass = "IPF.Appointment";
	private const string CalendarEventClass = "IPM.Appointment";
	private const string ContactFolderClass = "IPF.Contact";
	private const string ContactItemClass = "IPM.Contact";
	private readonly MicrosoftOnlineServicesProxy _mos;
	private readonly ITaskManager _taskManager;
	/// <summary>
	/// Serialises PST access: held around folder id lookups and passed to every WriteToPst call,
	/// since mail folders are written from several threads.
	/// </summary>
	private readonly object _pstLockObject = new object();
	/// <summary>
	/// Id and parent map used to resolve PST folders; built for mail folders and then replaced by
	/// task lists, so mail lookups must finish before ProcessTasks runs.
	/// </summary>
	private EwsFolderChange[] _allFoldersForPst;
	private ICollection<MailFolder> _foldersCollection;
	private string _processInfoFileName;
	/// <summary>
	/// Folder keys and item ids already written in an earlier run, reloaded at the start of each
	/// ProcessMailBox pass.
	/// </summary>
	private HashSet<string> _processStateHash;
	private string _pstFileName;
	private PstWritingQuery _pstWritingQuery;
	private readonly RequestsLimiter _requestsLimiter;
	private ThreadsCounter _threadsCounter;
	private ProcessMailboxOptions _processMailboxOptions;
	private readonly MicrosoftGraphApiClientMail graphClientMail;
	/// <summary>
	/// The constructor here sets this false, so a successful export deletes the progress file.
	/// </summary>
	private readonly bool _dataForNextPstFileExists;
	private readonly int _maxThreadsNumber;
	private Action<string, LogActionSeverity> _logAction;
	/// <summary>
	/// Set by worker threads on any failure; checked by ProcessMailBox after all stages complete.
	/// </summary>
	private bool _exceptionInProcess;
	private OperationCanceledException _operationCanceledException;
	/// <summary>
	/// Running count of missed or broken items, written from worker threads.
	/// </summary>
	private int _badItemsNumber;
	private Action<int> _totalItemsNumberAction;
	/// <summary>
	/// When a worker first hit cancellation; the wait loop uses it to call the interruption point
	/// once a minute has passed.
	/// </summary>
	private DateTime? _timeOfCancelation;
	private ProgressManager _progressManager;

	public MailboxArchiveServiceGraph(
		string tenantId, string appClientId, string appClientSecret,
		int maxThreadsNumber, MicrosoftOnlineServicesProxy mos, ITaskManager taskManager)
	{
		_mos = mos;
		_taskManager = taskManager;
		_dataForNextPstFileExists = false;
		_maxThreadsNumber = maxThreadsNumber;
		graphClientMail = new MicrosoftGraphApiClientMail(appClientId, appClientSecret, tenantId);
		// Graph calls go through this limiter, configured for at most 10,000 requests per 600,000
		// ms (ten-minute) interval.
		_requestsLimiter = new RequestsLimiter(timeIntervalInMilliSeconds: 600 * 1000, maxRequestPerTimeInterval: 10000);
	}

	/// <summary>
	/// Runs the export and returns the number of items that could not be archived. Argument and
	/// state checks happen once; only ProcessMailBox is repeated on failure.
	/// </summary>
	public int ExportMailboxToPst(
		ExportMailboxOptions exportMailboxOptions,
		Action<string, LogActionSeverity> logAction,
		Action<int> nextItemsNumberAction,
		Action<int> totalItemsNumberAction)
	{
		if (exportMailboxOptions == null)
		{
			throw new ArgumentNullException(nameof(exportMailboxOptions));
		}

		_logAction = logAction;
		_pstFileName = exportMailboxOptions.PstFileName;
		_processInfoFileName = exportMailboxOptions.ProcessInfoFileName;
		_pstWritingQuery = new PstWritingQuery(_mos, exportMailboxOptions.PstFileName,
			new FileNameContainer(_processInfoFileName), _taskManager);

		exportMailboxOptions.LogAction?.Invoke($"Start ExportMailboxToPst. mailboxSmtpAddress: " +
			$"{exportMailboxOptions.MailboxSmtpAddress}; ", LogActionSeverity.Info);

		// State must be read before CreateProcessInfoFile; creating the file first would make
		// every run look like a continued one. A new run that finds an existing PST throws
		// FileExistsException.
		var processState = GetProcessState();
		CreateProcessInfoFile();
		_progressManager = new ProgressManager(nextItemsNumberAction);
		_totalItemsNumberAction = totalItemsNumberAction;

		_processMailboxOptions = new ProcessMailboxOptions
		{
			SmtpAddress = exportMailboxOptions.MailboxSmtpAddress,
			ProcessState = processState,
		};

		var repeatingAttemptsNumber = 0;
		int result;
		// Cancellation, PST corruption and PST write errors end the loop at once; any other
		// exception is retried after the delay, up to the retry limit.
		while (true)
		{
			try
			{
				var badItemsNumber = ProcessMailBox();
				if (!_dataForNextPstFileExists)
				{
					exportMailboxOptions.LogAction?.Invoke(
						$"Deleting processInfo file '{_processInfoFileName}'", LogActionSeverity.Info);
					_mos.FileDelete(new FileNameContainer(_processInfoFileName));
				}

				result = badItemsNumber;
				break;
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (PstFileCorruptedException)
			{
				throw;
			}
			catch (WritePstException writeException) when (PstFileCorruptedException.IsPstCorruption(writeException))
			{
				_logAction?.Invoke(
					"PST file is corrupted. Aborting archive. Re-run with 'Archive from scratch' to recreate the PST.",
					LogActionSeverity.Error);
				throw new PstFileCorruptedException(writeException);
			}
			catch (WritePstException)
			{
				throw;
			}
			catch (Exception exception) when (PstFileCorruptedException.IsPstCorruption(exception))
			{
				_logAction?.Invoke(
					"PST file is corrupted. Aborting archive. Re-run with 'Archive from scratch' to recreate the PST.",
					LogActionSeverity.Error);
				throw new PstFileCorruptedException(exception);
			}
			catch (Exception exception)
			{
				repeatingAttemptsNumber += 1;
				var shouldNotContinue = ShouldNotContinue(repeatingAttemptsNumber);
				ExportMailboxToPstExceptionAnalyze(exception, shouldNotContinue);
			}
		}

		return result;
	}

	private static bool ShouldNotContinue(int repeatingAttemptsNumber)
	{
		return repeatingAttemptsNumber > MaxRetryAttemptsWhenGetGraphException;
	}

	/// <summary>
	/// Logs the failure and throws it again once the limit is passed; otherwise sleeps and switches
	/// the state to ContinuedProcess so the next pass keeps the PST and the progress already
	/// recorded.
	/// </summary>
	private void ExportMailboxToPstExceptionAnalyze(Exception exception, bool shouldNotContinue)
	{
		_logAction?.Invoke($"{exception}", shouldNotContinue ? LogActionSeverity.Error : LogActionSeverity.Warning);
		if (shouldNotContinue)
		{
			throw exception;
		}

		_logAction?.Invoke(
			$"Process will be repeated from start point after delay {DelayIfGetGraphException:N0}ms.",
			LogActionSeverity.Info);
		Thread.Sleep(DelayIfGetGraphException);
		_processMailboxOptions.ProcessState = ProcessState.ContinuedProcess;
	}

	private void CreateProcessInfoFile()
	{
		if (!_mos.FileExists(new FileNameContainer(_processInfoFileName)))
		{
			_mos.FileCreate(new FileNameContainer(_processInfoFileName));
		}
	}

	private ProcessState GetProcessState()
	{
		var result = _mos.FileExists(new FileNameContainer(_processInfoFileName)) ? ProcessState.ContinuedProcess : ProcessState.NewProcess;
		if (result == ProcessState.NewProcess && _mos.FileExists(new FileNameContainer(_pstFileName)))
		{
			throw new FileExistsException($"File '{_pstFileName}' exists. Remove before operation.");
		}

		return result;
	}

	/// <summary>
	/// One full pass: validates the PST, reloads the process-state hash, creates the PST on a new
	/// run, then exports mail, tasks, calendars and contacts in order before FinishWriteToPst. The
	/// bad-item total is reset here so a retried pass counts from zero.
	/// </summary>
	private int ProcessMailBox()
	{
		_processMailboxOptions.ProcessState = CheckProcessState(_logAction, _processMailboxOptions.ProcessState);
		_badItemsNumber = 0;
		// The state is passed as an int. Lookups below treat the result as holding prefixed folder
		// keys and bare item ids.
		_processStateHash = _mos.GetExportMailboxProcessStateHash(_processInfoFileName,
			(int)_processMailboxOptions.ProcessState).ToHashSet();

		// Worker failure flags are cleared for this pass; workers only record failures, so the
		// check after the stages is what turns them into an exception.
		_exceptionInProcess = false;
		_operationCanceledException = null;
		try
		{
			CreatePersonalStorage();

			ProcessMailMessages();

			ProcessTasks();

			ProcessCalendars();

			ProcessContacts();

			_taskManager.InterruptionPoint();

			// Reached only when every stage returned normally on this thread; worker failures are
			// checked afterwards.
			_pstWritingQuery.FinishWriteToPst(_logAction);
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (Exception exception)
		{
			var exceptionTypes = GetExceptionTypeWithInner(exception);
			_logAction?.Invoke($"{exception.Message} {exceptionTypes}", LogActionSeverity.Warning);
			throw;
		}

		// A recorded cancellation is rethrown as itself, which ExportMailboxToPst passes on,
		// whereas the generic MailboxArchivingException lands in its retry branch.
		if (_exceptionInProcess)
		{
			if (_operationCanceledException != null)
			{
				throw _operationCanceledException;
			}

			throw new MailboxArchivingException("One of Threads failed by exception. Look log for details.");
		}

		return _badItemsNumber;
	}

	/// <summary>
	/// Lists the whole folder tree, creates PST folders only for folders holding items, then
	/// archives those folders on worker threads and blocks until the threads end.
	/// </summary>
	private void ProcessMailMessages()
	{
		_logAction?.Invoke("GetAllFolders.", LogActionSeverity.Info);
		_foldersCollection = GetAllMailFolders(_processMailboxOptions.SmtpAddress);

		_logAction?.Invoke("GetNotEmptyFolders.", LogActionSeverity.Info);
		var mailFolders = _foldersCollection.Where(f => f.TotalItemCount > 0).ToArray();

		CreateFoldersInPst(mailFolders, MessageItemClass);

		if (mailFolders.Length > 0)
		{
			var tasks = StartMailFoldersArchivingThreads(mailFolders);
			WaitingTillTasksFinished(tasks);
		}
	}

	/// <summary>
	/// Gives each of the largest folders its own thread and puts the rest on one shared thread, so
	/// at most _maxThreadsNumber threads run. Example: _maxThreadsNumber 4 and ten folders sorted
	/// by item count give three single-folder threads plus one thread for the remaining seven; with
	/// 1 or 0, all folders share one thread.
	/// </summary>
	private List<Thread> StartMailFoldersArchivingThreads(MailFolder[] folders)
	{
		var oneThreadCount = Math.Max(_maxThreadsNumber - 1, 0);
		folders = folders.OrderByDescending(f => f.TotalItemCount).ToArray();
		var totalItemCount = folders.Sum(f => f.TotalItemCount);
		_logAction?.Invoke(
			$"Total number of messages in all Mailbox folders = {totalItemCount:N0}",
			LogActionSeverity.Info);
		// Sum over nullable counts skips nulls and returns a value, so .Value does not fail here.
		_totalItemsNumberAction?.Invoke(totalItemCount.Value);

		_threadsCounter = new ThreadsCounter();
		var tasks = new List<Thread>();
		foreach (var folder in folders.Take(oneThreadCount))
		{
			// _badItemsNumber is updated from several threads, so the addition is atomic.
			StartThreadForProcess(tasks, () => Interlocked.Add(ref _badItemsNumber, ProcessFoldersCollection(new[] { folder }, MessageItemClass)));
		}

		var otherFolders = folders.Skip(oneThreadCount).ToArray();
		if (otherFolders.Length > 0)
		{
			StartThreadForProcess(tasks, () => Interlocked.Add(ref _badItemsNumber, ProcessFoldersCollection(otherFolders, MessageItemClass)));
		}

		return tasks;
	}

	/// <summary>
	/// Polls every ten seconds until the counter drops to zero or no thread is alive. Once a
	/// worker's cancellation is over a minute old, the interruption point is called from this
	/// thread so the wait can respond to it.
	/// </summary>
	private void WaitingTillTasksFinished(List<Thread> tasks)
	{
		while (_threadsCounter.GetThreadsCount() > 0 && tasks.Exists(t => t.IsAlive))
		{
			// Wait until Tasks is complete
			Thread.Sleep(10_000);

			if (_timeOfCancelation.HasValue && DateTime.Now - _timeOfCancelation > TimeSpan.FromMinutes(1))
			{
				_taskManager.InterruptionPoint();
			}
		}
	}

	/// <summary>
	/// Only new runs create the PST and its primary subfolder; continued runs append to the
	/// existing file.
	/// </summary>
	private void CreatePersonalStorage()
	{
		if (_processMailboxOptions.ProcessState == ProcessState.NewProcess)
		{
			_mos.PersonalStorageCreate(new FileNameContainer(_pstFileName));
			_mos.PersonalStorageRootFolderAddSubFolder(_pstFileName, PrimaryPstMailboxFolder);
		}
	}

	/// <summary>
	/// Workers catch every exception and record it in the shared flags, so a failing folder never
	/// ends its thread abruptly; RemoveThread runs after the catch blocks in each case.
	/// </summary>
	private void StartThreadForProcess(ICollection<Thread> threads, Action processAction)
	{
		var thread = _taskManager.CreateSubThread(() =>
		{
			try
			{
				processAction.Invoke();
				_taskManager.InterruptionPoint();
			}
			catch (OperationCanceledException operationCanceledException)
			{
				_exceptionInProcess = true;
				_operationCanceledException = operationCanceledException;
				_timeOfCancelation = DateTime.Now;
			}
			catch (Exception)
			{
				_exceptionInProcess = true;
			}

			_threadsCounter.RemoveThread();
		});
		// Incrementing before Start means the count already includes the thread by the time it can
		// call RemoveThread, so the wait loop cannot see zero too early.
		_threadsCounter.AddThread();
		threads.Add(thread);
		thread.Start();
	}

	/// <summary>
	/// Root folders are followed depth-first, so each folder appears right after its parent in the
	/// result.
	/// </summary>
	private ICollection<MailFolder> GetAllMailFolders(string mailboxAddress)
	{
		var result = new List<MailFolder>();
		var rootFolders = _requestsLimiter.RunRequest(() => graphClientMail.GetMailboxRootFoldersAsync(mailboxAddress));
		foreach (var rootFolder in rootFolders)
		{
			result.Add(rootFolder);
			var childFolders = GetMailFoldersTree(mailboxAddress, rootFolder.Id);
			result.AddRange(childFolders);
		}

		return result;
	}

	/// <summary>
	/// Makes one Graph request per folder; an empty child list ends the recursion for that branch.
	/// </summary>
	private IEnumerable<MailFolder> GetMailFoldersTree(string mailboxAddress, string folderId)
	{
		var result = new List<MailFolder>();
		var childFolders = _requestsLimiter.RunRequest(() => graphClientMail.GetMailboxChildFoldersAsync(mailboxAddress, folderId));
		foreach (var childFolder in childFolders)
		{
			result.Add(childFolder);
			var grandChildFolders = GetMailFoldersTree(mailboxAddress, childFolder.Id);
			result.AddRange(grandChildFolders);
		}

		return result;
	}

	/// <summary>
	/// foldersForPst holds only the given folders, while _allFoldersForPst is built from every
	/// listed mail folder, so the PST call receives the ids and parents of empty folders too.
	/// </summary>
	private void CreateFoldersInPst(IEnumerable<MailFolder> folders, string folderClass)
	{
		_logAction?.Invoke("CreateFoldersInPst. Start", LogActionSeverity.Info);
		_taskManager.InterruptionPoint();
		var foldersForPst = folders.Select(f => new EwsFolder
		{
			DisplayName = f.DisplayName,
			FolderClass = folderClass,
			ParentFolderId = f.ParentFolderId,
		}).ToArray();
		_allFoldersForPst = _foldersCollection.Select(c =>
			new EwsFolderChange
			{
				Folder = new EwsFolder
				{
					DisplayName = c.DisplayName,
					ParentFolderId = c.ParentFolderId,
					FolderClass = folderClass,
				},
				FolderId = c.Id,
			}).ToArray();

		if (foldersForPst.Any())
		{
			_mos.CreateFoldersInPst(_pstFileName, foldersForPst, _allFoldersForPst, PrimaryPstMailboxFolder);
		}

		_logAction?.Invoke("CreateFoldersInPst. End", LogActionSeverity.Info);
	}

	/// <summary>
	/// On a continued run the PST is test-opened. If that throws, the PST is deleted, FileCreate is
	/// called for the progress file and the run is switched to a new one, so CreatePersonalStorage
	/// builds a fresh PST.
	/// </summary>
	private ProcessState CheckProcessState(Action<string, LogActionSeverity> logAction, ProcessState processState)
	{
		/* Check processInfo file exists and PST file is exists */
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
				logAction?.Invoke("Corrupted PST file is cleared. Process is starting from begin.",
					LogActionSeverity.Info);
			}
		}

		return processState;
	}

	/// <summary>
	/// Processes folders one after another on the calling worker thread and returns how many items
	/// were missed across them. A folder whose prefixed key is in the process-state hash counts as
	/// fully done without any Graph call.
	/// </summary>
	private int ProcessFoldersCollection(MailFolder[] mailFolders, string folderClass)
	{
		var badItemsNumberInThisFolder = 0;
		var stopwatch = Stopwatch.StartNew();
		foreach (var mailFolder in mailFolders)
		{
			// Stores the folder name in a named thread data slot for this worker thread.
			Thread.SetData(Thread.GetNamedDataSlot("MailFolderName"), mailFolder.DisplayName);
			var totalItems = mailFolder.TotalItemCount!.Value;
			var mailFolderProcessedItems = 0;
			try
			{
				_logAction?.Invoke($"Total Folder Items number:{totalItems};", LogActionSeverity.Info);

				stopwatch.Restart();
				var totalFolderItemsSize = (long)0;
				if (!_processStateHash.Contains($"{MailFolderIdPrefix}{mailFolder.Id}"))
				{
					string folderIdFromPst;
					// The lookup runs under the PST lock because other worker threads may be
					// writing to the same file.
					lock (_pstLockObject)
					{
						folderIdFromPst = _mos.GetFolderIdFromPst(_pstFileName, PrimaryPstMailboxFolder, _allFoldersForPst, new EwsFolder
						{
							DisplayName = mailFolder.DisplayName,
							FolderClass = folderClass,
							ParentFolderId = mailFolder.ParentFolderId,
						});
					}

					totalFolderItemsSize = ProcessMailFolderItems(folderIdFromPst, mailFolder, out mailFolderProcessedItems);
					// The folder is marked finished only after all its pages were walked. An
					// exception skips this, so a resumed run revisits the folder and relies on
					// item ids instead.
					_pstWritingQuery.AddProcessedFolder($"{MailFolderIdPrefix}{mailFolder.Id}");
				}
				else
				{
					mailFolderProcessedItems = totalItems;
					_progressManager.IncreaseProgressIndicatorCounter(totalItems);
				}

				stopwatch.Stop();
				// Skipped for already finished folders and for folders where nothing new was
				// written. Rate example: 2,048,000 bytes in 4,000 ms is 2,000 Kb over 4 s, logged
				// as 500 Kb/s.
				if (totalFolderItemsSize > 0)
				{
					_logAction?.Invoke($"Folder is PROCESSED: " +
						$"Missed items={totalItems - mailFolderProcessedItems}; " +
						$"Items total size={totalFolderItemsSize / BytesInKb:N0}Kb; " +
						$"Spent time={stopwatch.ElapsedMilliseconds:N0}ms; " +
						$"{((float)totalFolderItemsSize / BytesInKb) / (stopwatch.ElapsedMilliseconds / MillisecondsInSec):N0}Kb/s",
						LogActionSeverity.Info);
				}
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception exception)
			{
				stopwatch.Stop();
				var exceptionTypes = GetExceptionTypeWithInner(exception);
				_logAction?.Invoke($"FoldersLevel: {exception.Message}. {exceptionTypes}", LogActionSeverity.Warning);
				throw;
			}

			// Missed items are the gap between the folder's reported count and the items handled;
			// e.g. 50 reported and 48 handled adds 2. A finished folder adds 0.
			badItemsNumberInThisFolder += totalItems - mailFolderProcessedItems;
		}

		stopwatch.Reset();
		return badItemsNumberInThisFolder;
	}

	/// <summary>
	/// Walks a folder page by page until Graph returns an empty page and returns the byte size
	/// written. pageNumber is passed as the offset argument of every page request;
	/// mailFolderProcessedItems counts items handled, including ones skipped from an earlier run.
	/// </summary>
	private long ProcessMailFolderItems(string folderIdFromPst,
		MailFolder mailFolder,
		out int mailFolderProcessedItems)
	{
		mailFolderProcessedItems = 0;
		var totalFolderItemsSize = (long)0;
		var processedPages = 1;
		var pageNumber = 0;
		bool hasMessages;
		var stopwatch = Stopwatch.StartNew();

		do // process page loop
		{
			var offset = pageNumber;
			// The first request asks only for ids, which is enough to decide whether the page can
			// be skipped.
			var ids = _requestsLimiter.RunRequest(() =>
					graphClientMail.GetMailMessagesPageAsync(
						_processMailboxOptions.SmtpAddress, mailFolder.Id, PageLength, offset, "id"))
				.Select(m => m.Id).ToList();

			hasMessages = ids.Count > 0;
			if (hasMessages)
			{
				// The whole page is already archived: it is counted as handled, and the loop goes
				// on to the next page because hasMessages is still true.
				if (ids.TrueForAll(id => _processStateHash.Contains(id)))
				{
					pageNumber += 1;
					mailFolderProcessedItems += ids.Count;
					_progressManager.IncreaseProgressIndicatorCounter(ids.Count);
					continue;
				}

				var messages = _requestsLimiter.RunRequest(() =>
					graphClientMail.GetMailMessagesPageAsync(_processMailboxOptions.SmtpAddress, mailFolder.Id, PageLength, offset));

				// If the full page lacks any id from the id-only request, the folder changed
				// between the two calls. continue re-checks the loop condition without advancing
				// pageNumber, so the same page is fetched again.
				if (ids.Intersect(messages.Select(m => m.Id)).Count() != ids.Count)
				{
					continue;
				}

				// An empty full page ends the loop even though the id page was not empty.
				hasMessages = messages.Count > 0;
				if (hasMessages)
				{
					ProcessMailFolderMessages(messages, folderIdFromPst, mailFolder, stopwatch,
						ref mailFolderProcessedItems, ref totalFolderItemsSize, ref processedPages);
				}
			}

			pageNumber += 1;
		} while (hasMessages);

		return totalFolderItemsSize;
	}

	/// <summary>
	/// Example: with processedPages 1, a log line is written once the folder total passes
	/// 104,857,600 bytes; processedPages becomes 2 and the next line needs more than 209,715,200.
	/// </summary>
	private void ProcessMailFolderMessages(ICollection<Message> messages, string folderIdFromPst,
		MailFolder mailFolder, Stopwatch stopwatch, ref int mailFolderProcessedItems,
		ref long totalFolderItemsSize, ref int processedPages)
	{
		foreach (var message in messages)
		{
			totalFolderItemsSize = ProcessMailMessage(folderIdFromPst, mailFolder, ref mailFolderProcessedItems,
				message, totalFolderItemsSize);

			if (totalFolderItemsSize > processedPages * SizeOfProcessedItemsPageForLogging)
			{
				processedPages += 1;
				_logAction?.Invoke($"Folder intermediate result: Items processed={mailFolderProcessedItems} " +
					$"Total items size={totalFolderItemsSize / BytesInKb / BytesInKb:N0}Mb; " +
					$"Spent time={stopwatch.ElapsedMilliseconds:N0}ms; " +
					$"{((float)totalFolderItemsSize / BytesInKb) / (stopwatch.ElapsedMilliseconds / MillisecondsInSec):N0}Kb/s",
					LogActionSeverity.Info);
			}
		}
	}

	/// <summary>
	/// Returns the new running size. An item already in the process-state hash is counted as
	/// handled but not written again. A non-cancellation failure that ProcessArchivingException
	/// does not rethrow leaves the item uncounted, so it shows up as missed in the folder result.
	/// </summary>
	private long ProcessMailMessage(string folderIdFromPst, MailFolder mailFolder, ref int mailFolderProcessedItems,
		Message message, long totalFolderItemsSize)
	{
		var folderName = $"'{mailFolder.DisplayName}', " +
			$"processedItems: {mailFolderProcessedItems}, ";
		try
		{
			_taskManager.InterruptionPoint(folderName);
			if (!_processStateHash.Contains(message.Id))
			{
				totalFolderItemsSize += SaveMailMessageToPst(folderIdFromPst, message);
			}

			mailFolderProcessedItems += 1;
			_progressManager.IncreaseProgressIndicatorCounter(1);
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (Exception exception)
		{
			ProcessArchivingException(exception);
			_logAction?.Invoke(
				$"#WARNING#1.ItemLevel:IPM.Note" +
				$":{message.Subject} '{message.CreatedDateTime:d}'" +
				$":{exception.Message}",
				LogActionSeverity.Warning);
		}

		return totalFolderItemsSize;
	}

	/// <summary>
	/// PST write errors are logged as errors and rethrown, which stops the current folder; any
	/// other item error is only logged, so the export moves on to the next item.
	/// </summary>
	private void ProcessArchivingException(Exception e)
	{
		if (e is WritePstException writePstException)
		{
			_logAction?.Invoke($":{writePstException.Message}:{writePstException.InnerException?.Message}",
				LogActionSeverity.Error);
			throw e;
		}

		_logAction?.Invoke($":Details for next error: {e}", LogActionSeverity.Warning);
	}

	/// <summary>
	/// Builds a type trail such as System.AggregateException-&gt;System.IO.IOException; listing the
	/// inner types of an AggregateException. Other exceptions give just their own type name.
	/// </summary>
	private static string GetExceptionTypeWithInner(Exception exception)
	{
		var exceptionTypes = new StringBuilder(exception.GetType().FullName);
		if (exception is AggregateException aggregateException)
		{
			exceptionTypes.Append("->");
			foreach (var innerException in aggregateException.InnerExceptions)
			{
				exceptionTypes.Append($"{innerException.GetType().FullName};");
			}
		}

		return exceptionTypes.ToString();
	}

	/// <summary>
	/// Converts the Graph message to MSG bytes and copies DeliveryTime into ClientSubmitTime. It
	/// then hands the bytes and the PST lock object to the writing queue and returns their length
	/// for size and rate logging.
	/// </summary>
	private long SaveMailMessageToPst(string folderIdFromPst, Message message)
	{
		using var mapiMessage = GetMapiMessage(message);
		mapiMessage.ClientSubmitTime = mapiMessage.DeliveryTime;

		using var memoryStream = new MemoryStream();
		mapiMessage.Save(memoryStream);
		_pstWritingQuery.WriteToPst(new MessageForSavingToPst
		{
			FolderId = folderIdFromPst,
			SendingState = false,
			Message = memoryStream.ToArray(),
			FolderClass = MailFolderClass,
			MessageClass = MessageItemClass,
			MessageId = message.Id,
		}, _pstLockObject, _logAction);

		return memoryStream.Length;
	}

	/// <summary>
	/// Maps a Graph recurrence to an Aspose pattern; a null recurrence, a null pattern or an
	/// unlisted type yields null.
	/// </summary>
	private static MapiCalendarRecurrencePattern CreateMapiRecurrence(PatternedRecurrence? recurrence)
	{
		return recurrence == null ? null :
			recurrence.Pattern?.Type switch
			{
				RecurrencePatternType.Daily => SetDailyRecurrence(recurrence),
				RecurrencePatternType.Weekly => SetWeeklyRecurrence(recurrence),
				RecurrencePatternType.AbsoluteMonthly => SetAbsoluteMonthlyRecurrence(recurrence),
				RecurrencePatternType.RelativeMonthly => SetRelativeMonthlyRecurrence(recurrence),
				RecurrencePatternType.RelativeYearly => SetRelativeYearlyRecurrence(recurrence),
				RecurrencePatternType.AbsoluteYearly => SetAbsoluteYearlyRecurrence(recurrence),
				_ => null,
			};
	}

	/// <summary>
	/// Yearly patterns are expressed as monthly ones with the interval times twelve; e.g. every 2
	/// years gives Period 24. A missing interval counts as 1.
	/// </summary>
	private static MapiCalendarRecurrencePattern SetRelativeYearlyRecurrence(PatternedRecurrence recurrence)
	{
		var result = new MapiCalendarMonthlyNthRecurrencePattern
		{
			StartDate = recurrence.Range.StartDate!.Value.DateTime,
			Period = (uint)((recurrence.Pattern?.Interval ?? 1) * 12),
			PatternType = MapiCalendarRecurrencePatternType.MonthNth,
			Position = GetDayPosition(recurrence.Pattern?.Index),
			DayOfWeek = GetDaysOfWeek(recurrence),
		};
		SetRecurrenceEnd(recurrence, result);
		return result;
	}

	/// <summary>
	/// Uses the same twelve-month scaling as the relative yearly case, with the day of month taken
	/// as is and 0 when it is absent.
	/// </summary>
	private static MapiCalendarRecurrencePattern SetAbsoluteYearlyRecurrence(PatternedRecurrence recurrence)
	{
		var result = new MapiCalendarMonthlyRecurrencePattern
		{
			StartDate = recurrence.Range.StartDate!.Value.DateTime,
			PatternType = MapiCalendarRecurrencePatternType.Month,
			Period = (uint)((recurrence.Pattern?.Interval ?? 1) * 12),
			Day = (uint)(recurrence.Pattern?.DayOfMonth ?? 0),
		};
		SetRecurrenceEnd(recurrence, result);
		return result;
	}

	/// <summary>
	/// Nth-weekday monthly pattern; e.g. interval 1, index Third and days Tuesday gives the third
	/// Tuesday of every month.
	/// </summary>
	private static MapiCalendarRecurrencePattern SetRelativeMonthlyRecurrence(PatternedRecurrence recurrence)
	{
		var result = new MapiCalendarMonthlyNthRecurrencePattern
		{
			StartDate = recurrence.Range.StartDate!.Value.DateTime,
			PatternType = MapiCalendarRecurrencePatternType.MonthNth,
			Period = (uint)(recurrence.Pattern?.Interval ?? 1),
			Position = GetDayPosition(recurrence.Pattern?.Index),
			DayOfWeek = GetDaysOfWeek(recurrence),
		};
		SetRecurrenceEnd(recurrence, result);
		return result;
	}

	/// <summary>
	/// A null index, First, or any unlisted value maps to DayPosition.First.
	/// </summary>
	private static DayPosition GetDayPosition(WeekIndex? index)
	{
		return index switch
		{
			WeekIndex.Second => DayPosition.Second,
			WeekIndex.Third => DayPosition.Third,
			WeekIndex.Fourth => DayPosition.Fourth,
			WeekIndex.Last => DayPosition.Last,
			_ => DayPosition.First,
		};
	}

	private static MapiCalendarRecurrencePattern SetAbsoluteMonthlyRecurrence(PatternedRecurrence recurrence)
	{
		var result = new MapiCalendarMonthlyRecurrencePattern
		{
			StartDate = recurrence.Range.StartDate!.Value.DateTime,
			PatternType = MapiCalendarRecurrencePatternType.Month,
			Period = (uint)(recurrence.Pattern?.Interval ?? 1),
			Day = (uint)(recurrence.Pattern?.DayOfMonth ?? 0),
		};
		SetRecurrenceEnd(recurrence, result);
		return result;
	}

	/// <summary>
	/// A null FirstDayOfWeek passes default(DayOfWeekObject) to the mapper, which falls back to
	/// Sunday for unmatched values.
	/// </summary>
	private static MapiCalendarRecurrencePattern SetWeeklyRecurrence(PatternedRecurrence recurrence)
	{
		var result = new MapiCalendarWeeklyRecurrencePattern()
		{
			StartDate = recurrence.Range.StartDate!.Value.DateTime,
			PatternType = MapiCalendarRecurrencePatternType.Week,
			Period = (uint)(recurrence.Pattern?.Interval ?? 1),
			WeekStartDay = GetMapiCalendarDayOfWeek1(recurrence.Pattern?.FirstDayOfWeek ?? default),
			DayOfWeek = GetDaysOfWeek(recurrence),
		};
		SetRecurrenceEnd(recurrence, result);
		return result;
	}

	/// <summary>
	/// Combines the listed days into one flags value: Monday and Wednesday give Monday | Wednesday.
	/// Null entries are skipped, and a null or empty list yields default.
	/// </summary>
	private static MapiCalendarDayOfWeek GetDaysOfWeek(PatternedRecurrence recurrence)
	{
		var daysOfWeekResult = default(MapiCalendarDayOfWeek);
		var recurrenceDays = recurrence.Pattern?.DaysOfWeek ?? new List<DayOfWeekObject?>();
		var days = recurrenceDays.Where(day => day.HasValue);
		foreach (var day in days)
		{
			daysOfWeekResult |= GetMapiCalendarDayOfWeek(day!.Value);
		}
		return daysOfWeekResult;
	}

	private static MapiCalendarRecurrencePattern SetDailyRecurrence(PatternedRecurrence recurrence)
	{
		var result = new MapiCalendarDailyRecurrencePattern()
		{
			StartDate = recurrence.Range.StartDate!.Value.DateTime,
			PatternType = MapiCalendarRecurrencePatternType.Day,
			Period = (uint)(recurrence.Pattern?.Interval ?? 1),
		};
		SetRecurrenceEnd(recurrence, result);
		return result;
	}

	private static MapiCalendarDayOfWeek GetMapiCalendarDayOfWeek(DayOfWeekObject day)
	{
		return day switch
		{
			DayOfWeekObject.Sunday => MapiCalendarDayOfWeek.Sunday,
			DayOfWeekObject.Monday => MapiCalendarDayOfWeek.Monday,
			DayOfWeekObject.Tuesday => MapiCalendarDayOfWeek.Tuesday,
			DayOfWeekObject.Wednesday => MapiCalendarDayOfWeek.Wednesday,
			DayOfWeekObject.Thursday => MapiCalendarDayOfWeek.Thursday,
			DayOfWeekObject.Friday => MapiCalendarDayOfWeek.Friday,
			DayOfWeekObject.Saturday => MapiCalendarDayOfWeek.Saturday,
			_ => MapiCalendarDayOfWeek.Sunday,
		};
	}

	/// <summary>
	/// WeekStartDay takes System.DayOfWeek rather than the Aspose flag type, hence this second
	/// mapper.
	/// </summary>
	private static global::System.DayOfWeek GetMapiCalendarDayOfWeek1(DayOfWeekObject day)
	{
		return day switch
		{
			DayOfWeekObject.Sunday => global::System.DayOfWeek.Sunday,
			DayOfWeekObject.Monday => global::System.DayOfWeek.Monday,
			DayOfWeekObject.Tuesday => global::System.DayOfWeek.Tuesday,
			DayOfWeekObject.Wednesday => global::System.DayOfWeek.Wednesday,
			DayOfWeekObject.Thursday => global::System.DayOfWeek.Thursday,
			DayOfWeekObject.Friday => global::System.DayOfWeek.Friday,
			DayOfWeekObject.Saturday => global::System.DayOfWeek.Saturday,
			_ => global::System.DayOfWeek.Sunday,
		};
	}

	/// <summary>
	/// The three checks are independent. EndDate and Numbered ranges apply only when their value is
	/// present, and any other range type leaves EndType as the pattern had it.
	/// </summary>
	private static void SetRecurrenceEnd(PatternedRecurrence pattern, MapiCalendarRecurrencePattern result)
	{
		if (pattern.Range?.Type == RecurrenceRangeType.EndDate && pattern.Range.EndDate is not null)
		{
			result.EndDate = pattern.Range.EndDate.Value.DateTime;
			result.EndType = MapiCalendarRecurrenceEndType.EndAfterDate;
		}

		if (pattern.Range?.Type == RecurrenceRangeType.Numbered && pattern.Range.NumberOfOccurrences is not null)
		{
			result.OccurrenceCount = (uint)pattern.Range.NumberOfOccurrences.Value;
			result.EndType = MapiCalendarRecurrenceEndType.EndAfterNOccurrences;
		}

		if (pattern.Range?.Type == RecurrenceRangeType.NoEnd)
		{
			result.EndType = MapiCalendarRecurrenceEndType.NeverEnd;
		}
	}

	/// <summary>
	/// Builds an Aspose MailMessage from the Graph fields, saves it as Unicode MSG and loads that
	/// back as a MapiMessage; the stream is rewound because Save leaves its position at the end.
	/// Also called recursively for messages embedded as item attachments.
	/// </summary>
	private MapiMessage GetMapiMessage(Message message)
	{
		var mailAddress = new MailAddress(message.From?.EmailAddress?.Address, message.From?.EmailAddress?.Name, Encoding.UTF8, true);
		using var mailMessage = new Aspose.Email.MailMessage();
		mailMessage.From = mailAddress;
		GetToRecipients(message, mailMessage);
		GetCcRecipients(message, mailMessage);
		GetBccRecipients(message, mailMessage);

		mailMessage.Subject = message.Subject;
		GetCreateDateTime(message, mailMessage);
		mailMessage.IsDraft = false;
		GetMessageBody(message, mailMessage);

		LoadAttachments(message, mailMessage);
		using var stream = new MemoryStream();
		mailMessage.Save(stream, SaveOptions.DefaultMsgUnicode);
		stream.Seek(0, SeekOrigin.Begin);
		return MapiMessage.Load(stream);
	}

	private static void GetCreateDateTime(OutlookItem message, MailMessage mailMessage)
	{
		if (message.CreatedDateTime.HasValue)
		{
			mailMessage.Date = message.CreatedDateTime.Value.DateTime;
		}
	}

	/// <summary>
	/// HTML bodies go to HtmlBody. Every other body type, including a missing body, becomes plain
	/// text, with null content stored as an empty string.
	/// </summary>
	private static void GetMessageBody(Message message, MailMessage mailMessage)
	{
		if (message.Body?.ContentType == BodyType.Html)
		{
			mailMessage.HtmlBody = message.Body.Content ?? "";
			mailMessage.IsBodyHtml = true;
		}
		else
		{
			mailMessage.Body = message.Body?.Content ?? "";
		}
	}

	private static void GetBccRecipients(Message message, MailMessage mailMessage)
	{
		if (message.BccRecipients != null)
		{
			mailMessage.Bcc.AddRange(message.BccRecipients!
				.Select(m => new MailAddress(m.EmailAddress?.Address, m.EmailAddress?.Name, Encoding.UTF8, true)));
		}
	}

	private static void GetCcRecipients(Message message, MailMessage mailMessage)
	{
		if (message.CcRecipients != null)
		{
			mailMessage.CC.AddRange(message.CcRecipients!
				.Select(m => new MailAddress(m.EmailAddress?.Address, m.EmailAddress?.Name, Encoding.UTF8, true)));
		}
	}

	private static void GetToRecipients(Message message, MailMessage mailMessage)
	{
		if (message.ToRecipients != null)
		{
			mailMessage.To.AddRange(message.ToRecipients!
				.Select(m => new MailAddress(m.EmailAddress?.Address, m.EmailAddress?.Name, Encoding.UTF8, true)));
		}
	}

	/// <summary>
	/// Attachments are listed through Graph when the message has an id; otherwise they are taken
	/// from the Message object itself, with a null list treated as empty. Each attachment is
	/// converted inside Utils.RepeatingRunAttempts(5, 60000). If it still fails, the message is
	/// kept without it and the attachment is counted as bad.
	/// </summary>
	private void LoadAttachments(Message message, MailMessage mailMessage)
	{
		if (!MessageHasAttachments(message))
		{
			return;
		}

		ICollection<Microsoft.Graph.Models.Attachment> attachments = null;
		Utils.RepeatingRunAttempts(5, 60000, () =>
		{
			attachments = string.IsNullOrEmpty(message.Id)
				? (ICollection<Microsoft.Graph.Models.Attachment>)(message.Attachments ?? new List<Microsoft.Graph.Models.Attachment>())
				: _requestsLimiter.RunRequest(() => graphClientMail.GetAttachmentsAsync(_processMailboxOptions.SmtpAddress, message.Id));
		});

		foreach (var attachment in attachments.ToArray())
		{
			try
			{
				Utils.RepeatingRunAttempts(5, 60000, () =>
				{
					if (attachment is FileAttachment fileAttachment)
					{
						LoafFileAttachment(message, mailMessage, fileAttachment);
					}
					else
					{
						LoadNotFileAttachment(message, mailMessage, attachment);
					}
				});
			}
			catch (Exception)
			{
				_logAction?.Invoke($"{message.Subject}. attachment '{attachment.Name}' is missing.",
					LogActionSeverity.Warning);
				_badItemsNumber += 1;
			}
		}
	}

	/// <summary>
	/// Item attachments are fetched in full and, when they wrap a message, converted recursively
	/// and attached as MSG data. A 'Resource not found for the segment' error adds an empty
	/// attachment under the same name. Reference attachments are only logged; other kinds are
	/// logged and counted as bad.
	/// </summary>
	private void LoadNotFileAttachment(Message message, MailMessage mailMessage, Microsoft.Graph.Models.Attachment attachment)
	{
		ExceptionLoggingAndRethrow(
			$"'{message.Subject}', attachment:'{attachment.Name}', {attachment.ContentType}",
			() =>
			{
				if (attachment is ItemAttachment itemAttachment)
				{
					try
					{
						var attachmentContent = (ItemAttachment)_requestsLimiter.RunRequest(() =>
							graphClientMail.GetItemAttachmentAsync(
								_processMailboxOptions.SmtpAddress, message.Id, itemAttachment.Id));

						if (attachmentContent.Item is Message innerMessage)
						{
							var result = GetMapiMessage(innerMessage);
							var resultStream = new MemoryStream();
							result.Save(resultStream);
							resultStream.Seek(0, SeekOrigin.Begin);
							mailMessage.Attachments.Add(new Aspose.Email.Attachment(
								resultStream, itemAttachment.Name, itemAttachment.ContentType));
						}
					}
					catch (AggregateException ae) when (ae.InnerException is ODataError { Message: var errorMessage } &&
						errorMessage.Contains("Resource not found for the segment", StringComparison.InvariantCultureIgnoreCase))
					{
						mailMessage.Attachments.Add(new Aspose.Email.Attachment(
							new MemoryStream(), itemAttachment.Name, itemAttachment.ContentType));
					}
				}
				else
				{
					if (attachment.GetType().Name == "ReferenceAttachment")
					{
						_logAction?.Invoke(
							$"{MessageItemClass}:{message.Subject}:not processing attachment='{attachment.Name}'" +
							$":{attachment.GetType().Name}:{attachment.ContentType}", LogActionSeverity.Info);
					}
					else
					{
						_logAction?.Invoke(
							$"#WARNING#2.ItemLevel: " +
							$":{MessageItemClass}:{message.Subject}:not processed attachment='{attachment.Name}'" +
							$":{attachment.GetType().Name}:{attachment.ContentType}", LogActionSeverity.Warning);
						_badItemsNumber += 1;
					}
				}
			});
	}

	/// <summary>
	/// Non-inline files become named attachments. Inline files keep their ContentId and an inline
	/// disposition, so cid: references in the HTML body can point at them. Missing ContentBytes are
	/// logged but not counted.
	/// </summary>
	private void LoafFileAttachment(Message message, MailMessage mailMessage, Microsoft.Graph.Models.FileAttachment attachment)
	{
		ExceptionLoggingAndRethrow(
			$"'{message.Subject}', attachment:'{attachment.Name}', {attachment.ContentType}",
			() =>
			{
				if (attachment.IsInline != true)
				{
					var content = attachment.ContentBytes;
					if (content != null)
					{
						mailMessage.Attachments.Add(new Aspose.Email.Attachment(new MemoryStream(content),
							attachment.Name, attachment.ContentType));
					}
					else
					{
						_logAction?.Invoke($"{message.Subject}. Attachment.ContentBytes is null", LogActionSeverity.Warning);
					}

					return;
				}

				var inlineContent = attachment.ContentBytes;
				if (inlineContent != null)
				{
					var inlineAttachment = new Aspose.Email.Attachment(new MemoryStream(inlineContent), attachment.ContentType);
					inlineAttachment.ContentId = attachment.ContentId;
					inlineAttachment.ContentDisposition.DispositionType = "inline";
					inlineAttachment.ContentDisposition.Inline = true;
					mailMessage.AddAttachment(inlineAttachment);
				}
				else
				{
					_logAction?.Invoke($"{message.Subject}. Attachment.ContentBytes is null", LogActionSeverity.Warning);
				}
			});
	}

	/// <summary>
	/// Logs ODataError failures, whether thrown directly or as the inner exception of an
	/// AggregateException, and rethrows them so the retry wrapper and the caller's catch still see
	/// them. Other exception types pass through without logging here.
	/// </summary>
	private void ExceptionLoggingAndRethrow(string errorMessage, Action action)
	{
		try
		{
			action.Invoke();
		}
		catch (ODataError exception)
		{
			_logAction?.Invoke($"{errorMessage} {exception.Message}", LogActionSeverity.Warning);
			LogODataErrorException(exception);

			throw;
		}
		catch (AggregateException exception)
		{
			_logAction?.Invoke($"{errorMessage} {exception.Message}", LogActionSeverity.Warning);
			if (exception.InnerException is ODataError innerException)
			{
				LogODataErrorException(innerException);
			}

			throw;
		}
	}

	private void LogODataErrorException(ODataError exception)
	{
		if (exception.Error != null)
		{
			_logAction?.Invoke($"{exception.Error.Code}: {exception.Error.Message}", LogActionSeverity.Warning);
			foreach (var keyValuePair in exception.Error.AdditionalData)
			{
				_logAction?.Invoke($"{keyValuePair.Key}: {keyValuePair.Value}", LogActionSeverity.Warning);
			}
		}
	}

	/// <summary>
	/// Besides the HasAttachments flag, an HTML body with an img tag whose src starts with cid:
	/// also counts, so inline images are loaded even when that flag is not true.
	/// </summary>
	private bool MessageHasAttachments(Message message)
	{
		return message.HasAttachments is true || (message.Body?.Content is not null && InlineAttachmentRegex().IsMatch(message.Body.Content));
	}

    /// <summary>
    /// Matches lazily within one tag, e.g. &lt;img alt="logo" src="cid:logo01"&gt;.
    /// </summary>
    [GeneratedRegex("<img.*?src=\"cid:.*?\".*?>")]
    private static partial Regex InlineAttachmentRegex();

	/// <summary>
	/// Runs on the calling thread after the mail workers have ended; creating the task list folders
	/// replaces _allFoldersForPst.
	/// </summary>
	private void ProcessTasks()
	{
		var tasksLists = _requestsLimiter.RunRequest(() => graphClientMail.GetTasksListsAsync(_processMailboxOptions.SmtpAddress));
		CreateTasksListsInPst(tasksLists.ToList());

		ProcessTasksListsCollection(tasksLists.ToArray());
	}

	/// <summary>
	/// Task lists become top-level folders under the primary PST folder, with null parent ids in
	/// both the create list and the lookup map.
	/// </summary>
	private void CreateTasksListsInPst(IReadOnlyCollection<TodoTaskList> tasksList)
	{
		_logAction?.Invoke("CreateTaskFoldersInPst. Start", LogActionSeverity.Info);
		_taskManager.InterruptionPoint();
		var foldersForPst = tasksList.Select(f => new EwsFolder
		{
			DisplayName = f.DisplayName,
			FolderClass = TaskFolderClass,
			ParentFolderId = null,
		}).ToArray();
		_allFoldersForPst = tasksList.Select(c =>
			new EwsFolderChange
			{
				Folder = new EwsFolder { DisplayName = c.DisplayName, ParentFolderId = null, FolderClass = TaskFolderClass },
				FolderId = c.Id,
			}).ToArray();

		if (foldersForPst.Any())
		{
			_mos.CreateFoldersInPst(_pstFileName, foldersForPst, _allFoldersForPst, PrimaryPstMailboxFolder);
		}

		_logAction?.Invoke("CreateTaskFoldersInPst. End", LogActionSeverity.Info);
	}

	/// <summary>
	/// Lists are processed one at a time on the calling thread. The flagged-emails list is skipped
	/// here, although a PST folder was created for it. A list whose prefixed key is already
	/// recorded is logged with count 0.
	/// </summary>
	private void ProcessTasksListsCollection(TodoTaskList[] tasksLists)
	{
		var stopwatch = Stopwatch.StartNew();
		foreach (var tasksList in tasksLists.Where(l => l.WellknownListName != WellknownListName.FlaggedEmails))
		{
			var badItemsNumberInThisFolder = 0;
			try
			{
				_logAction?.Invoke($"Tasks List '{tasksList.DisplayName}' start processing", LogActionSeverity.Info);

				stopwatch.Restart();
				if (!_processStateHash.Contains($"{TasksListIdPrefix}{tasksList.Id}"))
				{
					string folderIdFromPst;
					lock (_pstLockObject)
					{
						folderIdFromPst = _mos.GetFolderIdFromPst(_pstFileName, PrimaryPstMailboxFolder,
							_allFoldersForPst, new EwsFolder
							{
								DisplayName = tasksList.DisplayName,
								FolderClass = TaskFolderClass,
								ParentFolderId = null,
							});
					}

					badItemsNumberInThisFolder = ProcessTasksListItems(folderIdFromPst, tasksList);
					_pstWritingQuery.AddProcessedFolder($"{TasksListIdPrefix}{tasksList.Id}");
				}

				stopwatch.Stop();
				_logAction?.Invoke($"Task list '{tasksList.DisplayName}' is PROCESSED: " +
					$"Spent time={stopwatch.ElapsedMilliseconds:N0}ms; count={badItemsNumberInThisFolder}", LogActionSeverity.Info);
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception exception)
			{
				stopwatch.Stop();
				var exceptionTypes = GetExceptionTypeWithInner(exception);
				_logAction?.Invoke($"FoldersLevel: {exception.Message}. {exceptionTypes}", LogActionSeverity.Warning);
				throw;
			}
		}

		stopwatch.Reset();
	}

	/// <summary>
	/// Returns the number of tasks iterated, which the caller logs as count.
	/// </summary>
	private int ProcessTasksListItems(string folderIdFromPst, TodoTaskList tasksList)
	{
		var tasksCollection = _requestsLimiter.RunRequest(() =>
			graphClientMail.GetTasksAsync(_processMailboxOptions.SmtpAddress, tasksList.Id));

		var badItemsNumberInThisFolder = 0;
		foreach (var task in tasksCollection)
		{
			ProcessTodoTask(folderIdFromPst, tasksList, task);
			badItemsNumberInThisFolder += 1;
		}

		return badItemsNumberInThisFolder;
	}

	/// <summary>
	/// Already recorded task ids are skipped. A failure raises the bad-item counter before
	/// ProcessArchivingException runs, so a PST write error is counted and then rethrown.
	/// </summary>
	private void ProcessTodoTask(string folderIdFromPst, TodoTaskList tasksList, TodoTask task)
	{
		var folderName = $"'{tasksList.DisplayName}'";
		try
		{
			_taskManager.InterruptionPoint(folderName);

			if (!_processStateHash.Contains(task.Id))
			{
				SaveTaskToPst(folderIdFromPst, task, tasksList.Id);
			}
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (Exception exception)
		{
			_badItemsNumber++;
			ProcessArchivingException(exception);
			_logAction?.Invoke($"#WARNING#1.ItemLevel:IPM.Task" +
				$":{task.Title}:{exception.Message}", LogActionSeverity.Warning);
		}
	}

	private void SaveTaskToPst(string folderIdFromPst, TodoTask todoTask, string taskListId)
	{
		using var mapiTask = GetMapiTask(todoTask, taskListId);
		using var memoryStream = new MemoryStream();
		mapiTask.Save(memoryStream, TaskSaveFormat.Msg);

		_pstWritingQuery.WriteToPst(new MessageForSavingToPst
		{
			FolderId = folderIdFromPst,
			SendingState = false,
			Message = memoryStream.ToArray(),
			FolderClass = TaskFolderClass,
			MessageClass = TaskItemClass,
			MessageId = todoTask.Id
		}, _pstLockObject, _logAction);
	}

	/// <summary>
	/// Missing dates become DateTime.MinValue, and only the due date is passed through ToLocalTime.
	/// Completed status gives 100 percent; any other status gives 0.
	/// </summary>
	private MapiTask GetMapiTask(TodoTask todoTask, string taskListId)
	{
		var mapiTask = new MapiTask
		{
			Subject = todoTask.Title,
			Body = todoTask.Body?.Content,
			ReminderSet = todoTask.IsReminderOn is true,
			ReminderTime = todoTask.ReminderDateTime != null ? todoTask.ReminderDateTime.ToDateTime() : DateTime.MinValue,
			DateCompleted = todoTask.CompletedDateTime != null ? todoTask.CompletedDateTime.ToDateTime() : DateTime.MinValue,
			StartDate = todoTask.StartDateTime != null ? todoTask.StartDateTime.ToDateTime() : DateTime.MinValue,
			DueDate = todoTask.DueDateTime != null ? todoTask.DueDateTime.ToDateTime().ToLocalTime() : DateTime.MinValue,
			PercentComplete = todoTask.Status == Microsoft.Graph.Models.TaskStatus.Completed ? 100 : 0,
			LastUpdate = todoTask.LastModifiedDateTime?.DateTime ?? DateTime.MinValue,
			Recurrence = todoTask.Recurrence != null ? CreateMapiRecurrence(todoTask.Recurrence) : null,
		};

		LoadAttachments(todoTask, mapiTask, taskListId);

		return mapiTask;
	}

	/// <summary>
	/// Runs only when HasAttachments is true. Each listed attachment is fetched and cast to
	/// TaskFileAttachment; a failed fetch or cast is logged and counted as bad, and the task is
	/// saved without that attachment.
	/// </summary>
	private void LoadAttachments(TodoTask todoTask, MapiTask mapiTask, string taskListId)
	{
		if (todoTask.HasAttachments.HasValue && todoTask.HasAttachments.Value)
		{
			var attachments = _requestsLimiter.RunRequest(() =>
				graphClientMail.GetAttachmentsAsync(_processMailboxOptions.SmtpAddress, todoTask.Id, taskListId));
			foreach (var attachment in attachments)
			{
				try
				{
					var content = ((TaskFileAttachment)_requestsLimiter.RunRequest(() =>
						graphClientMail.GetAttachmentAsync(_processMailboxOptions.SmtpAddress, todoTask.Id, taskListId, attachment.Id))).ContentBytes;
					mapiTask.Attachments.Add(attachment.Name, content);
				}
				catch (Exception)
				{
					_logAction?.Invoke($"{todoTask.Title}. {attachment.Name} is missing.", LogActionSeverity.Warning);
					_badItemsNumber += 1;
				}
			}
		}
	}
}
