using System;

namespace TalleRex.EnterpriseServer.Base.Common;

/// <summary>
/// Active Directory keeps a phone's extension apart from the number (Extension1), while a number
/// formatted by PhoneNumberFormatsHelper carries it after " ext. " (the phone number library's
/// national and international formats). These split and join the two forms.
/// </summary>
public static class ADPhoneFormatUtils
{
    public const string ExtensionSeparator = " ext. ";

    public static string GetPhoneNumberWithoutExtension(string phone)
    {
        if (string.IsNullOrEmpty(phone))
        {
            return phone;
        }

        var index = phone.IndexOf(ExtensionSeparator, StringComparison.OrdinalIgnoreCase);
        return index < 0 ? phone : phone.Substring(0, index).Trim();
    }

    public static string GetExtensionFromPhoneNumber(string phone)
    {
        if (string.IsNullOrEmpty(phone))
        {
            return null;
        }

        var index = phone.IndexOf(ExtensionSeparator, StringComparison.OrdinalIgnoreCase);
        return index < 0 ? null : phone.Substring(index + ExtensionSeparator.Length).Trim();
    }

    public static string BuildPhoneWithExtension(string phone, string extension) =>
        string.IsNullOrWhiteSpace(extension) || string.IsNullOrEmpty(phone)
            ? phone
            : phone + ExtensionSeparator + extension.Trim();
}
