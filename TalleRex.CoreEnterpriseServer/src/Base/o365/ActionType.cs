/*
 * Four kinds of change; Undefined is zero, the enum's default value.
 */
namespace TalleRex.CoreEnterpriseServer.Base.o365
{
	public enum ActionType
	{
		Undefined,
		Remove,
		Change,
		Add
	}
}
