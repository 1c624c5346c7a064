/*
 * A sealed holder of an integer Id and a Name for a work type.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise;

public sealed class ConnectWiseWorkTypeReference
{
    public int Id { get; set; }

    public string Name { get; set; }
}
