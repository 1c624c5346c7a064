namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    /// <summary>
    /// An account grouped under an e-mail signature (no line of the tree reads a member).
    /// </summary>
    public class EmailSignatureGroupAccount
    {
    }
}
