using TalleRex.Portal.RDS;

namespace TalleRex.Portal.RDS
{
    /// <summary>
    /// Numbering differs from TalleRex.Portal.ControlType because TableRow takes 1. Members with
    /// the same name do not share values.
    /// </summary>
    public enum ControlType
    {
        TableRow = 1,
        DropDownList = 2,
        TextBox = 3,
        CheckBox = 4,
        BSDropDownList = 5
	}
}
