using System.Linq;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        // WindowsAgentController.IntuneSettingValueEdits reads the IntuneComplianceSetting set under this name.
        public IQueryable<IntuneComplianceSettingEntity> IntuneComplianceSettingEntities => IntuneComplianceSetting;

        // The organization's accounts (decrypted; read inside OpenCryptoKey), as WindowsAgentController.DevicesAndHeartbeat matches device users to them.
        public IQueryable<ExchangeAccountsDecryptedEntity> GetOrganizationAccounts(int itemId) => ExchangeAccountsDecrypted.Where(a => a.ItemID == itemId);
    }
}
