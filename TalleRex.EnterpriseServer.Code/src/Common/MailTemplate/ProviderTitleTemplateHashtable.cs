/*
 * Builds an HTML address block for a provider title by replacing each #Name# marker in a fixed
 * template with the same-named value from the user's settings. The template, the keys and the
 * markers are held in constants, and the single static method fills them all in one chain of
 * replacements with no escaping of the values.
 */
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Common.MailTemplate;

public class ProviderTitleTemplateHashtable
{
    /// <summary>
    /// Each constant is a key into UserSettings; the matching marker in the template is the same
    /// text wrapped in '#'.
    /// </summary>
    private const string _companyname = "CompanyName";
    private const string _address1 = "Address1";
    private const string _address2 = "Address2";
    private const string _country = "Country";
    private const string _city = "City";
    private const string _state = "State";
    private const string _zipcode = "Zipcode";
    private const string _phone = "Phone";
    private const string _fax = "Fax";

    /// <summary>
    /// Every #Key# marker appears once, on its own line or in the City/State/Zipcode/Country line,
    /// inside an HTML address element with &lt;br&gt; line breaks.
    /// </summary>
    private const string _providerTitleTemplate = @"
        <address>
            <strong>#CompanyName#</strong>
            <br>
            #Address1#
            <br>
            #Address2#
            <br>
            #City# #State# #Zipcode#, #Country#
            <br>
            <abbr title='Phone'>P:</abbr> #Phone#
            <br>
            <abbr title='Fax'>F:</abbr> #Fax#
        </address>
        ";

    /// <summary>
    /// Replacements run in sequence on the result of the previous one, so a settings value that
    /// itself contains a later marker such as "#Fax#" would also be replaced; values are inserted
    /// as raw HTML.
    /// </summary>
    public static string FillProviderTitleTemplate(UserSettings settings)
    {
        return _providerTitleTemplate
            .Replace("#CompanyName#", settings[_companyname])
            .Replace("#Address1#", settings[_address1])
            .Replace("#Address2#", settings[_address2])
            .Replace("#Country#", settings[_country])
            .Replace("#City#", settings[_city])
            .Replace("#State#", settings[_state])
            .Replace("#Zipcode#", settings[_zipcode])
            .Replace("#Phone#", settings[_phone])
            .Replace("#Fax#", settings[_fax]);
    }
}
