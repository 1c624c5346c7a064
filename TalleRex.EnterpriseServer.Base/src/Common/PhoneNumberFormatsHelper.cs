/*
 * Turns phone text into formatted numbers and checks it using the PhoneNumbers library. FormatTo
 * and FormatForSmsSending return the number in a requested format. FormatForStoring uses national
 * format for the default country and international format otherwise. IsValid accepts empty input.
 * The two private helpers override the library's verdict for fixed national-number ranges in a few
 * regions: one adds ranges and one excludes a range. FormatForStoring and IsValid check both
 * helpers before relying on the library's own validity check.
 */
using System;
using PhoneNumbers;

namespace TalleRex.EnterpriseServer.Base.Common;

public static class PhoneNumberFormatsHelper
{
    public static string FormatForSmsSending(string phone, string countryCode)
    {
        // E.164 writes the number with a leading plus, the country code and no spaces or
        // separators.
        return FormatTo(phone, countryCode, PhoneNumberFormat.E164);
    }

    public static string FormatTo(string phone, string countryCode, PhoneNumberFormat phoneNumberFormat)
    {
        var phoneNumberUtil = PhoneNumberUtil.GetInstance();

        // Parse is reached only for non-empty text the library treats as possible for the region;
        // anything else yields an empty string.
        if (!string.IsNullOrEmpty(phone) && phoneNumberUtil.IsPossibleNumber(phone, countryCode))
        {
            var phoneNumber = phoneNumberUtil.Parse(phone, countryCode);
            return phoneNumberUtil.Format(phoneNumber, phoneNumberFormat);
        }
        return "";
    }

    public static string FormatForStoring(string phone, string countryCode, string defaultCountryCode)
    {
        // Checked before Equals, which is called on this argument and would otherwise fail with a
        // null reference.
        if (defaultCountryCode == null)
        {
            throw new ArgumentNullException(nameof(defaultCountryCode));
        }

        var phoneNumberUtil = PhoneNumberUtil.GetInstance();
        var format = PhoneNumberFormat.INTERNATIONAL;

        // Case-insensitive, so a default of "US" with a countryCode of "us" picks NATIONAL.
        if (defaultCountryCode.Equals(countryCode, StringComparison.InvariantCultureIgnoreCase))
        {
            format = PhoneNumberFormat.NATIONAL;
        }

        if (string.IsNullOrEmpty(phone) || !phoneNumberUtil.IsPossibleNumber(phone, countryCode))
        {
            return string.Empty;
        }

        var phoneNumber = phoneNumberUtil.Parse(phone, countryCode);
        // An excluded range always returns empty. A number the library rejects is still kept if it
        // falls in an added range.
        if (IsExcludedByCurrentMetadata(phoneNumber, countryCode) ||
            (!phoneNumberUtil.IsValidNumber(phoneNumber) && !IsAddedByCurrentMetadata(phoneNumber, countryCode)))
        {
            return string.Empty;
        }

        return phoneNumberUtil.Format(phoneNumber, format);
    }

    public static bool IsValid(string phone, string countryCode)
    {
        // Empty or null phone text counts as valid, so an unset phone passes.
        if (string.IsNullOrEmpty(phone))
        {
            return true;
        }

        try
        {
            var phoneNumberUtil = PhoneNumberUtil.GetInstance();
            var phoneNumber = phoneNumberUtil.Parse(phone, countryCode);

            if (IsExcludedByCurrentMetadata(phoneNumber, countryCode))
            {
                return false;
            }

            if (IsAddedByCurrentMetadata(phoneNumber, countryCode))
            {
                return true;
            }

            // With no region, the number only has to be valid somewhere; with a region, it must
            // belong to that region.
            return string.IsNullOrEmpty(countryCode)
                ? phoneNumberUtil.IsValidNumber(phoneNumber)
                : phoneNumberUtil.IsValidNumberForRegion(phoneNumber, countryCode);
        }
        catch
        {
            // Any exception from parsing or checking makes the number invalid.
            return false;
        }
    }

    /// <summary>
    /// Each region needs a matching country calling code and national-number range. For example, AE
    /// with 971 and 531234567 lies inside 530000000–539999999.
    /// </summary>
    static bool IsAddedByCurrentMetadata(PhoneNumber phoneNumber, string countryCode)
    {
        if (string.Equals(countryCode, "AE", StringComparison.OrdinalIgnoreCase))
        {
            return phoneNumber.CountryCode == 971 && phoneNumber.NationalNumber >= 530000000UL && phoneNumber.NationalNumber <= 539999999UL;
        }

        if (string.Equals(countryCode, "CL", StringComparison.OrdinalIgnoreCase))
        {
            return phoneNumber.CountryCode == 56 && phoneNumber.NationalNumber >= 600000000UL && phoneNumber.NationalNumber <= 600999999UL;
        }

        return string.Equals(countryCode, "SR", StringComparison.OrdinalIgnoreCase) &&
               phoneNumber.CountryCode == 597 &&
               phoneNumber.NationalNumber >= 8000000UL &&
               phoneNumber.NationalNumber <= 8099999UL;
    }

    /// <summary>
    /// Only CA numbers with calling code 1 and a national number from 5000000000 to 5009999999 are
    /// excluded.
    /// </summary>
    static bool IsExcludedByCurrentMetadata(PhoneNumber phoneNumber, string countryCode)
    {
        return string.Equals(countryCode, "CA", StringComparison.OrdinalIgnoreCase) &&
               phoneNumber.CountryCode == 1 &&
               phoneNumber.NationalNumber >= 5000000000UL &&
               phoneNumber.NationalNumber <= 5009999999UL;
    }
}
