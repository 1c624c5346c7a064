namespace TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement
{
    /// <summary>
    /// What the Microsoft cloud agreement page shows for one acceptance.
    /// </summary>
    public class CloudAgreementModel
    {
        public string AgreementMessage { get; set; }

        public string AntiForgeryKey { get; set; }

        public string AgreementPdfUrl { get; set; }

        public CloudAgreementAcceptance Acceptance { get; set; }
    }
}
