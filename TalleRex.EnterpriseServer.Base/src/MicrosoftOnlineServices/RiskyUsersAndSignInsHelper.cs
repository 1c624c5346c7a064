/*
 * Turns risky-user, risk-detection and risky sign-in values into display strings. Each public
 * formatter for a parsed enum model returns an empty string for a null model. It hands a parsed
 * EnumValue to a same-named private overload that maps members to readable text, and otherwise
 * falls back to the raw Value or to RiskDetail_None. The sign-in helpers build text from the
 * interactive flag, the status error code, the location parts, or the first Password entry of the
 * authentication details. Every method is static and no state is shared.
 */
using System.Linq;
using System.Text.RegularExpressions;
using TalleRex.Base.Extensions;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;

namespace TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices
{
  public static class RiskyUsersAndSignInsHelper
  {
    /// <summary>
    /// Shared fallback text, used both for None-like enum members and for unparsed models whose raw
    /// Value is null.
    /// </summary>
    public const string RiskDetail_None = "None";

    /// <summary>
    /// Overload resolution picks the private overload below, because EnumValue.Value is the bare
    /// enum type and not the model type.
    /// </summary>
    public static string FormatRiskyUserRiskLevelEnum(this EnumParsedValueModel<RiskyUserRiskLevelEnum> data)
    {
			if (data == null)
			{
				return string.Empty;
			}
			else if (data.EnumValue != null)
			{
				return FormatRiskyUserRiskLevelEnum(data.EnumValue.Value);
			}

			// Reached when the raw text did not parse to an enum member; that text is shown as is,
			// and "None" is shown only when it is null.
			return data.Value ?? RiskDetail_None;
    }

    public static string FormatRiskyUserRiskStateEnum(this EnumParsedValueModel<RiskyUserRiskStateEnum> data)
    {
			if (data == null)
			{
				return string.Empty;
			}
			else if (data.EnumValue != null)
			{
				return FormatRiskyUserRiskStateEnum(data.EnumValue.Value);
			}

			return data.Value ?? RiskDetail_None;
    }

    public static string FormatRiskyUserRiskDetailEnum(this EnumParsedValueModel<RiskyUserRiskDetailEnum> data)
    {
			if (data == null)
			{
				return string.Empty;
			}
			else if (data.EnumValue != null)
			{
				return FormatRiskyUserRiskDetailEnum(data.EnumValue.Value);
			}

			return data.Value ?? RiskDetail_None;
    }

    /// <summary>
    /// Unlike the extension methods above, this one and the activity formatter have no this
    /// modifier, so they must be called as static methods.
    /// </summary>
    public static string FormatRiskDetectionRiskEventTypeEnum(EnumParsedValueModel<RiskDetectionRiskEventTypeEnum> data)
    {
			if (data == null)
			{
				return string.Empty;
			}
			else if (data.EnumValue != null)
			{
				return FormatRiskDetectionRiskEventTypeEnum(data.EnumValue.Value);
			}

			return data.Value ?? RiskDetail_None;
    }

    public static string FormatRiskDetectionActivityEnum(EnumParsedValueModel<RiskDetectionActivityEnum> data)
    {
			if (data == null)
			{
				return string.Empty;
			}
			else if (data.EnumValue != null)
			{
				return FormatRiskDetectionActivityEnum(data.EnumValue.Value);
			}

			return data.Value ?? RiskDetail_None;
    }

    public static string FormatRiskyUserStatus(this RiskyUserModel riskyUser)
    {
			if (riskyUser == null)
			{
				return string.Empty;
			}

			return riskyUser.IsDeleted ? "Deleted" : "Active";
    }

    public static string FormatRiskySignInType(this RiskySignIn riskySignIn)
    {
			if (riskySignIn == null)
			{
				return string.Empty;
			}

			return riskySignIn.IsInteractive ? "Interactive" : "Non-interactive";
    }

    public static string FormatRiskySignInStatus(this RiskySignIn riskySignIn)
    {
			if (riskySignIn == null)
			{
				return string.Empty;
			}
			else if (riskySignIn.Status == null)
			{
				// A sign-in with no status object is reported as a failure, not as blank.
				return "Failure";
			}

			// Only error code 0 counts as success; any other code, for example 50126, gives
			// "Failure".
			return riskySignIn.Status.ErrorCode == 0 ? "Success" : "Failure";
    }

    public static string FormatRiskySignInLocation(this RiskySignIn riskySignIn)
    {
			if (riskySignIn == null)
			{
				return string.Empty;
			}
			else if (riskySignIn.Location == null)
			{
				return string.Empty;
			}

			var locationParts = new string[]
			{
				riskySignIn.Location.City,
				riskySignIn.Location.State,
				riskySignIn.Location.CountryOrRegion,
			};

			// Blank parts are dropped before joining, so City "Paris", an empty State and
			// CountryOrRegion "FR" give "Paris, FR"; if all three are blank the result is an empty
			// string.
			return string.Join(", ", locationParts.Where(x => !string.IsNullOrWhiteSpace(x)).ToArray());
    }

    public static string FormatRiskySignInConditionalAccessStatusEnum(this EnumParsedValueModel<RiskySignInConditionalAccessStatusEnum> data)
    {
			if (data == null)
			{
				return string.Empty;
			}
			else if (data.EnumValue != null)
			{
				return FormatRiskySignInConditionalAccessStatusEnum(data.EnumValue.Value);
			}

			return data.Value ?? RiskDetail_None;
    }

    public static string FormatRiskySignInAuthenticationMethodDetail(RiskySignInAuthenticationDetails[] authenticationDetails)
    {
			if (authenticationDetails == null)
			{
				return null;
			}

			// ToList().Find returns the first entry whose method equals "Password" with case
			// ignored; if none matches, the null-conditional returns null.
			var passwordAuthenticationDetails = authenticationDetails.ToList().Find(x => x.AuthenticationMethod.Equals("Password", global::System.StringComparison.InvariantCultureIgnoreCase));
            return passwordAuthenticationDetails?.AuthenticationMethodDetail;
    }

    public static string FormatRiskySignInAuthenticationResultDetail(RiskySignInAuthenticationDetails[] authenticationDetails)
    {
            if (authenticationDetails == null)
            {
                return null;
            }

            // Uses the same Password lookup as the method above but returns the step result detail
            // instead.
            var passwordAuthenticationDetails = authenticationDetails.ToList().Find(x => x.AuthenticationMethod.Equals("Password", global::System.StringComparison.InvariantCultureIgnoreCase));
            return passwordAuthenticationDetails?.AuthenticationStepResultDetail;
        }

        private static string FormatRiskyUserRiskLevelEnum(RiskyUserRiskLevelEnum value)
    {
      if (value == RiskyUserRiskLevelEnum.None)
      {
				return RiskDetail_None;
			}

			return value.ToString();
    }

    private static string FormatRiskyUserRiskStateEnum(RiskyUserRiskStateEnum value)
    {
      switch (value)
      {
				case RiskyUserRiskStateEnum.None:
					return RiskDetail_None;
				case RiskyUserRiskStateEnum.ConfirmedSafe:
					return "Confirmed safe";
				case RiskyUserRiskStateEnum.AtRisk:
					return "At risk";
				case RiskyUserRiskStateEnum.ConfirmedCompromised:
					return "Confirmed compromised";
				default:
					return value.ToString();
			}
		}

    private static string FormatRiskyUserRiskDetailEnum(RiskyUserRiskDetailEnum value)
    {
			switch (value)
			{
				case RiskyUserRiskDetailEnum.None:
					return RiskDetail_None;
				case RiskyUserRiskDetailEnum.AdminGeneratedTemporaryPassword:
					return "Admin generated temporary password";
				case RiskyUserRiskDetailEnum.UserPerformedSecuredPasswordChange:
					return "User performed secured password change";
				case RiskyUserRiskDetailEnum.UserPerformedSecuredPasswordReset:
					return "User performed secured password reset";
				case RiskyUserRiskDetailEnum.AdminConfirmedUserCompromised:
					return "Admin confirmed user compromised";
				case RiskyUserRiskDetailEnum.MfaRequiredInNextSignIn:
					return "User passed MFA driven by risk based policy";
				case RiskyUserRiskDetailEnum.AdminDismissedAllRiskForUser:
					return "Admin dismissed all risk for user";
				case RiskyUserRiskDetailEnum.AdminConfirmedSigninCompromised:
					return "Admin confirmed signin compromised";
				case RiskyUserRiskDetailEnum.AdminConfirmedSigninSafe:
					return "Admin confirmed signin safe";
				case RiskyUserRiskDetailEnum.AiConfirmedSigninSafe:
					return "Ai confirmed signin safe";
				default:
					return value.ToString();
			}
		}

    private static string FormatRiskDetectionRiskEventTypeEnum(RiskDetectionRiskEventTypeEnum value)
    {
			// Puts a space before every capital letter, trims, applies FirstCharToUpper, and then
			// rejoins split acronyms. For example, a name such as "anonymizedIPAddress" becomes
			// "anonymized I P Address" and then "Anonymized IP Address".
			return Regex.Replace(value.ToString(), "([A-Z])", " $1", RegexOptions.Compiled).Trim().FirstCharToUpper().Replace("I P", "IP").Replace("M F A", "MFA").Replace("A P I", "API");
		}

    private static string FormatRiskDetectionActivityEnum(RiskDetectionActivityEnum value)
    {
      switch (value)
      {
				case RiskDetectionActivityEnum.None:
					return RiskDetail_None;
				case RiskDetectionActivityEnum.Signin:
					return "Sign-in";
				case RiskDetectionActivityEnum.User:
					return "User";
				default:
					return value.ToString();
			}
		}

    private static string FormatRiskySignInConditionalAccessStatusEnum(RiskySignInConditionalAccessStatusEnum value)
    {
			switch (value)
			{
				case RiskySignInConditionalAccessStatusEnum.Success:
					return "Success";
				case RiskySignInConditionalAccessStatusEnum.Failure:
					return "Failure";
				case RiskySignInConditionalAccessStatusEnum.NotApplied:
                    return "Not Applied";
                // Unknown is shown as RiskDetail_None, like the None members of the other enums.
                case RiskySignInConditionalAccessStatusEnum.Unknown:
					return RiskDetail_None;
				default:
					return value.ToString();
			}
		}
	}
}
