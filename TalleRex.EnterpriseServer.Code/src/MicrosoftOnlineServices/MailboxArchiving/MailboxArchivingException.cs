/*
 * Serializable exception type for mailbox archiving with only the standard message,
 * inner-exception and parameterless constructors, adding no data beyond Exception.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving
{
    [Serializable]
    public class MailboxArchivingException : Exception
    {
        public MailboxArchivingException(string message) : base(message)
        {
        }

        public MailboxArchivingException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public MailboxArchivingException()
        {
        }
    }
}
