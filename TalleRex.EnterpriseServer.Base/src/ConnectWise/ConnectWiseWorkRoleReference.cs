/*
 * Holds an integer Id and a Name for a work role.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise;

public class ConnectWiseWorkRoleReference
{
    public int Id { get; set; }

    public string Name { get; set; }
}
