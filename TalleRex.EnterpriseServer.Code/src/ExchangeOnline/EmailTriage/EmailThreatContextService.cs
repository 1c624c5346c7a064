/*
 * Builds a threat picture of one Office 365 message from Defender hunting queries run against an
 * organization's tenant, then adds registration and DNSSEC facts from outside lookups.
 * GetEmailThreatContextAsync validates the message id and runs the email event query first,
 * stopping on failure or on no rows. Only then does it run the URL, attachment, click,
 * post-delivery and two campaign queries, each through Try, so a failing query leaves a note
 * instead of failing the whole result. Rows come back as JSON objects and are read through the
 * Str, Long, Bool and Time helpers, which turn missing or null fields into null. All findings and
 * problems gather on the one result object, whose Notes list records each skipped or failed part.
 */
using Microsoft.Extensions.DependencyInjection;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.DnsServers.External;
using TalleRex.EnterpriseServer.Code.Tasks;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage;

/// <summary>
/// Defender hunting context for one Office 365 message. Reads the email event, file and URL
/// tables and the click and post-delivery tables of the tenant's Defender for Office 365, and
/// adds the facts the tenant log does not carry: the sender domain's registration age and
/// DNSSEC state, and the registration age of the first URL domains. Nothing here changes mail
/// flow; the tools only report.
/// </summary>
public sealed class EmailThreatContextService : IEmailThreatContextService
{
   /// <summary>
   /// Caps the registration lookups for URL domains per message; the sender domain is looked up
   /// separately and does not count against it.
   /// </summary>
   const int MaxDomainLookups = 20;
   /// <summary>
   /// Caps the message ids kept per campaign; MessageCount still reports the full count, and
   /// Truncated flags the cut.
   /// </summary>
   const int MaxCampaignIds = 500;
   /// <summary>
   /// The controller is reached through Value only inside Run, once a hunting query actually runs.
   /// </summary>
   readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
   readonly IDomainRegistrationService _domainRegistration;
   readonly IExternalDnsResolver _dnsResolver;
   readonly ITaskManager _taskManager;

   public EmailThreatContextService(
         Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
         IDomainRegistrationService domainRegistration,
         IExternalDnsResolver dnsResolver,
         ITaskManager taskManager)
   {
      _microsoftOnlineServicesController = microsoftOnlineServicesController;
      _domainRegistration = domainRegistration;
      _dnsResolver = dnsResolver;
      _taskManager = taskManager;
   }

   public async Task<EmailThreatContextResult> GetEmailThreatContextAsync(int orgItemId, string networkMessageId)
   {
      // OrgItemId is set before validation, so even the error results name the organization.
      var result = new EmailThreatContextResult { OrgItemId = orgItemId };
      if (!EmailThreatQueries.TryNormalizeNetworkMessageId(networkMessageId, out var messageId))
      {
         result.Available = false;
         result.Reason = "The networkMessageId must be a GUID, as in the NetworkMessageId column of the Defender email tables.";
         return result;
      }
      result.NetworkMessageId = messageId;

      List<JObject> events;
      try
      {
         // The event query runs outside Try on purpose: without event rows there is no message to
         // describe, so any failure here ends the call through Unavailable.
         events = Run(orgItemId, EmailThreatQueries.Events(messageId));
      }
      catch (Exception ex)
      {
         return Unavailable(result, ex);
      }
      // Zero rows is not an error: DataFound is false, and the reason is also copied into Notes so
      // it shows with the other remarks.
      if (events.Count == 0)
      {
         result.DataFound = false;
         result.Reason = "No Defender hunting data for this message: Defender for Office 365 hunting tables hold 30 days, the NetworkMessageId may be wrong or from another tenant, or the tenant has no Defender for Office 365 data.";
         result.Notes.Add(result.Reason);
         return result;
      }
      result.DataFound = true;
      FillMessage(result, events);
      // At 1000 or more event rows, the recipient list is treated as cut at that count, and a note
      // warns that it may be incomplete.
      if (events.Count >= 1000)
      {
         result.Notes.Add("The message has at least " + 1000 + " recipient rows; the recipient list is cut at that number and may be incomplete.");
      }

      // Each of these returns null on failure after Try has logged it and added a note; the `??
      // []` below turns that null into an empty list.
      var urls = Try(result, "URLs", () => Run(orgItemId, EmailThreatQueries.Urls(messageId)));
      var attachments = Try(result, "attachments", () => Run(orgItemId, EmailThreatQueries.Attachments(messageId)));
      var clicks = Try(result, "URL clicks", () => Run(orgItemId, EmailThreatQueries.Clicks(messageId)));
      var postDelivery = Try(result, "post-delivery events", () => Run(orgItemId, EmailThreatQueries.PostDelivery(messageId)));
      var campaignSubject = Try(result, "campaign by subject", () => Run(orgItemId, EmailThreatQueries.CampaignBySubject(messageId)));
      var campaignHash = Try(result, "campaign by attachment hash", () => Run(orgItemId, EmailThreatQueries.CampaignByAttachmentHash(messageId)));

      result.Urls = (urls ?? []).Select(r => new EmailThreatUrl
      {
         Url = Truncate(Str(r, "Url"), 500),
         Domain = (Str(r, "UrlDomain") ?? DomainOfUrl(Str(r, "Url")))?.ToLowerInvariant(),
         Location = Str(r, "UrlLocation"),
      }).Where(u => !string.IsNullOrEmpty(u.Url)).Take(100).ToList();
      result.Attachments = (attachments ?? []).Select(r => new EmailThreatAttachment
      {
         FileName = Str(r, "FileName"),
         FileType = Str(r, "FileType"),
         Sha256 = Str(r, "SHA256"),
         FileSizeBytes = Long(r, "FileSize"),
         ThreatTypes = Str(r, "ThreatTypes"),
         ThreatNames = Str(r, "ThreatNames"),
      }).Take(100).ToList();
      // Unlike URLs and attachments, clicks and post-delivery actions are not capped in count.
      result.Clicks = (clicks ?? []).Select(r => new EmailUrlClick
      {
         TimestampUtc = Time(r, "Timestamp"),
         Url = Truncate(Str(r, "Url"), 500),
         Account = Str(r, "AccountUpn"),
         ActionType = Str(r, "ActionType"),
         ClickedThrough = Bool(r, "IsClickedThrough"),
         ThreatTypes = Str(r, "ThreatTypes"),
      }).ToList();
      result.PostDelivery = (postDelivery ?? []).Select(r => new EmailPostDeliveryAction
      {
         TimestampUtc = Time(r, "Timestamp"),
         Recipient = Str(r, "RecipientEmailAddress"),
         ActionType = Str(r, "ActionType"),
         Action = Str(r, "Action"),
         ActionTrigger = Str(r, "ActionTrigger"),
         ActionResult = Str(r, "ActionResult"),
         DeliveryLocation = Str(r, "DeliveryLocation"),
      }).ToList();
      // PickCampaign accepts the null lists left by failed campaign queries.
      result.Campaign = PickCampaign(campaignSubject, campaignHash);
      // Simulation detection reads the raw event rows, not the fields FillMessage copied, so it
      // also sees Connectors and AdditionalFields.
      DetectSimulation(result, events);
      // Domain facts come last because they need SenderFromAddress and the URL domains set above.
      await AddDomainFactsAsync(result);
      return result;
   }

   /// <summary>
   /// The email event table yields the message itself: sender, authentication, bulk complaint
   /// level and recipient list, with the delivery outcome per recipient.
   /// </summary>
   static void FillMessage(EmailThreatContextResult result, List<JObject> events)
   {
      // Message-level fields come from the first row only; the caller has already checked that the
      // list is not empty.
      var first = events[0];
      result.InternetMessageId = Str(first, "InternetMessageId");
      result.Subject = Truncate(Str(first, "Subject"), 300);
      result.SenderFromAddress = Str(first, "SenderFromAddress");
      result.SenderMailFromAddress = Str(first, "SenderMailFromAddress");
      // IPv4 is preferred; IPv6 is used only when the IPv4 field is missing, null or empty.
      result.SenderIp = Str(first, "SenderIPv4") ?? Str(first, "SenderIPv6");
      result.EmailDirection = Str(first, "EmailDirection");
      // A missing or non-numeric bulk complaint level becomes 0.
      result.BulkComplaintLevel = (int)(Long(first, "BulkComplaintLevel") ?? 0);
      // The stored text is cut to 1000 characters, but ParseAuthentication below gets the full
      // string.
      result.AuthenticationDetails = Truncate(Str(first, "AuthenticationDetails"), 1000);
      result.Authentication = EmailThreatQueries.ParseAuthentication(Str(first, "AuthenticationDetails"));
      // Recipients are deduplicated ignoring case, keeping the casing of the first occurrence.
      result.Recipients = events.Select(e => Str(e, "RecipientEmailAddress")).Where(x => !string.IsNullOrEmpty(x)).Distinct(StringComparer.OrdinalIgnoreCase).Select(x => x!).ToList();
      // Deliveries keep one entry per event row without deduplication, so a recipient can appear
      // more than once.
      result.Deliveries = events.Select(e => new EmailThreatDelivery
      {
         Recipient = Str(e, "RecipientEmailAddress"),
         TimestampUtc = Time(e, "Timestamp"),
         DeliveryAction = Str(e, "DeliveryAction"),
         DeliveryLocation = Str(e, "DeliveryLocation"),
         LatestDeliveryLocation = Str(e, "LatestDeliveryLocation"),
         LatestDeliveryAction = Str(e, "LatestDeliveryAction"),
         ThreatTypes = Str(e, "ThreatTypes"),
         DetectionMethods = Str(e, "DetectionMethods"),
         ConfidenceLevel = Str(e, "ConfidenceLevel"),
         EmailAction = Str(e, "EmailAction"),
         EmailActionPolicy = Str(e, "EmailActionPolicy"),
         ExchangeTransportRule = Str(e, "ExchangeTransportRule"),
      }).ToList();
   }

   /// <summary>
   /// The campaign by subject and sender domain and the campaign by attachment hash. Of the two,
   /// the one with the most messages is the answer.
   /// </summary>
   static EmailCampaign? PickCampaign(List<JObject>? bySubject, List<JObject>? byHash)
   {
      // Only the first row of each campaign query is used.
      var found = new List<EmailCampaign>();
      if (bySubject != null && bySubject.Count > 0)
      {
         found.Add(ToCampaign(bySubject[0], "subject and sender domain"));
      }
      if (byHash != null && byHash.Count > 0)
      {
         found.Add(ToCampaign(byHash[0], "attachment hash"));
      }
      // Campaigns with zero messages are dropped. OrderByDescending is stable, so on a tie the
      // subject campaign, added first, wins; subject 12 and hash 40 gives the hash campaign.
      // Returns null when neither query produced a campaign.
      return found.Where(c => c.MessageCount > 0).OrderByDescending(c => c.MessageCount).FirstOrDefault();
   }

   static EmailCampaign ToCampaign(JObject row, string basis)
   {
      // MessageCount falls back to the number of parsed ids when the Messages column is missing or
      // not an integer.
      var ids = EmailThreatQueries.ParseStringList(row["Ids"]);
      var campaign = new EmailCampaign
      {
         Basis = basis,
         MessageCount = (int)(Long(row, "Messages") ?? ids.Count),
         RecipientCount = (int)(Long(row, "Recipients") ?? 0),
      };
      // Only the first 500 ids are kept. Truncated is true when either count exceeds 500; for
      // example, Messages 800 with 300 ids is flagged even though no ids were dropped.
      campaign.NetworkMessageIds = ids.Take(MaxCampaignIds).ToList();
      campaign.Truncated = campaign.MessageCount > MaxCampaignIds || ids.Count > MaxCampaignIds;
      return campaign;
   }

   /// <summary>
   /// A phishing simulation is recognized by its traces in the detection methods, connectors,
   /// additional fields, sender or subject. The reason names the field.
   /// </summary>
   static void DetectSimulation(EmailThreatContextResult result, List<JObject> events)
   {
      // Scans rows in order and fields in the fixed order below, returning at the first field that
      // contains any marker, so SimulationReason names that one field. With no match, both
      // simulation fields are left as they were.
      foreach (var e in events)
      {
         foreach (var field in new[] { "DetectionMethods", "Connectors", "AdditionalFields", "SenderFromAddress", "Subject" })
         {
            // Str turns non-string tokens into compact JSON text, so object-valued fields such as
            // AdditionalFields are searched as serialized text.
            var value = Str(e, field);
            if (string.IsNullOrEmpty(value))
            {
               continue;
            }
            if (value.Contains("phishedu", StringComparison.OrdinalIgnoreCase)
                  || value.Contains("phish simulation", StringComparison.OrdinalIgnoreCase)
                  || value.Contains("attacksimulation", StringComparison.OrdinalIgnoreCase))
            {
               result.LooksLikeSimulation = true;
               result.SimulationReason = field + " mentions a phishing simulation.";
               return;
            }
         }
      }
   }

   /// <summary>
   /// The sender domain's registration age and DNSSEC state, and the registration ages of the
   /// first URL domains, each looked up once. The number of lookups is capped; a note says so
   /// when domains were skipped.
   /// </summary>
   async Task AddDomainFactsAsync(EmailThreatContextResult result)
   {
      // An address without @ gives null, so SenderDomain is left unset and only URL domains are
      // looked up.
      var senderDomain = DomainOfAddress(result.SenderFromAddress);
      if (!string.IsNullOrEmpty(senderDomain))
      {
         // DnssecState starts as Unknown, so a failed DNSSEC lookup leaves that value in place.
         var facts = new EmailSenderDomainFacts { Domain = senderDomain, DnssecState = "Unknown" };
         // The two lookups are independent: a failure in one logs a warning and adds a note, and
         // the other still runs.
         try
         {
            var registration = await _domainRegistration.GetDomainRegistrationAsync(senderDomain);
            facts.AgeDays = registration.AgeDays;
            facts.NewlyRegistered = registration.IsNewlyRegistered;
         }
         catch (Exception ex)
         {
            _taskManager.WriteWarning(ex, "GetEmailThreatContext: the age of the sender domain {0} could not be determined", [senderDomain]);
            result.Notes.Add("The age of " + senderDomain + " could not be determined: " + Truncate(ex.Message, 150));
         }
         try
         {
            var dnssec = await _dnsResolver.GetDnssecStatusAsync(senderDomain);
            facts.DnssecState = dnssec.State.ToString();
         }
         catch (Exception ex)
         {
            _taskManager.WriteWarning(ex, "GetEmailThreatContext: the DNSSEC state of the sender domain {0} could not be determined", [senderDomain]);
            result.Notes.Add("The DNSSEC state of " + senderDomain + " could not be determined: " + Truncate(ex.Message, 150));
         }
         result.SenderDomain = facts;
      }

      // Takes the first 20 distinct non-empty domains in URL order; Domain was already lower-cased
      // when the URLs were built.
      var urlDomains = result.Urls.Select(u => u.Domain).Where(d => !string.IsNullOrEmpty(d)).Distinct(StringComparer.OrdinalIgnoreCase).Take(MaxDomainLookups).ToList();
      foreach (var domain in urlDomains)
      {
         try
         {
            var registration = await _domainRegistration.GetDomainRegistrationAsync(domain!);
            // One lookup result is copied to every URL that shares the domain.
            foreach (var url in result.Urls.Where(u => string.Equals(u.Domain, domain, StringComparison.OrdinalIgnoreCase)))
            {
               url.DomainAgeDays = registration.AgeDays;
               url.DomainNewlyRegistered = registration.IsNewlyRegistered;
            }
         }
         catch (Exception ex)
         {
            _taskManager.WriteWarning(ex, "GetEmailThreatContext: the age of the URL domain {0} could not be determined", [domain]);
            result.Notes.Add("The age of " + domain + " could not be determined: " + Truncate(ex.Message, 150));
         }
      }
      // Compares the number of distinct domains across all URLs with the cap, so the note appears
      // only when some domains were skipped.
      if (result.Urls.Select(u => u.Domain).Distinct(StringComparer.OrdinalIgnoreCase).Count() > MaxDomainLookups)
      {
         result.Notes.Add("Domain age was looked up for the first " + MaxDomainLookups + " URL domains only.");
      }
   }

   List<JObject> Run(int orgItemId, string query)
   {
      // The hunting query runs synchronously; ParseRows turns the response into one JSON object
      // per row.
      var response = _microsoftOnlineServicesController.Value.ExecuteDefenderHuntingQuery(orgItemId, query);
      return EmailThreatQueries.ParseRows(response);
   }

   /// <summary>
   /// part names the section in both the log entry and the note; the exception text in the note is
   /// cut to 200 characters.
   /// </summary>
   List<JObject>? Try(EmailThreatContextResult result, string part, Func<List<JObject>> read)
   {
      try
      {
         return read();
      }
      catch (Exception ex)
      {
         _taskManager.WriteWarning(ex, "GetEmailThreatContext: the {0} of the message could not be read for organization {1}", [part, result.OrgItemId.ToString()]);
         result.Notes.Add("The " + part + " of the message could not be read: " + Truncate(ex.Message, 200));
         return null;
      }
   }

   EmailThreatContextResult Unavailable(EmailThreatContextResult result, Exception ex)
   {
      result.Available = false;
      // Known error texts become fixed reasons, with the tenant check taking precedence over the
      // table check. Any other message is passed on, cut to 300 characters.
      var message = ex.Message ?? string.Empty;
      result.Reason = message.Contains("no Microsoft 365 tenant", StringComparison.OrdinalIgnoreCase)
         ? "No Defender hunting data for this tenant: the organization has no Microsoft 365 tenant configured."
         : message.Contains("resolve table", StringComparison.OrdinalIgnoreCase) || message.Contains("Failed to resolve", StringComparison.OrdinalIgnoreCase)
            ? "No Defender hunting data for this tenant: the Defender for Office 365 email tables are not available (the service is not deployed or licensed)."
            : "Defender hunting could not be queried for this organization: " + Truncate(message, 300);
      _taskManager.WriteWarning(ex, "GetEmailThreatContext failed for organization {0}", [result.OrgItemId.ToString()]);
      return result;
   }

   // ---------------------------------------------------------------------------------------
   //  JSON field reads.
   // ---------------------------------------------------------------------------------------

   static string? Str(JObject row, string name)
   {
      // A missing field and a JSON null are treated alike.
      var token = row[name];
      if (token == null || token.Type == JTokenType.Null)
      {
         return null;
      }
      // Non-string tokens become compact JSON text; for example, the number 5 gives "5".
      var value = token.Type == JTokenType.String ? token.Value<string>() : token.ToString(Newtonsoft.Json.Formatting.None);
      // An empty string is also reported as null.
      return string.IsNullOrEmpty(value) ? null : value;
   }

   static long? Long(JObject row, string name)
   {
      var token = row[name];
      if (token == null || token.Type == JTokenType.Null)
      {
         return null;
      }
      // Parses the token's text as an invariant integer. A number 7 or the string "7" gives 7,
      // while "7.5" or an out-of-range value gives null.
      return long.TryParse(token.ToString(), global::System.Globalization.NumberStyles.Integer, global::System.Globalization.CultureInfo.InvariantCulture, out var value) ? value : (long?)null;
   }

   static bool Bool(JObject row, string name)
   {
      var value = Str(row, name);
      // "true" in any case or "1" gives true. Anything else, including a missing field, gives
      // false; a JSON boolean reaches here through Str as the text "true" or "false".
      return value != null && (value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "1");
   }

   static DateTime? Time(JObject row, string name)
   {
      var value = Str(row, name);
      // Text without a zone is taken as UTC, and text with an offset is converted to UTC;
      // unparseable or missing values give null.
      return value != null && DateTime.TryParse(value, global::System.Globalization.CultureInfo.InvariantCulture, global::System.Globalization.DateTimeStyles.AdjustToUniversal | global::System.Globalization.DateTimeStyles.AssumeUniversal, out var value2) ? value2 : (DateTime?)null;
   }

   /// <summary>The domain of an email address, from the last @, lower-cased.</summary>
   static string? DomainOfAddress(string? address)
   {
      if (string.IsNullOrWhiteSpace(address))
      {
         return null;
      }
      int at = address.LastIndexOf('@');
      return at < 0 ? null : address.Substring(at + 1).Trim().TrimEnd('.').ToLowerInvariant();
   }

   static string? DomainOfUrl(string? url)
   {
      // Only absolute URIs yield a host; relative or malformed text gives null.
      return Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.Host : null;
   }

   static string? Truncate(string? value, int max)
   {
      // Null passes through unchanged, and longer strings are cut to max UTF-16 characters with no
      // marker added.
      return value == null || value.Length <= max ? value : value.Substring(0, max);
   }
}
