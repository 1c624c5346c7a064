namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The body of a call that takes no arguments (esSystem posts "new Empty()"); it is sent as {}.
    /// </summary>
    public class Empty
    {
    }
}
