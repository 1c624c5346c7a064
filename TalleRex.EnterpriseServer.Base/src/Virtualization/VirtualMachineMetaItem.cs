/*
 * Flat record for one virtual machine item, carrying its ID and name, the IDs and names of its
 * package, user and storage space, and three separate address strings: external, plain and
 * virtual. Only the address fields and the names are reference types and may be null.
 */
namespace TalleRex.EnterpriseServer.Base.Virtualization;

public class VirtualMachineMetaItem
{
    public int ItemID { get; set; }
    public string ItemName { get; set; }
    public int PackageId { get; set; }
    public string PackageName { get; set; }
    public int UserId { get; set; }
    public string Username { get; set; }
    public string ExternalIP { get; set; }
    public string IPAddress { get; set; }
    public string VirtualIP { get; set; }
    public int StorageSpaceId { get; set; }
    public string StorageSpaceName { get; set; }
}
