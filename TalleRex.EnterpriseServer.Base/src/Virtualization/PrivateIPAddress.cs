/*
 * Carries one private IP address: its ID, address text, owning item's ID and name, and a primary
 * flag.
 */
namespace TalleRex.EnterpriseServer.Base.Virtualization;

public class PrivateIPAddress
{
    public int PrivateAddressID { get; set; }
    public string IPAddress { get; set; }
    public int ItemId { get; set; }
    public string ItemName { get; set; }
    public bool IsPrimary { get; set; }
}
