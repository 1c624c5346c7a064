/*
 * Serializable slim template entry for import. It keeps only Id, Name, Enabled and
 * UseAsDefaultForCustomers.
 */
using System;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class GlobalExchangeOnlineTransportRuleTemplateForImport
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool Enabled { get; set; }

        public bool UseAsDefaultForCustomers { get; set; }
    }
}
