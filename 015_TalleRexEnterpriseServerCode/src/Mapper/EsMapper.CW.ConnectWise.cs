using ConnectWiseProxy.GeneratedProxy;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;

namespace TalleRex.EnterpriseServer.Code.Mapper;

// ConnectWise API model -> 015 model maps SlaService calls and no EsMapper part declares (Mapperly writes the bodies).
public static partial class EsMapper
{
    public static partial SlaType? ToSlaType(SLA? source);
    public static partial SlaTypePriority? ToSlaTypePriority(SLAPriority? source);
}
