/*
 * Reads the cloud agreement options from a user's settings, substituting defaults when a setting
 * is missing, and rereads the settings on every access. The static formatters turn a date and PDF
 * bytes back into the string forms that the getters parse.
 */
using TalleRex.EnterpriseServer.Base.Users;
using System;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Base.Azure.Policies
{
    public class AgreementPolicy
    {
        private readonly UserSettings _userSetting;
        private const string MinimumSignaturesDateValue = "2020-01-01";

        public AgreementPolicy(UserSettings userSetting)
        {
            _userSetting = userSetting;
        }

        /// <summary>
        /// Both limits parse with the invariant culture and default to 1000 and 10; a non-numeric
        /// setting throws FormatException.
        /// </summary>
        public int LimitOfShow => int.Parse(_userSetting[UserSettings.CLOUD_AGREEMENT_LIMIT_OF_SHOW] ?? "1000", CultureInfo.InvariantCulture);
        public int LimitOfShowTime => int.Parse(_userSetting[UserSettings.CLOUD_AGREEMENT_LIMIT_OF_SHOWTIME] ?? "10", CultureInfo.InvariantCulture);
        /// <summary>
        /// The yyyy-MM-dd short date pattern matches what MinimumSignaturesDateFormat writes, so a
        /// saved value round-trips. A missing setting falls back to MinimumSignaturesDateValue.
        /// </summary>
        public DateTime MinimumSignaturesDate => DateTime.Parse(_userSetting[UserSettings.CLOUD_AGREEMENT_MINIMUM_SIGNATURES_DATE] ?? MinimumSignaturesDateValue, new DateTimeFormatInfo { ShortDatePattern = "yyyy-MM-dd" });

        public static string MinimumSignaturesDateFormat(DateTime? minimumSignaturesDate)
        {
            // Null writes the same default string that the getter falls back to.
            if (minimumSignaturesDate != null)
            {
                return $"{((DateTime)minimumSignaturesDate):yyyy-MM-dd}";
            }

            return MinimumSignaturesDateValue;
        }

        public string AgreementMessage => _userSetting[UserSettings.CLOUD_AGREEMENT_POLICY_AGREEMENT_MESSAGE];
        public string ThankYouMessage => _userSetting[UserSettings.CLOUD_AGREEMENT_POLICY_AGREEMENT_THANKYOU];
        /// <summary>
        /// True only for the exact string "1"; a missing setting or any other value gives false.
        /// </summary>
        public bool SendAcceptanceToAdmin => _userSetting[UserSettings.CLOUD_AGREEMENT_POLICY_SEND_ACCEPTANCE_TO_ADMIN] == "1";
        public string UserAgreementFileName => _userSetting[UserSettings.CLOUD_AGREEMENT_POLICY_AGREEMENT_PDF_FILE_NAME];

        public byte[] UserAgreementData
        {
            get
            {
                // A missing PDF setting yields an empty array, not null. A value that is not valid
                // Base64 makes FromBase64String throw FormatException.
                if (_userSetting[UserSettings.CLOUD_AGREEMENT_POLICY_AGREEMENT_PDF] != null)
                    return Convert.FromBase64String(_userSetting[UserSettings.CLOUD_AGREEMENT_POLICY_AGREEMENT_PDF]);
                return Array.Empty<byte>();
            }
        }

        public static string UserAgreementDataFormat(byte[] userAgreementData) => Convert.ToBase64String(userAgreementData ?? Array.Empty<byte>());
    }
}
