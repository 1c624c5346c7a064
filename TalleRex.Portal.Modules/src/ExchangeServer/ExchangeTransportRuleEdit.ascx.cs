/*
 * Creates and edits one mail transport rule for a hosted organization, choosing create or edit
 * from the rule id in the request. On the first request BindForm loads the lookup data (the
 * account cache, classification and template lists, attribute names). In edit mode it then fetches
 * the rule through the enterprise server proxy and copies its fields into the controls. On save,
 * SaveOrAddMailboxRule validates the page and rejects a name already used by another rule. It then
 * builds a complete rule from the controls, requires a condition (or apply-to-all) and an action,
 * and calls the update or create service. The click handlers then either stay on the page with a
 * message or redirect to the rules list. Loading and saving mirror each other field by field, so a
 * field added to one side must be added to the other in the same format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ES = TalleRex.EnterpriseServer;
using TalleRex.Providers.ResultObjects;
using System.Web.UI.HtmlControls;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers;
using TalleRex.Providers.OS;
using ExchangeServerProvider = TalleRex.Providers.ExchangeServer;
using TalleRex.Core.Utilities;
using System.Web.UI.WebControls.WebParts;

namespace TalleRex.Portal.ExchangeServer
{
    // The shared AccountsList/TransportRuleManageProperties controls hold the TalleRex.Providers.HostedSolution models;
    // the screen works on those and converts the proxy's Base copies (ProviderModelConvert) where it calls the proxy.
    using TalleRex.Providers.HostedSolution;
    using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;
    /// <summary>
    /// Apart from the controls, the class keeps no per-request state of its own: the rule id and
    /// the create/edit mode are worked out from the request each time they are read. Everything the
    /// user edits lives in the controls between the first request and the save postback.
    /// </summary>
    public class ExchangeTransportRuleEdit : TalleRexModuleBase
    {
        #region Controls
        protected TalleRex.Portal.UserControls.JQueryLockScreenMessage lockScreenMessage;
        protected EnableAsyncTasksSupport asyncTasks;
        protected HtmlGenericControl divTitle;
        protected Image Image1;
        protected Localize locTitle;
        protected TalleRex.Portal.UserControls.SimpleMessageBox messageBox;
        protected CollapsiblePanel secGeneral;
        protected Panel pnlGeneral;
        protected Label lblName;
        /// <summary>
        /// The trimmed text of this box is used both for the duplicate-name lookup and as the saved
        /// name. The two can't differ, even if the user typed surrounding spaces.
        /// </summary>
        protected TextBox txtName;
        /// <summary>
        /// Its validation group is set in code by BindForm, to the same group the save validates.
        /// Changing MainValidationGroup therefore moves this validator along with the button panel.
        /// </summary>
        protected RequiredFieldValidator valRequiredName;
        protected Label lblComments;
        protected TextBox txtComments;
        protected Label lblEnabled;
        /// <summary>
        /// Copied straight to and from the rule's Enabled flag in edit mode. A new rule starts with
        /// whatever state the markup gives this box.
        /// </summary>
        protected TalleRex.Portal.SkinControls.SimpleCheckBox cbEnabled;
        protected CollapsiblePanel secConditions;
        protected Panel pnlConditions;
        protected Label lblApplyIfSenderIsThisPerson;
        /// <summary>
        /// Account pickers like this one get the shared tenant account list through CacheItems
        /// before BindForm calls SetItems on them. The save reads them back with GetItems and
        /// stores the result directly on the matching rule property.
        /// </summary>
        protected UserControls.AccountsList acListApplyIfSenderIsThisPerson;
        protected Label lblApplyIfFromScope;
        /// <summary>
        /// An empty item stands for no scope: load selects it when the rule's scope is null, and
        /// save turns it back into null. Every other item value has to be an
        /// ExchangeTransportRuleFromScopeEnum member name.
        /// </summary>
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlApplyIfFromScope;
        protected Label lblApplyIfSenderIsAMemberOfThisGroup;
        protected UserControls.AccountsList acListApplyIfIsAMemberOfThisGroup;
        protected Label lblApplyIfSenderAddressIncludeWords;
        protected TextBox tbApplyIfSenderAddressIncludeWords;
        protected Label lblApplyIfSenderAddressMatchesPatterns;
        protected TextBox tbApplyIfSenderAddressMatchesPatterns;
        protected Label lblApplyIfSenderADAttributeContainsWords;
        /// <summary>
        /// The sender and recipient AD attribute pickers all receive the fixed attribute-name list
        /// built in SetupPropertiesListsData. Their entries pass to and from the rule through
        /// SetItems and GetItems with no conversion on this page.
        /// </summary>
        protected UserControls.TransportRuleManageProperties mprApplyIfSenderADAttributeContainsWords;
        protected Label lblApplyIfSenderADAttributeMatchesPatterns;
        protected UserControls.TransportRuleManageProperties mprApplyIfSenderADAttributeMatchesPatterns;
        protected Label lblApplyIfSenderHasOverriddenThePolicyTip;
        protected CheckBox chkApplyIfSenderHasOverriddenThePolicyTip;
        protected Label lblApplyIfSenderIpRanges;
        /// <summary>
        /// Saved as one trimmed string. The page neither splits nor checks the ranges before
        /// sending them to the service.
        /// </summary>
        protected TextBox tbApplyIfSenderIpRanges;
        protected Label lblApplyIfSenderDomainIs;
        protected TextBox tbApplyIfSenderDomainIs;
        protected Label lblApplyIfSentTo;
        protected UserControls.AccountsList acListApplyIfSentTo;
        protected Label lblApplyIfSentToScope;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlApplyIfSentToScope;
        protected Label lblApplyIfSentToMemberOf;
        protected UserControls.AccountsList acListApplyIfSentToMemberOf;
        protected Label lblApplyIfRecipientAddressContainsWords;
        protected TextBox tbApplyIfRecipientAddressContainsWords;
        protected Label lblApplyIfRecipientAddressMatchesPatterns;
        protected TextBox tbApplyIfRecipientAddressMatchesPatterns;
        protected Label lblApplyIfRecipientInSenderList;
        /// <summary>
        /// Item values must be ExchangeTransportRuleSenderRecipientSupervisionListEnum member
        /// names, or empty for none. Empty loads from null and saves as null.
        /// </summary>
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlApplyIfRecipientInSenderList;
        protected Label lblApplyIfRecipientADAttributeContainsWords;
        protected UserControls.TransportRuleManageProperties mprApplyIfRecipientADAttributeContainsWords;
        protected Label lblApplyIfRecipientADAttributeMatchesPatterns;
        protected UserControls.TransportRuleManageProperties mprApplyIfRecipientADAttributeMatchesPatterns;
        protected Label lblApplyIfRecipientDomainIs;
        protected TextBox tbApplyIfRecipientDomainIs;
        protected Label lblApplyIfSubjectContainsWords;
        protected TextBox tbApplyIfSubjectContainsWords;
        protected Label lblApplyIfSubjectMatchesPatterns;
        protected TextBox tbApplyIfSubjectMatchesPatterns;
        protected Label lblApplyIfSubjectOrBodyContainsWords;
        protected TextBox tbApplyIfSubjectOrBodyContainsWords;
        protected Label lblApplyIfSubjectOrBodyMatchesPatterns;
        protected TextBox tbApplyIfSubjectOrBodyMatchesPatterns;
        protected Label lblApplyIfAttachmentContainsWords;
        protected TextBox tbApplyIfAttachmentContainsWords;
        protected Label lblApplyIfAttachmentMatchesPatterns;
        protected TextBox tbApplyIfAttachmentMatchesPatterns;
        protected Label lblApplyIfAttachmentIsUnsupported;
        protected CheckBox cbApplyIfAttachmentIsUnsupported;
        protected Label lblApplyIfAttachmentNameMatchesPatterns;
        protected TextBox tbApplyIfAttachmentNameMatchesPatterns;
        protected Label lblApplyIfAttachmentExtensionMatchesWords;
        protected TextBox tbApplyIfAttachmentExtensionMatchesWords;
        protected Label lblApplyIfAttachmentSizeOver;
        protected TextBox tbApplyIfAttachmentSizeOver;
        /// <summary>
        /// Page.Validate(MainValidationGroup) checks this validator only if its markup puts it in
        /// that group, because the code assigns the group only to valRequiredName and the button
        /// panel. Any text that reaches the save unparsed goes to Convert.ToInt64 there.
        /// </summary>
        protected RegularExpressionValidator revApplyIfAttachmentSizeOver;
        protected Label lblApplyIfAttachmentProcessingLimitExceeded;
        protected CheckBox cbApplyIfAttachmentProcessingLimitExceeded;
        protected Label lblApplyIfAttachmentHasExecutableContent;
        protected CheckBox cbApplyIfAttachmentHasExecutableContent;
        protected Label lblApplyIfAttachmentIsPasswordProtected;
        protected CheckBox cbApplyIfAttachmentIsPasswordProtected;
        protected Label lblApplyIfAttachmentPropertyContainsWords;
        protected UserControls.TransportRuleManageProperties mprApplyIfAttachmentPropertyContainsWords;
        protected Label lblApplyIfAnyOfRecipientAddressContainsWords;
        protected TextBox tbApplyIfAnyOfRecipientAddressContainsWords;
        protected Label lblApplyIfAnyOfRecipientAddressMatchesPatterns;
        protected TextBox tbApplyIfAnyOfRecipientAddressMatchesPatterns;
        protected Label lblApplyIfMessageContainsDataClassifications;
        /// <summary>
        /// Receives the sorted data-classification list with its leading placeholder, the same list
        /// instance given to the exception picker. If that list failed to load,
        /// DataClassificationsList is never assigned for either picker.
        /// </summary>
        protected UserControls.TransportRuleSensitiveInfo mrpApplyIfMessageContainsDataClassifications;
        protected Label lblApplyIfAnyOfToHeader;
        /// <summary>
        /// The six To/Cc header pickers for conditions, and the six matching ones for exceptions,
        /// all share the one cached account list from SetupAccountsListCache.
        /// </summary>
        protected UserControls.AccountsList acApplyIfAnyOfToHeader;
        protected Label lblApplyIfAnyOfToHeaderMemberOf;
        protected UserControls.AccountsList acApplyIfAnyOfToHeaderMemberOf;
        protected Label lblApplyIfAnyOfCcHeader;
        protected UserControls.AccountsList acApplyIfAnyOfCcHeader;
        protected Label lblApplyIfAnyOfCcHeaderMemberOf;
        protected UserControls.AccountsList acApplyIfAnyOfCcHeaderMemberOf;
        protected Label lblApplyIfAnyOfToCcHeader;
        protected UserControls.AccountsList acApplyIfAnyOfToCcHeader;
        protected Label lblApplyIfAnyOfToCcHeaderMemberOf;
        protected UserControls.AccountsList acApplyIfAnyOfToCcHeaderMemberOf;
        protected Label lblApplyIfMessageSizeOver;
        protected TextBox tbApplyIfMessageSizeOver;
        protected RegularExpressionValidator revApplyIfMessageSizeOver;
        protected Label lblApplyIfContentCharacterSetContainsWords;
        protected TextBox tbApplyIfContentCharacterSetContainsWords;
        protected Label lblApplyIfSenderManagementRelationship;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlApplyIfSenderManagementRelationship;
        protected Label lblApplyIfBetweenMemberOf;
        protected Label lblApplyIfBetweenMemberOf1;
        /// <summary>
        /// The two between-member-of groups are stored as separate properties,
        /// ApplyIfBetweenMemberOf1 and ApplyIfBetweenMemberOf2. The page loads and saves each on
        /// its own and never requires both to be filled.
        /// </summary>
        protected UserControls.AccountsList acListApplyIfBetweenMemberOf1;
        protected Label lblApplyIfBetweenMemberOf2;
        protected UserControls.AccountsList acListApplyIfBetweenMemberOf2;
        protected Label lblApplyIfManagerForEvaluatedUserBlock;
        protected Label lblApplyIfManagerForEvaluatedUser;
        /// <summary>
        /// Paired on the form with acListApplyIfManagerAddresses, but the enum value and the
        /// address list are loaded and saved independently of each other.
        /// </summary>
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlApplyIfManagerForEvaluatedUser;
        protected Label lblApplyIfManagerAddresses;
        protected UserControls.AccountsList acListApplyIfManagerAddresses;
        protected Label lblApplyIfADComparison;
        protected Label lblApplyIfADComparisonAttribute;
        /// <summary>
        /// Attribute and operator are two nullable enums saved separately. Each becomes null when
        /// its empty item is selected, whether or not the other is set.
        /// </summary>
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlApplyIfADComparisonAttribute;
        protected Label lblApplyIfADComparisonOperator;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlApplyIfADComparisonOperator;
        protected Label lblApplyIfMessageTypeMatches;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlApplyIfMessageTypeMatches;
        protected Label lblApplyIfHasClassification;
        /// <summary>
        /// Bound to the message classification list with a "-- Select --" first item. Its values
        /// are kept on the rule as text, not parsed into an enum, so whatever value the selected
        /// item carries is stored unchanged.
        /// </summary>
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlApplyIfHasClassification;
        protected Label lblApplyIfHasNoClassification;
        protected CheckBox cbApplyIfHasNoClassification;
        protected Label lblApplyIfSCLOver;
        /// <summary>
        /// Values travel as integer text: load writes the stored int with ToString, save reads it
        /// with Convert.ToInt32, and an empty item means null.
        /// </summary>
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlApplyIfSCLOver;
        protected Label lblApplyIfWithImportance;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlApplyIfWithImportance;
        protected Label lblApplyIfHeaderIncludes;
        protected Label lblApplyIfHeaderContainsMessageHeader;
        protected TextBox tbApplyIfHeaderContainsMessageHeader;
        /// <summary>
        /// Like the size validators, it takes part in the save's validation only through the group
        /// its markup gives it, since the code does not assign one.
        /// </summary>
        protected RegularExpressionValidator valRegexTbApplyIfHeaderContainsMessageHeader;
        protected Label lblApplyIfHeaderContainsWords;
        protected TextBox tbApplyIfHeaderContainsWords;
        protected Label lblApplyIfHeaderMatches;
        protected Label lblApplyIfHeaderMatchesMessageHeader;
        protected TextBox tbApplyIfHeaderMatchesMessageHeader;
        protected RegularExpressionValidator valRegexTbApplyIfHeaderMatchesMessageHeader;
        protected Label lblApplyIfHeaderMatchesPatterns;
        protected TextBox tbApplyIfHeaderMatchesPatterns;
        protected Label lblApplyToAll;
        /// <summary>
        /// Not a property of the rule. Load derives it from AnyCondition, and the save reads it
        /// only to decide whether a rule without conditions may be saved.
        /// </summary>
        protected CheckBox cbApplyToAll;
        protected CollapsiblePanel secActions;
        protected Panel pnlActions;
        protected Label lblActionModerateMessageByUser;
        /// <summary>
        /// Action account pickers use the same shared cache as the condition pickers. BindForm and
        /// the save move whole lists between them and the rule's action properties.
        /// </summary>
        protected UserControls.AccountsList acListActionModerateMessageByUser;
        protected Label lblActionModerateMessageByManager;
        protected CheckBox cbActionModerateMessageByManager;
        protected Label lblActionRedirectMessageTo;
        protected UserControls.AccountsList acListActionRedirectMessageTo;
        protected Label lblActionRejectMessageReasonText;
        /// <summary>
        /// Reject reason and enhanced status code are saved as two independent strings, each null
        /// when blank. The page does not require one when the other is given.
        /// </summary>
        protected TextBox tbActionRejectMessageReasonText;
        protected Label lblActionRejectMessageEnhancedStatusCode;
        protected TextBox tbActionRejectMessageEnhancedStatusCode;
        protected Label lblActionDeleteMessage;
        protected CheckBox cbActionDeleteMessage;
        protected Label lblActionBlindCopyTo;
        protected UserControls.AccountsList acListActionBlindCopyTo;
        protected Label lblActionAddToRecipients;
        protected UserControls.AccountsList acListActionAddToRecipients;
        protected Label lblActionCopyTo;
        protected UserControls.AccountsList acListActionCopyTo;
        protected Label lblActionAddManagerAsRecipientType;
        /// <summary>
        /// Empty item means null. Any other item value must be an
        /// ExchangeTransportRuleAddManagerAsRecipientTypeEnum member name, or Enum.Parse throws
        /// during the save.
        /// </summary>
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlActionAddManagerAsRecipientType;
        protected Label lblActionRemoveHeader;
        /// <summary>
        /// Trimmed on save and null when blank. The paired regex validator only applies if its
        /// markup places it in the main validation group.
        /// </summary>
        protected TextBox tbActionRemoveHeader;
        protected RegularExpressionValidator revActionRemoveHeader;
        protected Label lblSetHeader;
        protected Label lblActionSetHeaderName;
        protected TextBox tbActionSetHeaderName;
        protected RegularExpressionValidator revActionSetHeaderName;
        protected Label lblActionSetHeaderValue;
        protected TextBox tbActionSetHeaderValue;
        protected Label lblActionApplyClassification;
        /// <summary>
        /// Bound to the same classification list instance as the two has-classification lists. The
        /// selected value is stored as text, and the placeholder's empty value becomes null.
        /// </summary>
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlActionApplyClassification;
        protected Label lblActionSetSCL;
        /// <summary>
        /// Uses the same integer-text round trip as the SCL condition lists: ToString on load,
        /// Convert.ToInt32 on save, empty for null.
        /// </summary>
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlActionSetSCL;
        protected Label lblActionApplyRightsProtectionTemplate;
        /// <summary>
        /// Bound to the rights-protection template list with a "-- Select --" first item. Templates
        /// without a display name show their Identity instead, and the selected value is stored as
        /// text.
        /// </summary>
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlActionApplyRightsProtectionTemplate;
        protected Label lblActionRouteMessageOutboundRequirTls;
        protected CheckBox cbActionRouteMessageOutboundRequireTls;
        protected Label lblActionPrependSubjectPrefix;
        protected TextBox tbActionPrependSubjectPrefix;
        protected Label lblActionHtmlDisclaimer;
        protected Label lblActionHtmlDisclaimerLocation;
        /// <summary>
        /// Location and fallback action are separate nullable enums parsed from item names. The
        /// disclaimer text saved beside them becomes an empty string when blank, not null.
        /// </summary>
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlActionHtmlDisclaimerLocation;
        protected Label lblActionHtmlDisclaimerFallbackAction;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlActionHtmlDisclaimerFallbackAction;
        protected Label lblActionHtmlDisclaimerText;
        protected TextBox tbActionHtmlDisclaimerText;
        protected Label lblActionNotifySender;
        /// <summary>
        /// Empty item means null. Other values must be ExchangeTransportRuleNotifySenderEnum member
        /// names.
        /// </summary>
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlActionNotifySender;
        protected Label lblGenerateIncidentReport;
        protected Label lblActionGenerateIncidentReport;
        /// <summary>
        /// Unlike the AccountsList pickers, this selector works with the Base provider model.
        /// SetupAccountsListCache converts the shared list for it, and the save converts the
        /// accounts it returns before taking the first one.
        /// </summary>
        protected UserControls.AccountListSelectorField acActionGenerateIncidentReport;
        protected Label lblActionIncidentReportContent;
        /// <summary>
        /// These twelve checkboxes correspond to twelve
        /// ExchangeTransportRuleIncidentReportContentEnum members, by way of
        /// SetupUIForActionGenerateIncidentReport on load and GetActionGenerateIncidentReportItems
        /// on save.
        /// </summary>
        protected TalleRex.Portal.SkinControls.SimpleCheckBox cbActionIncidentReportContent_Sender;
        protected TalleRex.Portal.SkinControls.SimpleCheckBox cbActionIncidentReportContent_Recipients;
        protected TalleRex.Portal.SkinControls.SimpleCheckBox cbActionIncidentReportContent_Subject;
        protected TalleRex.Portal.SkinControls.SimpleCheckBox cbActionIncidentReportContent_CC;
        protected TalleRex.Portal.SkinControls.SimpleCheckBox cbActionIncidentReportContent_BCC;
        protected TalleRex.Portal.SkinControls.SimpleCheckBox cbActionIncidentReportContent_Severity;
        protected TalleRex.Portal.SkinControls.SimpleCheckBox cbActionIncidentReportContent_Override;
        protected TalleRex.Portal.SkinControls.SimpleCheckBox cbActionIncidentReportContent_RuleDetections;
        protected TalleRex.Portal.SkinControls.SimpleCheckBox cbActionIncidentReportContent_FalsePositive;
        protected TalleRex.Portal.SkinControls.SimpleCheckBox cbActionIncidentReportContent_DataClassifications;
        protected TalleRex.Portal.SkinControls.SimpleCheckBox cbActionIncidentReportContent_IdMatch;
        protected TalleRex.Portal.SkinControls.SimpleCheckBox cbActionIncidentReportContent_AttachOriginalMail;
        protected Label lblActionGenerateNotification;
        /// <summary>
        /// Trimmed on save and stored as null when blank, like the other action text fields.
        /// </summary>
        protected TextBox tbActionGenerateNotification;
        protected CollapsiblePanel secExceptConditions;
        protected Panel pnlExceptConditions;
        protected Label lblExceptIfSenderIsThisPerson;
        /// <summary>
        /// The exception controls from here on mirror the condition controls one for one. They feed
        /// the ExceptIf properties with the same conversions as their ApplyIf counterparts.
        /// </summary>
        protected UserControls.AccountsList acListExceptIfSenderIsThisPerson;
        protected Label lblExceptIfFromScope;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlExceptIfFromScope;
        protected Label lblExceptIfSenderIsAMemberOfThisGroup;
        protected UserControls.AccountsList acListExceptIfIsAMemberOfThisGroup;
        protected Label lblExceptIfSenderAddressIncludeWords;
        protected TextBox tbExceptIfSenderAddressIncludeWords;
        protected Label lblExceptIfSenderAddressMatchesPatterns;
        protected TextBox tbExceptIfSenderAddressMatchesPatterns;
        protected Label lblExceptIfSenderADAttributeContainsWords;
        protected UserControls.TransportRuleManageProperties mprExceptIfSenderADAttributeContainsWords;
        protected Label lblExceptIfSenderADAttributeMatchesPatterns;
        protected UserControls.TransportRuleManageProperties mprExceptIfSenderADAttributeMatchesPatterns;
        protected Label lblExceptIfSenderHasOverriddenThePolicyTip;
        protected CheckBox chkExceptIfSenderHasOverriddenThePolicyTip;
        protected Label lblExceptIfSenderIpRanges;
        protected TextBox tbExceptIfSenderIpRanges;
        protected Label lblExceptIfSenderDomainIs;
        protected TextBox tbExceptIfSenderDomainIs;
        protected Label lblExceptIfSentTo;
        protected UserControls.AccountsList acListExceptIfSentTo;
        protected Label lblExceptIfSentToScope;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlExceptIfSentToScope;
        protected Label lblExceptIfSentToMemberOf;
        protected UserControls.AccountsList acListExceptIfSentToMemberOf;
        protected Label lblExceptIfRecipientAddressContainsWords;
        protected TextBox tbExceptIfRecipientAddressContainsWords;
        protected Label lblExceptIfRecipientAddressMatchesPatterns;
        protected TextBox tbExceptIfRecipientAddressMatchesPatterns;
        protected Label lblExceptIfRecipientInSenderList;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlExceptIfRecipientInSenderList;
        protected Label lblExceptIfRecipientADAttributeContainsWords;
        protected UserControls.TransportRuleManageProperties mprExceptIfRecipientADAttributeContainsWords;
        protected Label lblExceptIfRecipientADAttributeMatchesPatterns;
        protected UserControls.TransportRuleManageProperties mprExceptIfRecipientADAttributeMatchesPatterns;
        protected Label lblExceptIfRecipientDomainIs;
        protected TextBox tbExceptIfRecipientDomainIs;
        protected Label lblExceptIfSubjectContainsWords;
        protected TextBox tbExceptIfSubjectContainsWords;
        protected Label lblExceptIfSubjectMatchesPatterns;
        protected TextBox tbExceptIfSubjectMatchesPatterns;
        protected Label lblExceptIfSubjectOrBodyContainsWords;
        protected TextBox tbExceptIfSubjectOrBodyContainsWords;
        protected Label lblExceptIfSubjectOrBodyMatchesPatterns;
        protected TextBox tbExceptIfSubjectOrBodyMatchesPatterns;
        protected Label lblExceptIfAttachmentContainsWords;
        protected TextBox tbExceptIfAttachmentContainsWords;
        protected Label lblExceptIfAttachmentMatchesPatterns;
        protected TextBox tbExceptIfAttachmentMatchesPatterns;
        protected Label lblExceptIfAttachmentIsUnsupported;
        protected CheckBox cbExceptIfAttachmentIsUnsupported;
        protected Label lblExceptIfAttachmentNameMatchesPatterns;
        protected TextBox tbExceptIfAttachmentNameMatchesPatterns;
        protected Label lblExceptIfAttachmentExtensionMatchesWords;
        protected TextBox tbExceptIfAttachmentExtensionMatchesWords;
        protected Label lblExceptIfAttachmentSizeOver;
        protected TextBox tbExceptIfAttachmentSizeOver;
        protected RegularExpressionValidator revExceptIfAttachmentSizeOver;
        protected Label lblExceptIfAttachmentProcessingLimitExceeded;
        protected CheckBox cbExceptIfAttachmentProcessingLimitExceeded;
        protected Label lblExceptIfAttachmentHasExecutableContent;
        protected CheckBox cbExceptIfAttachmentHasExecutableContent;
        protected Label lblExceptIfAttachmentIsPasswordProtected;
        protected CheckBox cbExceptIfAttachmentIsPasswordProtected;
        protected Label lblExceptIfAttachmentPropertyContainsWords;
        protected UserControls.TransportRuleManageProperties mprExceptIfAttachmentPropertyContainsWords;
        protected Label lblExceptIfAnyOfRecipientAddressContainsWords;
        protected TextBox tbExceptIfAnyOfRecipientAddressContainsWords;
        protected Label lblExceptIfAnyOfRecipientAddressMatchesPatterns;
        protected TextBox tbExceptIfAnyOfRecipientAddressMatchesPatterns;
        protected Label lblExceptIfMessageContainsDataClassifications;
        /// <summary>
        /// Shares the data-classification list instance with
        /// mrpApplyIfMessageContainsDataClassifications, so both pickers offer identical entries in
        /// identical order.
        /// </summary>
        protected UserControls.TransportRuleSensitiveInfo mrpExceptIfMessageContainsDataClassifications;
        protected Label lblExceptIfAnyOfToHeader;
        protected UserControls.AccountsList acExceptIfAnyOfToHeader;
        protected Label lblExceptIfAnyOfToHeaderMemberOf;
        protected UserControls.AccountsList acExceptIfAnyOfToHeaderMemberOf;
        protected Label lblExceptIfAnyOfCcHeader;
        protected UserControls.AccountsList acExceptIfAnyOfCcHeader;
        protected Label lblExceptIfAnyOfCcHeaderMemberOf;
        protected UserControls.AccountsList acExceptIfAnyOfCcHeaderMemberOf;
        protected Label lblExceptIfAnyOfToCcHeader;
        protected UserControls.AccountsList acExceptIfAnyOfToCcHeader;
        protected Label lblExceptIfAnyOfToCcHeaderMemberOf;
        protected UserControls.AccountsList acExceptIfAnyOfToCcHeaderMemberOf;
        protected Label lblExceptIfMessageSizeOver;
        protected TextBox tbExceptIfMessageSizeOver;
        protected RegularExpressionValidator revExceptIfMessageSizeOver;
        protected Label lblExceptIfContentCharacterSetContainsWords;
        protected TextBox tbExceptIfContentCharacterSetContainsWords;
        protected Label lblExceptIfSenderManagementRelationship;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlExceptIfSenderManagementRelationship;
        protected Label lblExceptIfBetweenMemberOf;
        protected Label lblExceptIfBetweenMemberOf1;
        protected UserControls.AccountsList acListExceptIfBetweenMemberOf1;
        protected Label lblExceptIfBetweenMemberOf2;
        protected UserControls.AccountsList acListExceptIfBetweenMemberOf2;
        protected Label lblExceptIfManagerForEvaluatedUserBlock;
        protected Label lblExceptIfManagerForEvaluatedUser;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlExceptIfManagerForEvaluatedUser;
        protected Label lblExceptIfManagerAddresses;
        protected UserControls.AccountsList acListExceptIfManagerAddresses;
        protected Label lblExceptIfADComparison;
        protected Label lblExceptIfADComparisonAttribute;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlExceptIfADComparisonAttribute;
        protected Label lblExceptIfADComparisonOperator;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlExceptIfADComparisonOperator;
        protected Label lblExceptIfMessageTypeMatches;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlExceptIfMessageTypeMatches;
        protected Label lblExceptIfHasClassification;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlExceptIfHasClassification;
        protected Label lblExceptIfHasNoClassification;
        protected CheckBox cbExceptIfHasNoClassification;
        protected Label lblExceptIfSCLOver;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlExceptIfSCLOver;
        protected Label lblExceptIfWithImportance;
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlExceptIfWithImportance;
        protected Label lblExceptIfHeaderIncludes;
        protected Label lblExceptIfHeaderContainsMessageHeader;
        protected TextBox tbExceptIfHeaderContainsMessageHeader;
        protected RegularExpressionValidator valRegexTbExceptIfHeaderContainsMessageHeader;
        protected Label lblExceptIfHeaderContainsWords;
        protected TextBox tbExceptIfHeaderContainsWords;
        protected Label lblExceptIfHeaderMatches;
        protected Label lblExceptIfHeaderMatchesMessageHeader;
        protected TextBox tbExceptIfHeaderMatchesMessageHeader;
        protected RegularExpressionValidator valRegexTbExceptIfHeaderMatchesMessageHeader;
        protected Label lblExceptIfHeaderMatchesPatterns;
        protected TextBox tbExceptIfHeaderMatchesPatterns;
        protected CollapsiblePanel cpPropertiesOfRule;
        protected Panel pnlPropertiesOfRule;
        protected Label lblSetAuditSeverity;
        protected TalleRex.Portal.SkinControls.SimpleCheckBox cbSetAuditSeverity;
        /// <summary>
        /// Read only when cbSetAuditSeverity is checked. With the box unchecked, the save writes
        /// Off whatever is selected here.
        /// </summary>
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlSetAuditSeverity;
        protected Label lblMode;
        /// <summary>
        /// In edit mode the load checks exactly one of these three buttons; in create mode they
        /// keep their markup state.
        /// </summary>
        protected RadioButton rbMode_Enforce;
        protected RadioButton rbMode_AuditAndNotify;
        protected RadioButton rbMode_Audit;
        protected Label lblActivationDate;
        protected TalleRex.Portal.SkinControls.SimpleCheckBox cbActivationDate;
        /// <summary>
        /// Primed with a default time on every first load. Its value is read on save only when
        /// cbActivationDate is checked.
        /// </summary>
        protected TalleRex.Portal.UserControls.DateAndHalfHourDdl dtDllActivationDate;
        protected Label lblExpiryDate;
        protected TalleRex.Portal.SkinControls.SimpleCheckBox cbExpiryDate;
        /// <summary>
        /// Primed three hours after the activation default. A stored expiry date replaces that
        /// default in edit mode.
        /// </summary>
        protected TalleRex.Portal.UserControls.DateAndHalfHourDdl dtDllExpiryDate;
        protected Label lblStopRuleProcessing;
        /// <summary>
        /// Copied straight to and from StopRuleProcessing with no conversion.
        /// </summary>
        protected TalleRex.Portal.SkinControls.SimpleCheckBox cbStopRuleProcessing;
        protected Label lblRuleErrorAction;
        protected TalleRex.Portal.SkinControls.SimpleCheckBox cbRuleErrorAction;
        protected Label lblSenderAddressLocation;
        /// <summary>
        /// Empty item saves null. Other values must be
        /// ExchangeTransportRuleSenderAddressLocationEnum names. A null location on load leaves the
        /// markup's default selection in place.
        /// </summary>
        protected TalleRex.Portal.SkinControls.BootstrapDropDownList ddlSenderAddressLocation;
        /// <summary>
        /// Configured per mode at the end of BindForm: the save button's label and progress text,
        /// which extra buttons are visible, and the validation group.
        /// </summary>
        protected ItemButtonPanel buttonPanel;
        protected TalleRex.Portal.SkinControls.SimpleButton btnClose;
        protected ValidationSummary ValidationSummary1;
        #endregion

        #region Properties
        /// <summary>
        /// One name shared by the name validator, the button panel and the Page.Validate call in
        /// the save. Changing it here changes all three together.
        /// </summary>
        private string MainValidationGroup
        {
            get
            {
                return "CreateTransportRule";
            }
        }
        /// <summary>
        /// Read from the request on every access rather than stored, so each postback works out
        /// create or edit again from the same request value.
        /// </summary>
        private Guid TransportRuleId
        {
            get
            {
                return PanelRequest.GetGuid("TransportRuleId");
            }
        }
        /// <summary>
        /// A missing or empty TransportRuleId in the request means a new rule is being created.
        /// </summary>
        private bool IsEditMode
        {
            get
            {
                return this.TransportRuleId != Guid.Empty;
            }
        }

        #endregion
        /// <summary>
        /// The form is filled only on the first request; BindForm returns at once on postbacks so
        /// that posted control state is not overwritten.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The saves happen only in the button handlers, which run after this returns. By then
            // BindForm has already returned early because the request is a postback.
            this.BindForm();
        }
        /// <summary>
        /// Page-level event declared for messages.
        /// </summary>
        private event TalleRex.Portal.ExchangeOnline.UserControls.MessageEventHandler Message;

        #region Event handlers
       
        /// <summary>
        /// Handles the main save button in both modes; the mode decides what happens after a
        /// successful save.
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            // A false result has already been reported, either by a message from the save or by
            // the validators, so the handler only stops.
            if (!SaveOrAddMailboxRule())
            {
                return;
            }

            // After a create the user is sent back to the list; after an update the page stays
            // open with a message.
            if (IsEditMode == false)
            {
                // After a create the new rule's id is not kept, so the page leaves for the list
                // instead of reopening the rule.
                this.RedirectToRules();
                return;
            }
            // Uses the same message key that the failed-update path shows as an error, here
            // displayed as a success.
            OnMessage(MessageBoxType.Success, "EXCHANGE_UPDATE_TRANSPORT_RULE", null);
        }
        /// <summary>
        /// Visible only in edit mode. Unlike btnAdd_Click, it leaves the page after any successful
        /// save.
        /// </summary>
        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            if (!SaveOrAddMailboxRule())
            {
                return;
            }
            this.RedirectToRules();
        }
        /// <summary>
        /// Leaves without calling the save path, so anything typed on the form is discarded.
        /// </summary>
        protected void buttonPanel_CancelClick(object sender, EventArgs e)
        {
            RedirectToRules();
        }
        /// <summary>
        /// Same redirect as Cancel. The form's values are not saved.
        /// </summary>
        protected void btnClose_Click(object sender, EventArgs e)
        {
            RedirectToRules();
        }

        #endregion

        #region Helper methods
        /// <summary>
        /// Response.Redirect with one argument ends the response, so nothing after a call in a
        /// handler runs.
        /// </summary>
        private void RedirectToRules()
        {
            // Returns to the rules list for the same item and space.
            Response.Redirect(this.EditUrl("ItemID", PanelRequest.ItemID.ToString(), PageUrls.TransportRules, "SpaceID=" + PanelSecurity.PackageId));
        }
        /// <summary>
        /// Works in three steps on the first request: lookup data, then the rule (fetched, or a new
        /// blank one), then the button panel for the current mode. The whole body shares one catch,
        /// so an exception at any step skips all the assignments after it, including the button
        /// setup.
        /// </summary>
        private void BindForm()
        {
            try
            {
                // On postbacks the controls keep what the user posted, so lists and values are
                // loaded only on the first request.
                if (IsPostBack) return;
                // The lists and caches must be filled before the rule's values are assigned,
                // because selecting a value in an unfilled drop-down or account list has nothing
                // to match against.
                SetupAccountsListCache();
                SetupDropdownListsData();
                SetupPropertiesListsData();

                // Stays a blank instance in create mode. Its fields are read only inside the
                // edit-mode branch below, so a new rule shows the markup defaults.
                ExchangeTransportRule transportRule;
                if (IsEditMode)
                {
                    // The final argument is false here, while the duplicate-name check passes true
                    // with a rule name instead of an id.
                    transportRule = ProviderModelConvert.To<ExchangeTransportRule>(ES.Services.ExchangeServer.GetTransportRule(PanelRequest.ItemID, this.TransportRuleId.ToString(), false));
                    // The localized title is a format string whose one placeholder takes the rule
                    // name, e.g. a rule named Block shows that name in the heading.
                    locTitle.Text = String.Format(GetLocalizedString("locTitleEdit.Text"), transportRule.Name);
                }
                else
                {
                    transportRule = new ExchangeTransportRule();
                    locTitle.Text = GetLocalizedString("locTitle.Text");
                }

                // These are only defaults for the date pickers. The time is cut to the whole hour
                // and expiry is set three hours later, so 14:37 gives activation 14:00 and expiry
                // 17:00. Stored dates replace them below in edit mode.
                DateTime newDate = DateTime.Now;
                DateTime start = new DateTime(newDate.Year, newDate.Month, newDate.Day, newDate.Hour, 0, 00);
                DateTime end = start.AddHours(3);

                // Priming runs in both modes, so a new rule starts with sensible dates and an
                // edited rule with a null date still has a value in the picker.
                dtDllActivationDate.SetupDateTime(start);
                dtDllExpiryDate.SetupDateTime(end);
            
                if (IsEditMode)
                {
                    // In edit mode every field below is copied from the fetched rule. The order
                    // matters only in that the lookup lists above must already be bound.
                    txtName.Text = transportRule.Name;
                    txtComments.Text = transportRule.Comments;
                    // Enabled is a plain bool on the rule, so it is set unconditionally, unlike
                    // the nullable fields further down.
                    cbEnabled.Checked = transportRule.Enabled;

                    // A rule with no conditions is shown as applying to all messages.
                    cbApplyToAll.Checked = !transportRule.AnyCondition();

                    // A missing severity is shown with the box checked and Off selected. On save,
                    // a checked box with Off writes null and an unchecked box writes Off, so each
                    // case comes back in the state it was saved from.
                    if (transportRule.SetAuditSeverity == null)
                    {
                        cbSetAuditSeverity.Checked = true;
                        ddlSetAuditSeverity.SelectedValue = ExchangeTransportRuleSetAuditSeverityEnum.Off.ToString();
                    }
                    else
                    {
                        cbSetAuditSeverity.Checked = !(transportRule.SetAuditSeverity == ExchangeTransportRuleSetAuditSeverityEnum.Off);
                        // ToString on the nullable enum gives the member name, which is the form
                        // the save parses back with Enum.Parse.
                        ddlSetAuditSeverity.SelectedValue = transportRule.SetAuditSeverity.ToString();
                    }

                    //#Mode 
                    if (transportRule.Mode.HasValue)
                    {
                        // Every branch sets all three buttons, so no state left from the markup
                        // survives whichever mode is shown.
                        switch (transportRule.Mode)
                        {
                            case ExchangeTransportRuleModeEnum.Enforce:
                                this.rbMode_Enforce.Checked = true;
                                this.rbMode_AuditAndNotify.Checked = false;
                                this.rbMode_Audit.Checked = false;
                                break;
                            case ExchangeTransportRuleModeEnum.AuditAndNotify:
                                this.rbMode_Enforce.Checked = false;
                                this.rbMode_AuditAndNotify.Checked = true;
                                this.rbMode_Audit.Checked = false;
                                break;
                            case ExchangeTransportRuleModeEnum.Audit:
                                this.rbMode_Enforce.Checked = false;
                                this.rbMode_AuditAndNotify.Checked = false;
                                this.rbMode_Audit.Checked = true;
                                break;
                            // Any other mode value is shown as Enforce.
                            default:
                                this.rbMode_Enforce.Checked = true;
                                this.rbMode_AuditAndNotify.Checked = false;
                                this.rbMode_Audit.Checked = false;
                                break;
                        }
                    }
                    else
                    {
                        // A rule with no mode is also shown as Enforce. Saving it then writes
                        // Enforce explicitly, because the save always fills Mode from the buttons.
                        this.rbMode_Enforce.Checked = true;
                        this.rbMode_AuditAndNotify.Checked = false;
                        this.rbMode_Audit.Checked = false;
                    }

                    //#Activation Date

                    if (transportRule.ActivationDate != null)
                    {
                        // The stored date replaces the whole-hour default primed above. The cast
                        // cannot meet null because the else branch handles that case.
                        cbActivationDate.Checked = true;
                        dtDllActivationDate.SetupDateTime((DateTime)transportRule.ActivationDate);
                    }
                    else
                    {

                        // The picker keeps its primed default. The unchecked box means a save
                        // writes null, so that default is not stored unless the user ticks the
                        // box.
                        cbActivationDate.Checked = false;
                    }


                    //#Expiry Date
                    if (transportRule.ExpiryDate != null)
                    {
                        // Same treatment as the activation date: the box shows that a date is set,
                        // and the picker shows the stored value.
                        cbExpiryDate.Checked = true;
                        dtDllExpiryDate.SetupDateTime((DateTime)transportRule.ExpiryDate);
                    }
                    else
                    {
                        // Expiry stays cleared on save unless the user ticks the box. The primed
                        // default, three hours after activation, is then what would be stored.
                        cbExpiryDate.Checked = false;
                    }
                    //# Processing

                    cbStopRuleProcessing.Checked = transportRule.StopRuleProcessing;
                    // With no stored error action, the checkbox keeps its markup default.
                    if (transportRule.RuleErrorAction != null)
                    {
                        // Only Defer checks the box. Ignore and any other value uncheck it, and a
                        // save then writes Ignore for an unchecked box.
                        switch (transportRule.RuleErrorAction)
                        {
                            case ExchangeTransportRuleErrorActionModeEnum.Ignore:
                                cbRuleErrorAction.Checked = false;
                                break;
                            case ExchangeTransportRuleErrorActionModeEnum.Defer:
                                cbRuleErrorAction.Checked = true;
                                break;
                            default:
                                cbRuleErrorAction.Checked = false;
                                break;
                        }
                    }

                    //#Match Text Patterns
                    if (transportRule.SenderAddressLocation != null)
                    {
                        // When the location is null this line is skipped, so the markup's default
                        // item stays selected. A save then stores that item, which is null only if
                        // its value is empty.
                        ddlSenderAddressLocation.SelectedValue = transportRule.SenderAddressLocation.ToString();
                    }

                    // SetItems can work only because SetupAccountsListCache filled CacheItems at
                    // the start of BindForm. A cache that failed to load leaves every picker with
                    // an empty list.
                    acListActionModerateMessageByUser.SetItems(transportRule.ActionModerateMessageByUser);
                    this.cbActionModerateMessageByManager.Checked = transportRule.ActionModerateMessageByManager;
                    // Redirect targets and moderators are whole account lists and are replaced as
                    // lists, not merged.
                    acListActionRedirectMessageTo.SetItems(transportRule.ActionRedirectMessageTo);
                    // The same pattern repeats for each text field: blank or whitespace-only
                    // stored text is shown as an empty box.
                    this.tbActionRejectMessageReasonText.Text = string.IsNullOrWhiteSpace(transportRule.ActionRejectMessageReasonText) ? string.Empty : transportRule.ActionRejectMessageReasonText;
                    // Blank status codes show as empty and are saved back as null, so a rule
                    // without one keeps none.
                    this.tbActionRejectMessageEnhancedStatusCode.Text = string.IsNullOrWhiteSpace(transportRule.ActionRejectMessageEnhancedStatusCode) ? string.Empty : transportRule.ActionRejectMessageEnhancedStatusCode;
                    // Booleans such as this one are copied as they are, with no null handling
                    // needed.
                    this.cbActionDeleteMessage.Checked = transportRule.ActionDeleteMessage;
                    acListActionBlindCopyTo.SetItems(transportRule.ActionBlindCopyTo);
                    acListActionAddToRecipients.SetItems(transportRule.ActionAddToRecipients);
                    acListActionCopyTo.SetItems(transportRule.ActionCopyTo);

                    // Drop-downs are selected by enum name, which must match the item values in
                    // the markup. Saving parses them back with Enum.Parse.
                    this.ddlActionAddManagerAsRecipientType.SelectedValue = transportRule.ActionAddManagerAsRecipientType != null ? Enum.GetName(typeof(ExchangeTransportRuleAddManagerAsRecipientTypeEnum), transportRule.ActionAddManagerAsRecipientType.Value) : string.Empty;
                    // Header names shown here are checked again on save only by validators placed
                    // in the main group by their markup.
                    this.tbActionRemoveHeader.Text = string.IsNullOrWhiteSpace(transportRule.ActionRemoveHeader) ? string.Empty : transportRule.ActionRemoveHeader;
                    this.tbActionSetHeaderName.Text = string.IsNullOrWhiteSpace(transportRule.ActionSetHeaderName) ? string.Empty : transportRule.ActionSetHeaderName;
                    this.tbActionSetHeaderValue.Text = string.IsNullOrWhiteSpace(transportRule.ActionSetHeaderValue) == true ? string.Empty : transportRule.ActionSetHeaderValue;
                    // The stored classification is used directly as the item value to select, so
                    // it has to match a value bound from GetMessageClassification.
                    this.ddlActionApplyClassification.SelectedValue = string.IsNullOrWhiteSpace(transportRule.ActionApplyClassification) ? string.Empty : transportRule.ActionApplyClassification;
                    // Written as the integer's text, the form the save reads back with
                    // Convert.ToInt32. A null SCL selects the empty item.
                    this.ddlActionSetSCL.SelectedValue = transportRule.ActionSetSCL != null ? transportRule.ActionSetSCL.ToString() : string.Empty;
                    // The stored template value is used directly as the item value, so it has to
                    // match one of the templates bound in SetupDropdownListsData.
                    this.ddlActionApplyRightsProtectionTemplate.SelectedValue = string.IsNullOrWhiteSpace(transportRule.ActionApplyRightsProtectionTemplate) ? string.Empty : transportRule.ActionApplyRightsProtectionTemplate;
                    this.cbActionRouteMessageOutboundRequireTls.Checked = transportRule.ActionRouteMessageOutboundRequireTls;

                    this.tbActionPrependSubjectPrefix.Text = string.IsNullOrWhiteSpace(transportRule.ActionPrependSubjectPrefix) ? string.Empty : transportRule.ActionPrependSubjectPrefix;
                    // Location and fallback action use Enum.GetName on the nullable's value, and
                    // null maps to the empty item in both.
                    this.ddlActionHtmlDisclaimerLocation.SelectedValue = transportRule.ActionHtmlDisclaimerLocation == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleDisclaimerLocationEnum), transportRule.ActionHtmlDisclaimerLocation.Value);
                    this.ddlActionHtmlDisclaimerFallbackAction.SelectedValue = transportRule.ActionHtmlDisclaimerFallbackAction == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleDisclaimerFallbackActionEnum), transportRule.ActionHtmlDisclaimerFallbackAction.Value);
                    this.tbActionHtmlDisclaimerText.Text = string.IsNullOrWhiteSpace(transportRule.ActionHtmlDisclaimerText) ? string.Empty : transportRule.ActionHtmlDisclaimerText;

                    // The notify-sender choice round-trips by name: GetName here, Enum.Parse in
                    // the save.
                    this.ddlActionNotifySender.SelectedValue = transportRule.ActionNotifySender == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleNotifySenderEnum), transportRule.ActionNotifySender.Value);
                    // Only a single account is kept for the incident report; saving takes the
                    // first selected account.
                    acActionGenerateIncidentReport.PreSelectedItem = transportRule.ActionGenerateIncidentReport;
                    // Runs only in edit mode, so a new rule shows the content checkboxes as the
                    // markup sets them.
                    SetupUIForActionGenerateIncidentReport(transportRule.ActionIncidentReportContent);

                    // Blank notification text is shown as an empty box and saved back as null.
                    this.tbActionGenerateNotification.Text = string.IsNullOrWhiteSpace(transportRule.ActionGenerateNotification) ? string.Empty : transportRule.ActionGenerateNotification;

                    #region Apply this rule if
                    // Conditions follow the same patterns as the actions: account lists through
                    // SetItems, nullable enums through Enum.GetName with empty for null, and text
                    // with blanks shown as empty.
                    acListApplyIfSenderIsThisPerson.SetItems(transportRule.ApplyIfFrom);
                    this.ddlApplyIfFromScope.SelectedValue = transportRule.ApplyIfFromScope == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleFromScopeEnum), transportRule.ApplyIfFromScope.Value);
                    acListApplyIfIsAMemberOfThisGroup.SetItems(transportRule.ApplyIfFromMemberOf);
                    this.tbApplyIfSenderAddressIncludeWords.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfFromAddressContainsWords) ? string.Empty : transportRule.ApplyIfFromAddressContainsWords;
                    this.tbApplyIfSenderAddressMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfFromAddressMatchesPatterns) ? string.Empty : transportRule.ApplyIfFromAddressMatchesPatterns;
                    // These pickers already hold their PropertiesNamesList from
                    // SetupPropertiesListsData, which ran before this line in the same request.
                    this.mprApplyIfSenderADAttributeContainsWords.SetItems(transportRule.ApplyIfSenderADAttributeContainsWords);
                    this.mprApplyIfSenderADAttributeMatchesPatterns.SetItems(transportRule.ApplyIfSenderADAttributeMatchesPatterns);

                    this.chkApplyIfSenderHasOverriddenThePolicyTip.Checked = transportRule.ApplyIfHasSenderOverride;
                    // Sender IP ranges are shown exactly as stored, as one string.
                    this.tbApplyIfSenderIpRanges.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfSenderIpRanges) ? string.Empty : transportRule.ApplyIfSenderIpRanges;
                    this.tbApplyIfSenderDomainIs.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfSenderDomainIs) ? string.Empty : transportRule.ApplyIfSenderDomainIs;
                    // Recipient conditions mirror the sender ones: a person list, a scope and a
                    // member-of list.
                    acListApplyIfSentTo.SetItems(transportRule.ApplyIfSentTo);
                    this.ddlApplyIfSentToScope.SelectedValue = transportRule.ApplyIfSentToScope == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleSentToScopeEnum), transportRule.ApplyIfSentToScope.Value);
                    acListApplyIfSentToMemberOf.SetItems(transportRule.ApplyIfSentToMemberOf);
                    this.tbApplyIfRecipientAddressContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfRecipientAddressContainsWords) == true ? string.Empty : transportRule.ApplyIfRecipientAddressContainsWords;
                    this.tbApplyIfRecipientAddressMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfRecipientAddressMatchesPatterns) == true ? string.Empty : transportRule.ApplyIfRecipientAddressMatchesPatterns;

                    //# list
                    this.ddlApplyIfRecipientInSenderList.SelectedValue = transportRule.ApplyIfRecipientInSenderList == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleSenderRecipientSupervisionListEnum), transportRule.ApplyIfRecipientInSenderList.Value);
                    // Recipient AD attribute pickers share the attribute-name list with the sender
                    // pickers.
                    this.mprApplyIfRecipientADAttributeContainsWords.SetItems(transportRule.ApplyIfRecipientADAttributeContainsWords);
                    this.mprApplyIfRecipientADAttributeMatchesPatterns.SetItems(transportRule.ApplyIfRecipientADAttributeMatchesPatterns);

                    this.tbApplyIfRecipientDomainIs.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfRecipientDomainIs) ? string.Empty : transportRule.ApplyIfRecipientDomainIs;
                    this.tbApplyIfSubjectContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfSubjectContainsWords) ? string.Empty : transportRule.ApplyIfSubjectContainsWords;
                    this.tbApplyIfSubjectMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfSubjectMatchesPatterns) ? string.Empty : transportRule.ApplyIfSubjectMatchesPatterns;
                    this.tbApplyIfSubjectOrBodyContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfSubjectOrBodyContainsWords) ? string.Empty : transportRule.ApplyIfSubjectOrBodyContainsWords;
                    this.tbApplyIfSubjectOrBodyMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfSubjectOrBodyMatchesPatterns) ? string.Empty : transportRule.ApplyIfSubjectOrBodyMatchesPatterns;



                    //#--Apply this rule if the attachments: 
                    this.tbApplyIfAttachmentContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfAttachmentContainsWords) == true ? string.Empty : transportRule.ApplyIfAttachmentContainsWords;
                    // Attachment text conditions use the same blank-to-empty display as the
                    // message text conditions.
                    this.tbApplyIfAttachmentMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfAttachmentMatchesPatterns) ? string.Empty : transportRule.ApplyIfAttachmentMatchesPatterns;
                    this.cbApplyIfAttachmentIsUnsupported.Checked = transportRule.ApplyIfAttachmentIsUnsupported;
                    this.tbApplyIfAttachmentNameMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfAttachmentNameMatchesPatterns) == true ? string.Empty : transportRule.ApplyIfAttachmentNameMatchesPatterns;
                    this.tbApplyIfAttachmentExtensionMatchesWords.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfAttachmentExtensionMatchesWords) == true ? string.Empty : transportRule.ApplyIfAttachmentExtensionMatchesWords;
                    // Sizes are stored in bytes and shown in kilobytes. Integer division
                    // truncates, so 1536 bytes shows as 1 and is saved back as 1024.
                    this.tbApplyIfAttachmentSizeOver.Text = transportRule.ApplyIfAttachmentSizeOver == null ? string.Empty : (transportRule.ApplyIfAttachmentSizeOver / 1024).ToString();
                    this.cbApplyIfAttachmentProcessingLimitExceeded.Checked = transportRule.ApplyIfAttachmentProcessingLimitExceeded;
                    this.cbApplyIfAttachmentHasExecutableContent.Checked = transportRule.ApplyIfAttachmentHasExecutableContent;
                    this.cbApplyIfAttachmentIsPasswordProtected.Checked = transportRule.ApplyIfAttachmentIsPasswordProtected;
                    // The attachment property picker allows custom names as well as the presets,
                    // so stored names outside the preset list can be shown.
                    this.mprApplyIfAttachmentPropertyContainsWords.SetItems(transportRule.ApplyIfAttachmentPropertyContainsWords);


                    this.tbApplyIfAnyOfRecipientAddressContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfAnyOfRecipientAddressContainsWords) ? string.Empty : transportRule.ApplyIfAnyOfRecipientAddressContainsWords;
                    this.tbApplyIfAnyOfRecipientAddressMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfAnyOfRecipientAddressMatchesPatterns) ? string.Empty : transportRule.ApplyIfAnyOfRecipientAddressMatchesPatterns;
                    // Entries depend on DataClassificationsList having been set in
                    // SetupDropdownListsData. If that load failed, the picker has no
                    // classification list to match them against.
                    this.mrpApplyIfMessageContainsDataClassifications.SetItems(transportRule.ApplyIfMessageContainsDataClassifications);

                    // The six header lists are loaded one to one from the matching ApplyIf
                    // properties.
                    acApplyIfAnyOfToHeader.SetItems(transportRule.ApplyIfAnyOfToHeader);
                    acApplyIfAnyOfToHeaderMemberOf.SetItems(transportRule.ApplyIfAnyOfToHeaderMemberOf);
                    acApplyIfAnyOfCcHeader.SetItems(transportRule.ApplyIfAnyOfCcHeader);
                    acApplyIfAnyOfCcHeaderMemberOf.SetItems(transportRule.ApplyIfAnyOfCcHeaderMemberOf);
                    acApplyIfAnyOfToCcHeader.SetItems(transportRule.ApplyIfAnyOfToCcHeader);
                    acApplyIfAnyOfToCcHeaderMemberOf.SetItems(transportRule.ApplyIfAnyOfToCcHeaderMemberOf);
                    // Message size uses the same byte-to-kilobyte display as attachment size.
                    this.tbApplyIfMessageSizeOver.Text = transportRule.ApplyIfMessageSizeOver == null ? string.Empty : (transportRule.ApplyIfMessageSizeOver / 1024).ToString();
                    // Character set words are kept as one string, exactly as stored.
                    this.tbApplyIfContentCharacterSetContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfContentCharacterSetContainsWords) ? string.Empty : transportRule.ApplyIfContentCharacterSetContainsWords;

                    //#list
                    this.ddlApplyIfSenderManagementRelationship.SelectedValue = transportRule.ApplyIfSenderManagementRelationship == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleSenderManagementRelationshipEnum), transportRule.ApplyIfSenderManagementRelationship.Value);
                    // The two member-of lists are loaded from separate properties and may hold
                    // different groups.
                    acListApplyIfBetweenMemberOf1.SetItems(transportRule.ApplyIfBetweenMemberOf1);
                    acListApplyIfBetweenMemberOf2.SetItems(transportRule.ApplyIfBetweenMemberOf2);
                    // The manager condition and its address list are loaded separately, so either
                    // can be set without the other.
                    this.ddlApplyIfManagerForEvaluatedUser.SelectedValue = transportRule.ApplyIfManagerForEvaluatedUser == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleManagerForEvaluatedUserEnum), transportRule.ApplyIfManagerForEvaluatedUser.Value);
                    acListApplyIfManagerAddresses.SetItems(transportRule.ApplyIfManagerAddresses);
                    // Attribute and operator are looked up by name separately, each empty when
                    // null.
                    this.ddlApplyIfADComparisonAttribute.SelectedValue = transportRule.ApplyIfADComparisonAttribute == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleADComparisonAttributeEnum), transportRule.ApplyIfADComparisonAttribute.Value);
                    this.ddlApplyIfADComparisonOperator.SelectedValue = transportRule.ApplyIfADComparisonOperator == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleADComparisonOperatorEnum), transportRule.ApplyIfADComparisonOperator.Value);
                    // Message type uses the same name lookup, with empty for null.
                    this.ddlApplyIfMessageTypeMatches.SelectedValue = transportRule.ApplyIfMessageTypeMatches == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleMessageTypeMatchesEnum), transportRule.ApplyIfMessageTypeMatches.Value);
                    this.ddlApplyIfHasClassification.SelectedValue = string.IsNullOrWhiteSpace(transportRule.ApplyIfHasClassification) ? string.Empty : transportRule.ApplyIfHasClassification;
                    this.cbApplyIfHasNoClassification.Checked = transportRule.ApplyIfHasNoClassification;
                    // SCL over uses the integer-text round trip, as ActionSetSCL does.
                    this.ddlApplyIfSCLOver.SelectedValue = transportRule.ApplyIfSCLOver != null ? transportRule.ApplyIfSCLOver.ToString() : string.Empty;
                    this.ddlApplyIfWithImportance.SelectedValue = transportRule.ApplyIfWithImportance == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleWithImportanceEnum), transportRule.ApplyIfWithImportance.Value);
                    // Header name and header words are two separate strings; either can be set
                    // without the other.
                    this.tbApplyIfHeaderContainsMessageHeader.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfHeaderContainsMessageHeader) ? string.Empty : transportRule.ApplyIfHeaderContainsMessageHeader;
                    this.tbApplyIfHeaderContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfHeaderContainsWords) ? string.Empty : transportRule.ApplyIfHeaderContainsWords;
                    this.tbApplyIfHeaderMatchesMessageHeader.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfHeaderMatchesMessageHeader) ? string.Empty : transportRule.ApplyIfHeaderMatchesMessageHeader;
                    this.tbApplyIfHeaderMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfHeaderMatchesPatterns) ? string.Empty : transportRule.ApplyIfHeaderMatchesPatterns;


                    #endregion

                    #region Except these conditions (exceptions)
                    // Exceptions are loaded with the same conversions as the conditions, each line
                    // mirroring its ApplyIf counterpart above.
                    acListExceptIfSenderIsThisPerson.SetItems(transportRule.ExceptIfFrom);
                    this.ddlExceptIfFromScope.SelectedValue = transportRule.ExceptIfFromScope == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleFromScopeEnum), transportRule.ExceptIfFromScope.Value);
                    acListExceptIfIsAMemberOfThisGroup.SetItems(transportRule.ExceptIfFromMemberOf);
                    this.tbExceptIfSenderAddressIncludeWords.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfFromAddressContainsWords) ? string.Empty : transportRule.ExceptIfFromAddressContainsWords;
                    this.tbExceptIfSenderAddressMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfFromAddressMatchesPatterns) ? string.Empty : transportRule.ExceptIfFromAddressMatchesPatterns;
                    // Exception AD attribute pickers share the same attribute-name list with the
                    // condition pickers.
                    this.mprExceptIfSenderADAttributeContainsWords.SetItems(transportRule.ExceptIfSenderADAttributeContainsWords);
                    this.mprExceptIfSenderADAttributeMatchesPatterns.SetItems(transportRule.ExceptIfSenderADAttributeMatchesPatterns);

                    this.chkExceptIfSenderHasOverriddenThePolicyTip.Checked = transportRule.ExceptIfHasSenderOverride;
                    this.tbExceptIfSenderIpRanges.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfSenderIpRanges) ? string.Empty : transportRule.ExceptIfSenderIpRanges;
                    this.tbExceptIfSenderDomainIs.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfSenderDomainIs) ? string.Empty : transportRule.ExceptIfSenderDomainIs;
                    acListExceptIfSentTo.SetItems(transportRule.ExceptIfSentTo);
                    this.ddlExceptIfSentToScope.SelectedValue = transportRule.ExceptIfSentToScope == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleSentToScopeEnum), transportRule.ExceptIfSentToScope.Value);
                    acListExceptIfSentToMemberOf.SetItems(transportRule.ExceptIfSentToMemberOf);
                    this.tbExceptIfRecipientAddressContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfRecipientAddressContainsWords) == true ? string.Empty : transportRule.ExceptIfRecipientAddressContainsWords;
                    this.tbExceptIfRecipientAddressMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfRecipientAddressMatchesPatterns) == true ? string.Empty : transportRule.ExceptIfRecipientAddressMatchesPatterns;

                    //# list
                    this.ddlExceptIfRecipientInSenderList.SelectedValue = transportRule.ExceptIfRecipientInSenderList == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleSenderRecipientSupervisionListEnum), transportRule.ExceptIfRecipientInSenderList.Value);

                    this.mprExceptIfRecipientADAttributeContainsWords.SetItems(transportRule.ExceptIfRecipientADAttributeContainsWords);
                    this.mprExceptIfRecipientADAttributeMatchesPatterns.SetItems(transportRule.ExceptIfRecipientADAttributeMatchesPatterns);

                    this.tbExceptIfRecipientDomainIs.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfRecipientDomainIs) ? string.Empty : transportRule.ExceptIfRecipientDomainIs;
                    this.tbExceptIfSubjectContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfSubjectContainsWords) ? string.Empty : transportRule.ExceptIfSubjectContainsWords;
                    this.tbExceptIfSubjectMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfSubjectMatchesPatterns) ? string.Empty : transportRule.ExceptIfSubjectMatchesPatterns;
                    this.tbExceptIfSubjectOrBodyContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfSubjectOrBodyContainsWords) ? string.Empty : transportRule.ExceptIfSubjectOrBodyContainsWords;
                    this.tbExceptIfSubjectOrBodyMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfSubjectOrBodyMatchesPatterns) ? string.Empty : transportRule.ExceptIfSubjectOrBodyMatchesPatterns;

                    this.tbExceptIfAttachmentContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfAttachmentContainsWords) == true ? string.Empty : transportRule.ExceptIfAttachmentContainsWords;
                    this.tbExceptIfAttachmentMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfAttachmentMatchesPatterns) ? string.Empty : transportRule.ExceptIfAttachmentMatchesPatterns;
                    // Attachment flags for exceptions are plain bools copied as they are.
                    this.cbExceptIfAttachmentIsUnsupported.Checked = transportRule.ExceptIfAttachmentIsUnsupported;
                    this.tbExceptIfAttachmentNameMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfAttachmentNameMatchesPatterns) ? string.Empty : transportRule.ExceptIfAttachmentNameMatchesPatterns;
                    this.tbExceptIfAttachmentExtensionMatchesWords.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfAttachmentExtensionMatchesWords) ? string.Empty : transportRule.ExceptIfAttachmentExtensionMatchesWords;
                    // Exception sizes follow the same kilobyte display and truncation as the
                    // conditions.
                    this.tbExceptIfAttachmentSizeOver.Text = transportRule.ExceptIfAttachmentSizeOver == null ? string.Empty : (transportRule.ExceptIfAttachmentSizeOver / 1024).ToString();
                    // The three attachment state flags are copied without conversion.
                    this.cbExceptIfAttachmentProcessingLimitExceeded.Checked = transportRule.ExceptIfAttachmentProcessingLimitExceeded;
                    this.cbExceptIfAttachmentHasExecutableContent.Checked = transportRule.ExceptIfAttachmentHasExecutableContent;
                    this.cbExceptIfAttachmentIsPasswordProtected.Checked = transportRule.ExceptIfAttachmentIsPasswordProtected;
                    this.mprExceptIfAttachmentPropertyContainsWords.SetItems(transportRule.ExceptIfAttachmentPropertyContainsWords);

                    this.tbExceptIfAnyOfRecipientAddressContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfAnyOfRecipientAddressContainsWords) == true ? string.Empty : transportRule.ExceptIfAnyOfRecipientAddressContainsWords;
                    this.tbExceptIfAnyOfRecipientAddressMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfAnyOfRecipientAddressMatchesPatterns) == true ? string.Empty : transportRule.ExceptIfAnyOfRecipientAddressMatchesPatterns;
                    this.mrpExceptIfMessageContainsDataClassifications.SetItems(transportRule.ExceptIfMessageContainsDataClassifications);

                    acExceptIfAnyOfToHeader.SetItems(transportRule.ExceptIfAnyOfToHeader);
                    acExceptIfAnyOfToHeaderMemberOf.SetItems(transportRule.ExceptIfAnyOfToHeaderMemberOf);
                    acExceptIfAnyOfCcHeader.SetItems(transportRule.ExceptIfAnyOfCcHeader);
                    acExceptIfAnyOfCcHeaderMemberOf.SetItems(transportRule.ExceptIfAnyOfCcHeaderMemberOf);
                    acExceptIfAnyOfToCcHeader.SetItems(transportRule.ExceptIfAnyOfToCcHeader);
                    acExceptIfAnyOfToCcHeaderMemberOf.SetItems(transportRule.ExceptIfAnyOfToCcHeaderMemberOf);
                    // Message size for exceptions uses the same integer division by 1024 as the
                    // conditions, so 2047 bytes shows as 1.
                    this.tbExceptIfMessageSizeOver.Text = transportRule.ExceptIfMessageSizeOver == null ? string.Empty : (transportRule.ExceptIfMessageSizeOver / 1024).ToString();
                    this.tbExceptIfContentCharacterSetContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfContentCharacterSetContainsWords) ? string.Empty : transportRule.ExceptIfContentCharacterSetContainsWords;
                    // Management relationship for exceptions uses the same enum as the condition.
                    this.ddlExceptIfSenderManagementRelationship.SelectedValue = transportRule.ExceptIfSenderManagementRelationship == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleSenderManagementRelationshipEnum), transportRule.ExceptIfSenderManagementRelationship.Value);
                    acListExceptIfBetweenMemberOf1.SetItems(transportRule.ExceptIfBetweenMemberOf1);
                    acListExceptIfBetweenMemberOf2.SetItems(transportRule.ExceptIfBetweenMemberOf2);
                    this.ddlExceptIfManagerForEvaluatedUser.SelectedValue = transportRule.ExceptIfManagerForEvaluatedUser == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleManagerForEvaluatedUserEnum), transportRule.ExceptIfManagerForEvaluatedUser.Value);
                    acListExceptIfManagerAddresses.SetItems(transportRule.ExceptIfManagerAddresses);
                    this.ddlExceptIfADComparisonAttribute.SelectedValue = transportRule.ExceptIfADComparisonAttribute == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleADComparisonAttributeEnum), transportRule.ExceptIfADComparisonAttribute.Value);
                    this.ddlExceptIfADComparisonOperator.SelectedValue = transportRule.ExceptIfADComparisonOperator == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleADComparisonOperatorEnum), transportRule.ExceptIfADComparisonOperator.Value);
                    this.ddlExceptIfMessageTypeMatches.SelectedValue = transportRule.ExceptIfMessageTypeMatches == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleMessageTypeMatchesEnum), transportRule.ExceptIfMessageTypeMatches.Value);
                    // This list is set through Text while the matching lists use SelectedValue.
                    this.ddlExceptIfHasClassification.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfHasClassification) ? string.Empty : transportRule.ExceptIfHasClassification;
                    // Has-no-classification is independent of the has-classification list above;
                    // both can be set.
                    this.cbExceptIfHasNoClassification.Checked = transportRule.ExceptIfHasNoClassification;
                    // Exception SCL also round-trips as integer text.
                    this.ddlExceptIfSCLOver.SelectedValue = transportRule.ExceptIfSCLOver != null ? transportRule.ExceptIfSCLOver.ToString() : string.Empty;
                    this.ddlExceptIfWithImportance.SelectedValue = transportRule.ExceptIfWithImportance == null ? string.Empty : Enum.GetName(typeof(ExchangeTransportRuleWithImportanceEnum), transportRule.ExceptIfWithImportance.Value);
                    this.tbExceptIfHeaderContainsMessageHeader.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfHeaderContainsMessageHeader) ? string.Empty : transportRule.ExceptIfHeaderContainsMessageHeader;
                    this.tbExceptIfHeaderContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfHeaderContainsWords) ? string.Empty : transportRule.ExceptIfHeaderContainsWords;
                    this.tbExceptIfHeaderMatchesMessageHeader.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfHeaderMatchesMessageHeader) ? string.Empty : transportRule.ExceptIfHeaderMatchesMessageHeader;
                    // The last exception field; the button setup below runs in both modes.
                    this.tbExceptIfHeaderMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfHeaderMatchesPatterns) ? string.Empty : transportRule.ExceptIfHeaderMatchesPatterns;
                    #endregion
                }

                // In edit mode the page offers Save, Save and Exit, and Close. In create mode it
                // offers Add and Cancel. Close and Cancel both return to the rules list.
                buttonPanel.ButtonSaveExitVisible = IsEditMode;
                // The save button is labelled from resources per mode, while the same button
                // triggers btnAdd_Click in both.
                buttonPanel.ButtonSaveText = IsEditMode ? GetLocalizedString("btnSave.Text") : GetLocalizedString("btnAdd.Text");
                // The client-side click opens a progress dialog with fixed text before the
                // postback starts.
                buttonPanel.OnSaveClientClick = IsEditMode ? "ShowProgressDialog('Updating ...');" : "ShowProgressDialog('Creating ...');";
                buttonPanel.ButtonCancelVisible = !IsEditMode;
                // Close is shown only when editing; in create mode the cancel button on the panel
                // takes its place.
                this.btnClose.Visible = IsEditMode;
                // The name validator and the save button share one group; SaveOrAddMailboxRule
                // validates exactly this group.
                this.valRequiredName.ValidationGroup = MainValidationGroup;
                // The button panel and the name validator get the same group here, so clicking
                // save validates the name field.
                this.buttonPanel.ValidationGroup = MainValidationGroup;
            }
            catch (Exception ex)
            {
                // A load failure is logged and shown, and the form stays up with whatever was
                // bound before the error.
                EventLoggerHelperGeneral.WriteError(ex, String.Format("Error on loading exchange online transport rule:'{0}'", TransportRuleId));
                // OnMessage sends this to the error box together with the exception, since the
                // type is Error.
                OnMessage(MessageBoxType.Error, "EXCHANGE_LOADING_TRANSPORT_RULE", ex);
            }
        }
        /// <summary>
        /// Any type other than Warning or Success goes to the error display, and an empty message
        /// only clears the box.
        /// </summary>
        private void OnMessage(MessageBoxType type, string message, Exception ex = null)
        {
            // Any earlier message is cleared first, so each call leaves at most one message
            // showing.
            this.messageBox.HideMessage();
            // A null or empty key skips display entirely, leaving the box hidden.
            if (!string.IsNullOrEmpty(message))
            {
                if (type == MessageBoxType.Warning)
                {
                    this.messageBox.ShowWarningMessage(message);
                }
                else if (type == MessageBoxType.Success)
                {
                    this.messageBox.ShowSuccessMessage(message);
                }
                else
                {
                    this.messageBox.ShowErrorMessage(message, ex);
                }
            }
        }
        /// <summary>
        /// Builds the whole rule from the form and sends it as one object, so every field is
        /// overwritten on update. Returns false on validation failure, a duplicate name, a missing
        /// condition or action, a service failure, or an exception. Each of these except a
        /// validation failure shows a message first.
        /// </summary>
        private bool SaveOrAddMailboxRule()
        {
            // Validation must run here because the save handlers call this before anything else,
            // and Page.IsValid reflects only the group just validated.
            Page.Validate(MainValidationGroup);
            // A failed validation returns without a message of its own; the validators report
            // their errors themselves.
            if (!Page.IsValid) return false;
            try
            {
                // The name is trimmed before the lookup, so "Rule1 " and "Rule1" are treated as
                // the same name when checking for duplicates.
                string transportRuleName = this.txtName.Text.Trim();


                //# no same name
                ExchangeTransportRule serverTransport = ProviderModelConvert.To<ExchangeTransportRule>(ES.Services.ExchangeServer.GetTransportRule(PanelRequest.ItemID, transportRuleName.ToString(), true));
                // A non-null result means some rule already has this name. In create mode any
                // match blocks the save. In edit mode only a match with a different id blocks it,
                // so saving a rule under its own unchanged name goes through.
                if (serverTransport != null)
                {
                    if (IsEditMode == false)
                    {
                        OnMessage(MessageBoxType.Warning, "EXCHANGE_TRANSPORT_WITH_SAME_NAME", null);
                        return false;
                    }
                    else if(serverTransport.Id!= TransportRuleId) {
                        OnMessage(MessageBoxType.Warning, "EXCHANGE_TRANSPORT_WITH_SAME_NAME", null);
                        return false; 
                    }
                }
                //# edit transport
                ExchangeTransportRule transportRule = new ExchangeTransportRule();
                // In create mode this is Guid.Empty.
                transportRule.Id = TransportRuleId;
                // The rule is built on a new object rather than the loaded one, so any property
                // this method does not set goes to the service with the model's default value.
                transportRule.Name = this.txtName.Text.Trim();
                transportRule.Comments = this.txtComments.Text.Trim();
                // Comments are trimmed like the name, and an empty box saves an empty string.
                transportRule.Enabled = this.cbEnabled.Checked;

                if (cbSetAuditSeverity.Checked == true)
                {
                    if (!string.IsNullOrWhiteSpace(ddlSetAuditSeverity.SelectedValue))
                    {
                        // Enum.Parse throws on a value that is not a member name. That exception,
                        // like every parse in this method, ends in the catch at the bottom as a
                        // save error.
                        ExchangeTransportRuleSetAuditSeverityEnum? severityEnum = (ExchangeTransportRuleSetAuditSeverityEnum?)Enum.Parse(typeof(ExchangeTransportRuleSetAuditSeverityEnum), ddlSetAuditSeverity.SelectedValue);
                        // A checked box with Off selected is saved as null. Only an unchecked box
                        // or an empty selection saves Off explicitly.
                        transportRule.SetAuditSeverity = severityEnum == ExchangeTransportRuleSetAuditSeverityEnum.Off ? null : severityEnum;
                    }
                    else
                    {
                        transportRule.SetAuditSeverity = ExchangeTransportRuleSetAuditSeverityEnum.Off;
                    }
                }
                else
                {
                    transportRule.SetAuditSeverity = ExchangeTransportRuleSetAuditSeverityEnum.Off;
                }


                // Enforce is the fallback when no radio button is checked.
                ExchangeTransportRuleModeEnum? mode = ExchangeTransportRuleModeEnum.Enforce;
                // The buttons are checked in the order Enforce, AuditAndNotify, Audit, so if more
                // than one were checked, the first in that order wins.
                if (rbMode_Enforce.Checked)
                {
                    mode = ExchangeTransportRuleModeEnum.Enforce;
                }
                else if (rbMode_AuditAndNotify.Checked)
                {
                    mode = ExchangeTransportRuleModeEnum.AuditAndNotify;
                }
                else if (this.rbMode_Audit.Checked)
                {
                    mode = ExchangeTransportRuleModeEnum.Audit;
                }
                // Mode is always set, never null, after a save from this page.
                transportRule.Mode = mode;


                // The picker value is used only when its checkbox is ticked; otherwise the date is
                // cleared to null.
                if (cbActivationDate.Checked == true)
                {
                    // The picker holds either the stored date or the whole-hour default primed on
                    // the first load, and that value is what gets saved.
                    transportRule.ActivationDate = this.dtDllActivationDate.GetDateTime();
                }
                else
                {
                    transportRule.ActivationDate = null;
                }


                // Expiry is saved independently of activation; this method does not compare the
                // two dates.
                if (cbExpiryDate.Checked == true)
                {
                    transportRule.ExpiryDate = this.dtDllExpiryDate.GetDateTime();
                }
                else
                {
                    transportRule.ExpiryDate = null;
                }


                // Stop processing is a plain bool and needs no conversion.
                transportRule.StopRuleProcessing = cbStopRuleProcessing.Checked;
                // The checkbox maps Defer when checked and Ignore when not, so the rule always
                // carries an error action.
                transportRule.RuleErrorAction = cbRuleErrorAction.Checked==true? ExchangeTransportRuleErrorActionModeEnum.Defer: ExchangeTransportRuleErrorActionModeEnum.Ignore;
                // Empty selection saves null. Any other value is parsed by name and throws into
                // the catch if it is not a member.
                transportRule.SenderAddressLocation = !string.IsNullOrWhiteSpace(this.ddlSenderAddressLocation.SelectedValue) ? (ExchangeTransportRuleSenderAddressLocationEnum?)Enum.Parse(typeof(ExchangeTransportRuleSenderAddressLocationEnum), this.ddlSenderAddressLocation.SelectedValue) : null;

                // Each account list is read with the same SelectedState.All argument, and whatever
                // it returns is stored on the rule as is.
                transportRule.ActionModerateMessageByUser = acListActionModerateMessageByUser.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ActionModerateMessageByManager = cbActionModerateMessageByManager.Checked;
                transportRule.ActionRedirectMessageTo = acListActionRedirectMessageTo.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                // Action text fields save null when blank, while most condition text fields below
                // save an empty string.
                transportRule.ActionRejectMessageReasonText = string.IsNullOrWhiteSpace(this.tbActionRejectMessageReasonText.Text) ? null : tbActionRejectMessageReasonText.Text.Trim();
                // Status code text is trimmed and not checked for format here.
                transportRule.ActionRejectMessageEnhancedStatusCode = string.IsNullOrWhiteSpace(this.tbActionRejectMessageEnhancedStatusCode.Text) ? null : tbActionRejectMessageEnhancedStatusCode.Text.Trim();
                transportRule.ActionDeleteMessage = cbActionDeleteMessage.Checked;
                transportRule.ActionBlindCopyTo = acListActionBlindCopyTo.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ActionAddToRecipients = acListActionAddToRecipients.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ActionCopyTo = acListActionCopyTo.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                // Same empty-to-null and name-parse pattern as the other nullable enum drop-downs.
                transportRule.ActionAddManagerAsRecipientType = !string.IsNullOrWhiteSpace(this.ddlActionAddManagerAsRecipientType.SelectedValue) ? (ExchangeTransportRuleAddManagerAsRecipientTypeEnum?)Enum.Parse(typeof(ExchangeTransportRuleAddManagerAsRecipientTypeEnum), this.ddlActionAddManagerAsRecipientType.SelectedValue) : null;
                transportRule.ActionRemoveHeader = string.IsNullOrWhiteSpace(this.tbActionRemoveHeader.Text) ? null : tbActionRemoveHeader.Text.Trim();
                transportRule.ActionSetHeaderName = string.IsNullOrWhiteSpace(this.tbActionSetHeaderName.Text) ? null : tbActionSetHeaderName.Text.Trim();
                transportRule.ActionSetHeaderValue = string.IsNullOrWhiteSpace(this.tbActionSetHeaderValue.Text) ? null : tbActionSetHeaderValue.Text.Trim();
                // The placeholder's empty value makes the classification null, so leaving "--
                // Select --" applies none.
                transportRule.ActionApplyClassification = string.IsNullOrWhiteSpace(this.ddlActionApplyClassification.SelectedValue) ? null : ddlActionApplyClassification.SelectedValue;
                // SCL drop-down values must be integer strings; an empty selection means no SCL.
                transportRule.ActionSetSCL = !string.IsNullOrWhiteSpace(this.ddlActionSetSCL.SelectedValue) ? (int?)Convert.ToInt32(ddlActionSetSCL.SelectedValue) : null;
                // The template placeholder works the same way: its empty Identity saves as null.
                transportRule.ActionApplyRightsProtectionTemplate = string.IsNullOrWhiteSpace(this.ddlActionApplyRightsProtectionTemplate.SelectedValue) ? null : ddlActionApplyRightsProtectionTemplate.SelectedValue;
                transportRule.ActionRouteMessageOutboundRequireTls = cbActionRouteMessageOutboundRequireTls.Checked;
                transportRule.ActionPrependSubjectPrefix = string.IsNullOrWhiteSpace(this.tbActionPrependSubjectPrefix.Text) ? null : tbActionPrependSubjectPrefix.Text.Trim();
                // Both disclaimer drop-downs parse by name and save null for the empty item.
                transportRule.ActionHtmlDisclaimerLocation = !string.IsNullOrWhiteSpace(this.ddlActionHtmlDisclaimerLocation.SelectedValue) ? (ExchangeTransportRuleDisclaimerLocationEnum?)Enum.Parse(typeof(ExchangeTransportRuleDisclaimerLocationEnum), this.ddlActionHtmlDisclaimerLocation.SelectedValue) : null;
                transportRule.ActionHtmlDisclaimerFallbackAction = !string.IsNullOrWhiteSpace(this.ddlActionHtmlDisclaimerFallbackAction.SelectedValue) ? (ExchangeTransportRuleDisclaimerFallbackActionEnum?)Enum.Parse(typeof(ExchangeTransportRuleDisclaimerFallbackActionEnum), this.ddlActionHtmlDisclaimerFallbackAction.SelectedValue) : null;
                // Unlike the other action text fields, this one saves an empty string rather than
                // null when blank.
                transportRule.ActionHtmlDisclaimerText = string.IsNullOrWhiteSpace(this.tbActionHtmlDisclaimerText.Text) ? string.Empty : tbActionHtmlDisclaimerText.Text.Trim();
                // Notify sender follows the same parse pattern. An empty item means the rule does
                // not notify.
                transportRule.ActionNotifySender = !string.IsNullOrWhiteSpace(this.ddlActionNotifySender.SelectedValue) ? (ExchangeTransportRuleNotifySenderEnum?)Enum.Parse(typeof(ExchangeTransportRuleNotifySenderEnum), this.ddlActionNotifySender.SelectedValue) : null;

                // The selector returns Base models, which are converted to this screen's
                // ExchangeAccount list before the first entry is taken.
                List<ExchangeAccount> listForAccountGenerateIncidentReport = ProviderModelConvert.To<List<ExchangeAccount>>(acActionGenerateIncidentReport.GetAccounts(true));
                // A null or empty selection clears the incident report recipient; more than one
                // selected account keeps only the first.
                transportRule.ActionGenerateIncidentReport = listForAccountGenerateIncidentReport != null && listForAccountGenerateIncidentReport.Count > 0 ? listForAccountGenerateIncidentReport.First() : null;
                transportRule.ActionIncidentReportContent = GetActionGenerateIncidentReportItems();

                // A blank notification saves null, matching how the load shows it as empty.
                transportRule.ActionGenerateNotification = string.IsNullOrWhiteSpace(this.tbActionGenerateNotification.Text) ? null : tbActionGenerateNotification.Text.Trim();





                //#Apply this rule if
                transportRule.ApplyIfFrom = acListApplyIfSenderIsThisPerson.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                // From here on each condition line mirrors its BindForm counterpart, so a change
                // in one format needs the same change in the other.
                transportRule.ApplyIfFromScope = !string.IsNullOrWhiteSpace(this.ddlApplyIfFromScope.SelectedValue) ? (ExchangeTransportRuleFromScopeEnum?)Enum.Parse(typeof(ExchangeTransportRuleFromScopeEnum), this.ddlApplyIfFromScope.SelectedValue) : null;
                transportRule.ApplyIfFromMemberOf = acListApplyIfIsAMemberOfThisGroup.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                // Condition text is trimmed, so "  abc " saves as "abc", while blank or
                // whitespace-only text saves as an empty string.
                transportRule.ApplyIfFromAddressContainsWords = string.IsNullOrWhiteSpace(this.tbApplyIfSenderAddressIncludeWords.Text) ? string.Empty : tbApplyIfSenderAddressIncludeWords.Text.Trim();
                transportRule.ApplyIfFromAddressMatchesPatterns = string.IsNullOrWhiteSpace(this.tbApplyIfSenderAddressMatchesPatterns.Text) ? string.Empty : tbApplyIfSenderAddressMatchesPatterns.Text.Trim();
                transportRule.ApplyIfSenderADAttributeContainsWords = this.mprApplyIfSenderADAttributeContainsWords.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ApplyIfSenderADAttributeMatchesPatterns = this.mprApplyIfSenderADAttributeMatchesPatterns.GetItems(TalleRex.Portal.UserControls.SelectedState.All);

                transportRule.ApplyIfHasSenderOverride = this.chkApplyIfSenderHasOverriddenThePolicyTip.Checked;
                // IP ranges and domains are saved as single trimmed strings, with no splitting or
                // format check here.
                transportRule.ApplyIfSenderIpRanges = string.IsNullOrWhiteSpace(this.tbApplyIfSenderIpRanges.Text) ? string.Empty : tbApplyIfSenderIpRanges.Text.Trim();
                transportRule.ApplyIfSenderDomainIs = string.IsNullOrWhiteSpace(this.tbApplyIfSenderDomainIs.Text) ? string.Empty : tbApplyIfSenderDomainIs.Text.Trim();
                transportRule.ApplyIfSentTo = acListApplyIfSentTo.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ApplyIfSentToScope = !string.IsNullOrWhiteSpace(this.ddlApplyIfSentToScope.SelectedValue) ? (ExchangeTransportRuleSentToScopeEnum?)Enum.Parse(typeof(ExchangeTransportRuleSentToScopeEnum), this.ddlApplyIfSentToScope.SelectedValue) : null;
                transportRule.ApplyIfSentToMemberOf = acListApplyIfSentToMemberOf.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ApplyIfRecipientAddressContainsWords = string.IsNullOrWhiteSpace(this.tbApplyIfRecipientAddressContainsWords.Text) ? string.Empty : tbApplyIfRecipientAddressContainsWords.Text.Trim();
                transportRule.ApplyIfRecipientAddressMatchesPatterns = string.IsNullOrWhiteSpace(this.tbApplyIfRecipientAddressMatchesPatterns.Text) ? string.Empty : tbApplyIfRecipientAddressMatchesPatterns.Text.Trim();
                // The supervision list value is parsed by enum name, and the empty item saves
                // null.
                transportRule.ApplyIfRecipientInSenderList = !string.IsNullOrWhiteSpace(this.ddlApplyIfRecipientInSenderList.SelectedValue) ? (ExchangeTransportRuleSenderRecipientSupervisionListEnum?)Enum.Parse(typeof(ExchangeTransportRuleSenderRecipientSupervisionListEnum), this.ddlApplyIfRecipientInSenderList.SelectedValue) : null;
                // Recipient AD attribute entries are taken from the pickers as they are, with no
                // conversion.
                transportRule.ApplyIfRecipientADAttributeContainsWords = this.mprApplyIfRecipientADAttributeContainsWords.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ApplyIfRecipientADAttributeMatchesPatterns = this.mprApplyIfRecipientADAttributeMatchesPatterns.GetItems(TalleRex.Portal.UserControls.SelectedState.All);

                transportRule.ApplyIfRecipientDomainIs = string.IsNullOrWhiteSpace(this.tbApplyIfRecipientDomainIs.Text) ? string.Empty : tbApplyIfRecipientDomainIs.Text.Trim();
                transportRule.ApplyIfSubjectContainsWords = string.IsNullOrWhiteSpace(this.tbApplyIfSubjectContainsWords.Text) ? string.Empty : tbApplyIfSubjectContainsWords.Text.Trim();
                transportRule.ApplyIfSubjectMatchesPatterns = string.IsNullOrWhiteSpace(this.tbApplyIfSubjectMatchesPatterns.Text) ? string.Empty : tbApplyIfSubjectMatchesPatterns.Text.Trim();
                transportRule.ApplyIfSubjectOrBodyContainsWords = string.IsNullOrWhiteSpace(this.tbApplyIfSubjectOrBodyContainsWords.Text) ? string.Empty : tbApplyIfSubjectOrBodyContainsWords.Text.Trim();
                transportRule.ApplyIfSubjectOrBodyMatchesPatterns = string.IsNullOrWhiteSpace(this.tbApplyIfSubjectOrBodyMatchesPatterns.Text) ? string.Empty : tbApplyIfSubjectOrBodyMatchesPatterns.Text.Trim();


                //#--Apply this rule if the attachments: 
                transportRule.ApplyIfAttachmentContainsWords = string.IsNullOrWhiteSpace(this.tbApplyIfAttachmentContainsWords.Text) ? string.Empty : tbApplyIfAttachmentContainsWords.Text.Trim();
                transportRule.ApplyIfAttachmentMatchesPatterns = string.IsNullOrWhiteSpace(this.tbApplyIfAttachmentMatchesPatterns.Text) ? string.Empty : tbApplyIfAttachmentMatchesPatterns.Text.Trim();
                transportRule.ApplyIfAttachmentIsUnsupported = cbApplyIfAttachmentIsUnsupported.Checked;
                transportRule.ApplyIfAttachmentNameMatchesPatterns = string.IsNullOrWhiteSpace(this.tbApplyIfAttachmentNameMatchesPatterns.Text) ? string.Empty : tbApplyIfAttachmentNameMatchesPatterns.Text.Trim();
                transportRule.ApplyIfAttachmentExtensionMatchesWords = string.IsNullOrWhiteSpace(this.tbApplyIfAttachmentExtensionMatchesWords.Text) ? string.Empty : tbApplyIfAttachmentExtensionMatchesWords.Text.Trim();
                // Input is in kilobytes and saved in bytes: 10 becomes 10240. Non-numeric text
                // makes Convert.ToInt64 throw, which the catch below reports as a save error. The
                // product stays correct only up to long.MaxValue / 1024.
                transportRule.ApplyIfAttachmentSizeOver = !string.IsNullOrWhiteSpace(this.tbApplyIfAttachmentSizeOver.Text) ? Convert.ToInt64(this.tbApplyIfAttachmentSizeOver.Text) * 1024 : (long?)null;
                // Attachment flags are copied directly from their checkboxes.
                transportRule.ApplyIfAttachmentProcessingLimitExceeded = this.cbApplyIfAttachmentProcessingLimitExceeded.Checked;
                transportRule.ApplyIfAttachmentHasExecutableContent = this.cbApplyIfAttachmentHasExecutableContent.Checked;
                transportRule.ApplyIfAttachmentIsPasswordProtected = this.cbApplyIfAttachmentIsPasswordProtected.Checked;
                // Custom attachment property names typed by the user come back through GetItems
                // together with the presets.
                transportRule.ApplyIfAttachmentPropertyContainsWords = this.mprApplyIfAttachmentPropertyContainsWords.GetItems(TalleRex.Portal.UserControls.SelectedState.All);


                transportRule.ApplyIfAnyOfRecipientAddressContainsWords = string.IsNullOrWhiteSpace(this.tbApplyIfAnyOfRecipientAddressContainsWords.Text) ? string.Empty : tbApplyIfAnyOfRecipientAddressContainsWords.Text.Trim();
                transportRule.ApplyIfAnyOfRecipientAddressMatchesPatterns = string.IsNullOrWhiteSpace(this.tbApplyIfAnyOfRecipientAddressMatchesPatterns.Text) ? string.Empty : tbApplyIfAnyOfRecipientAddressMatchesPatterns.Text.Trim();
                // Data classification entries come straight from the sensitive-info picker.
                transportRule.ApplyIfMessageContainsDataClassifications = mrpApplyIfMessageContainsDataClassifications.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                // The six header lists are stored one to one on the matching ApplyIf properties.
                transportRule.ApplyIfAnyOfToHeader = acApplyIfAnyOfToHeader.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ApplyIfAnyOfToHeaderMemberOf = acApplyIfAnyOfToHeaderMemberOf.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ApplyIfAnyOfCcHeader = acApplyIfAnyOfCcHeader.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ApplyIfAnyOfCcHeaderMemberOf = acApplyIfAnyOfCcHeaderMemberOf.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ApplyIfAnyOfToCcHeader = acApplyIfAnyOfToCcHeader.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ApplyIfAnyOfToCcHeaderMemberOf = acApplyIfAnyOfToCcHeaderMemberOf.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                // Same kilobyte-to-byte conversion as attachment size.
                transportRule.ApplyIfMessageSizeOver = !string.IsNullOrWhiteSpace(this.tbApplyIfMessageSizeOver.Text) ? Convert.ToInt64(this.tbApplyIfMessageSizeOver.Text) * 1024 : (long?)null;
                // Character set words are saved as one trimmed string.
                transportRule.ApplyIfContentCharacterSetContainsWords = string.IsNullOrWhiteSpace(this.tbApplyIfContentCharacterSetContainsWords.Text) ? string.Empty : tbApplyIfContentCharacterSetContainsWords.Text.Trim();
                transportRule.ApplyIfSenderManagementRelationship = !string.IsNullOrWhiteSpace(this.ddlApplyIfSenderManagementRelationship.SelectedValue) ? (ExchangeTransportRuleSenderManagementRelationshipEnum?)Enum.Parse(typeof(ExchangeTransportRuleSenderManagementRelationshipEnum), this.ddlApplyIfSenderManagementRelationship.SelectedValue) : null;
                // Both member-of groups are saved even if only one is filled.
                transportRule.ApplyIfBetweenMemberOf1 = acListApplyIfBetweenMemberOf1.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ApplyIfBetweenMemberOf2 = acListApplyIfBetweenMemberOf2.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ApplyIfManagerForEvaluatedUser = !string.IsNullOrWhiteSpace(this.ddlApplyIfManagerForEvaluatedUser.SelectedValue) ? (ExchangeTransportRuleManagerForEvaluatedUserEnum?)Enum.Parse(typeof(ExchangeTransportRuleManagerForEvaluatedUserEnum), this.ddlApplyIfManagerForEvaluatedUser.SelectedValue) : null;
                // Manager addresses are saved whatever manager choice is selected.
                transportRule.ApplyIfManagerAddresses = acListApplyIfManagerAddresses.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                // Attribute and operator each become null when empty, so a half-filled comparison
                // is saved as it is.
                transportRule.ApplyIfADComparisonAttribute = !string.IsNullOrWhiteSpace(this.ddlApplyIfADComparisonAttribute.SelectedValue) ? (ExchangeTransportRuleADComparisonAttributeEnum?)Enum.Parse(typeof(ExchangeTransportRuleADComparisonAttributeEnum), this.ddlApplyIfADComparisonAttribute.SelectedValue) : null;
                transportRule.ApplyIfADComparisonOperator = !string.IsNullOrWhiteSpace(this.ddlApplyIfADComparisonOperator.SelectedValue) ? (ExchangeTransportRuleADComparisonOperatorEnum?)Enum.Parse(typeof(ExchangeTransportRuleADComparisonOperatorEnum), this.ddlApplyIfADComparisonOperator.SelectedValue) : null;
                transportRule.ApplyIfMessageTypeMatches = !string.IsNullOrWhiteSpace(this.ddlApplyIfMessageTypeMatches.SelectedValue) ? (ExchangeTransportRuleMessageTypeMatchesEnum?)Enum.Parse(typeof(ExchangeTransportRuleMessageTypeMatchesEnum), this.ddlApplyIfMessageTypeMatches.SelectedValue) : null;
                // The "-- Select --" entry has an empty Identity, so leaving it selected saves
                // null.
                transportRule.ApplyIfHasClassification = string.IsNullOrWhiteSpace(this.ddlApplyIfHasClassification.SelectedValue) ? null : ddlApplyIfHasClassification.SelectedValue;
                // Has-classification and has-no-classification are saved independently, so both
                // can be set at once.
                transportRule.ApplyIfHasNoClassification = cbApplyIfHasNoClassification.Checked;
                // The SCL text parses with Convert.ToInt32, and an empty item gives null.
                transportRule.ApplyIfSCLOver = !string.IsNullOrWhiteSpace(this.ddlApplyIfSCLOver.SelectedValue) ? (int?)Convert.ToInt32(ddlApplyIfSCLOver.SelectedValue) : null;
                transportRule.ApplyIfWithImportance = !string.IsNullOrWhiteSpace(this.ddlApplyIfWithImportance.SelectedValue) ? (ExchangeTransportRuleWithImportanceEnum?)Enum.Parse(typeof(ExchangeTransportRuleWithImportanceEnum), this.ddlApplyIfWithImportance.SelectedValue) : null;
                // Header name and words are separate trimmed strings. A name saved with no words,
                // or words with no name, is stored as it is.
                transportRule.ApplyIfHeaderContainsMessageHeader = string.IsNullOrWhiteSpace(this.tbApplyIfHeaderContainsMessageHeader.Text) ? string.Empty : tbApplyIfHeaderContainsMessageHeader.Text.Trim();
                transportRule.ApplyIfHeaderContainsWords = string.IsNullOrWhiteSpace(this.tbApplyIfHeaderContainsWords.Text) ? string.Empty : tbApplyIfHeaderContainsWords.Text.Trim();
                transportRule.ApplyIfHeaderMatchesMessageHeader = string.IsNullOrWhiteSpace(this.tbApplyIfHeaderMatchesMessageHeader.Text) ? string.Empty : tbApplyIfHeaderMatchesMessageHeader.Text.Trim();
                transportRule.ApplyIfHeaderMatchesPatterns = string.IsNullOrWhiteSpace(this.tbApplyIfHeaderMatchesPatterns.Text) ? string.Empty : tbApplyIfHeaderMatchesPatterns.Text.Trim();

                // Exceptions are built with the same rules as the conditions above: trimmed text,
                // name-parsed enums, account lists as is, and sizes from kilobytes to bytes.
                transportRule.ExceptIfFrom = acListExceptIfSenderIsThisPerson.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ExceptIfFromScope = !string.IsNullOrWhiteSpace(this.ddlExceptIfFromScope.SelectedValue) ? (ExchangeTransportRuleFromScopeEnum?)Enum.Parse(typeof(ExchangeTransportRuleFromScopeEnum), this.ddlExceptIfFromScope.SelectedValue) : null;
                transportRule.ExceptIfFromMemberOf = acListExceptIfIsAMemberOfThisGroup.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ExceptIfFromAddressContainsWords = string.IsNullOrWhiteSpace(this.tbExceptIfSenderAddressIncludeWords.Text) ? string.Empty : tbExceptIfSenderAddressIncludeWords.Text.Trim();
                transportRule.ExceptIfFromAddressMatchesPatterns = string.IsNullOrWhiteSpace(this.tbExceptIfSenderAddressMatchesPatterns.Text) ? string.Empty : tbExceptIfSenderAddressMatchesPatterns.Text.Trim();
                // Exception AD attribute entries come from their pickers unchanged.
                transportRule.ExceptIfSenderADAttributeContainsWords = this.mprExceptIfSenderADAttributeContainsWords.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ExceptIfSenderADAttributeMatchesPatterns = this.mprExceptIfSenderADAttributeMatchesPatterns.GetItems(TalleRex.Portal.UserControls.SelectedState.All);

                transportRule.ExceptIfHasSenderOverride = this.chkExceptIfSenderHasOverriddenThePolicyTip.Checked;
                transportRule.ExceptIfSenderIpRanges = string.IsNullOrWhiteSpace(this.tbExceptIfSenderIpRanges.Text) ? string.Empty : tbExceptIfSenderIpRanges.Text.Trim();
                transportRule.ExceptIfSenderDomainIs = string.IsNullOrWhiteSpace(this.tbExceptIfSenderDomainIs.Text) ? string.Empty : tbExceptIfSenderDomainIs.Text.Trim();
                transportRule.ExceptIfSentTo = acListExceptIfSentTo.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ExceptIfSentToScope = !string.IsNullOrWhiteSpace(this.ddlExceptIfSentToScope.SelectedValue) ? (ExchangeTransportRuleSentToScopeEnum?)Enum.Parse(typeof(ExchangeTransportRuleSentToScopeEnum), this.ddlExceptIfSentToScope.SelectedValue) : null;
                transportRule.ExceptIfSentToMemberOf = acListExceptIfSentToMemberOf.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ExceptIfRecipientAddressContainsWords = string.IsNullOrWhiteSpace(this.tbExceptIfRecipientAddressContainsWords.Text) ? string.Empty : tbExceptIfRecipientAddressContainsWords.Text.Trim();
                transportRule.ExceptIfRecipientAddressMatchesPatterns = string.IsNullOrWhiteSpace(this.tbExceptIfRecipientAddressMatchesPatterns.Text) ? string.Empty : tbExceptIfRecipientAddressMatchesPatterns.Text.Trim();
                transportRule.ExceptIfRecipientInSenderList = !string.IsNullOrWhiteSpace(this.ddlExceptIfRecipientInSenderList.SelectedValue) ? (ExchangeTransportRuleSenderRecipientSupervisionListEnum?)Enum.Parse(typeof(ExchangeTransportRuleSenderRecipientSupervisionListEnum), this.ddlExceptIfRecipientInSenderList.SelectedValue) : null;
                transportRule.ExceptIfRecipientADAttributeContainsWords = this.mprExceptIfRecipientADAttributeContainsWords.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ExceptIfRecipientADAttributeMatchesPatterns = this.mprExceptIfRecipientADAttributeMatchesPatterns.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ExceptIfRecipientDomainIs = string.IsNullOrWhiteSpace(this.tbExceptIfRecipientDomainIs.Text) ? string.Empty : tbExceptIfRecipientDomainIs.Text.Trim();
                transportRule.ExceptIfSubjectContainsWords = string.IsNullOrWhiteSpace(this.tbExceptIfSubjectContainsWords.Text) ? string.Empty : tbExceptIfSubjectContainsWords.Text.Trim();
                transportRule.ExceptIfSubjectMatchesPatterns = string.IsNullOrWhiteSpace(this.tbExceptIfSubjectMatchesPatterns.Text) ? string.Empty : tbExceptIfSubjectMatchesPatterns.Text.Trim();
                transportRule.ExceptIfSubjectOrBodyContainsWords = string.IsNullOrWhiteSpace(this.tbExceptIfSubjectOrBodyContainsWords.Text) ? string.Empty : tbExceptIfSubjectOrBodyContainsWords.Text.Trim();
                transportRule.ExceptIfSubjectOrBodyMatchesPatterns = string.IsNullOrWhiteSpace(this.tbExceptIfSubjectOrBodyMatchesPatterns.Text) ? string.Empty : tbExceptIfSubjectOrBodyMatchesPatterns.Text.Trim();

                transportRule.ExceptIfAttachmentContainsWords = string.IsNullOrWhiteSpace(this.tbExceptIfAttachmentContainsWords.Text) ? string.Empty : tbExceptIfAttachmentContainsWords.Text.Trim();
                transportRule.ExceptIfAttachmentMatchesPatterns = string.IsNullOrWhiteSpace(this.tbExceptIfAttachmentMatchesPatterns.Text) ? string.Empty : tbExceptIfAttachmentMatchesPatterns.Text.Trim();
                transportRule.ExceptIfAttachmentIsUnsupported = cbExceptIfAttachmentIsUnsupported.Checked;
                transportRule.ExceptIfAttachmentNameMatchesPatterns = string.IsNullOrWhiteSpace(this.tbExceptIfAttachmentNameMatchesPatterns.Text) ? string.Empty : tbExceptIfAttachmentNameMatchesPatterns.Text.Trim();
                transportRule.ExceptIfAttachmentExtensionMatchesWords = string.IsNullOrWhiteSpace(this.tbExceptIfAttachmentExtensionMatchesWords.Text) ? string.Empty : tbExceptIfAttachmentExtensionMatchesWords.Text.Trim();
                // Same kilobyte-to-byte conversion and limits as the conditions.
                transportRule.ExceptIfAttachmentSizeOver = !string.IsNullOrWhiteSpace(this.tbExceptIfAttachmentSizeOver.Text) ? Convert.ToInt64(this.tbExceptIfAttachmentSizeOver.Text) * 1024 : (long?)null;
                transportRule.ExceptIfAttachmentProcessingLimitExceeded = this.cbExceptIfAttachmentProcessingLimitExceeded.Checked;
                transportRule.ExceptIfAttachmentHasExecutableContent = this.cbExceptIfAttachmentHasExecutableContent.Checked;
                transportRule.ExceptIfAttachmentIsPasswordProtected = this.cbExceptIfAttachmentIsPasswordProtected.Checked;
                transportRule.ExceptIfAttachmentPropertyContainsWords = this.mprExceptIfAttachmentPropertyContainsWords.GetItems(TalleRex.Portal.UserControls.SelectedState.All);

                transportRule.ExceptIfAnyOfRecipientAddressContainsWords = string.IsNullOrWhiteSpace(this.tbExceptIfAnyOfRecipientAddressContainsWords.Text) ? string.Empty : tbExceptIfAnyOfRecipientAddressContainsWords.Text.Trim();
                transportRule.ExceptIfAnyOfRecipientAddressMatchesPatterns = string.IsNullOrWhiteSpace(this.tbExceptIfAnyOfRecipientAddressMatchesPatterns.Text) ? string.Empty : tbExceptIfAnyOfRecipientAddressMatchesPatterns.Text.Trim();
                transportRule.ExceptIfMessageContainsDataClassifications = mrpExceptIfMessageContainsDataClassifications.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ExceptIfAnyOfToHeader = acExceptIfAnyOfToHeader.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ExceptIfAnyOfToHeaderMemberOf = acExceptIfAnyOfToHeaderMemberOf.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ExceptIfAnyOfCcHeader = acExceptIfAnyOfCcHeader.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ExceptIfAnyOfCcHeaderMemberOf = acExceptIfAnyOfCcHeaderMemberOf.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ExceptIfAnyOfToCcHeader = acExceptIfAnyOfToCcHeader.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ExceptIfAnyOfToCcHeaderMemberOf = acExceptIfAnyOfToCcHeaderMemberOf.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                // The same kilobyte-to-byte conversion as the other size fields: 5 becomes 5120.
                transportRule.ExceptIfMessageSizeOver = !string.IsNullOrWhiteSpace(this.tbExceptIfMessageSizeOver.Text) ? Convert.ToInt64(this.tbExceptIfMessageSizeOver.Text) * 1024 : (long?)null;
                transportRule.ExceptIfContentCharacterSetContainsWords = string.IsNullOrWhiteSpace(this.tbExceptIfContentCharacterSetContainsWords.Text) ? string.Empty : tbExceptIfContentCharacterSetContainsWords.Text.Trim();
                transportRule.ExceptIfSenderManagementRelationship = !string.IsNullOrWhiteSpace(this.ddlExceptIfSenderManagementRelationship.SelectedValue) ? (ExchangeTransportRuleSenderManagementRelationshipEnum?)Enum.Parse(typeof(ExchangeTransportRuleSenderManagementRelationshipEnum), this.ddlExceptIfSenderManagementRelationship.SelectedValue) : null;
                transportRule.ExceptIfBetweenMemberOf1 = acListExceptIfBetweenMemberOf1.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ExceptIfBetweenMemberOf2 = acListExceptIfBetweenMemberOf2.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ExceptIfManagerForEvaluatedUser = !string.IsNullOrWhiteSpace(this.ddlExceptIfManagerForEvaluatedUser.SelectedValue) ? (ExchangeTransportRuleManagerForEvaluatedUserEnum?)Enum.Parse(typeof(ExchangeTransportRuleManagerForEvaluatedUserEnum), this.ddlExceptIfManagerForEvaluatedUser.SelectedValue) : null;
                transportRule.ExceptIfManagerAddresses = acListExceptIfManagerAddresses.GetItems(TalleRex.Portal.UserControls.SelectedState.All);
                transportRule.ExceptIfADComparisonAttribute = !string.IsNullOrWhiteSpace(this.ddlExceptIfADComparisonAttribute.SelectedValue) ? (ExchangeTransportRuleADComparisonAttributeEnum?)Enum.Parse(typeof(ExchangeTransportRuleADComparisonAttributeEnum), this.ddlExceptIfADComparisonAttribute.SelectedValue) : null;
                transportRule.ExceptIfADComparisonOperator = !string.IsNullOrWhiteSpace(this.ddlExceptIfADComparisonOperator.SelectedValue) ? (ExchangeTransportRuleADComparisonOperatorEnum?)Enum.Parse(typeof(ExchangeTransportRuleADComparisonOperatorEnum), this.ddlExceptIfADComparisonOperator.SelectedValue) : null;
                transportRule.ExceptIfMessageTypeMatches = !string.IsNullOrWhiteSpace(this.ddlExceptIfMessageTypeMatches.SelectedValue) ? (ExchangeTransportRuleMessageTypeMatchesEnum?)Enum.Parse(typeof(ExchangeTransportRuleMessageTypeMatchesEnum), this.ddlExceptIfMessageTypeMatches.SelectedValue) : null;
                // The save reads SelectedValue here, the same as its ApplyIf counterpart, and the
                // placeholder gives null.
                transportRule.ExceptIfHasClassification = string.IsNullOrWhiteSpace(this.ddlExceptIfHasClassification.SelectedValue) ? null : ddlExceptIfHasClassification.SelectedValue;
                transportRule.ExceptIfHasNoClassification = cbExceptIfHasNoClassification.Checked;
                // Exception SCL follows the same integer-text parse as the condition.
                transportRule.ExceptIfSCLOver = !string.IsNullOrWhiteSpace(this.ddlExceptIfSCLOver.SelectedValue) ? (int?)Convert.ToInt32(ddlExceptIfSCLOver.SelectedValue) : null;
                transportRule.ExceptIfWithImportance = !string.IsNullOrWhiteSpace(this.ddlExceptIfWithImportance.SelectedValue) ? (ExchangeTransportRuleWithImportanceEnum?)Enum.Parse(typeof(ExchangeTransportRuleWithImportanceEnum), this.ddlExceptIfWithImportance.SelectedValue) : null;
                transportRule.ExceptIfHeaderContainsMessageHeader = string.IsNullOrWhiteSpace(this.tbExceptIfHeaderContainsMessageHeader.Text) ? string.Empty : tbExceptIfHeaderContainsMessageHeader.Text.Trim();
                transportRule.ExceptIfHeaderContainsWords = string.IsNullOrWhiteSpace(this.tbExceptIfHeaderContainsWords.Text) ? string.Empty : tbExceptIfHeaderContainsWords.Text.Trim();
                transportRule.ExceptIfHeaderMatchesMessageHeader = string.IsNullOrWhiteSpace(this.tbExceptIfHeaderMatchesMessageHeader.Text) ? string.Empty : tbExceptIfHeaderMatchesMessageHeader.Text.Trim();
                transportRule.ExceptIfHeaderMatchesPatterns = string.IsNullOrWhiteSpace(this.tbExceptIfHeaderMatchesPatterns.Text) ? string.Empty : tbExceptIfHeaderMatchesPatterns.Text.Trim();


                #region Validate Apply if or Apply to all (ExceptionIf cannot exist separately)
                // Exceptions alone do not count as a condition, so a rule needs a condition or
                // Apply to all. It also needs at least one action. These checks run on the built
                // object, so they see the trimmed and converted values.
                if (transportRule.AnyCondition() == false && cbApplyToAll.Checked == false)
                {
                    OnMessage(MessageBoxType.Warning, "EXCHANGE_SAVE_TRANSPORT_RULE_CONDITION_NEEDED", null);
                    return false;
                }
                if (transportRule.AnyAction() == false)
                {
                    OnMessage(MessageBoxType.Warning, "EXCHANGE_SAVE_TRANSPORT_RULE_ACTION_NEEDED", null);
                    return false;
                }


                #endregion

                if (IsEditMode)
                {
                    // The title is refreshed before the update call so that a renamed rule shows
                    // its new name even if the update fails.
                    locTitle.Text = String.Format(GetLocalizedString("locTitleEdit.Text"), transportRule.Name);
                    // A false return shows the update error and keeps the user on the page with
                    // the form as typed.
                    if (ES.Services.ExchangeServer.UpdateTransportRule(PanelRequest.ItemID, ProviderModelConvert.To<TalleRex.Providers.Base.HostedSolution.ExchangeTransportRule>(transportRule)) == false)
                    {
                        OnMessage(MessageBoxType.Error, "EXCHANGE_UPDATE_TRANSPORT_RULE", null);
                        return false;
                    }
                }
                else
                {
                    // Create returns the new id as a string. A blank result is a failure, and the
                    // value -2621 is a result code shown through ShowResultMessage instead of an
                    // id.
                    string transportRuleId = ES.Services.ExchangeServer.CreateTransportRule(PanelRequest.ItemID, ProviderModelConvert.To<TalleRex.Providers.Base.HostedSolution.ExchangeTransportRule>(transportRule));

                    if (string.IsNullOrWhiteSpace(transportRuleId))
                    {
                        OnMessage(MessageBoxType.Error, "EXCHANGE_ADD_TRANSPORT_RULE", null);
                        return false;
                    }

                    if (transportRuleId == (-2621).ToString())
                    {
                        // Clears any earlier message before showing the result code, as OnMessage
                        // does for its own messages.
                        this.messageBox.HideMessage();
                        this.messageBox.ShowResultMessage(-2621);
                        return false;
                    }


                }
            }
            catch (Exception ex)
            {
                // Parse and conversion errors from the form land here as well as service errors.
                // The error is shown and logged, and the rule is not saved.
                OnMessage(MessageBoxType.Error, this.IsEditMode ? "EXCHANGE_UPDATE_TRANSPORT_RULE" : "EXCHANGE_ADD_TRANSPORT_RULE", ex);
                // Logged after the message is shown, with the verb chosen by mode.
                EventLoggerHelperGeneral.WriteError(ex, String.Format("Error on {0} exchange online transport rule:'{1}'", this.IsEditMode ? "update" : "create", TransportRuleId));
                return false;
            }
            // Reached after a successful update, or after create returned anything other than
            // blank or the -2621 code. The returned id is not used.
            return true;
        }

        #endregion

        #region setups
        /// <summary>
        /// Loads the tenant's mailboxes, shared mailboxes, rooms, equipment and users once, then
        /// hands the same list instance to every account picker. If loading fails the failure is
        /// logged, and every picker gets an empty list rather than null.
        /// </summary>
        private void SetupAccountsListCache()
        {
            List<ExchangeAccount> cahcheAccounts = new List<ExchangeAccount>();
            try
            {
                // The five account types listed here are the only ones offered to the pickers;
                // groups are not among them.
                List<ExchangeAccountType> typesQuery = new List<ExchangeAccountType>();
                typesQuery.Add(ExchangeAccountType.Mailbox);
                typesQuery.Add(ExchangeAccountType.SharedMailbox);
                typesQuery.Add(ExchangeAccountType.Room);
                typesQuery.Add(ExchangeAccountType.Equipment);
                typesQuery.Add(ExchangeAccountType.User);
                // Empty filter arguments request all accounts of these types.
                ExchangeAccount[] lstAccount = ProviderModelConvert.To<ExchangeAccount[]>(ES.Services.ExchangeServer.SearchAccountsByTypes(PanelRequest.ItemID, typesQuery.ToArray(), string.Empty, string.Empty, string.Empty));
                // AddRange throws on a null array, which the catch below logs in the same way as a
                // service failure.
                cahcheAccounts.AddRange(lstAccount);
            }
            catch (Exception ex)
            {
                EventLoggerHelperGeneral.WriteError(ex, String.Format("Error on loading exchange online mailboxes. Transport Rule Id:'{0}'. Item Id:'{1}'", TransportRuleId, PanelRequest.ItemID));
            }
            // Every picker gets the same list instance, so a picker that altered its cache list
            // would alter it for all the others.
            this.acListApplyIfSenderIsThisPerson.CacheItems = cahcheAccounts;
            this.acListApplyIfIsAMemberOfThisGroup.CacheItems = cahcheAccounts;
            this.acListApplyIfSentTo.CacheItems = cahcheAccounts;
            this.acListApplyIfSentToMemberOf.CacheItems = cahcheAccounts;
            this.acApplyIfAnyOfToHeader.CacheItems = cahcheAccounts;
            this.acApplyIfAnyOfToHeaderMemberOf.CacheItems = cahcheAccounts;
            this.acApplyIfAnyOfCcHeader.CacheItems = cahcheAccounts;
            this.acApplyIfAnyOfCcHeaderMemberOf.CacheItems = cahcheAccounts;
            this.acApplyIfAnyOfToCcHeader.CacheItems = cahcheAccounts;
            this.acApplyIfAnyOfToCcHeaderMemberOf.CacheItems = cahcheAccounts;
            this.acListApplyIfBetweenMemberOf1.CacheItems = cahcheAccounts;
            this.acListApplyIfBetweenMemberOf2.CacheItems = cahcheAccounts;
            this.acListApplyIfManagerAddresses.CacheItems = cahcheAccounts;

            this.acListExceptIfSenderIsThisPerson.CacheItems = cahcheAccounts;
            this.acListExceptIfIsAMemberOfThisGroup.CacheItems = cahcheAccounts;
            this.acListExceptIfSentTo.CacheItems = cahcheAccounts;
            this.acListExceptIfSentToMemberOf.CacheItems = cahcheAccounts;
            this.acExceptIfAnyOfToHeader.CacheItems = cahcheAccounts;
            this.acExceptIfAnyOfToHeaderMemberOf.CacheItems = cahcheAccounts;
            this.acExceptIfAnyOfCcHeader.CacheItems = cahcheAccounts;
            this.acExceptIfAnyOfCcHeaderMemberOf.CacheItems = cahcheAccounts;
            this.acExceptIfAnyOfToCcHeader.CacheItems = cahcheAccounts;
            this.acExceptIfAnyOfToCcHeaderMemberOf.CacheItems = cahcheAccounts;
            this.acListExceptIfBetweenMemberOf1.CacheItems = cahcheAccounts;
            this.acListExceptIfBetweenMemberOf2.CacheItems = cahcheAccounts;
            this.acListExceptIfManagerAddresses.CacheItems = cahcheAccounts;


            // Action pickers get the same instance as the condition and exception pickers.
            this.acListActionModerateMessageByUser.CacheItems = cahcheAccounts;
            this.acListActionRedirectMessageTo.CacheItems = cahcheAccounts;
            this.acListActionBlindCopyTo.CacheItems = cahcheAccounts;
            this.acListActionAddToRecipients.CacheItems = cahcheAccounts;
            this.acListActionCopyTo.CacheItems = cahcheAccounts;
            // The incident report selector takes Base models, so it gets the list converted
            // through ProviderModelConvert instead of the shared instance itself.
            this.acActionGenerateIncidentReport.CacheItems = ProviderModelConvert.To<List<TalleRex.Providers.Base.HostedSolution.ExchangeAccount>>(cahcheAccounts);
        }

        /// <summary>
        /// Each source is loaded in its own try block, so a failure in one leaves the other lists
        /// working. The failure is only logged.
        /// </summary>
        private void SetupDropdownListsData()
        {

            try
            {
                //#message classification
                List<MailboxrRuleMessageClassification> messageClassifications = ES.Services.ExchangeServer.GetMessageClassification(PanelRequest.ItemID).ToList();
                // The placeholder is inserted at index 0 with an empty Identity, which the save
                // code reads as no selection. All three drop-downs share this list instance.
                messageClassifications.Insert(0, new MailboxrRuleMessageClassification() { DisplayName = "-- Select --", Identity = string.Empty });
                // All three drop-downs are bound to one list instance, and each DataBind builds
                // its own items from it.
                ddlApplyIfHasClassification.DataSource = messageClassifications;
                ddlApplyIfHasClassification.DataBind();
                ddlExceptIfHasClassification.DataSource = messageClassifications;
                ddlExceptIfHasClassification.DataBind();
                ddlActionApplyClassification.DataSource = messageClassifications;
                ddlActionApplyClassification.DataBind();

            }
            catch (Exception ex)
            {
                EventLoggerHelperGeneral.WriteError(ex, String.Format("Error on loading message classifications. Transport Rule Id:'{0}'. Item Id:'{1}'", TransportRuleId, PanelRequest.ItemID));
            }
            try
            {
                // Templates are loaded for the same organization item as the rule.
                List<ExchangeRMSTemplate> rmsTemplates = ES.Services.ExchangeServer.GetRMSTemplate(PanelRequest.ItemID).ToList();
                // Blank names are filled before the placeholder is inserted, so the placeholder
                // keeps its own text.
                foreach (var t in rmsTemplates)
                {
                    // Entries without a display name fall back to their Identity so the list never
                    // shows a blank item.
                    if (string.IsNullOrWhiteSpace(t.Name))
                    {
                        t.Name = t.Identity;
                    }
                }
                // The placeholder goes in at index 0, so it is the first item shown and the
                // default selection after binding.
                rmsTemplates.Insert(0, new ExchangeRMSTemplate() { Name = "-- Select --", Identity = string.Empty });
                // Only the action drop-down uses the templates; no condition refers to them.
                ddlActionApplyRightsProtectionTemplate.DataSource = rmsTemplates;
                ddlActionApplyRightsProtectionTemplate.DataBind();
            }
            catch (Exception ex)
            {
                EventLoggerHelperGeneral.WriteError(ex, String.Format("Error on loading rms templates. Transport Rule Id:'{0}'. Item Id:'{1}'", TransportRuleId, PanelRequest.ItemID));
            }

            try
            {
                // Sorting happens before the placeholder is added, so the placeholder stays first.
                List<ExchangeDataClassification> dataClassifications = ES.Services.ExchangeServer.GetDataClassification(PanelRequest.ItemID).OrderBy(x => x.Name).ToList();
                // Renaming happens after sorting. An entry with a null or empty name sorts to the
                // front and keeps that place after taking its Identity, instead of moving to its
                // alphabetical position.
                foreach (var t in dataClassifications)
                {
                    if (string.IsNullOrWhiteSpace(t.Name))
                    {
                        t.Name = t.Identity;
                    }
                }
                dataClassifications.Insert(0, new ExchangeDataClassification() { Name = "-- Select --", Identity = string.Empty });
                // Both pickers get the same list instance, placeholder included.
                mrpApplyIfMessageContainsDataClassifications.DataClassificationsList = dataClassifications;
                mrpExceptIfMessageContainsDataClassifications.DataClassificationsList = dataClassifications;
            }
            catch (Exception ex)
            {
                EventLoggerHelperGeneral.WriteError(ex, String.Format("Error on loading data classifications. Transport Rule Id:'{0}'. Item Id:'{1}'", TransportRuleId, PanelRequest.ItemID));
            }
        }

        /// <summary>
        /// Fixed attribute names offered to the AD attribute pickers. The same list instance is
        /// shared by all eight sender and recipient pickers.
        /// </summary>
        private void SetupPropertiesListsData()
        {
            try
            {
                // The names are passed to the pickers exactly as written here, and the same list
                // serves both sender and recipient pickers.
                List<String> adAttributes = new List<String>()
                {
                    "City",
                    "Company",
                    "Country",
                    "Department",
                    "DisplayName",
                    "Email",
                    "FaxNumber",
                    "FirstName",
                    "HomePhoneNumber",
                    "Initials",
                    "LastName",
                    "Manager",
                    "MobileNumber",
                    "Notes",
                    "Office",
                    "OtherFaxNumber",
                    "OtherHomePhoneNumber",
                    "OtherPhoneNumber",
                    "PagerNumber",
                    "PhoneNumber",
                    "POBox",
                    "State",
                    "Street",
                    "Title",
                    "UserLogonName",
                    "ZipCode",
                    "CustomAttribute1",
                    "CustomAttribute2",
                    "CustomAttribute3",
                    "CustomAttribute4",
                    "CustomAttribute5",
                    "CustomAttribute6",
                    "CustomAttribute7",
                    "CustomAttribute8",
                    "CustomAttribute9",
                    "CustomAttribute10",
                    "CustomAttribute11",
                    "CustomAttribute12",
                    "CustomAttribute13",
                    "CustomAttribute14",
                    "CustomAttribute15",
                };
                // Set before BindForm calls SetItems on these pickers, later in the same first
                // request.
                mprApplyIfSenderADAttributeContainsWords.PropertiesNamesList = adAttributes;
                mprApplyIfSenderADAttributeMatchesPatterns.PropertiesNamesList = adAttributes;
                mprApplyIfRecipientADAttributeContainsWords.PropertiesNamesList = adAttributes;
                mprApplyIfRecipientADAttributeMatchesPatterns.PropertiesNamesList = adAttributes;

                // The exception pickers get the same instance as the condition pickers.
                mprExceptIfSenderADAttributeContainsWords.PropertiesNamesList = adAttributes;
                mprExceptIfSenderADAttributeMatchesPatterns.PropertiesNamesList = adAttributes;
                mprExceptIfRecipientADAttributeContainsWords.PropertiesNamesList = adAttributes;
                mprExceptIfRecipientADAttributeMatchesPatterns.PropertiesNamesList = adAttributes;
            }
            catch (Exception ex)
            {
                EventLoggerHelperGeneral.WriteError(ex, String.Format("Error on loading sender and recipient properties. Transport Rule Id:'{0}'. Item Id:'{1}'", TransportRuleId, PanelRequest.ItemID));
            }
            try
            {
                // Attachment property names are offered as presets, and custom names are also
                // allowed for these two pickers.
                List<String> smarterAttributes = new List<String>()
                {
                    "Business Impact",
                    "Compliancy",
                    "Confidentiality",
                    "Department",
                    "Impact",
                    "Intellectual Property",
                    "Personally Identifiable Information",
                    "Personal Information",
                    "Personal Use",
                    "Required Clearance",
                    "PHI",
                    "PII",
                    "Project",
                    "Protected Health Information"
                };

                // The preset attachment property names are shared by the condition and exception
                // pickers.
                this.mprApplyIfAttachmentPropertyContainsWords.PropertiesNamesList = smarterAttributes;
                this.mprExceptIfAttachmentPropertyContainsWords.PropertiesNamesList = smarterAttributes;

                // Only these two pickers accept custom property names; the AD attribute pickers
                // are limited to the fixed list.
                this.mprApplyIfAttachmentPropertyContainsWords.EnableCustomProperty = true;
                this.mprExceptIfAttachmentPropertyContainsWords.EnableCustomProperty = true;
            }
            catch (Exception ex)
            {
                EventLoggerHelperGeneral.WriteError(ex, String.Format("Error on loading attachments properties. Transport Rule Id:'{0}'. Item Id:'{1}'", TransportRuleId, PanelRequest.ItemID));
            }
        }


        /// <summary>
        /// Ticks one checkbox per incident report item. Matching ignores case, so stored names in
        /// any casing are recognised. A null list leaves every box unchanged, and unknown names are
        /// ignored.
        /// </summary>
        private void SetupUIForActionGenerateIncidentReport(List<string> items)
        {
            if (items == null) { return; }
            // ConvertAll lower-cases every entry, so "SENDER" and "sender" both match. A null
            // entry makes ToLower throw, and BindForm's catch reports it as a load error.
            items = items.ConvertAll(d => d.ToLower());

            // Each box is set to true or false, not only ticked. For example, a list holding just
            // "sender" checks Sender and unchecks the other eleven, even if the markup had them
            // checked.
            this.cbActionIncidentReportContent_Sender.Checked = items.Any(x => (x == ExchangeTransportRuleIncidentReportContentEnum.Sender.ToString().ToLower()));
            this.cbActionIncidentReportContent_Recipients.Checked = items.Any(x => (x == ExchangeTransportRuleIncidentReportContentEnum.Recipients.ToString().ToLower()));
            this.cbActionIncidentReportContent_Subject.Checked = items.Any(x => (x == ExchangeTransportRuleIncidentReportContentEnum.Subject.ToString().ToLower()));
            this.cbActionIncidentReportContent_CC.Checked = items.Any(x => (x == ExchangeTransportRuleIncidentReportContentEnum.CC.ToString().ToLower()));
            this.cbActionIncidentReportContent_BCC.Checked = items.Any(x => (x == ExchangeTransportRuleIncidentReportContentEnum.BCC.ToString().ToLower()));
            this.cbActionIncidentReportContent_Severity.Checked = items.Any(x => (x == ExchangeTransportRuleIncidentReportContentEnum.Severity.ToString().ToLower()));
            this.cbActionIncidentReportContent_Override.Checked = items.Any(x => (x == ExchangeTransportRuleIncidentReportContentEnum.Override.ToString().ToLower()));
            this.cbActionIncidentReportContent_RuleDetections.Checked = items.Any(x => (x == ExchangeTransportRuleIncidentReportContentEnum.RuleDetections.ToString().ToLower()));
            this.cbActionIncidentReportContent_FalsePositive.Checked = items.Any(x => (x == ExchangeTransportRuleIncidentReportContentEnum.FalsePositive.ToString().ToLower()));
            this.cbActionIncidentReportContent_DataClassifications.Checked = items.Any(x => (x == ExchangeTransportRuleIncidentReportContentEnum.DataClassifications.ToString().ToLower()));
            this.cbActionIncidentReportContent_IdMatch.Checked = items.Any(x => (x == ExchangeTransportRuleIncidentReportContentEnum.IdMatch.ToString().ToLower()));

            // AttachOriginalMail is matched the same way as the other eleven items.
            this.cbActionIncidentReportContent_AttachOriginalMail.Checked = items.Any(x => (x == ExchangeTransportRuleIncidentReportContentEnum.AttachOriginalMail.ToString().ToLower()));
        }
        /// <summary>
        /// Writes enum names in their declared casing in a fixed order. No boxes ticked gives an
        /// empty list, not null.
        /// </summary>
        private List<string> GetActionGenerateIncidentReportItems()
        {
            // The list is built fresh on every save, so the stored content always matches the
            // boxes exactly.
            List<string> items = new List<string>();
            // The order of these checks fixes the order of the saved names. With Subject and
            // Sender ticked, the list is Sender, then Subject.
            if (this.cbActionIncidentReportContent_Sender.Checked == true)
            {
                items.Add(ExchangeTransportRuleIncidentReportContentEnum.Sender.ToString());
            }
            if (this.cbActionIncidentReportContent_Recipients.Checked == true)
            {
                items.Add(ExchangeTransportRuleIncidentReportContentEnum.Recipients.ToString());
            }
            if (this.cbActionIncidentReportContent_Subject.Checked == true)
            {
                items.Add(ExchangeTransportRuleIncidentReportContentEnum.Subject.ToString());
            }
            if (this.cbActionIncidentReportContent_CC.Checked == true)
            {
                items.Add(ExchangeTransportRuleIncidentReportContentEnum.CC.ToString());
            }
            if (this.cbActionIncidentReportContent_BCC.Checked == true)
            {
                items.Add(ExchangeTransportRuleIncidentReportContentEnum.BCC.ToString());
            }
            if (this.cbActionIncidentReportContent_Severity.Checked == true)
            {
                items.Add(ExchangeTransportRuleIncidentReportContentEnum.Severity.ToString());
            }
            if (this.cbActionIncidentReportContent_Override.Checked == true)
            {
                items.Add(ExchangeTransportRuleIncidentReportContentEnum.Override.ToString());
            }
            if (this.cbActionIncidentReportContent_RuleDetections.Checked == true)
            {
                items.Add(ExchangeTransportRuleIncidentReportContentEnum.RuleDetections.ToString());
            }
            if (this.cbActionIncidentReportContent_FalsePositive.Checked == true)
            {
                items.Add(ExchangeTransportRuleIncidentReportContentEnum.FalsePositive.ToString());
            }
            if (this.cbActionIncidentReportContent_DataClassifications.Checked == true)
            {
                items.Add(ExchangeTransportRuleIncidentReportContentEnum.DataClassifications.ToString());
            }
            if (this.cbActionIncidentReportContent_IdMatch.Checked == true)
            {
                items.Add(ExchangeTransportRuleIncidentReportContentEnum.IdMatch.ToString());
            }
            if (this.cbActionIncidentReportContent_AttachOriginalMail.Checked == true)
            {
                items.Add(ExchangeTransportRuleIncidentReportContentEnum.AttachOriginalMail.ToString());
            }

            // The returned list is assigned directly to ActionIncidentReportContent.
            return items;
        }
        #endregion
    }
}
