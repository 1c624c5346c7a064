/*
 * Builds Kusto query texts that fetch one email's events, URLs, attachments, clicks, post-delivery
 * actions and related campaign messages, and turns the returned JSON into rows, string lists and
 * authentication maps. Every query builder prefixes Header, which binds the id to nmid as an
 * escaped string literal that the query body filters on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage
{
  public static class EmailThreatQueries
  {
    public const int MaxEventRows = 1000;

    public static bool TryNormalizeNetworkMessageId(string value, out string id)
    {
      id = string.Empty;
      // The 36-character limit on the trimmed text admits the bare 32-digit and hyphenated GUID
      // forms but rejects the braced, parenthesized and hex-block forms that Guid.TryParse would
      // otherwise accept.
      if (string.IsNullOrWhiteSpace(value) || value.Trim().Length > 36) return false;
      if (!Guid.TryParse(value.Trim(), out Guid parsed)) return false;
      // The result is always the lowercase hyphenated 8-4-4-4-12 form; on failure id stays empty.
      id = parsed.ToString("D");
      return true;
    }

    public static string Events(string id) => Header(id) + @"
EmailEvents
| where NetworkMessageId == nmid
| project Timestamp, NetworkMessageId, InternetMessageId, SenderFromAddress, SenderMailFromAddress, SenderFromDomain, SenderIPv4, SenderIPv6,
    RecipientEmailAddress, Subject, EmailDirection, DeliveryAction, DeliveryLocation, LatestDeliveryLocation, LatestDeliveryAction, ThreatTypes,
    DetectionMethods, ConfidenceLevel, BulkComplaintLevel, EmailAction, EmailActionPolicy, ExchangeTransportRule, AuthenticationDetails, Connectors, AdditionalFields
| order by Timestamp desc
| take " + MaxEventRows;

    public static string Urls(string id) => Header(id) + @"
EmailUrlInfo
| where NetworkMessageId == nmid
| summarize by Url, UrlDomain, UrlLocation
| take 200";

    public static string Attachments(string id) => Header(id) + @"
EmailAttachmentInfo
| where NetworkMessageId == nmid
| summarize by FileName, FileType, SHA256, FileSize, ThreatTypes, ThreatNames
| take 100";

    public static string Clicks(string id) => Header(id) + @"
UrlClickEvents
| where NetworkMessageId == nmid
| project Timestamp, Url, ActionType, AccountUpn, IsClickedThrough, ThreatTypes
| order by Timestamp desc
| take 200";

    public static string PostDelivery(string id) => Header(id) + @"
EmailPostDeliveryEvents
| where NetworkMessageId == nmid
| project Timestamp, RecipientEmailAddress, ActionType, Action, ActionTrigger, ActionResult, DeliveryLocation
| order by Timestamp desc
| take 500";

    /// <summary>
    /// Seeds on the message's earliest event and counts messages and recipients with the same
    /// subject and sender domain within 24 hours either side; Ids keeps at most 500 ids.
    /// </summary>
    public static string CampaignBySubject(string id) => Header(id) + @"
let seed = EmailEvents
    | where NetworkMessageId == nmid
    | where isnotempty(Subject) and isnotempty(SenderFromDomain)
    | summarize SeedTime = min(Timestamp), Subject = any(Subject), SenderFromDomain = any(SenderFromDomain);
EmailEvents
| join kind=inner seed on Subject, SenderFromDomain
| where Timestamp between ((SeedTime - 24h) .. (SeedTime + 24h))
| summarize Messages = dcount(NetworkMessageId), Recipients = dcount(RecipientEmailAddress), Ids = make_set(NetworkMessageId, 500)";

    /// <summary>
    /// Uses the same 24-hour window, centred on the message's earliest EmailEvents timestamp, but
    /// matches any message sharing one of its attachment SHA256 hashes.
    /// </summary>
    public static string CampaignByAttachmentHash(string id) => Header(id) + @"
let hashes = EmailAttachmentInfo
    | where NetworkMessageId == nmid
    | where isnotempty(SHA256)
    | summarize by SHA256;
let seedTime = toscalar(EmailEvents | where NetworkMessageId == nmid | summarize min(Timestamp));
EmailAttachmentInfo
| where SHA256 in (hashes)
| where Timestamp between ((seedTime - 24h) .. (seedTime + 24h))
| summarize Messages = dcount(NetworkMessageId), Recipients = dcount(RecipientEmailAddress), Ids = make_set(NetworkMessageId, 500)";

    /// <summary>
    /// Backslashes are escaped before quotes, because the reverse order would double the backslash
    /// added for each quote; a null id gives an empty literal.
    /// </summary>
    static string Header(string id) => "let nmid = \"" + (id ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\";";

    /// <summary>
    /// Accepts a bare array or an object whose results or value property, matched
    /// case-insensitively, is an array. Blank or malformed JSON, or any other shape, gives an empty
    /// list.
    /// </summary>
    public static List<JObject> ParseRows(string json)
    {
      List<JObject> rows = new List<JObject>();
      if (string.IsNullOrWhiteSpace(json)) return rows;
      JToken token;
      try { token = ParseJson(json); }
      catch (Exception) { return rows; }
      JArray array = token as JArray ?? (token as JObject)?.GetValue("results", StringComparison.OrdinalIgnoreCase) as JArray ?? (token as JObject)?.GetValue("value", StringComparison.OrdinalIgnoreCase) as JArray;
      if (array == null) return rows;
      foreach (JObject item in array.OfType<JObject>())
      {
        // Rows that wrap their columns in additionalData are unwrapped.
        JObject row = item.GetValue("additionalData", StringComparison.OrdinalIgnoreCase) as JObject ?? item;
        rows.Add(row);
      }
      return rows;
    }

    internal static JToken ParseJson(string json)
    {
      // DateParseHandling.None keeps timestamps as the original strings rather than reformatted
      // dates.
      using (JsonTextReader reader = new JsonTextReader(new global::System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None })
        return JToken.Load(reader);
    }

    /// <summary>
    /// Handles a real array or a string holding array text, so the string ["a",""] yields just a.
    /// Malformed array text gives an empty list, and any other non-empty value becomes a one-item
    /// list.
    /// </summary>
    public static List<string> ParseStringList(JToken token)
    {
      if (token == null || token.Type == JTokenType.Null) return new List<string>();
      if (token is JArray array) return array.Select(x => x.ToString()).Where(x => x.Length > 0).ToList();
      string text = token.ToString();
      if (text.StartsWith("[", StringComparison.Ordinal))
      {
        try
        {
          return ParseJson(text).Select(x => x.ToString()).Where(x => x.Length > 0).ToList();
        }
        catch (Exception)
        {
          return new List<string>();
        }
      }
      return text.Length == 0 ? new List<string>() : new List<string> { text };
    }

    /// <summary>
    /// Tries JSON objects first. For invalid JSON it falls back to key=value pairs, so "SPF=pass
    /// DKIM=fail" gives SPF→pass and DKIM→fail. The first value for a case-insensitive key wins.
    /// </summary>
    public static Dictionary<string, string> ParseAuthentication(string details)
    {
      Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      if (string.IsNullOrWhiteSpace(details)) return result;
      try
      {
        JToken token = ParseJson(details);
        IEnumerable<JObject> objects = token is JArray array ? array.OfType<JObject>() : new[] { token as JObject }.Where(x => x != null);
        foreach (JObject obj in objects)
          foreach (JProperty property in obj.Properties())
            if (!result.ContainsKey(property.Name)) result[property.Name] = property.Value.ToString();
        // JSON that is neither an object nor an array returns the empty map here and never reaches
        // the pair fallback.
        return result;
      }
      catch (Exception) { }
      string[] parts = details.Split(new[] { ';', ',', ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
      foreach (string part in parts)
      {
        int index = part.IndexOf('=');
        // Skips parts with no key or no value, such as =pass or SPF=.
        if (index <= 0 || index == part.Length - 1) continue;
        string key = part.Substring(0, index).Trim();
        if (key.Length > 0 && !result.ContainsKey(key)) result[key] = part.Substring(index + 1).Trim();
      }
      return result;
    }
  }
}
