/*
 * Serves bot requests for an organization. It fetches paged conversation history and single log
 * details from an external history service whose endpoint and API key sit in the organization
 * owner's bot-policy settings, and it turns one history page into an Excel report. It reads and
 * saves the MCP server policy by combining a global record held under user 1 with an optional
 * per-organization record. It seeds the global servers once from a legacy settings blob and
 * reconciles them against a desired list. The last methods look up customers in the caller's user
 * tree, either as AI-flagged notes or as matches on company id or company name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base.Bot.Policy;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JsonSerializer = System.Text.Json.JsonSerializer;
using UserInfo = TalleRex.EnterpriseServer.Base.Users.UserInfo;

namespace TalleRex.EnterpriseServer.Code.Bot
{
    public partial class BotController : IBotController
    {
        /// <summary>
        /// Validates the AAD id against the organization and reads the owner's bot-policy settings.
        /// A missing settings record, a blank key or a blank endpoint each throws
        /// InvalidOperationException before any request is made. It then sends a GET with the key
        /// in X-API-Key and deserializes the body case-insensitively into the paged result. An HTTP
        /// failure is logged and rethrown, and the export method below reuses this call.
        /// </summary>
        public async Task<ConversationHistoryResultPaged> GetBotHistoryPaged(
            int itemId,
            string aadObjectId,
            int pageNumber,
            int? pageSize,
            DateTime? startDate,
            DateTime? endDate,
            string searchQuery)
        {
            // The task is disposed in the outer finally, so every exit closes it, including the
            // validation throws that happen before any HTTP call.
            var task = _taskManager.StartTask("BOT", "GetBotHistory", aadObjectId);
            try
            {
            // The organization's UserId identifies the owner account whose BOT_POLICY settings
            // hold the history endpoint and key.
            var org = _orgController.GetOrganization(itemId);

            // The AAD object must belong to the organization before the policy is read
            // or the history service is called.
            CheckAadObjectBelongsToOrganization(itemId, aadObjectId);

            // Settings are per owner, so every organization owned by the same user shares one
            // history endpoint and key.
            var userSettings
                = _userController.GetUserSettings(org.UserId, UserSettings.BOT_POLICY);

            if (userSettings is null)
            {
                _taskManager.Write("Bot Policy Settings: Not Found.");
                throw new InvalidOperationException("Please enable Settings -> Policies -> Bot policy");
            }

            var apiKey = userSettings[UserSettings.BOT_POLICY_GET_HISTORY_API_KEY];
            if (string.IsNullOrWhiteSpace(apiKey))
            {
                _taskManager.Write("Get History APi key: Not Found.");
                throw new InvalidOperationException("Please put Get history Api key Settings -> Policies -> Bot policy");
            }


            var endpoint = userSettings[UserSettings.BOT_POLICY_GET_HISTORY_API_ENDPOINT];
            if (string.IsNullOrWhiteSpace(endpoint))
            {
                _taskManager.Write("Get History APi Endpoint: Not Found.");
                throw new InvalidOperationException("Please put Get history Api Endpoint Settings -> Policies -> Bot policy");
            }

            _taskManager.Write("Fetching Bot History");

            // The AAD id and page number are always sent, and each optional filter is appended
            // only when supplied. Example: endpoint E, id X, page 2, pageSize 50 and search "a b"
            // give E/api/history?aadObjectId=X&pageNumber=2&pageSize=50&searchQuery=a%20b.
            var uri = new StringBuilder($"{endpoint}/api/history?aadObjectId={aadObjectId}&pageNumber={pageNumber}");

            if (pageSize.HasValue)
            {
                uri.Append($"&pageSize={pageSize}");
            }

            if (startDate.HasValue)
            {
                // Only the calendar date is sent, so any time of day on startDate or endDate is
                // dropped.
                uri.Append($"&startDate={startDate.Value:yyyy-MM-dd}");
            }

            if (endDate.HasValue)
            {
                uri.Append($"&endDate={endDate.Value:yyyy-MM-dd}");
            }

            // Only null or empty searches are omitted, so a whitespace-only query is still escaped
            // and sent.
            if (!string.IsNullOrEmpty(searchQuery))
            {
                uri.Append($"&searchQuery={Uri.EscapeDataString(searchQuery)}");
            }

            var request = new HttpRequestMessage(HttpMethod.Get, uri.ToString());
            // The key travels as a request header rather than in the query string.
            request.Headers.Add("X-API-Key", apiKey);
            // Only HttpRequestException is logged here. A timeout surfaces as a cancellation
            // exception that passes straight through, and the outer finally still disposes the
            // task.
            try
            {
                // Create an HttpClient instance
                using (var _httpClient = new HttpClient())
                {
                    // Set timeout to 60 seconds
                    _httpClient.Timeout = TimeSpan.FromSeconds(60);

                    // Send the request
                    HttpResponseMessage response = await _httpClient.SendAsync(request);

                    // Check if the request was successful
                    response.EnsureSuccessStatusCode();

                    // Read and return the response content
                    _taskManager.Write("Successfully Fetched Bot History");
                    var body = await response.Content.ReadAsStringAsync();
                    // A JSON body of null deserializes to null, and that null is returned as is.
                    return JsonSerializer.Deserialize<ConversationHistoryResultPaged>(body, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                }
            }
            catch (HttpRequestException ex)
            {
                // Handle any errors during the request
                _taskManager.WriteError(ex);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
            }
            finally
            {
                task?.Dispose();
            }
        }

        /// <summary>
        /// Acts as the organization-membership gate used by both history methods. It throws
        /// ArgumentException when the id is blank, when no account matches the id, or when the
        /// matching account's ItemId differs from itemId.
        /// </summary>
        private void CheckAadObjectBelongsToOrganization(int itemId, string aadObjectId)
        {
            if (string.IsNullOrWhiteSpace(aadObjectId))
            {
                throw new ArgumentException("An Azure AD object id of a user in the organization is required.", nameof(aadObjectId));
            }

            var account = _exchServerController.GetAccountByAzureObjectId(aadObjectId);
            if (account is null || account.ItemId != itemId)
            {
                throw new ArgumentException($"No user with Azure AD object id {aadObjectId} found in the organization.");
            }
        }

        /// <summary>
        /// Fetches one log entry by id. Unlike the paged call, the owner's AAD id is known only
        /// once the response arrives, so the membership check runs on the returned data instead of
        /// before the request.
        /// </summary>
        public async Task<ConversationHistoryItemDetails> GetBotHistoryDetails(
            int itemId,
            int logId
        )
        {
            var task = _taskManager.StartTask("BOT", "GetBotHistory", logId);
            try
            {
            // The settings and endpoint checks repeat those of the paged call, with the same
            // messages and exceptions.
            var org = _orgController.GetOrganization(itemId);
            var userSettings
                = _userController.GetUserSettings(org.UserId, UserSettings.BOT_POLICY);

            if (userSettings is null)
            {
                _taskManager.Write("Bot Policy Settings: Not Found.");
                throw new InvalidOperationException("Please enable Settings -> Policies -> Bot policy");
            }

            var apiKey = userSettings[UserSettings.BOT_POLICY_GET_HISTORY_API_KEY];
            if (string.IsNullOrWhiteSpace(apiKey))
            {
                _taskManager.Write("Get History APi key: Not Found.");
                throw new InvalidOperationException("Please put Get history Api key Settings -> Policies -> Bot policy");
            }


            var endpoint = userSettings[UserSettings.BOT_POLICY_GET_HISTORY_API_ENDPOINT];
            if (string.IsNullOrWhiteSpace(endpoint))
            {
                _taskManager.Write("Get History APi Endpoint: Not Found.");
                throw new InvalidOperationException("Please put Get history Api Endpoint Settings -> Policies -> Bot policy");
            }

            _taskManager.Write("Fetching Bot History Detail");

            // logId is an int, so the path segment needs no escaping.
            var uri = new StringBuilder($"{endpoint}/api/history/details/{logId}");

            var request = new HttpRequestMessage(HttpMethod.Get, uri.ToString());
            request.Headers.Add("X-API-Key", apiKey);
            try
            {
                // Create an HttpClient instance
                using (var _httpClient = new HttpClient())
                {
                    // Set timeout to 60 seconds
                    _httpClient.Timeout = TimeSpan.FromSeconds(60);

                    // Send the request
                    HttpResponseMessage response = await _httpClient.SendAsync(request);

                    // Check if the request was successful
                    response.EnsureSuccessStatusCode();

                    // Read and return the response content
                    _taskManager.Write("Successfully Fetched Bot History Detail");
                    var body = await response.Content.ReadAsStringAsync();
                    var result = JsonSerializer.Deserialize<ConversationHistoryItemDetails>(body, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

                    // The detail is only returned when its owner belongs to the organization.
                    if (result is null || string.IsNullOrWhiteSpace(result.AadObjectId))
                    {
                        throw new InvalidOperationException("The history service did not return the owner of the log entry.");
                    }

                    // An owner outside the organization raises ArgumentException, which the
                    // HttpRequestException handler does not catch, so the detail is never
                    // returned.
                    CheckAadObjectBelongsToOrganization(itemId, result.AadObjectId);
                    return result;
                }
            }
            catch (HttpRequestException ex)
            {
                // Handle any errors during the request
                _taskManager.WriteError(ex);
                throw;
            }
            }
            finally
            {
                task?.Dispose();
            }
        }
        /// <summary>
        /// Builds an Excel workbook from exactly the one page that GetBotHistoryPaged returns for
        /// these filters, so it inherits the same validation and membership check. The header row
        /// comes first, each history item then gets its own row, and column widths are gathered
        /// across all rows before the report bytes are generated.
        /// </summary>
        public async Task<byte[]> GetBotHistoryExcelData(
            int itemId,
            string aadObjectId,
            int pageNumber,
            int? pageSize,
            DateTime? startDate,
            DateTime? endDate,
            string searchQuery)
        {
            var botConversationHistory = await GetBotHistoryPaged(itemId, aadObjectId, pageNumber, pageSize, startDate, endDate, searchQuery);
            var simpleGraphics = _exchServerController.GetSimpleGraphics(GraphicsUnit.Pixel);
            var simpleFont = _exchServerController.GetSimpleFont();
            // There are ten headers. Each item's values list below must keep this order and count
            // so that cells line up under their headers.
            var cells = new List<string>
            {
                "User Message",
                "Bot Message",
                "Used Prompts",
                "Planner",
                "Exceptions",
                "Total Prompt Tokens",
                "Breakdown Of Prompt Tokens",
                "Total Completion Tokens",
                "Breakdown Of Completion Tokens",
                "Date Time"
            };

            // Row indexes are unsigned and start at 1. The header takes row 1 and the first item
            // takes row 2.
            var nextIdx = 1U;

            var headerRow = _exchServerController.SingleRow(
                simpleGraphics,
                simpleFont,
                out var totalFirstRow,
                nextIdx,
                cells.ToArray()
            );

            // Starts the column widths from the header. Each item row's widths are merged into it
            // and the result is passed to the report generator.
            var totalWidths = totalFirstRow;

            nextIdx++;

            var rows = new List<Row>();

            foreach (var item in botConversationHistory.Items)
            {
                // These defaults are shown when an item recorded no prompts or when no planner
                // steps can be found.
                var usedPrompts = "No Prompts Used";
                var planner = "No Steps Recorded";

                if (!String.IsNullOrEmpty(item.UsedPrompts))
                {
                    // UsedPrompts holds a JSON string whose content is itself JSON. The first call
                    // unwraps the outer string, the second parses the inner JSON, and
                    // re-serializing indents it. A value not encoded that way throws here and
                    // aborts the whole export.
                    usedPrompts = JsonConvert.SerializeObject(JsonConvert.DeserializeObject(JsonConvert.DeserializeObject<string>(item.UsedPrompts)), Formatting.Indented);
                    // JObject.Parse needs an object at the top level. Planner steps are read from
                    // externalInformation.context.stepsTaken with each "//////" turned into a
                    // newline, and any missing level keeps the default text.
                    planner = JObject.Parse(usedPrompts)["externalInformation"]?["context"]?["stepsTaken"]?.ToString().Replace("//////", "\n") ?? planner;
                }

                var values = new List<string>()
                {
                    item.UserMessage ?? "No User Message",
                    item.BotMessage ?? "No Bot Message",
                    usedPrompts,
                    planner,
                    JsonConvert.SerializeObject(item.Exceptions ?? new List<string>(), Formatting.Indented),
                };

                // Both token totals are written as plain decimal strings in the
                // culture-independent integer form.
                values.Add(item.TotalPromptTokens.ToString());

                // Both breakdown columns read the same PromptUsageInfos list. The flag is true for
                // the column headed Breakdown Of Prompt Tokens.
                values.Add(FormatUsageInfo(item.PromptUsageInfos, true));

                values.Add(item.TotalCompletionTokens.ToString());

                // The flag is false for the column headed Breakdown Of Completion Tokens.
                values.Add(FormatUsageInfo(item.PromptUsageInfos, false));

                // "G" is the current culture's short date plus long time pattern. A null DateTime
                // falls back to the text shown.
                values.Add(item.DateTime?.ToString("G") ?? "No Date Provided");

                // Every cell goes through SplitInto with 32000, including the numeric ones. Excel
                // caps a cell at 32,767 characters, so this bound sits below that limit.
                for (var index = 0; index < values.Count; index++)
                {
                    values[index] = SplitInto(values[index], 32000);
                }

                // Item rows use the multi-line cell variant because indented JSON and planner
                // steps contain newlines, while the header row uses the single-line builder.
                var row =
                    _exchServerController.SingleRowMultiLineCellValues(
                        simpleGraphics,
                        simpleFont,
                        out var lastRowWidths,
                        nextIdx,
                        values.ToArray()
                    );

                // Column widths from this row are merged with the running totals, so a long value
                // in a later row can still widen its column.
                _exchServerController.MergeColumnInfo(totalWidths, lastRowWidths);

                rows.Add(row);

                nextIdx++;
            }

            var result
                = _exchServerController.GenerateExcelReportGeneral(
                    "Chat History Report",
                    headerRow,
                    rows.ToArray(),
                    totalWidths
                );


            return result;
        }

        /// <summary>
        /// Runs the legacy backfill first so that the server list is populated. Enabled is true
        /// when either the global or the organization flag reads "true", so an organization cannot
        /// switch off a globally enabled policy. Example: global "false" and organization "TRUE"
        /// give Enabled true. Servers are returned without secrets.
        /// </summary>
        public async Task<McpServerPolicyOptions> GetMcpServerPolicyOptions(int organizationUserId)
        {
            await EnsureMcpServersBackfilledFromLegacyBlob();

            // User id 1 and any id of zero or below mean global scope. For example, 5 is
            // organization-scoped, while 1 and 0 both read only the global record.
            bool isOrganizationScoped = organizationUserId > 0 && organizationUserId != 1;

            var globalSettings = _userController.GetUserSettingsBehalfOfUser(
                1,
                UserSettings.MCP_SERVER_POLICY);

            var organizationSettings = isOrganizationScoped
                ? _userController.GetUserSettingsBehalfOfUser(
                    organizationUserId,
                    UserSettings.MCP_SERVER_POLICY)
                : null;

            var enabled = ParseEnabledFlag(globalSettings);
            var orgEnabled = ParseEnabledFlag(organizationSettings);

            // In global scope the server query is given 0 instead of the user id.
            var servers = await _mcpServersController.GetEffectiveMcpServers(
                isOrganizationScoped ? organizationUserId : 0,
                includeSecret: false);

            return new McpServerPolicyOptions
            {
                Enabled = enabled || orgEnabled,
                Servers = servers,
            };
        }

        /// <summary>
        /// Writes the enabled flag into a fresh settings record for the organization user, or for
        /// user 1 in global scope. It then saves the organization's server list or reconciles the
        /// global catalog. A null options object or a null server list is treated as empty.
        /// </summary>
        public async Task<McpServerPolicyOptions> SaveMcpServerPolicyOptions(
            int userId,
            McpServerPolicyOptions options)
        {
            if (options == null)
            {
                options = new McpServerPolicyOptions();
            }

            // Uses the same scope rule as GetMcpServerPolicyOptions, so a save and the read that
            // follows it address the same record.
            var isOrganizationScoped = userId > 0 && userId != 1;
            var settingsUserId = isOrganizationScoped ? userId : 1;

            var settings = new UserSettings
            {
                UserId = settingsUserId,
                SettingsName = UserSettings.MCP_SERVER_POLICY,
            };

            // The flag is stored as the lowercase text "true" or "false", which ParseEnabledFlag
            // reads back case-insensitively.
            settings[UserSettings.MCP_SERVER_POLICY_ENABLED] = options.Enabled ? "true" : "false";

            _userController.UpdateUserSettings(settings);

            if (isOrganizationScoped)
            {
                await _mcpServersController.SaveOrganizationMcpServers(
                    userId,
                    options.Servers ?? new List<McpServerPolicyItem>());
            }
            else
            {
                // A global save deletes every global server missing from the list, so sending an
                // empty list removes them all.
                await ReconcileGlobalCatalog(options.Servers ?? new List<McpServerPolicyItem>());
            }

            // Return the persisted, reconciled config.
            return await GetMcpServerPolicyOptions(userId);
        }

        // Mirror a desired global server list into the MCP servers: remove any server
        // absent from the desired list, update existing ones and add the rest.
        private async Task ReconcileGlobalCatalog(List<McpServerPolicyItem> desired)
        {
            // Ids of zero or below are treated as new. Example: existing {1,2,3} and desired [2,
            // 0, 7] delete 1 and 3, update 2, and add both 0 and 7, since 7 is not among the
            // existing ids.
            var existing = await _mcpServersController.GetMcpServers(1);
            var currentIds = existing.Select(s => s.Id).ToHashSet();
            var desiredIds = desired.Where(s => s.Id > 0).Select(s => s.Id).ToHashSet();

            // Deletes run before the updates and adds. A duplicated id in the desired list is
            // updated once for each occurrence.
            foreach (var id in currentIds.Except(desiredIds))
            {
                await _mcpServersController.DeleteMcpServer(1, id);
            }

            foreach (var server in desired)
            {
                if (server.Id > 0 && currentIds.Contains(server.Id))
                {
                    await _mcpServersController.UpdateMcpServer(1, server);
                }
                else
                {
                    await _mcpServersController.AddMcpServer(1, server);
                }
            }
        }

        /// <summary>
        /// Returns false for null settings or for any value other than "true" in any casing. For
        /// example, "True" gives true, while "yes" and a missing key give false.
        /// </summary>
        private static bool ParseEnabledFlag(UserSettings settings)
        {
            return settings != null
                && string.Equals(
                    settings[UserSettings.MCP_SERVER_POLICY_ENABLED],
                    "true",
                    StringComparison.OrdinalIgnoreCase);
        }

        // Seeds the global MCP servers once from the legacy settings blob; does nothing
        // when servers already exist.
        private async Task EnsureMcpServersBackfilledFromLegacyBlob()
        {
            // Runs on every policy read, but once any global server exists it returns immediately
            // and never reads the legacy blob again.
            var existing = await _mcpServersController.GetMcpServers(1);
            if (existing.Count > 0)
            {
                return;
            }

            // The legacy server list is stored as JSON text under MCP_SERVER_POLICY_SERVERS in
            // user 1's MCP_SERVER_POLICY settings. A missing settings record yields null through
            // the conditional access.
            var raw = _userController.GetUserSettingsBehalfOfUser(
                1,
                UserSettings.MCP_SERVER_POLICY)?[UserSettings.MCP_SERVER_POLICY_SERVERS];

            if (string.IsNullOrWhiteSpace(raw))
            {
                return;
            }

            List<McpServerPolicyItem> legacy;
            try
            {
                legacy = JsonSerializer.Deserialize<List<McpServerPolicyItem>>(
                    raw,
                    new JsonSerializerOptions { PropertyNameCaseInsensitive = true })
                    ?? new List<McpServerPolicyItem>();
            }
            catch
            {
                // Malformed legacy JSON skips the seeding without any error. Because nothing is
                // added, the next read attempts the backfill again.
                return;
            }

            // Each legacy item is added as it was deserialized, including any id it carries.
            foreach (var server in legacy)
            {
                await _mcpServersController.AddMcpServer(1, server);
            }
        }

        /// <summary>
        /// Returns the notes that the data provider yields for the calling user and this customer,
        /// so any filtering happens in that call and not here. It logs the note count, then each
        /// note's id, its update time and a short preview of its text.
        /// </summary>
        public List<AIFlaggedNote> GetAIFlaggedNotesByCustomerId(int customerId)
        {
            using (_taskManager.StartTask("BOT", "GetAIFlaggedNotesByCustomerId"))
            {
                _taskManager.WriteParameter("CustomerId", customerId);

                try
                {
                    _taskManager.Write($"Querying AI-flagged notes for CustomerId={customerId} (stored proc enforces both customer toggle ON and per-note flag ON)");

                    // The list is fully built before the return inside the using block, so the
                    // reader is disposed only after every row has been read.
                    using (var reader = _dataProvider.GetAIFlaggedNotesByUserId(_securityContext.User.UserId, customerId))
                    {
                        var notes = ObjectUtils.CreateListFromDataReader<AIFlaggedNote>(reader).ToList();

                        if (notes.Count == 0)
                        {
                            _taskManager.Write(
                                $"No AI-flagged notes found for CustomerId={customerId}. Either the customer toggle (UseDocNotesInAI) is OFF, no notes have UseInAIDecisionMaking=ON, or the customer has no notes at all.");
                        }
                        else
                        {
                            _taskManager.Write(
                                $"Found {notes.Count} AI-flagged note(s) for CustomerId={customerId}. " +
                                $"Note IDs: [{string.Join(", ", notes.Select(n => n.Id))}]");
                            foreach (var n in notes)
                            {
                                // A null NoteText makes the length test false, so the preview
                                // stays null. A 150-character note becomes its first 100
                                // characters followed by "...".
                                var preview = n.NoteText?.Length > 100 ? n.NoteText.Substring(0, 100) + "..." : n.NoteText;
                                _taskManager.Write(
                                    $"  Note ID={n.Id}, Updated={n.UpdatedDate:yyyy-MM-dd HH:mm}, Preview: {preview}");
                            }
                        }

                        return notes;
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Logs both filters, selects the matching customers from the caller's user tree and logs
        /// how many of the fetched users matched. Errors are logged and rethrown.
        /// </summary>
        public List<ConnectWiseCompanyCustomer> GetCustomersByConnectWiseCompany(string companyIdentifier, string companyName)
        {
            using (_taskManager.StartTask("BOT", "GetCustomersByConnectWiseCompany"))
            {
                _taskManager.WriteParameter("CompanyIdentifier", companyIdentifier);
                _taskManager.WriteParameter("CompanyName", companyName);

                try
                {
                    // Returns every customer the caller can see that belongs to the company,
                    // regardless of the UseDocNotesInAI flag.
                    var users = _userController.GetUsers(_securityContext.User.UserId, true, false, false);

                    var customers = SelectConnectWiseCompanyCustomers(users, companyIdentifier, companyName);

                    _taskManager.Write($"{customers.Count} of {users.Count} customers belong to '{companyIdentifier}' / '{companyName}'");

                    return customers;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }


        /// <summary>
        /// From <paramref name="users"/>, keeps the customer rows (peer users excluded) whose
        /// ConnectWise company id equals <paramref name="companyIdentifier"/> or whose company
        /// name equals <paramref name="companyName"/> (both case-insensitive), and keeps the
        /// three fields surfaced to the AI for disambiguation. Null/blank filters are skipped.
        /// </summary>
        internal static List<ConnectWiseCompanyCustomer> SelectConnectWiseCompanyCustomers(
            IEnumerable<UserInfo> users,
            string companyIdentifier,
            string companyName)
        {
            // Normalize once rather than per user.
            var identifier = companyIdentifier?.Trim();
            // Trimming happens on both sides of each comparison, so " ACME " matches "acme". A
            // null or blank filter is skipped, and when both filters are blank the result is
            // empty.
            var name = companyName?.Trim();

            // A user that matches both the id and the name is still included only once, because
            // each user is tested once in a single Where clause.
            return users
                .Where(u => u != null && !u.IsPeer)
                .Where(u => (!string.IsNullOrEmpty(identifier) && string.Equals(u.ConnectWiseCompanyId?.Trim(), identifier, StringComparison.OrdinalIgnoreCase))
                         || (!string.IsNullOrEmpty(name) && string.Equals(u.CompanyName?.Trim(), name, StringComparison.OrdinalIgnoreCase)))
                .Select(u => new ConnectWiseCompanyCustomer
                {
                    UserId = u.UserId,
                    CompanyName = u.CompanyName,
                    ConnectWiseCompanyId = u.ConnectWiseCompanyId,
                })
                .ToList();
        }

        /// <summary>
        /// Returns the UserId of the first user in the caller's tree whose CompanyName equals the
        /// given name, ignoring case. Unlike the selector above, it neither trims nor excludes
        /// peers. If several users match, the order of GetUsers decides which one is returned.
        /// </summary>
        public int? GetCustomerIdByCompanyName(string companyName)
        {
            using (_taskManager.StartTask("BOT", "GetCustomerIdByCompanyName"))
            {
                _taskManager.WriteParameter("CompanyName", companyName);

                try
                {
                    _taskManager.Write($"Looking up CYNEDEX CustomerId for CompanyName='{companyName}'");

                    // Get the customers that the current user can access.
                    var callerUserId = _securityContext.User.UserId;
                    var users = _userController.GetUsers(callerUserId, true, false, false);

                    _taskManager.Write($"Retrieved {users.Count} customers from user tree for actor UserId={callerUserId}");

                    var customer = users.FirstOrDefault(u =>
                        u.CompanyName != null &&
                        u.CompanyName.Equals(companyName, StringComparison.OrdinalIgnoreCase));

                    if (customer == null)
                    {
                        _taskManager.Write($"No customer found matching CompanyName='{companyName}'. The name may differ from the ConnectWise company name, or the customer may not be in the caller's access scope.");
                    }
                    else
                    {
                        _taskManager.Write($"Matched CompanyName='{companyName}' to CustomerId={customer.UserId} (Username='{customer.Username}', UseDocNotesInAI={customer.UseDocNotesInAI})");
                    }

                    // The result is null when no user matches, which the caller sees as no
                    // customer rather than as an error.
                    return customer?.UserId;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }
    }
}
