/*
 * Normalizes phone numbers with the PhoneNumbers library for storage and for display. A number the
 * library does not accept comes back as an empty string rather than an error.
 */
using TalleRex.EnterpriseServer.Base;
using System;

namespace TalleRex.Portal.Code.Helpers
{
    public static class PhoneNumberFormattingHelper
    {
        public static string FormatForStoring(string phone, string countryCode)
        {
            var phoneUtil = PhoneNumbers.PhoneNumberUtil.GetInstance();
            // The default country is fetched from the enterprise server on every call.
            var portalDefaultCountry = ES.Services.System.GetDefaultCountry();

            var phoneNumberFormat = PhoneNumbers.PhoneNumberFormat.INTERNATIONAL;

            // Numbers from the portal's default country are stored in national form, and all
            // others in international form with the country prefix. The comparison ignores letter
            // case.
            if (portalDefaultCountry.ToLower() == countryCode.ToLower())
            {
                phoneNumberFormat = PhoneNumbers.PhoneNumberFormat.NATIONAL;
            }

            if (string.IsNullOrEmpty(phone) || !phoneUtil.IsPossibleNumber(phone, countryCode))
            {
                return string.Empty;
            }
            else
            {
                PhoneNumbers.PhoneNumber parsedPhoneNumber = phoneUtil.Parse(phone, countryCode);

                // A number can pass the length-based possibility check and still be invalid for
                // its region. Such numbers are stored as empty.
                if (phoneUtil.IsValidNumber(parsedPhoneNumber))
                {
                    return phoneUtil.Format(parsedPhoneNumber, phoneNumberFormat);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public static string FormatForDisplaying(this string phone, string counrtyCode)
        {
            var phoneUtil = PhoneNumbers.PhoneNumberUtil.GetInstance();

            // Only the possibility check runs here, not IsValidNumber, and the result is always in
            // national form.
            if (!string.IsNullOrEmpty(phone) && phoneUtil.IsPossibleNumber(phone, counrtyCode))
            {
                return phoneUtil.Format(phoneUtil.Parse(phone, counrtyCode), PhoneNumbers.PhoneNumberFormat.NATIONAL);
            }

            return "";
        }
    }
}
