using ConnectWiseProxy.GeneratedProxy;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket.AlternativeIndex;

namespace TalleRex.EnterpriseServer.Code.Mapper;

// ConnectWise maps SlaService and AzureIndexTicketImporter call and no built EsMapper part declares (Mapperly writes the bodies).
// EsMapper.5.cs (pending) declares ToTicketAltInfo too: drop its line when that file is taken in.
public static partial class EsMapper
{
    public static partial SlaType? ToSlaType(SLA? source);
    public static partial SlaTypePriority? ToSlaTypePriority(SLAPriority? source);
    public static partial TicketAltInfo? ToTicketAltInfo(TicketIndexWithAltInfo? source);
}
