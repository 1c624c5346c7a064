namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// One risky sign-in with its risk, conditional access and authentication details.
    /// </summary>
    public class RiskySignIn
    {
        /// <summary>
        /// Property initializers run before this body, so AuthenticationDetails ends up as an empty
        /// array here and not null. The two lists also start empty.
        /// </summary>
        public RiskySignIn()
        {
            this.RiskEventTypes = new List<EnumParsedValueModel<RiskDetectionRiskEventTypeEnum>>();
            this.AppliedConditionalAccessPolicies = new List<RiskySignInAppliedConditionalAccessPolicy>();
            this.AuthenticationDetails = Array.Empty<RiskySignInAuthenticationDetails>();
        }

        //ID of the sign-in.
        public string RequestId { get; set; }

        //Date and time (UTC) the sign-in was initiated. Example: midnight on Jan 1, 2014 is reported as 2014-01-01T00:00:00Z.
        public DateTime CreatedDateTime { get; set; }

        //Display name of the user that initiated the sign-in.
        public string UserDisplayName { get; set; } = null;

        //User principal name of the user that initiated the sign-in.
        public string UserPrincipalName { get; set; }

        //ID of the user that initiated the sign-in.
        public string UserId { get; set; }

        //Application identifier used for sign-in.
        public string AppId { get; set; } = null;

        //Application name used for sign-in. Not nullable.
        public string AppDisplayName { get; set; } = null;

        //IP address of the client used to sign in.
        public string IpAddress { get; set; } = null;

        //Client app used for sign-in. Possible values are: Browser, Exchange ActiveSync, Modern clients, Offline Address Book, IMAP4, MAPI, Outlook Anywhere (RPC over HTTP), Outlook Service, POP3, Reporting Web Services, SMTP, Other clients
        public string ClientAppUsed { get; set; } = null;

        //The request ID sent from the client when the sign-in is initiated; used to troubleshoot sign-in activity.
        public string CorrelationId { get; set; } = null;

        //Reports status of the conditional access policy. Possible values are: success, failure, notApplied and unknownFutureValue.
        public EnumParsedValueModel<RiskySignInConditionalAccessStatusEnum> ConditionalAccessStatus { get; set; } = null;

        //Indicates if the sign-in is interactive or not.
        public bool IsInteractive { get; set; } = false;

        //Aggregated risk event types for the sign-in. This property only applies to Azure AD Premium tenants. To get this value, you must have the IdentityRiskEvent.Read.All permission. Possible values are: hidden, none, adminGeneratedTemporaryPassword, userPerformedSecuredPasswordChange, userPerformedSecuredPasswordReset, adminConfirmedSigninSafe, aiConfirmedSigninSafe, userPassedMFADrivenByRiskBasedPolicy, adminDismissedAllRiskForUser, adminConfirmedSigninCompromised, hidden, adminConfirmedUserCompromised, unknownFutureValue.
        public EnumParsedValueModel<RiskyUserRiskDetailEnum> RiskDetail { get; set; } = null;

        //Aggregated risk level. The value hidden means the user or sign-in wasn't enabled for Azure AD Identity Protection. Possible values are: low, medium, high, hidden, none, unknownFutureValue.
        public EnumParsedValueModel<RiskyUserRiskLevelEnum> RiskLevelAggregated { get; set; } = null;

        //Risk level during sign-in. This property only applies to Azure AD Premium tenants. To get this value, you must have the IdentityRiskEvent.Read.All permission. Possible values are: low, medium, high, hidden, none, unknownFutureValue.For more information, see Sign-in risk
        public EnumParsedValueModel<RiskyUserRiskLevelEnum> RiskLevelDuringSignIn { get; set; } = null;

        //Reports status of an at-risk user. This property only applies to Azure AD Premium tenants. To get this value, you must have the IdentityRiskEvent.Read.All permission. Possible values are: none, confirmedSafe, remediated, dismissed, atRisk, confirmedCompromised, unknownFutureValue.
        public EnumParsedValueModel<RiskyUserRiskStateEnum> RiskState { get; set; } = null;

        //Risk event types associated with the sign-in. This property only applies to Azure AD Premium tenants. To get this value, you must have the IdentityRiskEvent.Read.All permission. Possible values are: unlikelyTravel, anonymizedIPAddress, maliciousIPAddress, unfamiliarFeatures, malwareInfectedIPAddress, suspiciousIPAddress, leakedCredentials, investigationsThreatIntelligence, generic, or unknownFutureValue.
        public List<EnumParsedValueModel<RiskDetectionRiskEventTypeEnum>> RiskEventTypes { get; set; }

        //The display name of the resource that the user signed into.
        public string ResourceDisplayName { get; set; } = null;

        //The ID of resource that the user signed into.
        public string ResourceId { get; set; } = null;

        //Sign-in status.
        public RiskySignInStatus Status { get; set; }

        //Device information from where the sign-in occurred. Includes information such as deviceID, OS, and browser.
        public RiskySignInDeviceDetail DeviceDetail { get; set; } = null;

        //Location of the sign-in.
        public RiskySignInLocation Location { get; set; } = null;

        //Reported conditional access policies triggered by a sign-in.
        public List<RiskySignInAppliedConditionalAccessPolicy> AppliedConditionalAccessPolicies { get; set; }

        //Details of the authenticationSteps tthat provides the sequence and result of each authentication step performed during the sign-in event.
        public RiskySignInAuthenticationDetails[] AuthenticationDetails { get; set; } = null;
        //Full Json string
        public string FullJson { get; set; } = null;
    }

    /// <summary>
    /// ErrorCode defaults to 0, which the sign-in filter in TenantSignInLogQuery treats as success.
    /// </summary>
    public class RiskySignInStatus
    {
        //Provides the 5-6 digit error code that's generated during a failure.
        public long ErrorCode { get; set; } = 0;

        //Provides the error message or details if the sign-in failed.
        public string FailureReason { get; set; } = null;

        //Provides additional details on the sign-in activity.
        public string AdditionalDetails { get; set; }
    }

    public class RiskySignInLocation
    {
        //Provides the city where the sign-in originated. This is calculated using latitude/longitude information from the sign-in activity.
        public string City { get; set; } = null;

        //Provides the State where the sign-in originated. This is calculated using latitude/longitude information from the sign-in activity.
        public string State { get; set; } = null;

        //Provides the country code info (2 letter code) where the sign-in originated. This is calculated using latitude/longitude information from the sign-in activity.
        public string CountryOrRegion { get; set; } = null;
    }

    /// <summary>
    /// Grant and session control arrays have no initializer and stay null until they are set.
    /// </summary>
    public class RiskySignInAppliedConditionalAccessPolicy
    {
        //Policy identifier.
        public string Id { get; set; } = null;

        //Policy name.
        public string DisplayName { get; set; } = null;

        //Grant controls enforced by the conditional access policy.
        public string[] EnforcedGrantControls { get; set; }

        //Session controls enforced by the conditional access policy.
        public string[] EnforcedSessionControls { get; set; }

        //Indicates the result of the CA policy that was triggered. Possible values are: success, failure, notApplied, notEnabled, unknownFutureValue.
        public string Result { get; set; } = null;
    }

    /// <summary>
    /// AuthenticationStepDateTime is kept as a string, so it is never parsed or validated here.
    /// </summary>
    public class RiskySignInAuthenticationDetails
    {
        //Date and time (UTC) when the authentication step was performed. Midnight on Jan 1, 2014 is reported as 2014-01-01T00:00Z.
        public string AuthenticationStepDateTime { get; set; } = null;

        //Indicates the authentication method used for the authentication step. Possible values are: Password, Federation, Certificate, RefreshTokenSso, OneTimePasscodeEmail, PassThroughAuthentication, or UnknownFutureValue.
        public string AuthenticationMethod { get; set; } = null;

        //Detail of the authentication method.
        public string AuthenticationMethodDetail { get; set; } = null;

        //Indicates if the authentication was succeeded.
        public bool Succeeded { get; set; } = false;

        //Detail of the authentication process.
        public string AuthenticationStepResultDetail { get; set; } = null;

        //The sequence of the authentication
        public string AuthenticationStepRequirement { get; set; } = null;
    }
}
