/*
 * Holds one bool flag for each field of a create-user request, named after that field and covering
 * names, contact details, phones, organization, dates, offers, groups and RDS collections. Every
 * flag is an independent auto-property with no logic, so a new instance has all flags false and
 * setting one changes no other.
 */
namespace TalleRex.Providers.Base.HostedSolution.AutomationIntegration
{
    public class CreateUserAutomationIntegrationRequiredFields
    {
        public bool JobTitle { get; set; }
        public bool Department { get; set; }
        public bool ServiceLevel { get; set; }
        public bool FirstName { get; set; }
        public bool LastName { get; set; }
        public bool Initials { get; set; }
        public bool AlternateEmail { get; set; }
        public bool ExternalEmail { get; set; }
        public bool OfferIds { get; set; }
        public bool AccountType { get; set; }
        public bool DisclaimerId { get; set; }
        public bool EmailSignatureId { get; set; }
        public bool ReplySignatureId { get; set; }
        public bool DeviceProfileOverride { get; set; }
        public bool Address { get; set; }
        public bool City { get; set; }
        public bool State { get; set; }
        public bool Zip { get; set; }
        public bool Country { get; set; }
        public bool BusinessPhone { get; set; }
        /// <summary>
        /// Extension1 is declared after BusinessPhone and Extension2 after DirectPhone, but the
        /// class does not link them, so each extension is flagged on its own.
        /// </summary>
        public bool Extension1 { get; set; }
        public bool DirectPhone { get; set; }
        public bool Extension2 { get; set; }
        public bool MobilePhone { get; set; }
        public bool FaxPhone { get; set; }
        public bool Company { get; set; }
        public bool Office { get; set; }
        public bool ManagerAccountId { get; set; }
        public bool BirthDate { get; set; }
        public bool HireDate { get; set; }
        public bool HomePhone { get; set; }
        public bool Pager { get; set; }
        public bool WebPage { get; set; }
        public bool Groups { get; set; }
        public bool Microsoft365Groups { get; set; }
        public bool RdsCollections { get; set; }
        public bool ActivationDate { get; set; }
    }
}
