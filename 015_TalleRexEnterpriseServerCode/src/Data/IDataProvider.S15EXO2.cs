using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.HostedSolution;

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
    }
}
