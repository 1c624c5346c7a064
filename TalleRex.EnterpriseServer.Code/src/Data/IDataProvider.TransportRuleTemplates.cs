using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public partial interface IDataProvider
    {
        /// <summary>Every row of GlobalExchangeOnlineTransportRuleTemplates (Migration 4852; no procedure reads it).</summary>
        List<GlobalExchangeOnlineTransportRuleTemplateDbModel> GetGlobalExchangeOnlineTransportRuleTemplates();

        /// <summary>The template of the id, null when none.</summary>
        GlobalExchangeOnlineTransportRuleTemplateDbModel GetGlobalExchangeOnlineTransportRuleTemplate(int id);

        /// <summary>Inserts the template and returns its new id.</summary>
        int AddGlobalExchangeOnlineTransportRuleTemplate(GlobalExchangeOnlineTransportRuleTemplateDbModel template);

        void UpdateGlobalExchangeOnlineTransportRuleTemplate(GlobalExchangeOnlineTransportRuleTemplateDbModel template);

        void DeleteGlobalExchangeOnlineTransportRuleTemplate(int id);

        /// <summary>The mailbox rule of the item (with its AddToNewMailboxesAutomatically flag), null when the item holds no such rule.</summary>
        ExchangeMailboxRule GetExchangeOnlineMailboxRuleAutomatic(int itemId, int mailboxRuleId);

        /// <summary>Sets an account's ExchangeAccounts.AccountType and IsO365Account (no TalleRex.EnterpriseServer.DataBase procedure sets the type alone).</summary>
        void UpdateExchangeAccountType(int accountId, int accountType, bool isO365Account);
    }
}
