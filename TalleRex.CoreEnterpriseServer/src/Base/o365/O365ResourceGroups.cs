/*
 * Eight members, numbered implicitly 0 to 7; reordering changes their values.
 */
namespace TalleRex.CoreEnterpriseServer.Base.o365
{
	public enum O365ResourceGroups
	{
		ExchangeOnline,
		SkypeForBusinessOnline,
		Office365ProfessionalPlus,
		Office365Business,
		SharePointOnline,
		Dynamics,
		VisioPro,
		ProjectOnlineProf
	}
}
