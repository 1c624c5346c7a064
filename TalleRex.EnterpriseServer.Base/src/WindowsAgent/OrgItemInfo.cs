/*
 * Holds one organization item's numeric id and name as plain settable data.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

public class OrgItemInfo
{
    public int OrgItemId { get; set; }
    public string Name { get; set; }
};
