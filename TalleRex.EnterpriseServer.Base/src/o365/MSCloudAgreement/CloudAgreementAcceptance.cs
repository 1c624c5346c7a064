namespace TalleRex.EnterpriseServer.Base.o365.MSCloudAgreement
{
    using System;

    /// <summary>
    /// Agreement acceptance record. DateAgreed is only derived from DateAgreedUtc and has no
    /// setter, so only DateAgreedUtc can be assigned.
    /// </summary>
    public class CloudAgreementAcceptance
    {
        public string Id { get; set; }
        public int OrganizationId { get; set; }
        public bool Accepted { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Ip { get; set; }
        public string AntiForgeryKey { get; set; }
        public string AgreementUrl { get; set; }
        public DateTime? DateAgreed { get { return DateAgreedUtc?.ToLocalTime(); } }
        public DateTime? DateAgreedUtc { get; set; }
        public int QuantityOfAgreementDisplay { get; set; }
        public DateTime LastDispayTime { get; set; }
        public int PeriodOfDisplayingInSec { get; set; }

        /// <summary>
        /// LastDispayTime starts at the local time of construction, not at a stored value.
        /// </summary>
        public CloudAgreementAcceptance()
		{
            LastDispayTime = DateTime.Now;
        }
    }
}
