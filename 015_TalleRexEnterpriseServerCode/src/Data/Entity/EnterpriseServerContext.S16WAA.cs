using System.Linq;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    public partial class EnterpriseServerContext
    {
        // WindowsAgentController.2 reads the IntuneComplianceSetting set under this name.
        public IQueryable<IntuneComplianceSettingEntity> IntuneComplianceSettingEntities => IntuneComplianceSetting;
    }
}
