/*
 * Parses JSON responses from the Microsoft Defender and Graph security endpoints into the typed
 * triage objects, with every public entry point starting from Parse. Records are read from "value"
 * arrays or named collections through Objects, and each field goes through Str and the typed
 * helpers Date, Long, Int and Bool. These helpers return null on missing, container or unparsable
 * values instead of throwing. Incidents and alerts share generic summary fillers, so full and
 * summary projections map the same fields. Alerts pass their evidence to ParseEvidence, which maps
 * known artefacts, flattens the rest into a capped list and builds a one-line summary last.
 * ApplyFileStatistics expects a file already built by ParseFile.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices.DefenderTriage;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.DefenderTriage;

/// <summary>
/// Parses the Microsoft Defender XDR responses into the typed triage domain.
/// Corporate network data is reduced to typed artefacts and a bounded set of flat
/// artefact fields, so verbose evidence cannot be injected into the assistant payload.
/// </summary>
public static class DefenderTriageJson
{
   /// <summary>
   /// Caps how many evidence summaries an alert summary gets; EvidenceCount still reports the full
   /// number of evidence objects.
   /// </summary>
   private const int MaxEvidenceSummaries = 20;
   /// <summary>
   /// Caps flattened properties per evidence entry; Flatten checks it before every step, so the
   /// list never grows past this count.
   /// </summary>
   private const int MaxEvidenceProperties = 60;
   /// <summary>
   /// Caps how many scalar array items are joined into one property value; longer arrays get ",
   /// ..." appended.
   /// </summary>
   private const int MaxListValues = 20;
   /// <summary>
   /// Longer property values are cut to this length and get "..." appended, so a stored value can
   /// reach 1003 characters.
   /// </summary>
   private const int MaxPropertyValueLength = 1000;

   /// <summary>One incident page plus the continuation link.</summary>
   public static (List<DefenderIncidentSummary> Incidents, string NextLink) ParseIncidentPage(string json)
   {
      // Parse throws InvalidOperationException on a blank body, and the reader throws on malformed
      // JSON, so neither yields an empty page.
      var document = Parse(json);

      // Non-object entries in "value" are skipped and a missing "value" gives an empty list;
      // NextLink is null when the link is absent or empty.
      return (Values(document).Select(i => FillIncidentSummary(new DefenderIncidentSummary(), i)).ToList(),
         Str(document, "@odata.nextLink"));
   }

   /// <summary>One incident with its comments and expanded alerts.</summary>
   public static DefenderIncident ParseIncident(string json)
   {
      var document = Parse(json);

      // FillIncidentSummary returns the same instance with its full type, so the detail fields can
      // be set on it directly.
      var incident = FillIncidentSummary(new DefenderIncident(), document);
      incident.Description = Str(document, "description");
      incident.Summary = Str(document, "summary");
      incident.ResolvingComment = Str(document, "resolvingComment");
      incident.LastModifiedBy = Str(document, "lastModifiedBy");
      incident.Comments = Comments(document);
      incident.Alerts = Objects(document["alerts"]).Select(ParseAlert).ToList();

      return incident;
   }

   /// <summary>The summary fields every incident projection shares. Renaming or retyping a mapped column is caught at build time.</summary>
   private static T FillIncidentSummary<T>(T incident, JToken i) where T : DefenderIncidentSummary
   {
      incident.Id = Str(i, "id");
      incident.DisplayName = Str(i, "displayName");
      incident.Status = Str(i, "status");
      incident.Severity = Str(i, "severity");
      // Int accepts a JSON number or numeric string; a fractional score such as 12.5 renders as
      // "12.5", fails int.TryParse and leaves PriorityScore null.
      incident.PriorityScore = Int(i, "priorityScore");
      incident.Classification = Str(i, "classification");
      incident.Determination = Str(i, "determination");
      incident.AssignedTo = Str(i, "assignedTo");
      // Date reads timestamps without an offset as UTC and converts those with an offset to UTC.
      incident.CreatedUtc = Date(i, "createdDateTime");
      incident.LastUpdateUtc = Date(i, "lastUpdateDateTime");
      incident.RedirectIncidentId = Str(i, "redirectIncidentId");
      incident.IncidentWebUrl = Str(i, "incidentWebUrl");
      incident.CustomTags = Strings(i["customTags"]);
      incident.SystemTags = Strings(i["systemTags"]);
      return incident;
   }

   /// <summary>One alert page, mapped to alert summaries.</summary>
   public static (List<DefenderAlertSummary> Alerts, string NextLink) ParseAlertPage(string json)
   {
      var document = Parse(json);

      return (Values(document).Select(a => FillAlertSummary(new DefenderAlertSummary(), a)).ToList(),
         Str(document, "@odata.nextLink"));
   }

   /// <summary>Parses the alerts expanded on an incident into alert summaries.</summary>
   public static List<DefenderAlertSummary> ParseIncidentAlerts(string json) =>
      Objects(Parse(json)["alerts"]).Select(a => FillAlertSummary(new DefenderAlertSummary(), a)).ToList();

   /// <summary>Parses an alert payload. Relationship collections outside the alert object are ignored.</summary>
   public static DefenderAlert ParseAlert(string json) => ParseAlert(Parse(json));

   private static DefenderAlert ParseAlert(JToken root)
   {
      // The summary fields, including the capped EvidenceSummaries, come first; the detail fields
      // below add to them.
      var alert = FillAlertSummary(new DefenderAlert(), root);
      alert.Description = Str(root, "description");
      alert.RecommendedActions = Str(root, "recommendedActions");
      alert.ActorDisplayName = Str(root, "actorDisplayName");
      alert.ProviderAlertId = Str(root, "providerAlertId");
      alert.DetectorId = Str(root, "detectorId");
      alert.IncidentWebUrl = Str(root, "incidentWebUrl");
      alert.Comments = Comments(root);
      // Each evidence object is parsed again here in full, so Evidence[n].Summary matches
      // EvidenceSummaries[n] for the first twenty entries.
      alert.Evidence = Objects(root["evidence"]).Select(ParseEvidence).ToList();

      return alert;
   }

   /// <summary>
   /// Shared by the alert page, the expanded incident alerts and the full alert, so all three agree
   /// on these fields.
   /// </summary>
   private static T FillAlertSummary<T>(T alert, JToken a) where T : DefenderAlertSummary
   {
      alert.Id = Str(a, "id");
      alert.IncidentId = Str(a, "incidentId");
      alert.Title = Str(a, "title");
      alert.Severity = Str(a, "severity");
      alert.Status = Str(a, "status");
      alert.Classification = Str(a, "classification");
      alert.Determination = Str(a, "determination");
      alert.ServiceSource = Str(a, "serviceSource");
      alert.DetectionSource = Str(a, "detectionSource");
      alert.ProductName = Str(a, "productName");
      // Strings returns a new list in every case, which lets the category fallback below add to
      // it.
      alert.Categories = Strings(a["categories"]);

      // The Defender alert model exposes one category rather than a list.
      if (alert.Categories.Count == 0 && Str(a, "category") is { } category)
         alert.Categories.Add(category);

      alert.MitreTechniques = Strings(a["mitreTechniques"]);
      alert.AssignedTo = Str(a, "assignedTo");
      alert.InvestigationState = Str(a, "investigationState");
      alert.ThreatDisplayName = Str(a, "threatDisplayName");
      alert.ThreatFamilyName = Str(a, "threatFamilyName");
      alert.CreatedUtc = Date(a, "createdDateTime");
      alert.LastUpdateUtc = Date(a, "lastUpdateDateTime");
      alert.FirstActivityUtc = Date(a, "firstActivityDateTime");
      alert.LastActivityUtc = Date(a, "lastActivityDateTime");
      alert.ResolvedUtc = Date(a, "resolvedDateTime");
      alert.AlertWebUrl = Str(a, "alertWebUrl");

      // Materialised once so the count and the capped summaries see the same entries; only JSON
      // objects are counted.
      var evidence = Objects(a["evidence"]).ToList();
      alert.EvidenceCount = evidence.Count;
      // With 25 evidence objects, EvidenceCount is 25 and EvidenceSummaries holds the first 20
      // summaries in payload order.
      alert.EvidenceSummaries = evidence.Take(MaxEvidenceSummaries).Select(e => ParseEvidence(e).Summary).ToList();

      return alert;
   }

   /// <summary>One evidence entry. The type and the shared columns come from the entity; every other field becomes a bounded flat property.</summary>
   public static DefenderEvidence ParseEvidence(JToken e)
   {
      // Shared columns are read from the entity itself, while artefacts go through Find, which
      // also searches nested objects. The ?? chains give fallback field names; DeviceName, for
      // example, takes deviceDnsName and otherwise hostName.
      var evidence = new DefenderEvidence
      {
         Type = EvidenceType(Str(e, "@odata.type")),
         Verdict = Str(e, "verdict"),
         RemediationStatus = Str(e, "remediationStatus"),
         RemediationStatusDetails = Str(e, "remediationStatusDetails"),
         Roles = Strings(e["roles"]),
         DetailedRoles = Strings(e["detailedRoles"]),
         Tags = Strings(e["tags"]),
         CreatedUtc = Date(e, "createdDateTime"),
         MdeDeviceId = Find(e, "mdeDeviceId"),
         AzureAdDeviceId = Find(e, "azureAdDeviceId"),
         DeviceName = Find(e, "deviceDnsName") ?? Find(e, "hostName"),
         UserPrincipalName = Find(e, "userPrincipalName"),
         AccountName = Find(e, "accountName"),
         AzureAdUserId = Find(e, "azureAdUserId"),
         UserSid = Find(e, "userSid"),
         FileName = Find(e, "fileName"),
         FilePath = Find(e, "filePath"),
         Sha1 = Find(e, "sha1"),
         Sha256 = Find(e, "sha256"),
         ProcessCommandLine = Find(e, "processCommandLine"),
         IpAddress = Find(e, "ipAddress") ?? Find(e, "senderIp"),
         Url = Find(e, "url"),
         MailboxAddress = Find(e, "primaryAddress") ?? Find(e, "recipientEmailAddress"),
         NetworkMessageId = Find(e, "networkMessageId")
      };

      // processId may arrive as a number or a string, since Find returns its text; anything that
      // is not an integer leaves ProcessId unset.
      if (long.TryParse(Find(e, "processId"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var processId))
         evidence.ProcessId = processId;

      // Only the shared columns are excluded, so artefact fields such as fileName appear both as
      // typed values and as flat properties. Flattening starts at depth 0.
      if (e is JObject entity)
         foreach (var property in entity.Properties().Where(p => !CommonEvidenceFields.Contains(p.Name)))
            Flatten(property.Name, property.Value, evidence.Properties, 0);

      // Must run after flattening, because EvidenceSummary reads flattened properties through
      // Property.
      evidence.Summary = EvidenceSummary(evidence);
      return evidence;
   }

   /// <summary>"#microsoft.graph.security.deviceEvidence" to "device".</summary>
   public static string EvidenceType(string odataType)
   {
      // A missing type maps to "unknown", which EvidenceSummary has no case for, so it falls
      // through to the generic subject chain.
      if (string.IsNullOrEmpty(odataType))
         return "unknown";

      // Takes the text after the last dot, or the whole string when there is none. For example,
      // "#microsoft.graph.security.fileHashEvidence" becomes "fileHash", while a bare "Evidence"
      // is kept because the length check forbids an empty result.
      var name = odataType[(odataType.LastIndexOf('.') + 1)..];
      return name.EndsWith("Evidence", StringComparison.Ordinal) && name.Length > "Evidence".Length
         ? name[..^"Evidence".Length]
         : name;
   }

   /// <summary>
   /// Picks a subject by evidence type, falls back to generic artefacts, prefixes the type and
   /// appends any informative verdict.
   /// </summary>
   private static string EvidenceSummary(DefenderEvidence e)
   {
      // The keys match the names EvidenceType produces. A process with FileName "cmd.exe" and
      // ProcessId 42 gives "cmd.exe (pid 42)"; without a file name its command line is used.
      var subject = e.Type switch
      {
         "device" => e.DeviceName ?? e.MdeDeviceId ?? e.AzureAdDeviceId,
         "user" => Account(e),
         "process" => e.FileName is not null
            ? e.FileName + (e.ProcessId is { } pid ? " (pid " + pid.ToString(CultureInfo.InvariantCulture) + ")" : null)
            : e.ProcessCommandLine,
         "file" or "fileHash" => e.FileName ?? e.Sha256 ?? e.Sha1 ?? Property(e, "value"),
         "ip" => e.IpAddress,
         "url" => e.Url,
         "mailbox" => e.MailboxAddress ?? Account(e),
         "analyzedMessage" => Property(e, "subject") is { } messageSubject
            ? "\"" + messageSubject + "\" to " + e.MailboxAddress
            : e.NetworkMessageId,
         "cloudApplication" or "oauthApplication" => Property(e, "displayName") ?? Property(e, "appId"),
         "registryKey" => Property(e, "registryKey"),
         "registryValue" => Property(e, "registryKey") is { } key
            ? key + "\\" + Property(e, "registryValueName")
            : Property(e, "registryValueName"),
         "dns" => Property(e, "domainName"),
         "malware" => Property(e, "name"),
         "securityGroup" => Property(e, "displayName"),
         "servicePrincipal" => Property(e, "servicePrincipalName") ?? Property(e, "appId"),
         _ => (string)null
      };

      // Runs only when the type-specific choice gave null. The last resort is the first flattened
      // property, in flattening order, whose name contains "name" in any case.
      subject ??= e.DeviceName ?? Account(e) ?? e.FileName ?? e.IpAddress ?? e.Url ?? e.MailboxAddress
         ?? e.Properties.FirstOrDefault(p => p.Name.Contains("name", StringComparison.OrdinalIgnoreCase))?.Value;

      // A "file" entry with FileName "a.exe" and verdict "suspicious" gives "file a.exe
      // (suspicious)". An empty or "unknown" verdict is left off, and with no subject only the
      // type remains.
      var summary = subject is null ? e.Type : e.Type + " " + subject;
      return string.IsNullOrEmpty(e.Verdict) || e.Verdict == "unknown"
         ? summary
         : summary + " (" + e.Verdict + ")";
   }

   /// <summary>
   /// Prefers the user principal name; otherwise it prefixes the account name with a domain when
   /// one was flattened. With AccountName "svc1" and "userAccount.domainName" set to "CORP", the
   /// result is "CORP\svc1".
   /// </summary>
   private static string Account(DefenderEvidence e)
   {
      if (e.UserPrincipalName is not null)
         return e.UserPrincipalName;

      if (e.AccountName is null)
         return null;

      var domain = Property(e, "userAccount.domainName") ?? Property(e, "domainName");
      return domain is null ? e.AccountName : domain + "\\" + e.AccountName;
   }

   /// <summary>
   /// Exact, case-sensitive match on the dotted flattened name, taking the first hit. This yields
   /// null when the property was dropped by the cap or was blank.
   /// </summary>
   private static string Property(DefenderEvidence e, string name) =>
      e.Properties.FirstOrDefault(p => p.Name == name)?.Value;

   /// <summary>
   ///    Evidence nests relevant artefacts one level down: imageFile and fileDetails for processes and files,
   ///    userAccount for accounts, mailboxConfiguration for mailbox events. Other nested objects are searched
   ///    next, except the parent process image.
   /// </summary>
   private static string Find(JToken e, string name)
   {
      // A value on the entity itself always wins over nested ones.
      if (Str(e, name) is { } direct)
         return direct;

      // These groups are searched in this fixed order before any other nested object; Str returns
      // null when a group is missing.
      foreach (var group in new[] { "imageFile", "fileDetails", "userAccount", "mailboxConfiguration" })
         if (Str(e[group], name) is { } value)
            return value;

      if (e is JObject entity)
      {
         // Then every other directly nested object, in document order, only one level deep. The
         // parent process image is skipped so a process's own file name is not replaced by its
         // parent's.
         foreach (var property in entity.Properties().Where(p => p.Value is JObject && p.Name != "parentProcessImageFile"))
            if (Str(property.Value, name) is { } nested)
               return nested;
      }

      return null;
   }

   /// <summary>
   /// Names nested values by dotted path. Objects at depth 0 and 1 are expanded, and an object
   /// reached at depth 2 is dropped, so "a.b.c" can hold a scalar but never an object's contents.
   /// </summary>
   private static void Flatten(string name, JToken value, List<DefenderEvidenceProperty> into, int depth)
   {
      // Checked on every recursive call, so once the cap is reached all remaining fields are
      // silently dropped.
      if (into.Count >= MaxEvidenceProperties || value is null)
         return;

      switch (value.Type)
      {
         case JTokenType.Object:
            if (depth >= 2)
               return;

            // Nested @odata annotations are skipped; other top-level keys are filtered only by
            // CommonEvidenceFields.
            foreach (var property in ((JObject)value).Properties().Where(p => !p.Name.StartsWith("@odata", StringComparison.Ordinal)))
               Flatten(name + "." + property.Name, property.Value, into, depth + 1);

            return;

         case JTokenType.Array:
            // Null items are removed first, so an array of nulls adds nothing.
            var items = ((JArray)value).Where(v => v is not null && v.Type != JTokenType.Null).ToList();
            if (items.Count == 0)
               return;

            // Scalar arrays are joined, so 25 values give the first 20 followed by ", ...". An
            // array holding any object or nested array is reduced to a count such as "3 item(s)",
            // keeping its contents out.
            if (items.All(v => v is JValue))
               Add(into, name, string.Join(", ", items.Take(MaxListValues).Select(Scalar)) + (items.Count > MaxListValues ? ", ..." : string.Empty));
            else
               Add(into, name, items.Count.ToString(CultureInfo.InvariantCulture) + " item(s)");

            return;

         // Explicit nulls produce no property and do not count toward the cap.
         case JTokenType.Null or JTokenType.Undefined:
            return;

         default:
            // Strings, numbers, booleans and other scalars are rendered by Scalar; empty results
            // are then dropped by Add.
            Add(into, name, Scalar(value));
            return;
      }
   }

   private static void Add(List<DefenderEvidenceProperty> into, string name, string value)
   {
      // Blank values are not stored and so take no slot under MaxEvidenceProperties.
      if (string.IsNullOrWhiteSpace(value))
         return;

      if (value.Length > MaxPropertyValueLength)
         value = value[..MaxPropertyValueLength] + "...";

      into.Add(new DefenderEvidenceProperty { Name = name, Value = value });
   }

   /// <summary>Parses automated investigation list or get payloads.</summary>
   public static List<DefenderInvestigation> ParseInvestigations(string json) =>
      Values(Parse(json)).Select(ParseInvestigation).ToList();

   /// <summary>
   /// Maps a single investigation object, whereas ParseInvestigations reads the "value" array of a
   /// list payload.
   /// </summary>
   public static DefenderInvestigation ParseInvestigation(string json) => ParseInvestigation(Parse(json));

   /// <summary>The flat projection of one investigation.</summary>
   private static DefenderInvestigation ParseInvestigation(JToken i) => new()
   {
      Id = Str(i, "id"),
      State = Str(i, "state"),
      StartUtc = Date(i, "startTime"),
      EndUtc = Date(i, "endTime"),
      CancelledBy = Str(i, "cancelledBy"),
      StatusDetails = Str(i, "statusDetails"),
      MachineId = Str(i, "machineId"),
      ComputerDnsName = Str(i, "computerDnsName"),
      TriggeringAlertId = Str(i, "triggeringAlertId")
   };

   /// <summary>Parses remediation activities.</summary>
   public static List<DefenderRemediationActivity> ParseRemediationActivities(string json) =>
      Values(Parse(json)).Select(r => new DefenderRemediationActivity
      {
         Id = Str(r, "id"),
         Title = Str(r, "title"),
         Description = Str(r, "description"),
         Category = Str(r, "category"),
         Type = Str(r, "type"),
         Status = Str(r, "status"),
         Priority = Str(r, "priority"),
         CreatedUtc = Date(r, "createdOn"),
         DueUtc = Date(r, "dueOn"),
         StatusLastModifiedUtc = Date(r, "statusLastModifiedOn"),
         CompletionMethod = Str(r, "completionMethod"),
         CompleterEmail = Str(r, "completerEmail"),
         RequesterEmail = Str(r, "requesterEmail"),
         RequesterNotes = Str(r, "requesterNotes"),
         RelatedComponent = Str(r, "relatedComponent"),
         ProductId = Str(r, "productId"),
         VendorId = Str(r, "vendorId"),
         RecommendedVersion = Str(r, "recommendedVersion"),
         RecommendedVendor = Str(r, "recommendedVendor"),
         RecommendedProgram = Str(r, "recommendedProgram"),
         Scid = Str(r, "scid"),
         TargetDevices = Long(r, "targetDevices"),
         FixedDevices = Long(r, "fixedDevices"),
         RbacGroupNames = Strings(r["rbacGroupNames"])
      }).ToList();

   /// <summary>Parses Defender indicators of compromise.</summary>
   public static List<DefenderIndicator> ParseIndicators(string json) =>
      Values(Parse(json)).Select(i => new DefenderIndicator
      {
         Id = Str(i, "id"),
         IndicatorValue = Str(i, "indicatorValue"),
         IndicatorType = Str(i, "indicatorType"),
         Action = Str(i, "action"),
         Title = Str(i, "title"),
         Description = Str(i, "description"),
         Severity = Str(i, "severity"),
         RecommendedActions = Str(i, "recommendedActions"),
         Application = Str(i, "application"),
         Source = Str(i, "source"),
         SourceType = Str(i, "sourceType"),
         CreatedBy = Str(i, "createdBy"),
         CreatedByDisplayName = Str(i, "createdByDisplayName"),
         CreatedUtc = Date(i, "creationTimeDateTimeUtc"),
         ExpirationUtc = Date(i, "expirationTime"),
         LastUpdateUtc = Date(i, "lastUpdateTime"),
         LastUpdatedBy = Str(i, "lastUpdatedBy"),
         GenerateAlert = Bool(i, "generateAlert"),
         RbacGroupNames = Strings(i["rbacGroupNames"])
      }).ToList();

   /// <summary>Maps one file entity.</summary>
   public static DefenderFileInfo ParseFile(string json)
   {
      // Numeric and boolean fields accept JSON numbers and booleans or their string forms, and are
      // null when unparsable.
      var document = Parse(json);

      return new DefenderFileInfo
      {
         Sha1 = Str(document, "sha1"),
         Sha256 = Str(document, "sha256"),
         Md5 = Str(document, "md5"),
         GlobalPrevalence = Long(document, "globalPrevalence"),
         GlobalFirstObservedUtc = Date(document, "globalFirstObserved"),
         GlobalLastObservedUtc = Date(document, "globalLastObserved"),
         Size = Long(document, "size"),
         FileType = Str(document, "fileType"),
         IsPeFile = Bool(document, "isPeFile"),
         FilePublisher = Str(document, "filePublisher"),
         FileProductName = Str(document, "fileProductName"),
         Signer = Str(document, "signer"),
         Issuer = Str(document, "issuer"),
         SignerHash = Str(document, "signerHash"),
         IsValidCertificate = Bool(document, "isValidCertificate"),
         DeterminationType = Str(document, "determinationType"),
         DeterminationValue = Str(document, "determinationValue")
      };
   }

   /// <summary>Overlays the fileStatistics fields onto a parsed file entity.</summary>
   public static void ApplyFileStatistics(DefenderFileInfo file, string json)
   {
      // The org fields and TopFileNames are overwritten even when the statistics lack them, which
      // sets them to null or to an empty list.
      var statistics = Parse(json);
      file.OrgPrevalence = Long(statistics, "orgPrevalence");
      file.OrgFirstSeenUtc = Date(statistics, "orgFirstSeen");
      file.OrgLastSeenUtc = Date(statistics, "orgLastSeen");
      file.TopFileNames = Strings(statistics["topFileNames"]);

      // The global fields only fill what the file entity left empty.
      file.GlobalPrevalence ??= Long(statistics, "globalPrevalence");
      // ??= leaves any value already parsed from the file entity in place.
      file.GlobalFirstObservedUtc ??= Date(statistics, "globalFirstObserved");
      file.GlobalLastObservedUtc ??= Date(statistics, "globalLastObserved");
   }

   /// <summary>Maps one IP address statistics payload; the requested address stands in when the payload carries none.</summary>
   public static DefenderIpStatistics ParseIpStatistics(string json, string ipAddress, int lookBackHours)
   {
      var document = Parse(json);

      // lookBackHours is not in the payload and is copied from the caller's argument.
      return new DefenderIpStatistics
      {
         IpAddress = Str(document, "ipAddress") ?? ipAddress,
         OrgPrevalence = Long(document, "orgPrevalence"),
         OrgFirstSeenUtc = Date(document, "orgFirstSeen"),
         OrgLastSeenUtc = Date(document, "orgLastSeen"),
         LookBackHours = lookBackHours
      };
   }

   /// <summary>Maps a machine list or a single machine record; records without an ID are skipped.</summary>
   public static List<DefenderMachine> ParseMachines(string json)
   {
      var document = Parse(json);
      // A body with a "value" array is treated as a list, and any other body as one machine
      // record, so both endpoints share one mapping.
      var values = document["value"] is JArray
         ? Values(document)
         : new[] { document };

      // Records without an id are dropped, so a single-object body lacking "id" yields an empty
      // list.
      return values
         .Where(m => Str(m, "id") is not null)
         .Select(m => new DefenderMachine
         {
            Id = Str(m, "id"),
            ComputerDnsName = Str(m, "computerDnsName"),
            FirstSeenUtc = Date(m, "firstSeen"),
            LastSeenUtc = Date(m, "lastSeen"),
            OsPlatform = Str(m, "osPlatform"),
            Version = Str(m, "version"),
            OsBuild = Long(m, "osBuild"),
            HealthStatus = Str(m, "healthStatus"),
            OnboardingStatus = Str(m, "onboardingStatus"),
            RiskScore = Str(m, "riskScore"),
            ExposureLevel = Str(m, "exposureLevel"),
            LastIpAddress = Str(m, "lastIpAddress"),
            LastExternalIpAddress = Str(m, "lastExternalIpAddress"),
            IsAadJoined = Bool(m, "isAadJoined"),
            AadDeviceId = Str(m, "aadDeviceId"),
            RbacGroupName = Str(m, "rbacGroupName"),
            MachineTags = Strings(m["machineTags"])
         })
         .ToList();
   }

   /// <summary>The number of objects in the payload's value array.</summary>
   public static int CountValues(string json) => Values(Parse(json)).Count();

   /// <summary>The hunting result rows.</summary>
   public static List<JObject> HuntingRows(string json)
   {
      // Unlike Parse, a blank body yields an empty list here instead of throwing.
      if (string.IsNullOrWhiteSpace(json))
         return [];

      var document = Parse(json);
      // The bare-array test comes first, so a top-level array is never indexed by name; otherwise
      // the first of Results, results or value that is an array is used.
      var rows = document as JArray ?? document["Results"] as JArray ?? document["results"] as JArray
         ?? document["value"] as JArray;

      // Rows that are not objects are dropped, and a row is replaced by its AdditionalData object
      // only when that node is an object.
      return rows is null
         ? []
         : rows.OfType<JObject>()
            // Some backends wrap every row in an AdditionalData node.
            .Select(r => (r["AdditionalData"] ?? r["additionalData"]) as JObject ?? r)
            .ToList();
   }

   /// <summary>The hunting schema as column names in the backend's delivery order.</summary>
   public static List<DefenderHuntingColumn> HuntingSchema(string json)
   {
      if (string.IsNullOrWhiteSpace(json))
         return [];

      var document = Parse(json);
      // When neither casing is present, Objects receives null and the schema is empty.
      var columns = document["Schema"] as JArray ?? document["schema"] as JArray;

      // Upper-case keys are tried before lower-case ones, and columns without a name are dropped.
      return Objects(columns)
         .Select(c => new DefenderHuntingColumn { Name = Str(c, "Name") ?? Str(c, "name"), Type = Str(c, "Type") ?? Str(c, "type") })
         .Where(c => c.Name is not null)
         .ToList();
   }

   /// <summary>One hunting cell rendered as text, or null when the column is absent.</summary>
   public static string Cell(JObject row, string column)
   {
      // Column names match without regard to case, taking the first match. Object and array cells
      // fall through to Scalar's default case and come back as JSON text.
      var property = row.Properties().FirstOrDefault(p => p.Name.Equals(column, StringComparison.OrdinalIgnoreCase));

      return property is not null && property.Value.Type != JTokenType.Null ? Scalar(property.Value) : null;
   }

   public static JToken Parse(string json)
   {
      // Every public parser except the hunting helpers, which check first, fails on a blank body
      // through this check.
      if (string.IsNullOrWhiteSpace(json))
         throw new InvalidOperationException("Microsoft returned an empty response.");

      // DateParseHandling.None keeps timestamps as strings, so Date alone decides how they parse
      // and Scalar returns the text as sent.
      using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };

      return JToken.ReadFrom(reader);
   }

   /// <summary>
   /// Yields nothing when the root is null or has no "value" array.
   /// </summary>
   private static IEnumerable<JToken> Values(JToken root) => Objects(root?["value"]);

   /// <summary>
   /// A token that is not an array yields an empty sequence; only object elements are passed on.
   /// </summary>
   private static IEnumerable<JToken> Objects(JToken array) =>
      array is JArray items
         ? items.Where(t => t is JObject)
         : Enumerable.Empty<JToken>();

   /// <summary>
   /// A missing "comments" array gives an empty list, never null.
   /// </summary>
   private static List<DefenderComment> Comments(JToken root) =>
      Objects(root["comments"])
         .Select(c => new DefenderComment { Comment = Str(c, "comment"), CreatedBy = Str(c, "createdByDisplayName"), CreatedUtc = Date(c, "createdDateTime") })
         .ToList();

   private static string Str(JToken token, string name)
   {
      // Reading from anything but an object gives null, so callers can pass missing nested groups
      // directly.
      var value = token is JObject obj ? obj[name] : null;
      if (value is null || value.Type is JTokenType.Null or JTokenType.Object or JTokenType.Array)
         return null;

      // Numbers and booleans become invariant text, so downstream parsers see for example "1500"
      // and "true".
      var text = Scalar(value);

      // An empty string counts as absent, just like a missing field.
      return string.IsNullOrEmpty(text) ? null : text;
   }

   /// <summary>Flat catalogs and hunting cells carry arbitrary typed values; render every scalar for display.</summary>
   private static string Scalar(JToken value) => value.Type switch
   {
      JTokenType.Boolean => (bool)value ? "true" : "false",
      JTokenType.Float => ((double)value).ToString(CultureInfo.InvariantCulture),
      JTokenType.Integer => ((long)value).ToString(CultureInfo.InvariantCulture),
      _ => value.ToString()
   };

   /// <summary>
   /// Always returns a new list: non-arrays give an empty one, while nulls, containers and empty
   /// strings are skipped.
   /// </summary>
   private static List<string> Strings(JToken array) =>
      array is JArray items
         ? items
            .Where(t => t is not null && t.Type != JTokenType.Null && t is JValue)
            .Select(Scalar).Where(s => !string.IsNullOrEmpty(s)).ToList()
         : [];

   /// <summary>
   /// Text that does not parse as a timestamp gives null, not an exception.
   /// </summary>
   private static DateTime? Date(JToken token, string name) =>
      Str(token, name) is { } text && DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var value)
         ? value.UtcDateTime
         : null;

   /// <summary>
   /// A JSON float of 1500.0 renders as "1500" and parses, while 12.5 renders as "12.5" and gives
   /// null.
   /// </summary>
   private static long? Long(JToken token, string name) =>
      long.TryParse(Str(token, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : null;

   /// <summary>
   /// Values outside the int range fail to parse and give null.
   /// </summary>
   private static int? Int(JToken token, string name) =>
      int.TryParse(Str(token, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : null;

   /// <summary>
   /// Accepts "true" or "false" in any case, including JSON booleans that Scalar rendered; anything
   /// else gives null.
   /// </summary>
   private static bool? Bool(JToken token, string name) => bool.TryParse(Str(token, name), out var value) ? value : null;

   /// <summary>
   /// These are the keys ParseEvidence maps directly from the entity. A new directly mapped shared
   /// column must be added here too, or it will also appear as a flat property.
   /// </summary>
   private static readonly HashSet<string> CommonEvidenceFields = new(StringComparer.Ordinal)
   {
      "@odata.type", "createdDateTime", "verdict", "remediationStatus",
      "remediationStatusDetails", "roles", "detailedRoles", "tags"
   };
}
