/*
 * A message key with separate success and error parameter strings.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class MixedMessageData
    {
        public string messageKey { get; set; }

        public string successParams { get; set; }

        public string errorParams { get; set; }
    }
}
