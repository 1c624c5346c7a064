using System;

namespace TalleRex.CoreEsToServerProxy {
    // The server agent's MicrosoftOnlineServices routes of the calls in Proxy/MicrosoftOnlineServices.IntuneApps.cs.
    public partial class ApiEnviromentHelper {
        public Uri GetIntuneApps => new Uri(_baseUri, "MicrosoftOnlineServices/GetIntuneApps");
        public Uri DeleteIntuneApp => new Uri(_baseUri, "MicrosoftOnlineServices/DeleteIntuneApp");
        public Uri SetIntuneAppLogo => new Uri(_baseUri, "MicrosoftOnlineServices/SetIntuneAppLogo");
        public Uri GetAppAssignments => new Uri(_baseUri, "MicrosoftOnlineServices/GetAppAssignments");
        public Uri SetAppAssignments => new Uri(_baseUri, "MicrosoftOnlineServices/SetAppAssignments");
        public Uri UpdateEnrollmentStatusPage => new Uri(_baseUri, "MicrosoftOnlineServices/UpdateEnrollmentStatusPage");
        public Uri GetMicrosoft365Group => new Uri(_baseUri, "MicrosoftOnlineServices/GetMicrosoft365Group");
        public Uri UpdateMicrosoft365Group => new Uri(_baseUri, "MicrosoftOnlineServices/UpdateMicrosoft365Group");
        public Uri DeleteMicrosoft365Group => new Uri(_baseUri, "MicrosoftOnlineServices/DeleteMicrosoft365Group");
        public Uri CreateO365SecurityGroupIfNotExists => new Uri(_baseUri, "MicrosoftOnlineServices/CreateO365SecurityGroupIfNotExists");
        public Uri GetO365GroupTransitiveMemberIds => new Uri(_baseUri, "MicrosoftOnlineServices/GetO365GroupTransitiveMemberIds");
        public Uri GetAllAdministrativeUnits => new Uri(_baseUri, "MicrosoftOnlineServices/GetAllAdministrativeUnits");
        public Uri CreateAdministrativeUnit => new Uri(_baseUri, "MicrosoftOnlineServices/CreateAdministrativeUnit");
        public Uri UpdateAdministrativeUnit => new Uri(_baseUri, "MicrosoftOnlineServices/UpdateAdministrativeUnit");
        public Uri DeleteAdministrativeUnit => new Uri(_baseUri, "MicrosoftOnlineServices/DeleteAdministrativeUnit");
        public Uri GetAdministrativeUnitUsers => new Uri(_baseUri, "MicrosoftOnlineServices/GetAdministrativeUnitUsers");
        public Uri AddAdministrativeUnitMember => new Uri(_baseUri, "MicrosoftOnlineServices/AddAdministrativeUnitMember");
        public Uri RemoveMemberFromAdministrativeUnit => new Uri(_baseUri, "MicrosoftOnlineServices/RemoveMemberFromAdministrativeUnit");
        public Uri GetMosSubscriptionsSimplify => new Uri(_baseUri, "MicrosoftOnlineServices/GetMosSubscriptionsSimplify");
        public Uri RestoreO365UserFromRecycleBin => new Uri(_baseUri, "MicrosoftOnlineServices/RestoreO365UserFromRecycleBin");
        public Uri SetTeamsUserPlan => new Uri(_baseUri, "MicrosoftOnlineServices/SetTeamsUserPlan");
        public Uri SetTeamsUserPlanForUsers => new Uri(_baseUri, "MicrosoftOnlineServices/SetTeamsUserPlanForUsers");
        public Uri GetTeamsUsers => new Uri(_baseUri, "MicrosoftOnlineServices/GetTeamsUsers");
        public Uri GetTeamsUser => new Uri(_baseUri, "MicrosoftOnlineServices/GetTeamsUser");
        public Uri GetTeamsUserGeneralSettings => new Uri(_baseUri, "MicrosoftOnlineServices/GetTeamsUserGeneralSettings");
        public Uri GeTeamsUserPlanWithGlobalSettings => new Uri(_baseUri, "MicrosoftOnlineServices/GeTeamsUserPlanWithGlobalSettings");
        public Uri CreateOrUpdateTeamsPolicies => new Uri(_baseUri, "MicrosoftOnlineServices/CreateOrUpdateTeamsPolicies");
    }
}
