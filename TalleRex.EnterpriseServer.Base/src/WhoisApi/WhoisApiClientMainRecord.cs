/*
 * Maps the top-level JSON of a WHOIS lookup into a record and an error message using
 * Newtonsoft.Json, and turns the record's date strings into UTC DateTime values. Each date
 * property reads the top-level field on WhoisRecord first and falls back to RegistryData only when
 * that field is null, then sends the chosen string through ParseDateTime.
 */
using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Base.WhoisApi;

public class WhoisApiClientMainRecord
{
    [JsonProperty("WhoisRecord")]
    public WhoisRecord? WhoisRecord { get; set; }
    [JsonProperty("ErrorMessage")]
    public WhoisErrorMessage? ErrorMessage { get; set; }

    /// <summary>
    /// Returns null for null or empty input; otherwise tries culture-sensitive parsing first, then
    /// one exact invariant-culture pattern, and lets the second attempt's exception reach the
    /// caller if both fail.
    /// </summary>
    private DateTime? ParseDateTime(string? value)
    {
        if (string.IsNullOrEmpty(value))
            return null;

        try
        {
            // Strips ordinal suffixes so that, for example, "March 3rd 2020" reaches
            // DateTime.Parse as "March 3 2020"; the exact-format attempt also sees this stripped
            // value.
            Regex removeDigitsRegex = new(@"\b(\d+)(?:st|nd|rd|th)\b");
            value = removeDigitsRegex.Replace(value, "$1");

            // ToUniversalTime treats a parsed value without zone information as local time.
            return DateTime.Parse(value).ToUniversalTime();
        }
        catch (Exception)
        {
        }
        try
        {
            return DateTime.ParseExact(value, "yyyy-MM-dd-THH:mm:ssZ", global::System.Globalization.CultureInfo.InvariantCulture).ToUniversalTime();
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Null when there is no WhoisRecord.
    /// </summary>
    public string RegistrarName => WhoisRecord?.RegistrarName;

    public DateTime? CreatedDate
    {
        get
        {
            if (WhoisRecord == null)
                return null;

            // An empty string is not null, so it is parsed to null here and RegistryData is never
            // consulted.
            if (WhoisRecord.CreatedDate != null)
                return this.ParseDateTime(this.WhoisRecord.CreatedDate);

            if (WhoisRecord.RegistryData != null)
                return this.ParseDateTime(this.WhoisRecord.RegistryData.CreatedDate);

            return null;
        }
    }

    public DateTime? UpdatedDate
    {
        get
        {
            if (WhoisRecord == null)
                return null;

            if (WhoisRecord.UpdatedDate != null)
                return this.ParseDateTime(this.WhoisRecord.UpdatedDate);

            if (WhoisRecord.RegistryData != null)
                return this.ParseDateTime(this.WhoisRecord.RegistryData.UpdatedDate);

            return null;
        }
    }

    public DateTime? ExpiresDate
    {
        get
        {
            if (WhoisRecord == null)
                return null;

            if (WhoisRecord.ExpiresDate != null)
                return this.ParseDateTime(this.WhoisRecord.ExpiresDate);

            if (WhoisRecord.RegistryData != null)
                return this.ParseDateTime(this.WhoisRecord.RegistryData.ExpiresDate);

            return null;
        }
    }
}
