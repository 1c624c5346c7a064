using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.Common
{
    /// <summary>
    /// One line of a log that a provider keeps for a long-running job and hands back to the
    /// enterprise server with its result.
    /// </summary>
    [Serializable]
    public class ExternalLogRecord
    {
        public DateTime Date { get; set; }

        public ExternalLogLevel Level { get; set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// The log of one job: its records in the order they were written.
    /// </summary>
    [Serializable]
    public class ExternalLog
    {
        public ExternalLog()
        {
            Records = new List<ExternalLogRecord>();
        }

        public Guid LogId { get; set; }

        public int ItemId { get; set; }

        public bool IsStop { get; set; }

        public string SubfolderName { get; set; }

        public string SubfolderDate { get; set; }

        public List<ExternalLogRecord> Records { get; set; }

        public void Info(string message)
        {
            Add(ExternalLogLevel.Info, message);
        }

        public void Warning(string message)
        {
            Add(ExternalLogLevel.Warning, message);
        }

        /// <summary>Returns the log itself, so a new log can be made with its error record in one expression.</summary>
        public ExternalLog Error(string message)
        {
            Add(ExternalLogLevel.Error, message);
            return this;
        }

        /// <summary>An exception is written as an error record with its message.</summary>
        public void AddException(Exception ex)
        {
            if (ex != null)
                Add(ExternalLogLevel.Error, ex.Message);
        }

        private void Add(ExternalLogLevel level, string message)
        {
            if (Records == null)
                Records = new List<ExternalLogRecord>();

            Records.Add(new ExternalLogRecord { Date = DateTime.UtcNow, Level = level, Message = message });
        }
    }

    /// <summary>A result value together with the log written while it was made.</summary>
    [Serializable]
    public class ExternalLogResult<T>
    {
        public T Result { get; set; }

        public ExternalLog Log { get; set; } = new ExternalLog();
    }
}
