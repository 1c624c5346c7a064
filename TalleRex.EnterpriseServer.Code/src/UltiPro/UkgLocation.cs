namespace TalleRex.EnterpriseServer.Code.UltiPro;

/// <summary>
/// An active location of the UKG (UltiPro) company: its code, its description (the organization
/// location's name) and its address. UltiProController syncs these onto the organization's locations.
/// </summary>
public class UkgLocation
{
	public string LocationCode { get; set; }
	public string Description { get; set; }
	public string AddressLine1 { get; set; }
	public string AddressLine2 { get; set; }
	public string City { get; set; }
	public string State { get; set; }
	public string ZipOrPostalCode { get; set; }
}
