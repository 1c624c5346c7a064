namespace TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteAd
{
    /// <summary>
    /// The general settings of an organization user as the remote Active Directory form edits them.
    /// </summary>
    public class RemoteAdUserEditModel
    {
        public int AccountId { get; set; }
        public string DisplayName { get; set; }
        public string FirstName { get; set; }
        public string Initials { get; set; }
        public string LastName { get; set; }
        public string Department { get; set; }
        public string JobTitle { get; set; }
        public string Office { get; set; }
        public string BusinessPhone { get; set; }
        public string Fax { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string CountryCode { get; set; }
    }
}
