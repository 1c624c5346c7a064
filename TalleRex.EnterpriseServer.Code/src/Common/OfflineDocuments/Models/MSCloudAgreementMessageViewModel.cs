/*
 * Holds a thank-you message for display after an agreement is handled.
 */
namespace TalleRex.EnterpriseServer.Code.Common.OfflineDocuments.Models;

public class MSCloudAgreementMessageViewModel
{
    public MSCloudAgreementMessageViewModel(string thankYouMessage)
    {
        ThankYouMessage = thankYouMessage;
    }

    public string ThankYouMessage { get; }
}
