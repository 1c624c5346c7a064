/*
 * One Safe Links do-not-rewrite URL with its IsGlobal flag.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class EsSafeLinksDoNotRewriteUrlsModel
    {
        public string Url { get; set; }

        public bool IsGlobal { get; set; }
    }
}
