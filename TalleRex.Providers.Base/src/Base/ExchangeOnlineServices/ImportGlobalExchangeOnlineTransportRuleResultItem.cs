/*
 * Serializable outcome of importing one template: its id, name and priority, a Success flag and an
 * Error string.
 */
using System;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ImportGlobalExchangeOnlineTransportRuleResultItem
    {
        public int TemplateId { get; set; }

        public string Name { get; set; }

        public int Priority { get; set; }

        public bool Success { get; set; }

        public string Error { get; set; }
    }
}
