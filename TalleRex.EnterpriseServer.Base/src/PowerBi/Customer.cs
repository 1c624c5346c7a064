namespace TalleRex.EnterpriseServer.Base.PowerBi;

/// <summary>
/// Customer record exported for analytics: the columns that PowerBiDataProvider.GetCustomers selects.
/// </summary>
public class Customer
{
    public int Id { get; set; }
    public string Username { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public string SecondaryEmail { get; set; }
    public string Address { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string Country { get; set; }
    public string Zip { get; set; }
    public string PrimaryPhone { get; set; }
    public string SecondaryPhone { get; set; }
    public string Fax { get; set; }
    public string CompanyName { get; set; }
}
