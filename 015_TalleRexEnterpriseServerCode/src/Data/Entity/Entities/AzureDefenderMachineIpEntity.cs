using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of AzureDefenderMachineIp (the columns EsMapper copies to and from WindowsDefenderMachineIpAddress)).
    /// </summary>
    public partial class AzureDefenderMachineIpEntity
    {
    }
}
