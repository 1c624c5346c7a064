/*
 * Builds a vCard 3.0 QR code for an email signature and returns it as a base64 PNG, and wraps such
 * a string in an HTML img tag. GenerateQrCode stores the template values and the signature's
 * comma-separated field list in instance fields. Every helper reads those values through
 * GetItemValue, so the helpers give empty values until GenerateQrCode has set them, and concurrent
 * calls on one instance would share them. QRCoder's ContactData produces the base vCard.
 * AppendCustomData then inserts extra address and phone lines, and the final payload is logged
 * through the task manager before encoding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using QRCoder;
using static QRCoder.PayloadGenerator;

namespace TalleRex.EnterpriseServer.Code.QrCode;

public class QrCodeGenerator(ITaskManager taskManager) : IQrCodeGenerator
{
    private const string PrimaryEmail = nameof(PrimaryEmail);
    private const string ExternalEmail = nameof(ExternalEmail);
    private const string DisplayName = nameof(DisplayName);
    private const string FirstName = nameof(FirstName);
    private const string LastName = nameof(LastName);
    private const string Company = nameof(Company);
    private const string Phone = nameof(Phone);
    private const string MobilePhone = nameof(MobilePhone);
    private const string HomePhone = nameof(HomePhone);
    private const string StreetAddress = nameof(StreetAddress);
    private const string City = nameof(City);
    private const string Country = nameof(Country);
    private const string State = nameof(State);
    private const string PostalCode = nameof(PostalCode);
    private const string JobTitle = nameof(JobTitle);
    private const string Office = nameof(Office);
    private const string WebPage = nameof(WebPage);
    private const string PhoneNumber1 = nameof(PhoneNumber1);
    private const string Extension1 = nameof(Extension1);
    private const string DirectPhone = nameof(DirectPhone);
    private const string Extension2 = nameof(Extension2);
    private const string Custom = nameof(Custom);

    private static readonly Color DefaultPrimaryColor = Color.Black;
    private static readonly Color DefaultSecondaryColor = Color.White;
    private static readonly Color TransparentColor = Color.Transparent;

    private readonly ITaskManager _taskManager = taskManager;
    /// <summary>
    /// Replaced on each GenerateQrCode call and read by GetItemValue; keys are the field-name
    /// constants above.
    /// </summary>
    private Hashtable _templateItems = [];
    /// <summary>
    /// Field names allowed into the payload, e.g. "FirstName, Phone" becomes ["FirstName", "Phone"]
    /// after splitting and trimming.
    /// </summary>
    private string[] _qrCodeFields = [];

    public string GenerateQrCode(EmailSignature signature, Hashtable templateItems)
    {
        // With no fields selected, no image is produced and the caller gets an empty string
        // instead of base64 data.
        if (string.IsNullOrEmpty(signature.QrCodeFields))
        {
            return string.Empty;
        }

        _templateItems = templateItems;
        _qrCodeFields = signature.QrCodeFields
            .Split(',')
            .Select(s => s.Trim())
            .ToArray();
        var contactData = PopulateContactData();

        var payload = contactData.ToString();
        payload = AppendCustomData(payload);

        _taskManager.WriteParameter("QR Code Payload", payload);

        var qrGenerator = new QRCodeGenerator();
        var qrCodeData = qrGenerator.CreateQrCode(payload, QRCodeGenerator.ECCLevel.Q);
        var qrCode = new PngByteQRCode(qrCodeData);

        // The stored color is hex without a leading '#', e.g. "FF0000" becomes "#FF0000" before
        // parsing.
        Color primaryColor = !string.IsNullOrEmpty(signature.QrCodeColor)
            ? ColorTranslator.FromHtml("#" + signature.QrCodeColor)
            : DefaultPrimaryColor;

        Color secondaryColor = !string.IsNullOrEmpty(signature.QrCodeSecondaryColor)
            ? ColorTranslator.FromHtml("#" + signature.QrCodeSecondaryColor)
            : DefaultSecondaryColor;

        // Each QR module is drawn 20 pixels wide. The dark color is never transparent, while the
        // light color becomes fully transparent when the signature asks for it.
        var qrCodeGraphic = qrCode.GetGraphic(20, ColorToArray(primaryColor, false),
            ColorToArray(secondaryColor, signature.QrCodeTransparent));

        return Convert.ToBase64String(qrCodeGraphic);
    }

    private static byte[] ColorToArray(Color color, bool transparent)
    {
        // Returns four RGBA bytes with alpha zero for transparency, otherwise three RGB bytes of
        // the given color.
        return transparent ? [TransparentColor.R, TransparentColor.G, TransparentColor.B, TransparentColor.A] : [color.R, color.G, color.B];
    }

    public string BuildQrCodeTag(string qrCode, int qrCodeSize)
    {
        var htmlBuilder = new StringBuilder();
        htmlBuilder.Append($"<img src=\"data:image/png;base64,{qrCode}\" alt=\"QR Code\"");
        // A size of zero or less leaves out width and height, so the image shows at its natural
        // pixel size.
        if (qrCodeSize > 0)
        {
            htmlBuilder.Append($" width=\"{qrCodeSize}px\"");
            htmlBuilder.Append($" height=\"{qrCodeSize}px\"");
        }

        htmlBuilder.Append('>');
        return htmlBuilder.ToString();
    }

    private ContactData PopulateContactData()
    {
        // Only values whose names are in the selected field list reach the card. Address parts are
        // passed empty here because AppendCustomData adds the address as its own line.
        return new ContactData(ContactData.ContactOutputType.VCard3,
            GetItemValue(FirstName),
            GetItemValue(LastName),
            GetItemValue(DisplayName),
            string.Empty,
            string.Empty,
            GetItemValue(Phone) + " " + GetItemValue(Extension2),
            GetItemValue(PrimaryEmail),
            null,
            GetItemValue(WebPage),
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty,
            GetNotes(),
            string.Empty,
            ContactData.AddressOrder.Default,
            GetItemValue(Company),
            GetItemValue(JobTitle));
    }

    private string GetNotes()
    {
        var notesInfo = GetNotesInfo().ToArray();
        // Lines are joined with a literal backslash-n, the vCard escape for a newline, e.g.
        // "Office: A" and "Custom2: B" give "Office: A\nCustom2: B".
        return notesInfo.Length == 0 ? string.Empty : string.Join("\\n", notesInfo);
    }

    private IEnumerable<string> GetNotesInfo()
    {
        var externalEmail = GetItemValue(ExternalEmail);
        if (!string.IsNullOrEmpty(externalEmail))
        {
            yield return "External Email: " + externalEmail;
        }

        var office = GetItemValue(Office);
        if (!string.IsNullOrEmpty(office))
        {
            yield return "Office: " + office;
        }

        // Looks up Custom1 through Custom10 and keeps only the non-empty ones, in numeric order.
        for (int i = 0; i < 10; i++)
        {
            var value = GetItemValue($"{Custom}{i + 1}");
            if (!string.IsNullOrEmpty(value))
            {
                yield return $"Custom{i + 1}: {value}";
            }
        }
    }

    private string AppendCustomData(string payload)
    {
        // Extra lines are inserted directly after the version line, so without that exact
        // CRLF-terminated line the payload is returned unchanged.
        if (!payload.Contains("VERSION:3.0\r\n", StringComparison.InvariantCultureIgnoreCase))
        {
            return payload;
        }

        var phonesString = GetPhonesString();
        if (!string.IsNullOrEmpty(phonesString))
        {
            payload = payload.Replace("VERSION:3.0\r\n", "VERSION:3.0\r\n" + phonesString + "\r\n", StringComparison.InvariantCultureIgnoreCase);
        }

        var addressString = GetAddressString();
        if (!string.IsNullOrEmpty(addressString))
        {
            // This also goes directly after the version line, so the final order is VERSION, then
            // ADR, then the TEL lines.
            payload = payload.Replace("VERSION:3.0\r\n", "VERSION:3.0\r\n" + addressString + "\r\n", StringComparison.InvariantCultureIgnoreCase);
        }

        // Drops an empty preferred home-address line of this exact form, if the base payload has
        // one.
        payload = payload.Replace("ADR;TYPE=HOME,PREF:;;;;;;", string.Empty, StringComparison.InvariantCultureIgnoreCase);

        return payload;
    }

    private string GetAddressString()
    {
        var streetAddress = GetItemValue(StreetAddress);
        var city = GetItemValue(City);
        var state = GetItemValue(State);
        var postalCode = GetItemValue(PostalCode);
        var country = GetItemValue(Country);

        // Never empty, because the format text is constant: with no address values it yields
        // "ADR;TYPE=HOME:;;;;;;", which is still inserted.
        return string.Format(CultureInfo.InvariantCulture, "ADR;TYPE=HOME:;;{0};{1};{2};{3};{4}", streetAddress, city, state, postalCode, country);
    }

    private string GetPhonesString()
    {
        var phones = Array.Empty<string>();

        // Phones are tried in this order: WORK, HOME, PREF, CELL. Missing ones are skipped, so
        // their order in the output stays the same.
        phones = this.AppendPhoneString(DirectPhone, phones, "WORK", string.Empty);
        phones = this.AppendPhoneString(HomePhone, phones, "HOME", string.Empty);
        // Only PhoneNumber1 takes an extension, read from Extension1.
        phones = this.AppendPhoneString(PhoneNumber1, phones, "PREF", Extension1);
        phones = this.AppendPhoneString(MobilePhone, phones, "CELL", string.Empty);

        return phones.Any() ? string.Join("\r\n", phones.ToArray()) : string.Empty;
    }

    private string[] AppendPhoneString(string phoneIdentifier, string[] phones, string phoneType, string extensionIdentifier)
    {
        var value = GetItemValue(phoneIdentifier);

        if (string.IsNullOrEmpty(value))
        {
            return phones;
        }

        if (!string.IsNullOrEmpty(extensionIdentifier))
        {
            var extension = GetItemValue(extensionIdentifier);
            if (!string.IsNullOrEmpty(extension))
            {
                value += " " + extension;
            }
        }

        // For example, value "555 0100" with extension "12" and type PREF gives "TEL;TYPE=PREF:555
        // 0100 12".
        phones = phones.Append(string.Format(CultureInfo.InvariantCulture, "TEL;TYPE={1}:{0}", value, phoneType)).ToArray();

        return phones;
    }

    private string GetItemValue(string item)
    {
        // A field not in the selected list gives an empty string even when the hashtable holds a
        // value. The name match is case-sensitive, and a missing or null entry also gives an empty
        // string.
        return !Array.Exists(_qrCodeFields, f => f.Equals(item, StringComparison.InvariantCulture)) ? string.Empty : _templateItems[item]?.ToString() ?? string.Empty;
    }
}
