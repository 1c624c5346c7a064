namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// Sign-in log row. Most scalar fields are nullable or strings, so absent values stay null
    /// instead of taking defaults.
    /// </summary>
    public class SignInLogModel
    {
        /// <summary>Unique ID representing the sign-in activity.</summary>
        public string Id { get; set; }

        /// <summary>ID of the user that initiated the sign-in.</summary>
        public string UserId { get; set; }

        /// <summary>Principal name of the user that initiated the sign-in.</summary>
        public string UserPrincipalName { get; set; }

        /// <summary>App name displayed in the Azure Portal.</summary>
        public string AppDisplayName { get; set; }

        /// <summary>Client app used for sign-in</summary>
        public string ClientAppUsed { get; set; }

        /// <summary>Date and time (UTC) the sign-in was initiated.</summary>
        public DateTimeOffset? CreatedDateTime { get; set; }

        /// <summary>Sign-in status.</summary>
        public SignInStatusModel Status { get; set; }

        /// <summary>Device information from where the sign-in occurred; includes device ID, operating system, and browser.</summary>
        public DeviceDetailModel DeviceDetail { get; set; }

        /// <summary>IP address of the client used to sign in.</summary>
        public string IpAddress { get; set; }

        /// <summary>Indicates if the sign-in is interactive or not.</summary>
        public bool? IsInteractive { get; set; }

        /// <summary>Reason why Azure AD triggered multi-factor authentication.</summary>
        public string AuthenticationRequirement { get; set; }

        /// <summary>Conditional access policy status.</summary>
        public string ConditionalAccessStatus { get; set; }

        /// <summary>Risk level associated with the sign-in (real-time detection).</summary>
        public string RiskLevelDuringSignIn { get; set; }

        /// <summary>Reports status of an at-risk user.</summary>
        public string RiskState { get; set; }

        /// <summary>Aggregated risk event types for the sign-in.</summary>
        public string RiskDetail { get; set; }

        /// <summary>Provides the city, state, and country code where the sign-in originated.</summary>
        public SignInLocationModel Location { get; set; }

        /// <summary>List of authentication steps performed during the sign-in event.</summary>
        public List<SignInAuthenticationDetailModel> AuthenticationDetails { get; set; }

        /// <summary>List of conditional access policies that were evaluated during the sign-in.</summary>
        public List<SignInAppliedCaPolicyModel> AppliedConditionalAccessPolicies { get; set; }
    }

    /// <summary>
    /// All fields may be null when the location is unknown.
    /// </summary>
    public class SignInLocationModel
    {
        public string City { get; set; }

        public string State { get; set; }
        public string CountryOrRegion { get; set; }
    }

    public class SignInAuthenticationDetailModel
    {
        /// <summary>Date and time (UTC) when the authentication step was performed.</summary>
        public string AuthenticationStepDateTime { get; set; }

        /// <summary>Authentication method used for the authentication step.</summary>
        public string AuthenticationMethod { get; set; }

        /// <summary>Detail of the authentication method.</summary>
        public string AuthenticationMethodDetail { get; set; }

        /// <summary>Indicates if the authentication step succeeded.</summary>
        public bool Succeeded { get; set; }

        /// <summary>Detail of the authentication step result.</summary>
        public string AuthenticationStepResultDetail { get; set; }

        /// <summary>The sequence of the authentication</summary>
        public string AuthenticationStepRequirement { get; set; }
    }

    public class SignInAppliedCaPolicyModel
    {
        /// <summary>Policy identifier.</summary>
        public string Id { get; set; }

        /// <summary>Policy name.</summary>
        public string DisplayName { get; set; }

        /// <summary>Indicates the result of the conditional access policy evaluation.</summary>
        public string Result { get; set; }

        /// <summary>Grant controls enforced by the conditional access policy.</summary>
        public List<string> EnforcedGrantControls { get; set; }

        /// <summary>Session controls enforced by the conditional access policy.</summary>
        public List<string> EnforcedSessionControls { get; set; }
    }

    /// <summary>
    /// Aggregate of legacy-authentication sign-ins per user and client app.
    /// </summary>
    public class LegacyAuthSignInSummaryItem
    {
        public string UserPrincipalName { get; set; }
        public string ClientAppUsed { get; set; }
        public int SignInCount { get; set; }
        /// <summary>
        /// Null when no sign-in time is known for the group.
        /// </summary>
        public DateTimeOffset? LastSignInDateTime { get; set; }
    }

    public class SignInStatusModel
    {
        /// <summary>
        /// Nullable here, unlike RiskySignInStatus.ErrorCode, so a missing code is distinguishable
        /// from 0.
        /// </summary>
        public int? ErrorCode { get; set; }
        public string FailureReason { get; set; }
        public string AdditionalDetails { get; set; }
    }
}
