/*
 * Direction of a ticket mapping: one way (1), the other way (2), or both (3).
 */
namespace TalleRex.EnterpriseServer.Base.ManageEngine.Mapping
{
    public enum ManageEngineSdpMappingType
    {
        ManageEngineSdpToConnectWise = 1,
        ConnectWiseToManageEngineSdp = 2,
        BiDirectional = 3,
    }
}
