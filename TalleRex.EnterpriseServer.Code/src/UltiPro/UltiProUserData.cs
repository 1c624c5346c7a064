using System;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.UltiPro;

/// <summary>
/// One UKG (UltiPro) employment record joined with its person, manager, department and location,
/// as GetUltiProUsersData builds it (UltiProController and UltiProSyncTask).
/// </summary>
public class UltiProUserData
{
	public string EmailAddress { get; set; }
	public string AlternateEmail { get; set; }
	public DateTime? BirthDate { get; set; }
	public DateTime? HireDate { get; set; }
	public string WorkPhone { get; set; }
	public string MobilePhone { get; set; }
	public bool HomePhoneIsPrivate { get; set; }
	public string ManagerEmail { get; set; }
	public string EmployeeNumber { get; set; }
	public string EmployeeId { get; set; }
	public string FirstName { get; set; }
	public string LastName { get; set; }
	public string OrgLevel2Code { get; set; }
	public string OrgLevel3Code { get; set; }
	public string Department { get; set; }
	public string JobTitle { get; set; }
	public string LocationCode { get; set; }
	public UkgLocation Location { get; set; }

	/// <summary>
	/// UKG's employee status code: "A" active, "L" on leave, "T" terminated.
	/// </summary>
	public string EmployeeStatusCode { get; set; }

	/// <summary>
	/// The status the code stands for; a missing or other code gives None.
	/// </summary>
	public EmployeeStatus EmployeeStatus => EmployeeStatusCode?.Trim().ToUpperInvariant() switch
	{
		"A" => EmployeeStatus.Active,
		"L" => EmployeeStatus.LeaveOfAbsence,
		"T" => EmployeeStatus.Terminated,
		_ => EmployeeStatus.None
	};
}
