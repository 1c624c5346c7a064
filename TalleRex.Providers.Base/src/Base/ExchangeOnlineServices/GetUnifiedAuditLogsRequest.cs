/*
 * Unified audit log query: a date window, operation and user id lists, and free text. Neither list
 * is initialised, so each is null until assigned.
 */
using TalleRex.Providers.Base.Common.Attributes;
using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    public class GetUnifiedAuditLogsRequest
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public List<string> Operations { get; set; }

        public List<string> UserIds { get; set; }

        public string FreeText { get; set; }
    }
}
