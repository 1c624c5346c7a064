/*
 * Holds an integer Id and a Name string, with no logic.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise;

public class ConnectWiseProjectReference
{
    public int Id { get; set; }

    public string Name { get; set; }
}
