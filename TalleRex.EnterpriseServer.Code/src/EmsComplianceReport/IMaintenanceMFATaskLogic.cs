/*
 * Contract for a task run once per parent package and organization id.
 */
namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport;

public interface IMaintenanceMFATaskLogic
{
    void Run(int parentPackageId, int organizationId);
}
