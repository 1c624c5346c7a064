/*
 * Describes a virtual network by integer ID, IP text, comment and VLAN number.
 */
namespace TalleRex.EnterpriseServer.Base.Virtualization;

public class VirtualNetwork
{
    public int Id { get; set; }
    public string Ip { get; set; }
    public string Comment { get; set; }
    public int Vlan { get; set; }
}
