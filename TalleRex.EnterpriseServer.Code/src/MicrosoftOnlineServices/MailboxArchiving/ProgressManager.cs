/*
 * Accumulates a progress count from many threads under one lock and passes the running total to a
 * callback at most once every five seconds.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving
{
    public class ProgressManager
    {
        private Action<int> _nextItemsNumberAction;
        private const double UpdateProgressValuePerSeconds = 5d;
        private readonly object _progressUpdatingLock;
        private int _progressValue;
        private DateTimeOffset _lastTimeOfProgressUpdating;

        public ProgressManager(Action<int> nextItemsNumberAction)
        {
            _nextItemsNumberAction = nextItemsNumberAction;
            _progressUpdatingLock = new object();
            // MinValue makes the first increment report at once.
            _lastTimeOfProgressUpdating = DateTimeOffset.MinValue;
        }

        public void IncreaseProgressIndicatorCounter(int increateNumber)
        {
            lock (_progressUpdatingLock)
            {
                _progressValue += increateNumber;
                // E.g. +10 at 0 s reports 10, +5 at 2 s only adds, +3 at 6 s reports 18;
                // increments after the last report reach the callback only through a later call.
                if (DateTimeOffset.Now - _lastTimeOfProgressUpdating < TimeSpan.FromSeconds(UpdateProgressValuePerSeconds))
                {
                    return;
                }

                _nextItemsNumberAction?.Invoke(_progressValue);
                _lastTimeOfProgressUpdating = DateTimeOffset.Now;
            }
        }
    }
}
