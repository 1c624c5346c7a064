/*
 * Signals a PST file that cannot be appended to, with a default message telling the user to rerun
 * archiving from scratch. Because it derives from WritePstException, handlers for that type also
 * catch it. IsPstCorruption classifies any exception by the text of its messages.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving
{
    [Serializable]
    public class PstFileCorruptedException : WritePstException
    {
        private const string DefaultMessage = "PST file is corrupted and cannot be appended to. Re-run the archiving with the " +
                                              "'Archive from scratch' option enabled so the PST is recreated.";

        public PstFileCorruptedException(Exception innerException)
            : base(DefaultMessage, innerException)
        {
        }

        public PstFileCorruptedException()
            : base(DefaultMessage)
        {
        }

        public PstFileCorruptedException(string message)
            : base(message)
        {
        }

        public PstFileCorruptedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public static bool IsPstCorruption(Exception exception)
        {
            // Walks the InnerException chain only, so for an AggregateException just its first
            // inner exception is examined; a null argument returns false.
            for (var exc = exception; exc != null; exc = exc.InnerException)
            {
                string message = exc.Message;
                if (message == null)
                {
                    continue;
                }

                // Case-insensitive substring checks; either phrase at any depth of the chain
                // counts.
                if (message.IndexOf("FileCorruptedException", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }

                if (message.IndexOf("The file appears to be corrupted", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
