/*
 * Organization profile with contact and locale fields and licensed service plans. It checks for
 * one fixed plan id and converts implicitly to the same-named profile type in another namespace.
 * The conversion maps null to null and copies type, names, address, email, company, culture and
 * language. It does not copy ServicePlans or IsOnPremiseSyncEnabled.
 */
using System;
using System.Linq;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365
{
    public  class O365Profile
    {
        private const string AzurePremiumP2ServicePlanId = "eec0eb4f-6444-4f95-aba0-50c24d67f998";

        public string Type { get; set; } = "organization";

        public OrganizationServicePlan[] ServicePlans { get; set; } = Array.Empty<OrganizationServicePlan>();

        /// <summary>
        /// Creates Address up front so a freshly built profile never has a null address.
        /// </summary>
        public O365Profile()
        {
            this.Address = new O365Address();
        }
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public O365Address Address { get; set; }

        public string Email { get; set; }

        public string CompanyName { get; set; }

        public string Culture { get; set; }

        public string Language { get; set; }

        /// <summary>
        /// Matches the id by exact, case-sensitive string equality. ServicePlans starts as an empty
        /// array, so a new profile reports false.
        /// </summary>
        public bool IsPremiumP2LicenseAssigned => ServicePlans.Any(x => x.ServicePlanId == AzurePremiumP2ServicePlanId);

        public bool IsOnPremiseSyncEnabled { get; set; }

        // TalleRex.Portal.Modules's O365 settings page hands the edited (served) profile to the new customer, whose Profile is the other O365Profile.
        public static implicit operator TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Profile(O365Profile profile) => profile == null ? null : new TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Profile
        {
            Type = profile.Type, FirstName = profile.FirstName, LastName = profile.LastName, Address = profile.Address, Email = profile.Email,
            CompanyName = profile.CompanyName, Culture = profile.Culture, Language = profile.Language
        };
    }

    public class OrganizationServicePlan
    {
        public string ServicePlanId { get; set; }
    }
}
