/*
 * Builds one BotPolicyOptions snapshot from stored settings so bot features can read their
 * configuration from a single object. GetBotPolicyOptions first loads the bot policy settings. If
 * there are none, it stops and reports the bot as disabled. Otherwise it loads the ConnectWise
 * policy settings, shortens the ConnectWise API URL to a base address, and loads the completion
 * agent models once. Every option is then filled from those sources, each with its own fallback.
 * The method keeps no state between calls, so each call reads the settings and models again
 * through _userController and _agentModelsController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.AgentModel;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Base.Bot.Policy;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Bot;

public partial class BotController : IBotController
{
    /// <summary>
    /// Returns one of two shapes: a minimal object when no bot policy is stored, or a fully
    /// populated one. The only await is the agent-model lookup; every settings read before and
    /// after it is synchronous. There is no try/catch here, so these failures reach the caller
    /// unchanged: a bad ConnectWise URL from the Uri constructor or segment indexing, malformed
    /// business-hours JSON from JsonSerializer, and a repeated runbook name from ToDictionary. Each
    /// property is read on every call with no caching, so settings changes show up the next time
    /// this method runs.
    /// </summary>
    public async Task<BotPolicyOptions> GetBotPolicyOptions()
    {
        // The same first argument, 1, is passed here, to the ConnectWise settings lookup and to
        // the agent-model lookup, so all three reads target the same owner. The returned
        // UserSettings is read by string key, through its indexer and through helpers such as
        // GetBoolOrDefault, GetInt and GetIntArray. Most keys come from UserSettings constants,
        // but some are written inline as literals.
        UserSettings botPolicy = _userController.GetUserSettingsBehalfOfUser(1, UserSettings.BOT_POLICY);

        // A null result means no bot policy is stored. Testing it first means a deployment without
        // a bot policy never touches the ConnectWise settings or the agent-model list.
        if (botPolicy is null)
        {
            // Only BotEnabled is set here. Every other property keeps whatever BotPolicyOptions
            // gives it by construction. None of the fallbacks written in the large initializer
            // below apply on this path, such as "[EBOX]", the threshold of 33 or the
            // true-by-default flags. Code that receives this object should check BotEnabled before
            // relying on any other option.
            return new BotPolicyOptions() { BotEnabled = false };
        }

        // Read only after a bot policy is known to exist. This record supplies four outputs: the
        // API URL that becomes ConnectWiseBaseUrl, plus CurrentTicketCountBoard,
        // ConnectWiseClosedTicketStatuses and ConnectWiseCompanyId. Those last three are copied
        // from the indexer with no ?? fallback, so they can be null. The record is indexed
        // directly, with no null test of its own.
        var connectWisePolicy = _userController.GetUserSettingsBehalfOfUser(1, UserSettings.CONNECT_WISE_POLICY);
        // The stored value is the full API address. Only its scheme, authority and first path
        // segment survive the trimming below.
        string cwBaseUrl = connectWisePolicy[UserSettings.CONNECT_WISE_POLICY_API_URL];
        // Starts as the raw value so that a missing URL stays null in ConnectWiseBaseUrl instead
        // of being parsed.
        string baseConnectWiseUrl = cwBaseUrl;
        // Any non-null value must be an absolute URI. Otherwise the Uri constructor throws
        // UriFormatException, and that exception propagates out of this method.
        if (cwBaseUrl != null)
        {
            // Parsing with Uri makes GetLeftPart and Segments available. The trimming below needs
            // both.
            Uri connectWiseBaseUrl = new Uri(cwBaseUrl);
            baseConnectWiseUrl = connectWiseBaseUrl.GetLeftPart(UriPartial.Authority) +
                                connectWiseBaseUrl.Segments[0] +
                                connectWiseBaseUrl.Segments[1].TrimEnd('/');
        }

        // Only completion-type models are requested. The list is fetched once and passed to every
        // GetValidAgentModelId call in the initializer below, so all model-id options for features
        // such as classification, prioritizing, security, planner, QA, sales, scheduling and
        // sentiment are checked against the same list. This is the single awaited call in the
        // method.
        List<AgentModelSettingsExt> agentModels = await _agentModelsController.GetAgentModels(1, AgentModelType.Completion);

        // GetBoolOrDefault and GetInt receive the fallback written beside each key. Boolean
        // options pass false, except these five, which pass true:
        // TicketSecurityAddRemediationTasks, TicketSecurityAgenticAnalysisShadowMode,
        // TicketSecurityAgenticPostShadowToTeams, TicketPipelineAgenticShadowMode and
        // SchedulingGroupAllOrgs. Integer options pass 0, except NegativeSentimentThreshold, which
        // passes 33. String options read through the indexer. Those ending in ?? get "Unclassified
        // Type", "Unclassified Subtype", "Unclassified Item", "[EBOX]" or string.Empty, so they
        // are never null. Those without ?? carry the stored value, null included.
        var botPolicyOptions = new BotPolicyOptions()
        {
            BotEnabled = botPolicy.GetBoolOrDefault(UserSettings.BOT_POLICY_ENABLED, false),
            FunctionAgentModelId =
                GetValidAgentModelId(botPolicy, UserSettings.BOT_POLICY_FUNCTION_AGENT_MODEL, agentModels),
            TicketPriorities = botPolicy.GetTicketPriorities(),

            TicketClassificationAgentModelId = GetValidAgentModelId(botPolicy,
                                                                    UserSettings.BOT_POLICY_TICKET_CLASSIFICATION_AGENT_MODEL,
                                                                    agentModels),
            TicketClassificationBoard =
                botPolicy[UserSettings.BOT_POLICY_TICKET_CLASSIFICATION_BOARD],
            TicketClassificationTeamsChat =
                botPolicy[UserSettings.BOT_POLICY_TICKET_CLASSIFICATION_TEAMS_CHAT],
            TicketClassificationUnclassifiedType =
                botPolicy[UserSettings.BOT_POLICY_TICKET_CLASSIFICATION_UNCLASSIFIED_TYPE] ??
                "Unclassified Type",
            TicketClassificationUnclassifiedSubType =
                botPolicy[UserSettings.BOT_POLICY_TICKET_CLASSIFICATION_UNCLASSIFIED_SUBTYPE] ??
                "Unclassified Subtype",
            TicketClassificationUnclassifiedOperationType =
                botPolicy[UserSettings.BOT_POLICY_TICKET_CLASSIFICATION_UNCLASSIFIED_ITEM] ??
                "Unclassified Item",
            TicketClassificationChangeType = botPolicy
                                             .GetBoolOrDefault(UserSettings
                                                                   .BOT_POLICY_TICKET_CLASSIFICATION_CHANGE_TYPE,
                                                               false),
            TicketClassificationAddNote = botPolicy.GetBoolOrDefault(UserSettings
                                                                             .BOT_POLICY_TICKET_CLASSIFICATION_ADD_NOTE,
                                                                     false),
            TicketClassificationSendMessage = botPolicy
                                             .GetBoolOrDefault(UserSettings
                                                                   .BOT_POLICY_TICKET_CLASSIFICATION_SEND_MESSAGE,
                                                               false),

            TicketPrioritizingBoard =
                botPolicy[UserSettings.BOT_POLICY_TICKET_PRIORITIZING_BOARD],
            TicketPrioritizingIgnoreStatuses =
                botPolicy[UserSettings.BOT_POLICY_TICKET_PRIORITIZING_IGNORE_STATUSES],
            TicketPrioritizingAgentModelId = GetValidAgentModelId(botPolicy,
                                                                  UserSettings
                                                                      .BOT_POLICY_TICKET_PRIORITIZING_AGENT_MODEL,
                                                                  agentModels),
            TicketPrioritizingTeamsChat =
                botPolicy[UserSettings.BOT_POLICY_TICKET_PRIORITIZING_TEAMS_CHAT],
            TicketPrioritizingEbox = botPolicy[UserSettings.BOT_POLICY_TICKET_PRIORITIZING_EBOX] ?? "[EBOX]",
            TicketPrioritizingChangePriority = botPolicy
                                               .GetBoolOrDefault(UserSettings
                                                                     .BOT_POLICY_TICKET_PRIORITIZING_CHANGE_PRIORITY,
                                                                 false),
            TicketPrioritizingAddNote = botPolicy
                                       .GetBoolOrDefault(UserSettings
                                                             .BOT_POLICY_TICKET_PRIORITIZING_ADD_NOTE,
                                                         false),
            TicketPrioritizingSendMessage = botPolicy
                                           .GetBoolOrDefault(UserSettings
                                                                 .BOT_POLICY_TICKET_PRIORITIZING_SEND_MESSAGE,
                                                             false),

            TicketSummaryRewriteAgentModelId = GetValidAgentModelId(botPolicy,
                                                                    UserSettings
                                                                    .BOT_POLICY_TICKET_SUMMARY_REWRITE_AGENT_MODEL,
                                                                    agentModels),
            TicketSummaryRewrite = botPolicy
                                  .GetBoolOrDefault(UserSettings.BOT_POLICY_TICKET_SUMMARY_REWRITE, false),
            TicketSummaryRewriteBoard = botPolicy[UserSettings.BOT_POLICY_TICKET_SUMMARY_REWRITE_BOARD],
            TicketSummaryRewriteAddNote = botPolicy
                                         .GetBoolOrDefault(UserSettings
                                                               .BOT_POLICY_TICKET_SUMMARY_REWRITE_ADD_NOTE,
                                                           false),
            TicketSummaryRewriteChangeOldSummary = botPolicy
                                                  .GetBoolOrDefault(UserSettings
                                                                        .BOT_POLICY_TICKET_SUMMARY_REWRITE_CHANGE_OLD_SUMMARY,
                                                                    false),
            TicketSummaryRewriteSendMessage = botPolicy
                                             .GetBoolOrDefault(UserSettings
                                                                   .BOT_POLICY_TICKET_SUMMARY_REWRITE_SEND_MESSAGE,
                                                               false),
            TicketSummaryRewriteEbox =
                botPolicy[UserSettings.BOT_POLICY_TICKET_SUMMARY_REWRITE_EBOX] ?? "[EBOX]",
            TicketSummaryRewriteTeamsChat =
                botPolicy[UserSettings.BOT_POLICY_TICKET_SUMMARY_REWRITE_TEAMS_CHAT],

            TicketAfterHoursAgentModelId =
                GetValidAgentModelId(botPolicy, UserSettings.BOT_POLICY_TICKET_AFTERHOURS_AGENT_MODEL,
                                     agentModels),
            TicketAfterHoursBoard = botPolicy[UserSettings.BOT_POLICY_TICKET_AFTERHOURS_BOARD],
            TicketAfterHoursTeamsChat =
                botPolicy[UserSettings.BOT_POLICY_TICKET_AFTERHOURS_TEAMS_CHAT],
            TicketAfterHoursBusinessHours =
                string.IsNullOrEmpty(botPolicy[UserSettings.BOT_POLICY_TICKET_AFTERHOURS_BUSINESS_HOURS])
                    ? new BusinessHours()
                    : JsonSerializer.Deserialize<BusinessHours>(
                        botPolicy[UserSettings.BOT_POLICY_TICKET_AFTERHOURS_BUSINESS_HOURS]),
            TicketAfterHoursStatus = botPolicy[UserSettings.BOT_POLICY_TICKET_AFTERHOURS_STATUS],
            TicketAfterHoursPriorities = botPolicy
                                        .GetIntArray(UserSettings.BOT_POLICY_TICKET_AFTERHOURS_PRIORITIES)
                                        .Cast<TicketPriority>()
                                        .ToArray(),
            TicketAfterHoursChangeStatus = botPolicy
                                          .GetBoolOrDefault(UserSettings
                                                                .BOT_POLICY_TICKET_AFTERHOURS_CHANGE_STATUS,
                                                            false),
            TicketAfterHoursAddNote = botPolicy
                                     .GetBoolOrDefault(UserSettings
                                                           .BOT_POLICY_TICKET_AFTERHOURS_ADD_NOTE,
                                                       false),
            TicketAfterHoursSendMessage = botPolicy
                                         .GetBoolOrDefault(UserSettings
                                                               .BOT_POLICY_TICKET_AFTERHOURS_SEND_MESSAGE,
                                                           false),
            
            TicketSecurity = botPolicy
                            .GetBoolOrDefault(UserSettings
                                                  .BOT_POLICY_TICKET_SECURITY,
                                              false),
            TicketSecurityAgentModelId = GetValidAgentModelId(botPolicy, 
                UserSettings
                    .BOT_POLICY_TICKET_SECURITY_AGENT_MODEL,
                agentModels),
            TicketSecurityTeamsChat =
                botPolicy[UserSettings.BOT_POLICY_TICKET_SECURITY_TEAMS_CHAT],
            TicketSecurityFullFeedTeamsChat =
                botPolicy[UserSettings.BOT_POLICY_TICKET_SECURITY_FULL_FEED_TEAMS_CHAT],
            TicketSecurityProcessingStatus = 
                botPolicy[UserSettings.BOT_POLICY_TICKET_SECURITY_PROCESSING_STATUS] ?? string.Empty,
            TicketSecurityProcessedStatus = 
                botPolicy[UserSettings.BOT_POLICY_TICKET_SECURITY_PROCESSED_STATUS] ?? string.Empty,
            TicketSecuritySyncUser = botPolicy
                .GetBoolOrDefault(UserSettings
                        .BOT_POLICY_TICKET_SECURITY_SYNC_USER,
                    false),
            TicketSecurityAddNote = botPolicy
                .GetBoolOrDefault(UserSettings
                        .BOT_POLICY_TICKET_SECURITY_ADD_NOTE,
                    false),
            TicketSecurityAddDiscussionNote = botPolicy
                .GetBoolOrDefault(UserSettings
                                      .BOT_POLICY_TICKET_SECURITY_ADD_DISCUSSION_NOTE,
                                  false),
            
            TicketSecurityAddRemediationTasks = botPolicy
                .GetBoolOrDefault(UserSettings
                        .BOT_POLICY_TICKET_SECURITY_ADD_REMEDIATION_TASKS,
                    true),
            
            TicketSecurityDisableCompromisedUser = botPolicy
                .GetBoolOrDefault("BotPolicyTicketSecurityDisableCompromisedUser",
                    false),
            
            TicketSecurityResetPassword = botPolicy
                .GetBoolOrDefault("BotPolicyTicketSecurityResetPassword",
                    false),

            // Email
            TicketEmailReleaseQuarantine = botPolicy
                .GetBoolOrDefault("BotPolicyTicketEmailReleaseQuarantine",
                    false),
            TicketEmailReleaseQuarantineAllowSender = botPolicy
                .GetBoolOrDefault("BotPolicyTicketEmailReleaseQuarantineAllowSender",
                    false),
            TicketEmailDeleteQuarantine = botPolicy
                .GetBoolOrDefault("BotPolicyTicketEmailDeleteQuarantine",
                    false),
            TicketEmailBlockSender = botPolicy
                .GetBoolOrDefault("BotPolicyTicketEmailBlockSender",
                    false),
            TicketEmailBlockDomain = botPolicy
                .GetBoolOrDefault("BotPolicyTicketEmailBlockDomain",
                    false),
            TicketEmailAllowSender = botPolicy
                .GetBoolOrDefault("BotPolicyTicketEmailAllowSender",
                    false),
            TicketEmailRemoveListEntry = botPolicy
                .GetBoolOrDefault("BotPolicyTicketEmailRemoveListEntry",
                    false),
            TicketEmailRemediate = botPolicy
                .GetBoolOrDefault("BotPolicyTicketEmailRemediate",
                    false),
            TicketEmailRestoreRemediated = botPolicy
                .GetBoolOrDefault("BotPolicyTicketEmailRestoreRemediated",
                    false),
            TicketEmailBlockSpamExperts = botPolicy
                .GetBoolOrDefault("BotPolicyTicketEmailBlockSpamExperts",
                    false),
            TicketEmailAllowSpamExperts = botPolicy
                .GetBoolOrDefault("BotPolicyTicketEmailAllowSpamExperts",
                    false),
            TicketEmailRemoveSpamExpertsEntry = botPolicy
                .GetBoolOrDefault("BotPolicyTicketEmailRemoveSpamExpertsEntry",
                    false),
            TicketEmailSubmitToMicrosoft = botPolicy
                .GetBoolOrDefault("BotPolicyTicketEmailSubmitToMicrosoft",
                    false),
            TicketSecurityRevokeMfaSessions = botPolicy
                .GetBoolOrDefault("BotPolicyTicketSecurityRevokeMfaSessions",
                    false),
            TicketSecurityAlertOnCompromiseSuspected = botPolicy
                .GetBoolOrDefault(UserSettings
                        .BOT_POLICY_TICKET_SECURITY_ALERT_ON_COMPROMISE_SUSPECTED,
                    false),
            TicketSecurityEvidenceScoreMin = botPolicy
                .GetInt(UserSettings
                            .BOT_POLICY_TICKET_SECURITY_EVIDENCE_SCORE_MIN,
                        0),
            TicketSecurityModelConfidenceMin = botPolicy
                .GetInt(UserSettings
                            .BOT_POLICY_TICKET_SECURITY_MODEL_CONFIDENCE_MIN,
                        0),
            TicketSecurityAgenticAnalysis = botPolicy
                .GetBoolOrDefault(UserSettings
                        .BOT_POLICY_TICKET_SECURITY_AGENTIC_ANALYSIS,
                    false),
            TicketSecurityAgenticAnalysisShadowMode = botPolicy
                .GetBoolOrDefault(
                    UserSettings
                        .BOT_POLICY_TICKET_SECURITY_AGENTIC_ANALYSIS_SHADOW_MODE,
                    true),
            TicketSecurityAgenticMaxIterations = botPolicy
                .GetInt(UserSettings
                            .BOT_POLICY_TICKET_SECURITY_AGENTIC_MAX_ITERATIONS,
                        0),
            TicketSecurityAgenticMaxToolCalls = botPolicy
                .GetInt(UserSettings
                            .BOT_POLICY_TICKET_SECURITY_AGENTIC_MAX_TOOL_CALLS,
                        0),
            TicketSecurityAgenticTimeoutMinutes = botPolicy
                .GetInt(UserSettings
                            .BOT_POLICY_TICKET_SECURITY_AGENTIC_TIMEOUT_MINUTES,
                        0),
            TicketSecurityAgenticMaxTotalTokens = botPolicy
                .GetInt(UserSettings
                            .BOT_POLICY_TICKET_SECURITY_AGENTIC_MAX_TOTAL_TOKENS,
                        0),
            TicketSecurityAgenticMaxOutputTokens = botPolicy
                .GetInt(UserSettings
                            .BOT_POLICY_TICKET_SECURITY_AGENTIC_MAX_OUTPUT_TOKENS,
                        0),
            TicketSecurityAgenticPostShadowToTeams = botPolicy
                .GetBoolOrDefault(
                    UserSettings
                        .BOT_POLICY_TICKET_SECURITY_AGENTIC_POST_SHADOW_TO_TEAMS,
                    true),
            TicketSecurityAgenticTeamsChat =
                botPolicy[UserSettings
                              .BOT_POLICY_TICKET_SECURITY_AGENTIC_TEAMS_CHAT]
                ?? string.Empty,

            // Ticket pipeline
            TicketPipelineAgentic = botPolicy
                .GetBoolOrDefault(
                    UserSettings.BOT_POLICY_TICKET_PIPELINE_AGENTIC,
                    false),
            TicketPipelineAgenticShadowMode = botPolicy
                .GetBoolOrDefault(
                    UserSettings
                        .BOT_POLICY_TICKET_PIPELINE_AGENTIC_SHADOW_MODE,
                    true),
            TicketRunbooks = TalleRex.EnterpriseServer.Base.Bot.Policy.TicketPipelineRunbooks.Names
                .Where(name => !string.IsNullOrWhiteSpace(
                    botPolicy[UserSettings.BotPolicyTicketRunbook(name)]))
                .ToDictionary(
                    name => name,
                    name => botPolicy[UserSettings.BotPolicyTicketRunbook(name)]),
            TicketOrchestratorAgentModelId = GetValidAgentModelId(
                botPolicy,
                UserSettings.BOT_POLICY_TICKET_ORCHESTRATOR_AGENT_MODEL,
                agentModels),
            TicketOrchestratorTeamsChat =
                botPolicy[UserSettings.BOT_POLICY_TICKET_ORCHESTRATOR_TEAMS_CHAT]
                ?? string.Empty,
            TicketAgenticMaxIterationsPerRun = botPolicy.GetInt(
                UserSettings.BOT_POLICY_TICKET_AGENTIC_MAX_ITERATIONS_PER_RUN, 0),
            TicketAgenticMaxToolCallsPerRun = botPolicy.GetInt(
                UserSettings.BOT_POLICY_TICKET_AGENTIC_MAX_TOOL_CALLS_PER_RUN, 0),
            TicketAgenticMaxMinutesPerRun = botPolicy.GetInt(
                UserSettings.BOT_POLICY_TICKET_AGENTIC_MAX_MINUTES_PER_RUN, 0),
            TicketAgenticMaxTokensPerRun = botPolicy.GetInt(
                UserSettings.BOT_POLICY_TICKET_AGENTIC_MAX_TOKENS_PER_RUN, 0),
            TicketAgenticMaxOutputTokensPerTurn = botPolicy.GetInt(
                UserSettings.BOT_POLICY_TICKET_AGENTIC_MAX_OUTPUT_TOKENS_PER_TURN, 0),
            TicketAgenticMaxTokensPerTicket = botPolicy.GetInt(
                UserSettings.BOT_POLICY_TICKET_AGENTIC_MAX_TOKENS_PER_TICKET, 0),
            TicketAgenticMaxToolCallsPerTicket = botPolicy.GetInt(
                UserSettings.BOT_POLICY_TICKET_AGENTIC_MAX_TOOL_CALLS_PER_TICKET, 0),
            TicketAgenticMaxMinutesPerTicket = botPolicy.GetInt(
                UserSettings.BOT_POLICY_TICKET_AGENTIC_MAX_MINUTES_PER_TICKET, 0),

            TicketSecuritySendMessage = botPolicy
                                       .GetBoolOrDefault(UserSettings
                                                             .BOT_POLICY_TICKET_SECURITY_SEND_MESSAGE,
                                                         false),
            TicketSecurityPriorities = botPolicy
                                      .GetIntArray(UserSettings.BOT_POLICY_TICKET_SECURITY_PRIORITIES)
                                      .Cast<TicketPriority>()
                                      .ToArray(),

            AfterHoursEscalation = botPolicy
                                  .GetBoolOrDefault(UserSettings
                                                        .BOT_POLICY_AFTERHOURS_ESCALATION,
                                                    false),
            AfterHoursEscalationTeamsChat =
                botPolicy[UserSettings.BOT_POLICY_AFTERHOURS_ESCALATION_TEAMS_CHAT],
            NumberOfMinutesBeforeEscalation = botPolicy
                                             .GetInt(UserSettings
                                                         .BOT_POLICY_AFTERHOURS_ESCALATION_MINUTES_BEFORE_ESCALATION,
                                                     0),
            
            TicketPlannerBoard = botPolicy[UserSettings.BOT_POLICY_TICKET_PLANNER_BOARD],
            TicketPlannerAgentModelId = GetValidAgentModelId(botPolicy,
                                                             UserSettings
                                                                 .BOT_POLICY_TICKET_PLANNER_AGENT_MODEL,
                                                             agentModels),
            TicketPlannerTeamsChat =
                botPolicy[UserSettings.BOT_POLICY_TICKET_PLANNER_TEAMS_CHAT],
            TicketPlannerAddTask = botPolicy
                                  .GetBoolOrDefault(UserSettings
                                                        .BOT_POLICY_TICKET_PLANNER_ADD_TASK,
                                                    false),
            TicketPlannerAddBudget = botPolicy
                                    .GetBoolOrDefault(UserSettings
                                                          .BOT_POLICY_TICKET_PLANNER_ADD_BUDGET,
                                                      false),
            TicketPlannerChangeStatus = botPolicy.GetBoolOrDefault(UserSettings
                                                                       .BOT_POLICY_TICKET_PLANNER_CHANGE_STATUS,
                                                                   false),
            TicketPlannerAddNote = botPolicy.GetBoolOrDefault(UserSettings
                                                                  .BOT_POLICY_TICKET_PLANNER_ADD_NOTE, false),
            TicketPlannerSendMessage = botPolicy.GetBoolOrDefault(UserSettings
                                                                      .BOT_POLICY_TICKET_PLANNER_SEND_MESSAGE,
                                                                  false),
            TicketPlannerAllowCompanyTemplates = botPolicy
                                                .GetBoolOrDefault(UserSettings
                                                                      .BOT_POLICY_TICKET_PLANNER_COMPANY_TEMPLATES,
                                                                  false),
            TicketPlannerAllowGlobalTemplates = botPolicy
                                               .GetBoolOrDefault(UserSettings
                                                                     .BOT_POLICY_TICKET_PLANNER_GLOBAL_TEMPLATES,
                                                                 false),
            TicketPlannerTemplatesAllBoards = botPolicy.GetBoolOrDefault(UserSettings
                                                                             .BOT_POLICY_TICKET_PLANNER_TEMPLATES_ALL_BOARDS,
                                                                         false),
            
            TicketQaBoard = botPolicy[UserSettings.BOT_POLICY_TICKET_QA_BOARD],
            TicketQaAgentModelId =
                GetValidAgentModelId(botPolicy, UserSettings.BOT_POLICY_TICKET_QA_AGENT_MODEL, agentModels),
            TicketQaTeamsChat = botPolicy[UserSettings.BOT_POLICY_TICKET_QA_TEAMS_CHAT],
            TicketQaCompletedStatus =
                botPolicy[UserSettings.BOT_POLICY_TICKET_QA_COMPLETED_STATUS],
            TicketQaClosedStatusChange = botPolicy
                                        .GetBoolOrDefault(UserSettings
                                                              .BOT_POLICY_TICKET_QA_CLOSED_STATUS_CHANGE,
                                                          false),
            TicketQaClosedStatus = botPolicy[UserSettings.BOT_POLICY_TICKET_QA_CLOSED_STATUS],
            TicketQaCycleBackStatusChange = botPolicy
                                           .GetBoolOrDefault(UserSettings
                                                                 .BOT_POLICY_TICKET_QA_CYCLEBACK_STATUS_CHANGE,
                                                             false),
            TicketQaCycleBackStatus = botPolicy[UserSettings.BOT_POLICY_TICKET_QA_CYCLEBACK_STATUS],
            TicketQaReviewTasks = botPolicy.GetBoolOrDefault(UserSettings
                                                                 .BOT_POLICY_TICKET_QA_REVIEW_TASKS, false),
            TicketQaReviewTimes = botPolicy.GetBoolOrDefault(UserSettings
                                                                 .BOT_POLICY_TICKET_QA_REVIEW_TIMES, false),
            TicketQaReviewWork = botPolicy.GetBoolOrDefault(UserSettings
                                                                .BOT_POLICY_TICKET_QA_REVIEW_WORK, false),
            TicketQaReviewUser = botPolicy.GetBoolOrDefault(UserSettings
                                                                .BOT_POLICY_TICKET_QA_REVIEW_USER, false),
            TicketQaReviewSensitive = botPolicy.GetBoolOrDefault(UserSettings
                                                                     .BOT_POLICY_TICKET_QA_REVIEW_SENSITIVE,
                                                                 false),
            TicketQaReviewOther = botPolicy.GetBoolOrDefault(UserSettings
                                                                 .BOT_POLICY_TICKET_QA_REVIEW_OTHER, false),
            TicketQaReviewVipStatus = botPolicy.GetBoolOrDefault(UserSettings
                                                                     .BOT_POLICY_TICKET_QA_REVIEW_VIP_STATUS,
                                                                 false),
            TicketQaReviewClientCalledTech = botPolicy
                                            .GetBoolOrDefault(UserSettings
                                                                  .BOT_POLICY_TICKET_QA_REVIEW_CLIENT_CALLED_TECH,
                                                              false),
            TicketQaAddNote = botPolicy.GetBoolOrDefault(UserSettings
                                                             .BOT_POLICY_TICKET_QA_ADD_NOTE, false),
            TicketQaSendMessage = botPolicy.GetBoolOrDefault(UserSettings
                                                                 .BOT_POLICY_TICKET_QA_SEND_MESSAGE, false),

            TicketQaRemoveUpcomingSchedules = botPolicy.GetBoolOrDefault(UserSettings
                                                                             .BOT_POLICY_TICKET_QA_REMOVE_UPCOMING_SCHEDULES,
                                                                         false),

            TicketQaAddOnReviewEnabled = botPolicy.GetBoolOrDefault(UserSettings
                                                                        .BOT_POLICY_TICKET_QA_ADD_ON_REVIEW_ENABLED,
                                                                    false),
            TicketQaAddOnReviewStatus =
                botPolicy[UserSettings.BOT_POLICY_TICKET_QA_ADD_ON_REVIEW_STATUS] ?? string.Empty,
            TicketQaAddOnReviewAddNote = botPolicy.GetBoolOrDefault(UserSettings
                                                                        .BOT_POLICY_TICKET_QA_ADD_ON_REVIEW_ADD_NOTE,
                                                                    false),
            TicketQaAddOnReviewTeamsChat =
                botPolicy[UserSettings.BOT_POLICY_TICKET_QA_ADD_ON_REVIEW_TEAMS_CHAT] ?? string.Empty,

            TicketSalesBoard = botPolicy[UserSettings.BOT_POLICY_TICKET_SALES_BOARD] ?? string.Empty,
            TicketSalesAgentModelId =
                GetValidAgentModelId(botPolicy, UserSettings.BOT_POLICY_TICKET_SALES_AGENT_MODEL, agentModels),
            TicketSalesStatus = botPolicy[UserSettings.BOT_POLICY_TICKET_SALES_STATUS] ?? string.Empty,
            TicketSalesStage = botPolicy[UserSettings.BOT_POLICY_TICKET_SALES_STAGE] ?? string.Empty,
            TicketSalesStatusChange = botPolicy.GetBoolOrDefault(UserSettings
                                                                     .BOT_POLICY_TICKET_SALES_STATUS_CHANGE,
                                                                 false),
            TicketSales = botPolicy.GetBoolOrDefault(UserSettings
                                                         .BOT_POLICY_TICKET_SALES, false),
            TicketSalesAddNote = botPolicy.GetBoolOrDefault(UserSettings
                                                                .BOT_POLICY_TICKET_SALES_ADD_NOTE, false),
            TicketSalesAddOpportunity = botPolicy.GetBoolOrDefault(UserSettings
                                                                       .BOT_POLICY_TICKET_SALES_ADD_OPPORTUNITY,
                                                                   false),
            TicketSalesSendMessage = botPolicy.GetBoolOrDefault(UserSettings
                                                                    .BOT_POLICY_TICKET_SALES_SEND_MESSAGE,
                                                                false),
            TicketSalesTeamsChat = botPolicy[UserSettings.BOT_POLICY_TICKET_SALES_TEAMS_CHAT] ?? string.Empty,
            
            SchedulingGroupEnabled = botPolicy.GetBoolOrDefault(UserSettings
                                                                .BOT_POLICY_TICKET_SCHEDULING_GROUP_ENABLED,
                                                            false),
            SchedulingGroupAgentModelId =
                GetValidAgentModelId(botPolicy, UserSettings.BOT_POLICY_TICKET_SCHEDULING_AGENT_MODEL, agentModels),
            SchedulingGroupSkillBasedOwnerAssignment = botPolicy.GetBoolOrDefault(
                UserSettings.BOT_POLICY_TICKET_SCHEDULING_SKILL_BASED_OWNER_ASSIGNMENT, false),
            SchedulingGroupTestMode = botPolicy.GetBoolOrDefault(UserSettings
                                                                .BOT_POLICY_TICKET_SCHEDULING_GROUP_TEST_MODE,
                                                            false),
            SchedulingGroupTestModeTeamsChat =
                botPolicy[UserSettings.BOT_POLICY_TICKET_SCHEDULING_GROUP_TEST_MODE_TEAMS_CHAT] ?? string.Empty,
            SchedulingGroupAllOrgs = botPolicy.GetBoolOrDefault(UserSettings
                                                                .BOT_POLICY_TICKET_SCHEDULING_GROUP_ALL_ORGS,
                                                            true),
            SchedulingGroupOrgs = botPolicy[UserSettings.BOT_POLICY_TICKET_SCHEDULING_GROUP_ORGS] ?? string.Empty,
            TicketDuplicateDetectionAgentModelId = 
                GetValidAgentModelId(botPolicy, 
                                     UserSettings.TICKET_DUPLICATE_DETECTION_AGENT_MODEL,
                                     agentModels),
            TicketDuplicateDetection = botPolicy.GetBoolOrDefault(UserSettings
                                                                      .TICKET_DUPLICATE_DETECTION,
                                                                  false),
            TicketDuplicateDetectionBoard = botPolicy[UserSettings.TICKET_DUPLICATE_DETECTION_BOARD],
            TicketDuplicateDetectionTeamsChat =
                botPolicy[UserSettings.TICKET_DUPLICATE_DETECTION_TEAMS_CHAT],
            TicketMergeDuplicatesForSameContact = botPolicy.GetBoolOrDefault(UserSettings
                                                                      .TICKET_MERGE_DUPLICATES_FOR_SAME_CONTACT,
                                                                  false),
            TicketParentChildLinkSameCustomer = botPolicy.GetBoolOrDefault(UserSettings
                                                                      .TICKET_PARENT_CHILD_LINK_SAME_CUSTOMER,
                                                                  false),
            TicketDetectPotentialServiceOutageThresholdInMin = botPolicy.GetInt(UserSettings
                                                                                    .TICKET_DETECT_POTENTIAL_SERVICE_OUTAGE_THRESHOLD_IN_MIN,
                                                                                0),
            TicketDetectPotentialServiceOutage = botPolicy.GetBoolOrDefault(UserSettings
                                                                                .TICKET_DETECT_POTENTIAL_SERVICE_OUTAGE,
                                                                            false),
            TicketDuplicateDetectionAddNote = botPolicy.GetBoolOrDefault(UserSettings
                                                                      .TICKET_DUPLICATE_DETECTION_ADD_NOTE,
                                                                  false),
            TicketDuplicateDetectionSendMessage = botPolicy.GetBoolOrDefault(UserSettings
                                                                      .TICKET_DUPLICATE_DETECTION_SEND_MESSAGE,
                                                                  false),
            TicketDuplicateDetectionIgnoreCompanies =
                botPolicy[UserSettings.TICKET_DUPLICATE_DETECTION_IGNORE_COMPANIES] ?? string.Empty,
            TicketDuplicateDetectionIgnoreTicketsFromTemplates = botPolicy.GetBoolOrDefault(UserSettings
                                                                      .TICKET_DUPLICATE_DETECTION_IGNORE_TEMPLATES,
                                                                  false),
            TicketServiceBoardSelectorAgentModelId = GetValidAgentModelId(botPolicy,
                                                                          UserSettings
                                                                              .BOT_POLICY_TICKET_SERVICE_BOARD_SELECTOR_AGENT_MODEL,
                                                                          agentModels),
            TicketServiceBoardSelector = botPolicy.GetBoolOrDefault(UserSettings
                                                                        .BOT_POLICY_TICKET_SERVICE_BOARD_SELECTOR,
                                                                    false),
            TicketServiceBoardSelectorBoardUpdateEnabled = botPolicy.GetBoolOrDefault(UserSettings
                                                                        .BOT_POLICY_TICKET_SERVICE_BOARD_SELECTOR_UPDATE_BOARD,
                                                                    false),
            TicketServiceBoardSelectorStatusesToProcess =
                botPolicy[UserSettings.BOT_POLICY_TICKET_SERVICE_BOARD_SELECTOR_STATUSES],
            TicketServiceBoardSelectorTeamsChat =
                botPolicy[UserSettings.BOT_POLICY_TICKET_SERVICE_BOARD_SELECTOR_TEAMS_CHAT],
            
            TicketServiceBoardSelectorAddNote = botPolicy.GetBoolOrDefault(UserSettings
                                                                       .BOT_POLICY_TICKET_SERVICE_BOARD_SELECTOR_ADD_NOTE,
                                                                   false),
            TicketServiceBoardSelectorSendMessage =
                botPolicy.GetBoolOrDefault(UserSettings
                                               .BOT_POLICY_TICKET_SERVICE_BOARD_SELECTOR_SEND_MESSAGE,
                                           false),
            TicketSentimentAgentModelId = GetValidAgentModelId(botPolicy,
                                                                          UserSettings
                                                                              .BOT_POLICY_TICKET_SENTIMENT_AGENT_MODEL,
                                                                          agentModels),
            TicketSentimentBoard = botPolicy[UserSettings.BOT_POLICY_TICKET_SENTIMENT_BOARD],
            SendNegativeSentimentNotification = botPolicy.GetBoolOrDefault(UserSettings
                                                                       .BOT_POLICY_SEND_NEGATIVE_SENTIMENT_NOTIFICATION,
                                                                   false),
            NegativeSentimentThreshold = botPolicy.GetInt(UserSettings
                                                                        .BOT_POLICY_NEGATIVE_SENTIMENT_THRESHOLD,
                                                                    33),
            NegativeSentimentTeamsChat = botPolicy[UserSettings.BOT_POLICY_NEGATIVE_SENTIMENT_TEAMS_CHAT],
            TicketErrorTeamsChat = botPolicy[UserSettings.BOT_POLICY_TICKET_ERROR_TEAMS_CHAT],
            TicketErrorSendMessage = botPolicy.GetBoolOrDefault(UserSettings
                                                                    .BOT_POLICY_TICKET_ERROR_SEND_MESSAGE,
                                                                false),
            TicketCreationModificationAuditTrail = botPolicy.GetBoolOrDefault(UserSettings
                                                                    .BOT_POLICY_TICKET_CREATION_MODIFICATION_AUDIT_TRAIL,
                                                                false),
            CurrentTicketCountBoard = connectWisePolicy[UserSettings.CONNECT_WISE_POLICY_CURRENT_TICKET_COUNT_BOARD],
            ConnectWiseClosedTicketStatuses = connectWisePolicy[UserSettings.CONNECT_WISE_POLICY_CLOSED_TICKET_STATUSES],
            ConnectWiseBaseUrl = baseConnectWiseUrl,
            ConnectWiseCompanyId = connectWisePolicy[UserSettings.CONNECT_WISE_POLICY_COMPANY_ID],

            // Stale Ticket Monitor
            StaleTicketEnabled = botPolicy.GetBoolOrDefault(UserSettings.BOT_POLICY_TICKET_STALE_ENABLED, false),
            StaleTicketBoards = botPolicy[UserSettings.BOT_POLICY_TICKET_STALE_BOARDS] ?? string.Empty,
            StaleTicketStatusesToProcess = botPolicy[UserSettings.BOT_POLICY_TICKET_STALE_STATUSES_TO_PROCESS] ?? string.Empty,
            StaleTicketTeamsChat = botPolicy[UserSettings.BOT_POLICY_TICKET_STALE_TEAMS_CHAT] ?? string.Empty,
            StaleTicketSendNotificationToTeams = botPolicy.GetBoolOrDefault(UserSettings.BOT_POLICY_TICKET_STALE_SEND_NOTIFICATION_TEAMS, false),
            StaleTicketSendMessageToAssignee = botPolicy.GetBoolOrDefault(UserSettings.BOT_POLICY_TICKET_STALE_SEND_MESSAGE_ASSIGNEE, false),
            StaleTicketDays = botPolicy.GetInt(UserSettings.BOT_POLICY_TICKET_STALE_DAYS, 0),
            
            // Ticket Metrics Tagging
            TicketMetricsTaggingEnabled = botPolicy.GetBoolOrDefault(UserSettings.BOT_POLICY_TICKET_METRICS_TAGGING_ENABLED, false),
            TicketMetricsTaggingBoards = botPolicy[UserSettings.BOT_POLICY_TICKET_METRICS_TAGGING_BOARDS] ?? string.Empty,
            TicketMetricsTaggingMissedAppointmentStatuses = botPolicy[UserSettings.BOT_POLICY_TICKET_METRICS_TAGGING_MISSED_APPOINTMENT_STATUSES] ?? string.Empty,
            TicketMetricsTaggingEscalationStatuses = botPolicy[UserSettings.BOT_POLICY_TICKET_METRICS_TAGGING_ESCALATION_STATUSES] ?? string.Empty,
            
            // Ticket Catch-All Monitor
            TicketCatchAllEnabled = botPolicy.GetBoolOrDefault(UserSettings.BOT_POLICY_TICKET_CATCHALL_ENABLED, false),
            TicketCatchAllBoards = botPolicy[UserSettings.BOT_POLICY_TICKET_CATCHALL_BOARDS],
            TicketCatchAllTeamsChat = botPolicy[UserSettings.BOT_POLICY_TICKET_CATCHALL_TEAMS_CHAT],
            TicketCatchAllId = botPolicy[UserSettings.BOT_POLICY_TICKET_CATCHALL_ID],
            TicketCatchAllExcludeId = botPolicy[UserSettings.BOT_POLICY_TICKET_CATCHALL_EXCLUDE_ID],
            TicketCatchAllAddNote = botPolicy.GetBoolOrDefault(UserSettings.BOT_POLICY_TICKET_CATCHALL_ADD_NOTE, false),
            TicketCatchAllSendTeamsChat = botPolicy.GetBoolOrDefault(UserSettings.BOT_POLICY_TICKET_CATCHALL_SEND_TEAMS_CHAT, false),
            
            // Generic New Hire Listener
            NewHireListenerEnabled = botPolicy.GetBoolOrDefault(UserSettings.BOT_POLICY_NEW_HIRE_LISTENER_ENABLED, false),
            NewHireListenerChatMappings = botPolicy[UserSettings.BOT_POLICY_NEW_HIRE_LISTENER_CHAT_MAPPINGS] ?? string.Empty,
            NewHireListenerAgentModelId = GetValidAgentModelId(botPolicy,
                UserSettings.BOT_POLICY_NEW_HIRE_AGENT_MODEL,
                agentModels),
        };

        // TicketAfterHoursBusinessHours is a new BusinessHours when its stored text is null or
        // empty; otherwise the text is parsed by System.Text.Json, and malformed JSON throws. Both
        // priority arrays cast each stored integer to TicketPriority without checking that it
        // names a defined member. TicketRunbooks keeps only the runbook names whose key holds
        // non-blank text, mapped to that text. It is an empty dictionary when none match, and it
        // throws if TicketPipelineRunbooks.Names repeats a name. Keys written as literals, such as
        // BotPolicyTicketEmailBlockSender, must match the stored key text exactly.
        return botPolicyOptions;
    }
}
