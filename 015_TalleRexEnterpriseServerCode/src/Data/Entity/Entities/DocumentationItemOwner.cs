namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A documentation item (organization account, device, location) with the user that owns it: the owner of the
    /// space (package) that holds the item's organization. Rows of EnterpriseServerContext.Accounts, Devices and Locations.
    /// </summary>
    public class DocumentationItemOwner
    {
        public int Id { get; set; }
        public int DeviceId { get; set; }
        public int? UserId { get; set; }
    }
}
