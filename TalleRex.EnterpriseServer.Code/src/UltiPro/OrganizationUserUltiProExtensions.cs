using System;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.UltiPro;

/// <summary>
/// The UKG values UltiProController keeps in a user's custom attributes: the organization's settings name the slot
/// (1-10) of each; a value with no slot set reads as empty (None) and is not written.
/// </summary>
public static class OrganizationUserUltiProExtensions
{
	// Kept under the status's name; a missing or unknown name reads as None.
	public static EmployeeStatus GetEmployeeStatus(this OrganizationUser user, OrganizationGeneralSettings settings)
		=> Enum.TryParse(GetCustom(user, settings.UltimateEmployeeStatusCustomField), true, out EmployeeStatus status) ? status : EmployeeStatus.None;

	public static void SetEmployeeStatus(this OrganizationUser user, OrganizationGeneralSettings settings, EmployeeStatus status)
		=> SetCustom(user, settings.UltimateEmployeeStatusCustomField, status.ToString());

	public static string GetEmployeeNumber(this OrganizationUser user, OrganizationGeneralSettings settings)
		=> GetCustom(user, settings.UltimateEmployeeNumberCustomField);

	public static void SetEmployeeNumber(this OrganizationUser user, OrganizationGeneralSettings settings, string employeeNumber)
		=> SetCustom(user, settings.UltimateEmployeeNumberCustomField, employeeNumber);

	public static string GetLocationCode(this OrganizationUser user, OrganizationGeneralSettings settings)
		=> GetCustom(user, settings.UltimateLocationCodeCustomField);

	public static void SetLocationCode(this OrganizationUser user, OrganizationGeneralSettings settings, string locationCode)
		=> SetCustom(user, settings.UltimateLocationCodeCustomField, locationCode);

	private static string GetCustom(OrganizationUser user, int? slot) => slot switch
	{
		1 => user.Custom1,
		2 => user.Custom2,
		3 => user.Custom3,
		4 => user.Custom4,
		5 => user.Custom5,
		6 => user.Custom6,
		7 => user.Custom7,
		8 => user.Custom8,
		9 => user.Custom9,
		10 => user.Custom10,
		_ => null
	};

	private static void SetCustom(OrganizationUser user, int? slot, string value)
	{
		switch (slot)
		{
			case 1: user.Custom1 = value; break;
			case 2: user.Custom2 = value; break;
			case 3: user.Custom3 = value; break;
			case 4: user.Custom4 = value; break;
			case 5: user.Custom5 = value; break;
			case 6: user.Custom6 = value; break;
			case 7: user.Custom7 = value; break;
			case 8: user.Custom8 = value; break;
			case 9: user.Custom9 = value; break;
			case 10: user.Custom10 = value; break;
		}
	}
}
