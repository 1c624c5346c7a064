/*
 * Which field a ticket mapping pairs: Severity 1, Priority 2, Status 3; zero matches no member.
 */
namespace TalleRex.EnterpriseServer.Base.ManageEngine.Mapping
{
    public enum ManageEngineSdpMappingFieldType
    {
        Severity = 1,
        Priority = 2,
        Status = 3,
    }
}
