/*
 * Models an add-on linked to a package by PackageId, with a name and quantity.
 */
namespace TalleRex.EnterpriseServer.Base.PowerBi;

public class PackageAddon
{
    public int Id { get; set; }
    public int PackageId { get; set; }
    public string Name { get; set; }
    public int Quantity { get; set; }
}
