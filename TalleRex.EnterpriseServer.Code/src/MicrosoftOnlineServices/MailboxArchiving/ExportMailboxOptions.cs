/*
 * Holds the settings for exporting one mailbox: the mailbox's SMTP address, the PST and
 * process-info file names, Exchange credentials, the mailbox type and a list for collected
 * exceptions. It also carries three callbacks, one for log messages with a severity and two that
 * take item counts.
 */
using System;
using System.Collections.Generic;

using Microsoft.Exchange.WebServices.Data;

using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving
{
    public class ExportMailboxOptions
    {
        public string MailboxSmtpAddress { get; set; }
        
        public string PstFileName { get; set; }
        
        public string ProcessInfoFileName { get; set; }
        
        public List<Exception> Exceptions { get; set; }
        
        public ExchangeCredentials ExchangeCredentials { get; set; }
        
        public ExchangeOnlineMailboxType MailboxType { get; set; }
        
        public Action<string, LogActionSeverity> LogAction { get; set; }

        /// <summary>
        /// Both count callbacks take a single int and return nothing.
        /// </summary>
        public Action<int> TotalItemNumber { get; set; }

        public Action<int> NextItemsNumber { get; set; }
    }
}
