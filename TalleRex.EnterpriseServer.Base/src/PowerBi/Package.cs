using System;

namespace TalleRex.EnterpriseServer.Base.PowerBi;

/// <summary>
/// Package (space) record exported for analytics: the columns that PowerBiDataProvider.GetPackages selects.
/// </summary>
public class Package
{
    public int Id { get; set; }
    public string Name { get; set; }
    public int CustomerId { get; set; }
    public string HostingPlanName { get; set; }
    public DateTime PurchaseDate { get; set; }
}
