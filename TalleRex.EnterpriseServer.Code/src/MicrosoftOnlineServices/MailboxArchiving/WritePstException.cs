/*
 * Exception for failures writing a PST file; PstWritingQuery wraps a stored failure in it through
 * the internal constructor, which sets a fixed message, and PstFileCorruptedException derives from
 * it.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving
{
    [Serializable]
    public class WritePstException : Exception
    {
        internal WritePstException(Exception innerException)
            : base("Exception on writing Pst file happened", innerException)
        {
        }

        public WritePstException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public WritePstException()
        {
        }

        public WritePstException(string message)
            : base(message)
        {
        }
    }
}
