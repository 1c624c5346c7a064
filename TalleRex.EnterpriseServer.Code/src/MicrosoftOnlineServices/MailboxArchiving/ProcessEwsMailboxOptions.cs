/*
 * Bundles the inputs for processing one mailbox over EWS: the address and ExchangeService, a
 * severity-tagged logging callback and a callback taking an int, plus the mailbox type,
 * ProcessState and ProgressManager.
 */
using Microsoft.Exchange.WebServices.Data;
using TalleRex.EnterpriseServer.Base.o365;
using System;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving
{
    public class ProcessEwsMailboxOptions
    {
        public string SmtpAddress { get; set; }

        public ExchangeService Service { get; set; }

        public Action<string, LogActionSeverity> LogAction { get; set; }

        public Action<int> TotalItemsNumber { get; set; }

        public ExchangeOnlineMailboxType MailboxType { get; set; }

        public ProcessState ProcessState { get; set; }

        public ProgressManager ProgressManager { get; set; }
    }
}
