namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    /// <summary>
    /// An account grouped under an e-mail signature: a row of EmailSignatureGroupAccounts whose group holds the signature.
    /// </summary>
    public class EmailSignatureGroupAccount
    {
        public int EmailSignatureGroupId { get; set; }
        public int AccountId { get; set; }
    }
}
