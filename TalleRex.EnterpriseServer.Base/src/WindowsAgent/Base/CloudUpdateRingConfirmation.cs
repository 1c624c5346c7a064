/*
 * Pairs a ring-confirmation result with a free-text message as plain settable data.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    public class CloudUpdateRingConfirmation
    {
        public CloudUpdateRingConfirmationResult Result { get; set; }

        public string Message { get; set; }
    }
}
