/*
 * Lync list actions: None is 0 and Delete is 1.
 */
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.UserControls
{
    public enum LyncListActionsActionTypes
	{
        None,
        Delete = 1
	}
}
