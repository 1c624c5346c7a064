/*
 * Queues messages and writes them to a PST file through the services proxy in batches of at least
 * 25 MiB (1024 * 1024 * 5 * 5 = 26,214,400 bytes), then writes the collected folder ids through
 * WriteExportMailboxProcessItem once no queued message is left waiting. Producers call
 * AddProcessedFolder and WriteToPst as items arrive, or WriteBatchToPst for ready-made batches;
 * FinishWriteToPst drains whatever stayed below the threshold. The first write failure is stored
 * and makes later write and finish calls throw a WritePstException wrapping it. _lockObject guards
 * the queue and folder list, while the caller's pstLockObject is held around each proxy write.
 */
using TalleRex.Base.Common;
using Utils = TalleRex.Base.Common.Utils;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving
{
    public class PstWritingQuery
    {
        private readonly MicrosoftOnlineServicesProxy _mos;
        /// <summary>
        /// Passed to each WriteExportMailboxProcessItem call together with one folder id.
        /// </summary>
        private readonly FileNameContainer _processedFileName;
        /// <summary>
        /// Folder ids waiting to be written; the list is cleared only after every id in it was
        /// written in one pass.
        /// </summary>
        private readonly List<string> _processedFolders;
        private readonly string _pstFileName;
        private readonly object _lockObject = new object();
        /// <summary>
        /// True while WriteToPst has a batch in flight; FinishWriteToPst polls it before draining.
        /// </summary>
        private bool _isWritingState;
        /// <summary>
        /// First write failure, kept for the object's lifetime; once set, WriteToPst,
        /// WriteBatchToPst and FinishWriteToPst throw a WritePstException wrapping it.
        /// </summary>
        private Exception _writePstException;
        private readonly ITaskManager _taskManager;

        public PstWritingQuery(MicrosoftOnlineServicesProxy mos, string pstFileName, FileNameContainer processedFileName, ITaskManager taskManager)
        {
            _mos = mos;
            _pstFileName = pstFileName;
            _processedFileName = processedFileName;
            Messages = new List<MessageForSavingToPst>();
            _processedFolders = new List<string>();
            _taskManager = taskManager;
        }

        private List<MessageForSavingToPst> Messages { get; }

        private const int KByte = 1024;
        private const long PstWriteBatchSize = KByte * KByte * 5 * 5;
        private const string ItIsBeingUsedByAnotherProcessMessage = "it is being used by another process";

        public void AddProcessedFolder(string folderId)
        {
            lock (_lockObject)
            {
                _processedFolders.Add(folderId);
            }
        }

        public void WriteToPst(MessageForSavingToPst message, object pstLockObject, Action<string, LogActionSeverity> logAction)
        {
            // A failure from an earlier WriteToPst surfaces here rather than in the call where it
            // happened.
            if (_writePstException != null)
            {
                throw new WritePstException(_writePstException);
            }

            lock (_lockObject)
            {
                Messages.Add(message);
                // Only messages not yet taken into a batch count; e.g. with 24 MiB waiting, adding
                // 0.5 MiB returns without writing, while adding 2 MiB reaches the 25 MiB
                // threshold.
                long totalLengthOfWaitingForSendingMessages = Messages.Where(m => !m.SendingState).Sum(m => m.Length);
                if (totalLengthOfWaitingForSendingMessages < PstWriteBatchSize)
                {
                    return;
                }
            }

            // Early exit without the lock when a write is in progress; the flag is checked again
            // under the lock.
            if (_isWritingState)
            {
                return;
            }

            lock (_lockObject)
            {
                if (_isWritingState)
                {
                    return;
                }

                // TakeBatch recomputes the total under the lock, so if another call already took
                // the messages the batch is empty here.
                MessageForSavingToPst[] batch = TakeBatch();

                if (batch.Length == 0)
                {
                    return;
                }

                _isWritingState = true;
                try
                {
                    decimal batchSize = batch.Sum(m => (decimal)m.Length);
                    // The caller's lock object serializes proxy writes to the PST file among all
                    // holders of that object.
                    lock (pstLockObject)
                    {
                        Stopwatch functionExecutionStopwatch = Stopwatch.StartNew();
                        SaveDataToPst(batch);
                        functionExecutionStopwatch.Stop();
                        logAction?.Invoke($"Written To PST, batch size {(batchSize / KByte / KByte):N2}Mb. ({functionExecutionStopwatch.ElapsedMilliseconds:N0}ms)", LogActionSeverity.Info);
                    }
                }
                catch (Exception exception)
                {
                    // Logged and stored, not thrown; TakeBatch already removed the batch's
                    // messages from the queue, so they are not written again.
                    _writePstException = exception;
                    logAction?.Invoke($"{exception}", LogActionSeverity.Error);
                }
                finally
                {
                    _isWritingState = false;
                }
            }
        }

        public void WriteBatchToPst(MessageForSavingToPst[] messages, object pstLockObject, Action<string, LogActionSeverity> logAction)
        {
            if (_writePstException != null)
            {
                throw new WritePstException(_writePstException);
            }

            // An empty array writes nothing and so also leaves the folder ids unwritten.
            if (messages.Length == 0)
            {
                return;
            }

            lock (_lockObject)
            {
                try
                {
                    lock (pstLockObject)
                    {
                        Stopwatch functionExecutionStopwatch = Stopwatch.StartNew();
                        // These messages never enter the queue; if queued messages are still
                        // waiting, SaveDataToPst leaves the folder ids for later.
                        SaveDataToPst(messages);
                        functionExecutionStopwatch.Stop();
                        decimal batchSize = messages.Sum(m => (decimal)m.Length);
                        logAction?.Invoke($"Written To PST, batch of {messages.Length} items, {(batchSize / KByte / KByte):N2}Mb. " +
                                          $"({functionExecutionStopwatch.ElapsedMilliseconds:N0}ms)", LogActionSeverity.Info);
                    }
                }
                catch (Exception exception)
                {
                    // Stored as well as thrown, so every later call also fails.
                    _writePstException = exception;
                    throw new WritePstException(exception);
                }
            }
        }

        public void SaveProcessedFolders()
        {
            lock (_lockObject)
            {
                if (_processedFolders.Count == 0)
                {
                    return;
                }

                // Same Utils.RepeatingRunAttempts arguments as the PST writes: 5 attempts, 10000
                // ms and the 'being used by another process' message.
                Utils.RepeatingRunAttempts(
                    maxRunAttempts: 5,
                    attemptsTimeoutInMilliseconds: 10000,
                    iterationMessage: ItIsBeingUsedByAnotherProcessMessage,
                    action: SaveProcessedFoldersToStore);
            }
        }

        /// <summary>
        /// Returns an empty array below the threshold; otherwise takes waiting messages in queue
        /// order until the running total reaches it, so a batch can exceed 25 MiB by up to one
        /// message, e.g. 20, 20 and 20 MiB give a 40 MiB batch of two and leave the third queued.
        /// </summary>
        private MessageForSavingToPst[] TakeBatch()
        {
            List<MessageForSavingToPst> waitingToSendingMessages = Messages.Where(m => !m.SendingState).ToList();
            long totalLengthOfWaitingForSendingMessages = waitingToSendingMessages.Sum(m => m.Length);
            if (totalLengthOfWaitingForSendingMessages < PstWriteBatchSize)
            {
                return Array.Empty<MessageForSavingToPst>();
            }

            var messagesForSending = new List<MessageForSavingToPst>();
            long sizeMessagesForSending = 0;
            foreach (MessageForSavingToPst message in waitingToSendingMessages)
            {
                messagesForSending.Add(message);

                message.SendingState = true;
                sizeMessagesForSending += message.Length;
                if (sizeMessagesForSending >= PstWriteBatchSize)
                {
                    break;
                }
            }

            // Taken messages are marked and then dropped, so after this the queue holds only
            // messages still waiting.
            Messages.RemoveAll(m => m.SendingState);

            return messagesForSending.ToArray();
        }

        /// <summary>
        /// Writes the messages, then writes the folder ids only if Messages holds no waiting
        /// message; otherwise the ids stay in the list for a later call.
        /// </summary>
        private void SaveDataToPst(MessageForSavingToPst[] messagesForSavingToPst)
        {
            Utils.RepeatingRunAttempts(
                maxRunAttempts: 5,
                attemptsTimeoutInMilliseconds: 10000,
                iterationMessage: ItIsBeingUsedByAnotherProcessMessage,
                action: () => _mos.AddItemsToPst(_pstFileName, messagesForSavingToPst));
            if (Messages.Exists(m => !m.SendingState))
            {
                return;
            }

            Utils.RepeatingRunAttempts(
                maxRunAttempts: 5,
                attemptsTimeoutInMilliseconds: 10000,
                iterationMessage: ItIsBeingUsedByAnotherProcessMessage,
                action: SaveProcessedFoldersToStore);
        }

        public void FinishWriteToPst(Action<string, LogActionSeverity> logAction)
        {
            // Waits in 5 s steps for a WriteToPst batch in flight, calling the task manager's
            // InterruptionPoint on each step.
            while (_isWritingState)
            {
                _taskManager.InterruptionPoint();
                Thread.Sleep(5000);
            }

            if (_writePstException != null)
            {
                throw new WritePstException(_writePstException);
            }

            // The do-while below reads element 0, which exists because the loop only runs while a
            // waiting message remains.
            bool haveMessages = Messages.Exists(m => !m.SendingState);
            while (haveMessages)
            {
                _taskManager.InterruptionPoint();

                int i = 0;
                decimal batchSize = 0;
                MessageForSavingToPst[] waitingToSendingMessages = Messages.Where(m => !m.SendingState).ToArray();
                int waitingToSendingMessagesLength = waitingToSendingMessages.Length;
                // Marks messages in order until the batch reaches 25 MiB; e.g. waiting sizes 10,
                // 10 and 10 MiB are all marked (30 MiB), while 30 and 5 MiB give a batch of just
                // the first.
                do
                {
                    batchSize += waitingToSendingMessages[i].Length;
                    waitingToSendingMessages[i].SendingState = true;

                    if (batchSize >= PstWriteBatchSize)
                    {
                        break;
                    }

                    i++;
                }
                while (i < waitingToSendingMessagesLength);

                var functionExecutionStopwatch = Stopwatch.StartNew();
                // Marked messages stay in Messages until the end, so SaveDataToPst sees only the
                // unmarked rest and writes folder ids only after the last batch.
                MessageForSavingToPst[] messagesForSaving = waitingToSendingMessages.Where(m => m.SendingState).ToArray();
                SaveDataToPst(messagesForSaving);
                functionExecutionStopwatch.Stop();
                logAction?.Invoke($"Finish Written To PST, batch size {(batchSize / KByte / KByte):N2}Mb. ({functionExecutionStopwatch.ElapsedMilliseconds:N0}ms)", LogActionSeverity.Info);
                haveMessages = Messages.Exists(m => !m.SendingState);
            }
            // Drops every message the loop wrote.
            Messages.RemoveAll(m => m.SendingState);
        }

        private void SaveProcessedFoldersToStore()
        {
            foreach (string processedFolder in _processedFolders)
            {
                _mos.WriteExportMailboxProcessItem(_processedFileName, processedFolder);
            }

            // Cleared only after the loop; if a write throws, all ids remain and each is written
            // again on the next attempt.
            _processedFolders.Clear();
        }
    }
}
