/*
 * Pairs a member identifier, a name and an optional UserId with one integer Count.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise;

public sealed class MemberCountMetric
{
    public string MemberIdentifier { get; set; }

    public string MemberName { get; set; }

    public int? UserId { get; set; }

    public int Count { get; set; }
}
