/*
 * Creates or edits one Exchange Online transport rule from a portal user control. A request
 * without a non-empty rule id opens the form in create mode; any other id opens it in edit mode.
 * On the first, non-postback load, BindForm fills the account caches, the dropdown sources and the
 * attribute-name lists, then works out the allowed priority range, and in edit mode copies the
 * stored rule into the controls. The save buttons call SaveOrAddMailboxRule, which validates the
 * form, checks that the name is unique, applies a few cross-field rules, builds a new rule object
 * from the controls, requires at least one condition (or apply-to-all) and one action, and then
 * calls update or create. Load and save map the same fields in mirrored order, so a new field
 * needs both halves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Portal.ExchangeOnline.UserControls;
using TalleRex.Portal.SkinControls;
using TalleRex.Portal.UserControls;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.Journaling;
using TalleRex.Core.Utilities;

namespace TalleRex.Portal.ExchangeOnline
{
    /// <summary>
    /// Code-behind for the rule editor. Between requests the rule lives only in the controls; no
    /// field holds it. Each save builds a fresh ExchangeOnlineTransportRule from the controls and
    /// sends that whole object. A rule property that the save initializer does not set goes to the
    /// server with whatever a new object holds by default. Adding a rule property therefore means
    /// adding a control, a load line in BindForm and a save line in SaveOrAddMailboxRule.
    /// </summary>
    public class ExchangeOnlineTransportRuleEdit : TalleRexModuleBase
    {
        #region Controls

        protected JQueryLockScreenMessage lockScreenMessage;
        protected EnableAsyncTasksSupport asyncTasks;
        protected HtmlGenericControl divTitle;
        protected Image Image1;
        /// <summary>
        /// Holds the page caption. In create mode it shows the plain create caption. In edit mode
        /// it shows the edit caption formatted with the rule name. The edit path of
        /// SaveOrAddMailboxRule formats it again with the name typed in, before calling the server,
        /// so after a rename the caption follows the new name even if the update then fails.
        /// </summary>
        protected Localize locTitle;
        /// <summary>
        /// Every status message goes here through OnMessage. OnMessage hides the previous message
        /// before showing a new one, so only the latest outcome of a load or save is visible.
        /// </summary>
        protected SimpleMessageBox messageBox;
        protected CollapsiblePanel secGeneral;
        protected Panel pnlGeneral;
        protected Label lblName;
        /// <summary>
        /// The name is trimmed twice on save: once for the duplicate-name lookup and once when it
        /// becomes the rule Name. A name that differs from an existing one only by leading or
        /// trailing spaces therefore counts as the same name.
        /// </summary>
        protected TextBox txtName;
        /// <summary>
        /// BindForm puts this validator in MainValidationGroup on the first load.
        /// SaveOrAddMailboxRule validates only that group, so a blank name stops the save before
        /// any server call is made.
        /// </summary>
        protected RequiredFieldValidator valRequiredName;
        protected Label lblComments;
        protected TextBox txtComments;
        protected Label lblPriority;
        /// <summary>
        /// BindForm fills this box with the current priority in edit mode, or with the next free
        /// slot in create mode. It also gets HTML min and max attributes. Save passes the text
        /// through Convert.ToInt32, so text that is not an integer throws inside the save try block
        /// and is reported as the add or update error.
        /// </summary>
        protected TextBox txtPriority;
        protected RequiredFieldValidator valRequiredPriority;
        /// <summary>
        /// Its bounds are strings copied from the priority range computed in BindForm. For example,
        /// when creating a rule next to five rules with MinPriority 0 and MaxPriority 4, the bounds
        /// become "0" and "5". Editing one of those rules gives "0" and "4".
        /// </summary>
        protected RangeValidator valRangePriority;
        protected Label lblInfoPriority;
        protected Label lblEnabled;
        protected SimpleCheckBox cbEnabled;
        protected CollapsiblePanel secConditions;
        protected Panel pnlConditions;
        protected Label lblApplyIfSenderIsThisPerson;
        protected ExchangeOnlineAccountList acListApplyIfSenderIsThisPerson;
        protected Label lblApplyIfFromScope;
        /// <summary>
        /// Besides setting ApplyIfFromScope, this selection controls two actions on save. Removing
        /// OME v2, and choosing any custom OME template, are both refused unless the scope is
        /// InOrganization. An empty selection counts as not InOrganization.
        /// </summary>
        protected BootstrapDropDownList ddlApplyIfFromScope;
        protected Label lblApplyIfSenderIsAMemberOfThisGroup;
        protected ExchangeOnlineAccountList acListApplyIfIsAMemberOfThisGroup;
        protected Label lblApplyIfSenderAddressIncludeWords;
        protected TextBox tbApplyIfSenderAddressIncludeWords;
        protected Label lblApplyIfSenderAddressMatchesPatterns;
        protected TextBox tbApplyIfSenderAddressMatchesPatterns;
        protected Label lblApplyIfSenderIsOnARecipientList;
        protected BootstrapDropDownList dllApplyIfSenderIsOnARecipientList;
        protected Label lblApplyIfSenderADAttributeContainsWords;
        /// <summary>
        /// The attribute names offered come from the sender/recipient list built in
        /// SetupPropertiesListsData. That one list instance is handed to all eight sender and
        /// recipient attribute editors, for both the Apply and the Except sections.
        /// </summary>
        protected EoTransportRuleManageProperties mprApplyIfSenderADAttributeContainsWords;
        protected Label lblApplyIfSenderADAttributeMatchesPatterns;
        protected EoTransportRuleManageProperties mprApplyIfSenderADAttributeMatchesPatterns;
        protected Label lblApplyIfSenderHasOverriddenThePolicyTip;
        protected CheckBox chkApplyIfSenderHasOverriddenThePolicyTip;
        protected Label lblApplyIfSenderIpRanges;
        protected TextBox tbApplyIfSenderIpRanges;
        protected Label lblApplyIfSenderDomainIs;
        protected TextBox tbApplyIfSenderDomainIs;
        protected Label lblApplyIfSentTo;
        protected ExchangeOnlineAccountList acListApplyIfSentTo;
        protected Label lblApplyIfSentToScope;
        protected BootstrapDropDownList ddlApplyIfSentToScope;
        protected Label lblApplyIfSentToMemberOf;
        protected ExchangeOnlineAccountList acListApplyIfSentToMemberOf;
        protected Label lblApplyIfRecipientAddressContainsWords;
        protected TextBox tbApplyIfRecipientAddressContainsWords;
        protected Label lblApplyIfRecipientAddressMatchesPatterns;
        protected TextBox tbApplyIfRecipientAddressMatchesPatterns;
        protected Label lblApplyIfRecipientInSenderList;
        protected BootstrapDropDownList ddlApplyIfRecipientInSenderList;
        protected Label lblApplyIfRecipientADAttributeContainsWords;
        protected EoTransportRuleManageProperties mprApplyIfRecipientADAttributeContainsWords;
        protected Label lblApplyIfRecipientADAttributeMatchesPatterns;
        protected EoTransportRuleManageProperties mprApplyIfRecipientADAttributeMatchesPatterns;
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
        /// <summary>
        /// Shown in units of 1024 bytes. Load divides the stored byte count by 1024 and save
        /// multiplies it back: 5242880 bytes shows as 5120, and 5120 saves as 5242880. The integer
        /// division drops any remainder, so a stored 1500 shows as 1 and is written back as 1024 on
        /// the next save. The message-size and Except size boxes use the same conversion.
        /// </summary>
        protected TextBox tbApplyIfAttachmentSizeOver;
        protected RegularExpressionValidator revApplyIfAttachmentSizeOver;
        protected Label lblApplyIfAttachmentProcessingLimitExceeded;
        protected CheckBox cbApplyIfAttachmentProcessingLimitExceeded;
        protected Label lblApplyIfAttachmentHasExecutableContent;
        protected CheckBox cbApplyIfAttachmentHasExecutableContent;
        protected Label lblApplyIfAttachmentIsPasswordProtected;
        protected CheckBox cbApplyIfAttachmentIsPasswordProtected;
        protected Label lblApplyIfAttachmentPropertyContainsWords;
        protected EoTransportRuleManageProperties mprApplyIfAttachmentPropertyContainsWords;
        protected Label lblApplyIfAnyOfRecipientAddressContainsWords;
        protected TextBox tbApplyIfAnyOfRecipientAddressContainsWords;
        protected Label lblApplyIfAnyOfRecipientAddressMatchesPatterns;
        protected TextBox tbApplyIfAnyOfRecipientAddressMatchesPatterns;
        protected Label lblApplyIfMessageContainsDataClassifications;
        /// <summary>
        /// Its choices are the data classifications from SetupDropdownListsData, sorted by name,
        /// with a "-- Select --" entry first. The Except-section counterpart gets the same list
        /// instance.
        /// </summary>
        protected ExchangeOnlineTransportRuleSensitiveInfo mrpApplyIfMessageContainsDataClassifications;
        protected Label lblApplyIfAnyOfToHeader;
        protected ExchangeOnlineAccountList acApplyIfAnyOfToHeader;
        protected Label lblApplyIfAnyOfToHeaderMemberOf;
        protected ExchangeOnlineAccountList acApplyIfAnyOfToHeaderMemberOf;
        protected Label lblApplyIfAnyOfCcHeader;
        protected ExchangeOnlineAccountList acApplyIfAnyOfCcHeader;
        protected Label lblApplyIfAnyOfCcHeaderMemberOf;
        protected ExchangeOnlineAccountList acApplyIfAnyOfCcHeaderMemberOf;
        protected Label lblApplyIfAnyOfToCcHeader;
        protected ExchangeOnlineAccountList acApplyIfAnyOfToCcHeader;
        protected Label lblApplyIfAnyOfToCcHeaderMemberOf;
        protected ExchangeOnlineAccountList acApplyIfAnyOfToCcHeaderMemberOf;
        protected Label lblApplyIfMessageSizeOver;
        protected TextBox tbApplyIfMessageSizeOver;
        protected RegularExpressionValidator revApplyIfMessageSizeOver;
        protected Label lblApplyIfContentCharacterSetContainsWords;
        protected TextBox tbApplyIfContentCharacterSetContainsWords;
        protected Label lblApplyIfSenderManagementRelationship;
        protected BootstrapDropDownList ddlApplyIfSenderManagementRelationship;
        protected Label lblApplyIfBetweenMemberOf;
        protected Label lblApplyIfBetweenMemberOf1;
        protected ExchangeOnlineAccountList acListApplyIfBetweenMemberOf1;
        protected Label lblApplyIfBetweenMemberOf2;
        protected ExchangeOnlineAccountList acListApplyIfBetweenMemberOf2;
        protected Label lblApplyIfManagerForEvaluatedUserBlock;
        protected Label lblApplyIfManagerForEvaluatedUser;
        protected BootstrapDropDownList ddlApplyIfManagerForEvaluatedUser;
        protected Label lblApplyIfManagerAddresses;
        protected ExchangeOnlineAccountList acListApplyIfManagerAddresses;
        protected Label lblApplyIfADComparison;
        protected Label lblApplyIfADComparisonAttribute;
        protected BootstrapDropDownList ddlApplyIfADComparisonAttribute;
        protected Label lblApplyIfADComparisonOperator;
        protected BootstrapDropDownList ddlApplyIfADComparisonOperator;
        protected Label lblApplyIfMessageTypeMatches;
        protected BootstrapDropDownList ddlApplyIfMessageTypeMatches;
        protected Label lblApplyIfHasClassification;
        /// <summary>
        /// Bound to the message classification list, whose first entry has an empty Identity. A
        /// rule without a classification selects the empty value on load. An empty or whitespace
        /// selection saves as null.
        /// </summary>
        protected BootstrapDropDownList ddlApplyIfHasClassification;
        protected Label lblApplyIfHasNoClassification;
        protected CheckBox cbApplyIfHasNoClassification;
        protected Label lblApplyIfSCLOver;
        /// <summary>
        /// Save parses the selected value with Convert.ToInt32 and load writes the stored number
        /// back with ToString, so the item values must be plain integers for the two to meet. An
        /// empty selection means no SCL condition and saves as null. The ActionSetSCL and Except
        /// SCL dropdowns work the same way.
        /// </summary>
        protected BootstrapDropDownList ddlApplyIfSCLOver;
        protected Label lblApplyIfWithImportance;
        protected BootstrapDropDownList ddlApplyIfWithImportance;
        protected Label lblApplyIfHeaderIncludes;
        protected Label lblApplyIfHeaderContainsMessageHeader;
        protected TextBox tbApplyIfHeaderContainsMessageHeader;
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
        /// This is not a rule property of its own. On load it is checked when the stored rule
        /// reports no condition. On save it only decides whether a rule with no conditions may be
        /// saved; without it, such a rule is rejected with the condition-needed warning.
        /// </summary>
        protected CheckBox cbApplyToAll;
        protected CollapsiblePanel secActions;
        protected Panel pnlActions;
        protected Label lblActionModerateMessageByUser;
        protected ExchangeOnlineAccountList acListActionModerateMessageByUser;
        protected Label lblActionModerateMessageByManager;
        protected CheckBox cbActionModerateMessageByManager;
        protected Label lblActionRedirectMessageTo;
        protected ExchangeOnlineAccountList acListActionRedirectMessageTo;
        protected Label lblActionQuarantine;
        protected CheckBox cbActionQuarantine;
        protected Label lblActionRouteMessageOutboundConnector;
        /// <summary>
        /// Bound to the outbound connector list, with a placeholder that has an empty Identity in
        /// first place. An empty selection saves as null, and a rule with no connector selects the
        /// empty value on load.
        /// </summary>
        protected BootstrapDropDownList ddlActionRouteMessageOutboundConnector;
        protected Label lblActionRejectMessageReasonText;
        protected TextBox tbActionRejectMessageReasonText;
        protected Label lblActionRejectMessageEnhancedStatusCode;
        protected TextBox tbActionRejectMessageEnhancedStatusCode;
        protected Label lblActionDeleteMessage;
        protected CheckBox cbActionDeleteMessage;
        protected Label lblActionBlindCopyTo;
        protected ExchangeOnlineAccountList acListActionBlindCopyTo;
        protected Label lblActionAddToRecipients;
        protected ExchangeOnlineAccountList acListActionAddToRecipients;
        protected Label lblActionCopyTo;
        protected ExchangeOnlineAccountList acListActionCopyTo;
        protected Label lblActionAddManagerAsRecipientType;
        protected BootstrapDropDownList ddlActionAddManagerAsRecipientType;
        protected Label lblActionRemoveHeader;
        protected TextBox tbActionRemoveHeader;
        protected RegularExpressionValidator revActionRemoveHeader;
        protected Label lblSetHeader;
        protected Label lblActionSetHeaderName;
        protected TextBox tbActionSetHeaderName;
        protected RegularExpressionValidator revActionSetHeaderName;
        protected Label lblActionSetHeaderValue;
        protected TextBox tbActionSetHeaderValue;
        protected Label lblActionApplyClassification;
        protected BootstrapDropDownList ddlActionApplyClassification;
        protected Label lblActionSetSCL;
        protected BootstrapDropDownList ddlActionSetSCL;
        protected Label lblActionApplyRightsProtectionTemplate;
        /// <summary>
        /// Bound to the RMS templates. SetupDropdownListsData gives any template with a blank name
        /// its Identity as its name and adds an empty placeholder first. An empty selection saves
        /// as null.
        /// </summary>
        protected BootstrapDropDownList ddlActionApplyRightsProtectionTemplate;
        protected Label lblActionApplyRightsProtectionCustomizationTemplate;
        /// <summary>
        /// Bound to the OME configurations. Any non-empty selection makes the save require
        /// ddlApplyIfFromScope to be InOrganization. That check runs before the rule object is
        /// built, so a mismatch costs no server call.
        /// </summary>
        protected BootstrapDropDownList ddlActionApplyRightsProtectionCustomizationTemplate;
        protected Label lblActionRouteMessageOutboundRequirTls;
        protected CheckBox cbActionRouteMessageOutboundRequireTls;
        protected Label lblActionApplyOME;
        protected CheckBox cbActionApplyOME;
        protected Label lblActionRemoveOME;
        protected CheckBox cbActionRemoveOME;
        protected Label lblActionRemoveOMEv2;
        /// <summary>
        /// When this is checked, the save stops with a warning unless the sender scope condition is
        /// InOrganization. A scope left empty fails too, because a null scope is not equal to
        /// InOrganization.
        /// </summary>
        protected CheckBox cbActionRemoveOMEv2;
        protected Label lblActionPrependSubjectPrefix;
        protected TextBox tbActionPrependSubjectPrefix;
        protected Label lblActionHtmlDisclaimer;
        protected Label lblActionHtmlDisclaimerLocation;
        protected BootstrapDropDownList ddlActionHtmlDisclaimerLocation;
        protected Label lblActionHtmlDisclaimerFallbackAction;
        protected BootstrapDropDownList ddlActionHtmlDisclaimerFallbackAction;
        protected Label lblActionHtmlDisclaimerText;
        protected TextBox tbActionHtmlDisclaimerText;
        protected Label lblActionNotifySender;
        protected BootstrapDropDownList ddlActionNotifySender;
        protected Label lblGenerateIncidentReport;
        protected Label lblActionGenerateIncidentReport;
        /// <summary>
        /// Load and save treat this selector differently. Load gives it the rule's single
        /// ActionGenerateIncidentReport value through ForwardingTo. Save reads GetAccounts(true)
        /// and keeps only the first account, or null when the result is null or empty. It shares
        /// the account cache with the list controls.
        /// </summary>
        protected ExchangeOnlineAccountSelector acActionGenerateIncidentReport;
        protected Label lblActionIncidentReportContent;
        /// <summary>
        /// The twelve content checkboxes, from here through AttachOriginalMail, each match one
        /// ExchangeOnlineTransportRuleIncidentReportContentEnum member by name.
        /// SetupUIForActionGenerateIncidentReport sets them from the stored names, and
        /// GetActionGenerateIncidentReportItems turns them back into names.
        /// </summary>
        protected SimpleCheckBox cbActionIncidentReportContent_Sender;
        protected SimpleCheckBox cbActionIncidentReportContent_Recipients;
        protected SimpleCheckBox cbActionIncidentReportContent_Subject;
        protected SimpleCheckBox cbActionIncidentReportContent_CC;
        protected SimpleCheckBox cbActionIncidentReportContent_BCC;
        protected SimpleCheckBox cbActionIncidentReportContent_Severity;
        protected SimpleCheckBox cbActionIncidentReportContent_Override;
        protected SimpleCheckBox cbActionIncidentReportContent_RuleDetections;
        protected SimpleCheckBox cbActionIncidentReportContent_FalsePositive;
        protected SimpleCheckBox cbActionIncidentReportContent_DataClassifications;
        protected SimpleCheckBox cbActionIncidentReportContent_IdMatch;
        protected SimpleCheckBox cbActionIncidentReportContent_AttachOriginalMail;
        protected Label lblActionGenerateNotification;
        protected TextBox tbActionGenerateNotification;
        protected CollapsiblePanel secExceptConditions;
        protected Panel pnlExceptConditions;
        protected Label lblExceptIfSenderIsThisPerson;
        protected ExchangeOnlineAccountList acListExceptIfSenderIsThisPerson;
        protected Label lblExceptIfFromScope;
        protected BootstrapDropDownList ddlExceptIfFromScope;
        protected Label lblExceptIfSenderIsAMemberOfThisGroup;
        protected ExchangeOnlineAccountList acListExceptIfIsAMemberOfThisGroup;
        protected Label lblExceptIfSenderAddressIncludeWords;
        protected TextBox tbExceptIfSenderAddressIncludeWords;
        protected Label lblExceptIfSenderAddressMatchesPatterns;
        protected TextBox tbExceptIfSenderAddressMatchesPatterns;
        protected Label lblExceptIfSenderIsOnARecipientList;
        protected BootstrapDropDownList dllExceptIfSenderIsOnARecipientList;
        protected Label lblExceptIfSenderADAttributeContainsWords;
        protected EoTransportRuleManageProperties mprExceptIfSenderADAttributeContainsWords;
        protected Label lblExceptIfSenderADAttributeMatchesPatterns;
        protected EoTransportRuleManageProperties mprExceptIfSenderADAttributeMatchesPatterns;
        protected Label lblExceptIfSenderHasOverriddenThePolicyTip;
        protected CheckBox chkExceptIfSenderHasOverriddenThePolicyTip;
        protected Label lblExceptIfSenderIpRanges;
        protected TextBox tbExceptIfSenderIpRanges;
        protected Label lblExceptIfSenderDomainIs;
        protected TextBox tbExceptIfSenderDomainIs;
        protected Label lblExceptIfSentTo;
        protected ExchangeOnlineAccountList acListExceptIfSentTo;
        protected Label lblExceptIfSentToScope;
        protected BootstrapDropDownList ddlExceptIfSentToScope;
        protected Label lblExceptIfSentToMemberOf;
        protected ExchangeOnlineAccountList acListExceptIfSentToMemberOf;
        protected Label lblExceptIfRecipientAddressContainsWords;
        protected TextBox tbExceptIfRecipientAddressContainsWords;
        protected Label lblExceptIfRecipientAddressMatchesPatterns;
        protected TextBox tbExceptIfRecipientAddressMatchesPatterns;
        protected Label lblExceptIfRecipientInSenderList;
        protected BootstrapDropDownList ddlExceptIfRecipientInSenderList;
        protected Label lblExceptIfRecipientADAttributeContainsWords;
        protected EoTransportRuleManageProperties mprExceptIfRecipientADAttributeContainsWords;
        protected Label lblExceptIfRecipientADAttributeMatchesPatterns;
        protected EoTransportRuleManageProperties mprExceptIfRecipientADAttributeMatchesPatterns;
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
        protected EoTransportRuleManageProperties mprExceptIfAttachmentPropertyContainsWords;
        protected Label lblExceptIfAnyOfRecipientAddressContainsWords;
        protected TextBox tbExceptIfAnyOfRecipientAddressContainsWords;
        protected Label lblExceptIfAnyOfRecipientAddressMatchesPatterns;
        protected TextBox tbExceptIfAnyOfRecipientAddressMatchesPatterns;
        protected Label lblExceptIfMessageContainsDataClassifications;
        protected ExchangeOnlineTransportRuleSensitiveInfo mrpExceptIfMessageContainsDataClassifications;
        protected Label lblExceptIfAnyOfToHeader;
        protected ExchangeOnlineAccountList acExceptIfAnyOfToHeader;
        protected Label lblExceptIfAnyOfToHeaderMemberOf;
        protected ExchangeOnlineAccountList acExceptIfAnyOfToHeaderMemberOf;
        protected Label lblExceptIfAnyOfCcHeader;
        protected ExchangeOnlineAccountList acExceptIfAnyOfCcHeader;
        protected Label lblExceptIfAnyOfCcHeaderMemberOf;
        protected ExchangeOnlineAccountList acExceptIfAnyOfCcHeaderMemberOf;
        protected Label lblExceptIfAnyOfToCcHeader;
        protected ExchangeOnlineAccountList acExceptIfAnyOfToCcHeader;
        protected Label lblExceptIfAnyOfToCcHeaderMemberOf;
        protected ExchangeOnlineAccountList acExceptIfAnyOfToCcHeaderMemberOf;
        protected Label lblExceptIfMessageSizeOver;
        protected TextBox tbExceptIfMessageSizeOver;
        protected RegularExpressionValidator revExceptIfMessageSizeOver;
        protected Label lblExceptIfContentCharacterSetContainsWords;
        protected TextBox tbExceptIfContentCharacterSetContainsWords;
        protected Label lblExceptIfSenderManagementRelationship;
        protected BootstrapDropDownList ddlExceptIfSenderManagementRelationship;
        protected Label lblExceptIfBetweenMemberOf;
        protected Label lblExceptIfBetweenMemberOf1;
        protected ExchangeOnlineAccountList acListExceptIfBetweenMemberOf1;
        protected Label lblExceptIfBetweenMemberOf2;
        protected ExchangeOnlineAccountList acListExceptIfBetweenMemberOf2;
        protected Label lblExceptIfManagerForEvaluatedUserBlock;
        protected Label lblExceptIfManagerForEvaluatedUser;
        protected BootstrapDropDownList ddlExceptIfManagerForEvaluatedUser;
        protected Label lblExceptIfManagerAddresses;
        protected ExchangeOnlineAccountList acListExceptIfManagerAddresses;
        protected Label lblExceptIfADComparison;
        protected Label lblExceptIfADComparisonAttribute;
        protected BootstrapDropDownList ddlExceptIfADComparisonAttribute;
        protected Label lblExceptIfADComparisonOperator;
        protected BootstrapDropDownList ddlExceptIfADComparisonOperator;
        protected Label lblExceptIfMessageTypeMatches;
        protected BootstrapDropDownList ddlExceptIfMessageTypeMatches;
        protected Label lblExceptIfHasClassification;
        protected BootstrapDropDownList ddlExceptIfHasClassification;
        protected Label lblExceptIfHasNoClassification;
        protected CheckBox cbExceptIfHasNoClassification;
        protected Label lblExceptIfSCLOver;
        protected BootstrapDropDownList ddlExceptIfSCLOver;
        protected Label lblExceptIfWithImportance;
        protected BootstrapDropDownList ddlExceptIfWithImportance;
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
        /// <summary>
        /// Together with ddlSetAuditSeverity this has a split mapping. On load, a null severity
        /// checks the box and selects Low; Low unchecks it; any other value checks it. On save,
        /// unchecked gives Low, checked with Low gives null, and checked with another value keeps
        /// that value. So null loads as checked-Low and saves as null again, Low round-trips as
        /// Low, and a stored Medium stays Medium.
        /// </summary>
        protected SimpleCheckBox cbSetAuditSeverity;
        protected BootstrapDropDownList ddlSetAuditSeverity;
        protected Label lblMode;
        /// <summary>
        /// Save tests Enforce, then AuditAndNotify, then Audit, and falls back to Enforce when none
        /// of the three is checked. Load selects Enforce both for a null mode and for any value
        /// other than Audit or AuditAndNotify.
        /// </summary>
        protected RadioButton rbMode_Enforce;
        protected RadioButton rbMode_AuditAndNotify;
        protected RadioButton rbMode_Audit;
        protected Label lblActivationDate;
        /// <summary>
        /// When this is unchecked, the rule saves with no ActivationDate, even though
        /// dtDllActivationDate still holds the default or stored time. The expiry checkbox works
        /// the same way for ExpiryDate.
        /// </summary>
        protected SimpleCheckBox cbActivationDate;
        /// <summary>
        /// Holds the default time set in BindForm: the current hour on the hour, with expiry three
        /// hours later. In edit mode it is overwritten only when the rule has a stored activation
        /// date.
        /// </summary>
        protected DateAndHalfHourDdl dtDllActivationDate;
        protected Label lblExpiryDate;
        protected SimpleCheckBox cbExpiryDate;
        protected DateAndHalfHourDdl dtDllExpiryDate;
        protected Label lblStopRuleProcessing;
        protected SimpleCheckBox cbStopRuleProcessing;
        protected Label lblRuleErrorAction;
        /// <summary>
        /// Checked saves Defer and unchecked saves Ignore, so the saved rule always carries one of
        /// those two values. On load, a null RuleErrorAction leaves the box in whatever state the
        /// markup gives it.
        /// </summary>
        protected SimpleCheckBox cbRuleErrorAction;
        protected Label lblSenderAddressLocation;
        /// <summary>
        /// Load selects the enum value's ToString name and save turns the selection back with
        /// Enum.Parse. An item value that is not a member name makes the parse throw, and the save
        /// reports it as the add or update error.
        /// </summary>
        protected BootstrapDropDownList ddlSenderAddressLocation;
        /// <summary>
        /// Set up once, on the first load. In edit mode it shows Save-and-exit and hides Cancel; in
        /// create mode it does the reverse. Its save button shows a client-side progress dialog,
        /// with wording for updating or creating, before posting back.
        /// </summary>
        protected ItemButtonPanel buttonPanel;
        /// <summary>
        /// Visible only in edit mode, where the panel's Cancel is hidden. It leaves without saving,
        /// just as Cancel does in create mode.
        /// </summary>
        protected SimpleButton btnClose;
        protected ValidationSummary ValidationSummary1;

        #endregion

        /// <summary>
        /// The same string is used by valRequiredName, the button panel and the Page.Validate call
        /// in SaveOrAddMailboxRule. Validators outside this group are not checked by that call.
        /// </summary>
        private string MainValidationGroup => "CreateTransportRule";

        /// <summary>
        /// Read from the request every time it is used, so it stays stable across postbacks only
        /// while the URL carries it. Save copies it into the rule Id, so a new rule is sent with
        /// Guid.Empty.
        /// </summary>
        private Guid TransportRuleId
        {
            get { return PanelRequest.GetGuid("TransportRuleId"); }
        }

        /// <summary>
        /// Any non-empty id counts as edit mode. Whether that id exists is found out only when
        /// BindForm loads the rule.
        /// </summary>
        private bool IsEditMode
        {
            get { return TransportRuleId != Guid.Empty; }
        }

        private event MessageEventHandler Message;

        /// <summary>
        /// BindForm is called on every request but does its work only when the request is not a
        /// postback. So a postback from a save button does not reload the stored rule over what the
        /// user typed.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            BindForm();
        }

        /// <summary>
        /// Handles the main save button. After a successful create it returns to the rule list.
        /// After a successful update it stays on the page and shows a success message. When the
        /// save fails, SaveOrAddMailboxRule has already shown why, so this just returns.
        /// </summary>
        protected void btnAdd_Click(object sender, EventArgs e)
        {
            if (!SaveOrAddMailboxRule())
                return;

            if (!IsEditMode)
            {
                RedirectToRules();
                return;
            }
            // Uses the same text key as the update-failure message in SaveOrAddMailboxRule. Only
            // the Information type makes OnMessage show it as a success.
            OnMessage(MessageBoxType.Information, "EXCHANGE_ONLINE_UPDATE_TRANSPORT_RULE");
        }

        /// <summary>
        /// The button panel shows this only in edit mode. It saves with the same checks as the main
        /// button and leaves for the rule list only when the save succeeds.
        /// </summary>
        protected void btnSaveExit_Click(object sender, EventArgs e)
        {
            if (!SaveOrAddMailboxRule())
                return;

            RedirectToRules();
        }

        /// <summary>
        /// Leaves without saving anything. The button panel shows Cancel only in create mode.
        /// </summary>
        protected void buttonPanel_CancelClick(object sender, EventArgs e)
        {
            RedirectToRules();
        }

        /// <summary>
        /// The edit-mode counterpart of Cancel: it returns to the list without saving.
        /// </summary>
        protected void btnClose_Click(object sender, EventArgs e)
        {
            RedirectToRules();
        }

        /// <summary>
        /// Builds the rule-list URL from the current ItemID and PanelSecurity.PackageId under the
        /// eo_transport_rules key. Response.Redirect with a URL alone ends the response, so the
        /// code after a call to this method does not run.
        /// </summary>
        private void RedirectToRules()
        {
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "eo_transport_rules", $"SpaceID={PanelSecurity.PackageId.ToString()}"));
        }

        #region Private Methods

        /// <summary>
        /// Fills the form on the first, non-postback request only. Any exception, from the service
        /// calls or from reading a missing rule, is logged and shown as a loading error, and the
        /// controls not reached by then stay as the markup leaves them.
        /// </summary>
        private void BindForm()
        {
            try
            {
                if (!IsPostBack)
                {
                    // These setup calls run first so the account lists, dropdowns and attribute
                    // editors already have their items when the stored rule values are selected or
                    // set into them further down.
                    SetupAccountsListCache();
                    SetupDropdownListsData();
                    SetupPropertiesListsData();

                    ExchangeOnlineTransportRule transportRule;
                    // The minimum, maximum and count of the existing rules drive the priority
                    // range, the default priority and the validator messages below.
                    var transportPriorityMinMax = ES.Services.ExchangeServer.GetTransportRulesMinMaxPriority(PanelRequest.ItemID, true);
                    var minPriority = transportPriorityMinMax.MinPriority.ToString();
                    string maxPriority = string.Empty;

                    if (IsEditMode)//Edit Mode
                    {
                        // Looked up by the id from the URL. If the service returns null, reading
                        // Name on the next line throws, and the catch shows the loading error.
                        transportRule = ES.Services.ExchangeOnline.GetTransportRule(PanelRequest.ItemID, TransportRuleId.ToString(), false);

                        locTitle.Text = string.Format(GetLocalizedString("locTitleEdit.Text"), transportRule.Name);
                        txtPriority.Text = $"{transportRule.Priority}";
                        // Editing adds no rule, so the range ends at the current maximum, not one
                        // past it.
                        maxPriority = $"{transportPriorityMinMax.MaxPriority}";
                    }
                    else //Create Mode
                    {
                        transportRule = new ExchangeOnlineTransportRule();

                        locTitle.Text = GetLocalizedString("locTitle.Text");
                        //If it's first created rule at all it must have 0 priority
                        if (transportPriorityMinMax.TransportRulesCount == 0)
                            maxPriority = 0.ToString();
                        else
                            maxPriority = $"{transportPriorityMinMax.MaxPriority + 1}";

                        // A new rule defaults to the lowest priority slot, one past the current
                        // maximum. For example, with five rules and MaxPriority 4 the box shows 5
                        // and the range is 0 to 5. The created rule's priority comes from whatever
                        // the box holds at save time.
                        txtPriority.Text = maxPriority;
                    }

                    //Setup vals for activation and expiry date time
                    var currentTime = DateTime.Now;
                    // Drops the minutes and seconds, so at 14:37 the defaults are 14:00 for
                    // activation and 17:00 for expiry. In edit mode, stored dates replace these
                    // defaults further down.
                    var activeDateTime = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, currentTime.Hour, 0, 0);
                    var expiryDateTime = activeDateTime.AddHours(3);
                    dtDllActivationDate.SetupDateTime(activeDateTime);
                    dtDllExpiryDate.SetupDateTime(expiryDateTime);

                    // These HTML attributes limit the browser's number input. The validator bounds
                    // below use the same two strings, so client and server check the same range.
                    txtPriority.Attributes.Add("min", minPriority);
                    txtPriority.Attributes.Add("max", maxPriority);
                    valRangePriority.MinimumValue = minPriority;
                    valRangePriority.MaximumValue = maxPriority;
                    // The text names the lowest number as the highest priority. The same wording,
                    // without the first sentence, fills lblInfoPriority.
                    valRangePriority.ErrorMessage = $"The specified rule priority is invalid. Use a value between '{minPriority}' (highest priority), and '{maxPriority}' (lowest priority).";
                    lblInfoPriority.Text = $"Use a value between '{minPriority}' (highest priority), and '{maxPriority}' (lowest priority).";


                    if (IsEditMode)//Edit Mode
                    {
                        #region General Parameters

                        txtName.Text = transportRule.Name;
                        txtComments.Text = transportRule.Comments;
                        cbEnabled.Checked = transportRule.Enabled;
                        // The rule object itself decides whether it has a condition. Apply-to-all
                        // is checked exactly when it has none, which matches the save check that
                        // allows a rule without conditions only with this box checked.
                        cbApplyToAll.Checked = !transportRule.AnyCondition();

                        // Mirror of the save mapping: null shows as checked with Low selected, so
                        // saving without changes writes null again instead of turning it into Low.
                        if (transportRule.SetAuditSeverity == null)
                        {
                            cbSetAuditSeverity.Checked = true;
                            ddlSetAuditSeverity.SelectedValue = ExchangeOnlineTransportRuleSetAuditSeverityEnum.Low.ToString();
                        }
                        else
                        {
                            cbSetAuditSeverity.Checked = transportRule.SetAuditSeverity != ExchangeOnlineTransportRuleSetAuditSeverityEnum.Low;
                            ddlSetAuditSeverity.SelectedValue = transportRule.SetAuditSeverity.ToString();
                        }

                        // Picks one of the three radio buttons explicitly, so no earlier state can
                        // leave two checked. A null mode, and any value the switch does not list,
                        // both show as Enforce.
                        if (transportRule.Mode != null)
                        {
                            switch (transportRule.Mode)
                            {
                                case ExchangeOnlineTransportRuleModeEnum.AuditAndNotify:
                                    rbMode_Audit.Checked = false;
                                    rbMode_AuditAndNotify.Checked = true;
                                    rbMode_Enforce.Checked = false;
                                    break;
                                case ExchangeOnlineTransportRuleModeEnum.Audit:
                                    rbMode_Audit.Checked = true;
                                    rbMode_AuditAndNotify.Checked = false;
                                    rbMode_Enforce.Checked = false;
                                    break;
                                case ExchangeOnlineTransportRuleModeEnum.Enforce:
                                default:
                                    rbMode_Audit.Checked = false;
                                    rbMode_AuditAndNotify.Checked = false;
                                    rbMode_Enforce.Checked = true;
                                    break;
                            }
                        }
                        else
                        {
                            rbMode_Audit.Checked = false;
                            rbMode_AuditAndNotify.Checked = false;
                            rbMode_Enforce.Checked = true;
                        }

                        // Checks the box only when a date is stored. Otherwise the box is
                        // unchecked and the picker keeps the hour-based default set above.
                        if (transportRule.ActivationDate != null)
                        {
                            cbActivationDate.Checked = true;
                            dtDllActivationDate.SetupDateTime(transportRule.ActivationDate.Value);
                        }
                        else
                            cbActivationDate.Checked = false;

                        if (transportRule.ExpiryDate != null)
                        {
                            cbExpiryDate.Checked = true;
                            dtDllExpiryDate.SetupDateTime(transportRule.ExpiryDate.Value);
                        }
                        else
                            cbExpiryDate.Checked = false;

                        cbStopRuleProcessing.Checked = transportRule.StopRuleProcessing;

                        // Only a stored value changes the checkbox. Defer checks it, and anything
                        // else, including Ignore, unchecks it.
                        if (transportRule.RuleErrorAction != null)
                            cbRuleErrorAction.Checked = transportRule.RuleErrorAction == ExchangeOnlineTransportRuleErrorActionModeEnum.Defer;

                        if (transportRule.SenderAddressLocation != null)
                            ddlSenderAddressLocation.SelectedValue = transportRule.SenderAddressLocation.ToString();

                        #endregion
                        #region Actions

                        // SetItems fills each account list from the rule's stored addresses, after
                        // SetupAccountsListCache has given every list the same cached account set.
                        acListActionModerateMessageByUser.SetItems(transportRule.ActionModerateMessageByUser);
                        cbActionModerateMessageByManager.Checked = transportRule.ActionModerateMessageByManager;
                        acListActionRedirectMessageTo.SetItems(transportRule.ActionRedirectMessageTo);
                        cbActionQuarantine.Checked = transportRule.ActionQuarantine;
                        // Text and string-valued dropdown fields follow one pattern: null, empty
                        // or whitespace becomes an empty string before it reaches the control. For
                        // dropdowns, that empty string matches the placeholder's empty Identity.
                        ddlActionRouteMessageOutboundConnector.SelectedValue = string.IsNullOrWhiteSpace(transportRule.ActionRouteMessageOutboundConnector) ? string.Empty : transportRule.ActionRouteMessageOutboundConnector;
                        tbActionRejectMessageReasonText.Text = string.IsNullOrWhiteSpace(transportRule.ActionRejectMessageReasonText) ? string.Empty : transportRule.ActionRejectMessageReasonText;
                        tbActionRejectMessageEnhancedStatusCode.Text = string.IsNullOrWhiteSpace(transportRule.ActionRejectMessageEnhancedStatusCode) ? string.Empty : transportRule.ActionRejectMessageEnhancedStatusCode;
                        cbActionDeleteMessage.Checked = transportRule.ActionDeleteMessage;
                        acListActionBlindCopyTo.SetItems(transportRule.ActionBlindCopyTo);
                        acListActionAddToRecipients.SetItems(transportRule.ActionAddToRecipients);
                        acListActionCopyTo.SetItems(transportRule.ActionCopyTo);
                        // Enum dropdowns take the member name from Enum.GetName, and save parses
                        // the same name back with Enum.Parse. The item values must therefore be
                        // exactly the enum member names. A null property selects the empty entry.
                        ddlActionAddManagerAsRecipientType.SelectedValue = transportRule.ActionAddManagerAsRecipientType == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleAddManagerAsRecipientTypeEnum), transportRule.ActionAddManagerAsRecipientType.Value);
                        tbActionRemoveHeader.Text = string.IsNullOrWhiteSpace(transportRule.ActionRemoveHeader) ? string.Empty : transportRule.ActionRemoveHeader;
                        tbActionSetHeaderName.Text = string.IsNullOrWhiteSpace(transportRule.ActionSetHeaderName) ? string.Empty : transportRule.ActionSetHeaderName;
                        tbActionSetHeaderValue.Text = string.IsNullOrWhiteSpace(transportRule.ActionSetHeaderValue) ? string.Empty : transportRule.ActionSetHeaderValue;
                        ddlActionApplyClassification.SelectedValue = string.IsNullOrWhiteSpace(transportRule.ActionApplyClassification) ? string.Empty : transportRule.ActionApplyClassification;
                        // The nullable SCL is turned into its number text, and null into an empty
                        // string, to match the integer item values the save parses.
                        ddlActionSetSCL.SelectedValue = transportRule.ActionSetSCL?.ToString() ?? string.Empty;
                        ddlActionApplyRightsProtectionTemplate.SelectedValue = string.IsNullOrWhiteSpace(transportRule.ActionApplyRightsProtectionTemplate) ? string.Empty : transportRule.ActionApplyRightsProtectionTemplate;
                        ddlActionApplyRightsProtectionCustomizationTemplate.SelectedValue = string.IsNullOrWhiteSpace(transportRule.ActionApplyRightsProtectionCustomizationTemplate) ? string.Empty : transportRule.ActionApplyRightsProtectionCustomizationTemplate;
                        cbActionRouteMessageOutboundRequireTls.Checked = transportRule.ActionRouteMessageOutboundRequireTls;
                        cbActionApplyOME.Checked = transportRule.ActionApplyOME;
                        cbActionRemoveOME.Checked = transportRule.ActionRemoveOME;
                        cbActionRemoveOMEv2.Checked = transportRule.ActionRemoveOMEv2;
                        tbActionPrependSubjectPrefix.Text = string.IsNullOrWhiteSpace(transportRule.ActionPrependSubjectPrefix) ? string.Empty : transportRule.ActionPrependSubjectPrefix;
                        ddlActionHtmlDisclaimerLocation.SelectedValue = transportRule.ActionHtmlDisclaimerLocation == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleDisclaimerLocationEnum), transportRule.ActionHtmlDisclaimerLocation.Value);
                        ddlActionHtmlDisclaimerFallbackAction.SelectedValue = transportRule.ActionHtmlDisclaimerFallbackAction == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleDisclaimerFallbackActionEnum), transportRule.ActionHtmlDisclaimerFallbackAction.Value);
                        tbActionHtmlDisclaimerText.Text = string.IsNullOrWhiteSpace(transportRule.ActionHtmlDisclaimerText) ? string.Empty : transportRule.ActionHtmlDisclaimerText;
                        ddlActionNotifySender.SelectedValue = transportRule.ActionNotifySender == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleNotifySenderEnum), transportRule.ActionNotifySender.Value);
                        // Only one account reaches the selector on load, just as save keeps only
                        // the first selected account.
                        acActionGenerateIncidentReport.ForwardingTo = transportRule.ActionGenerateIncidentReport;
                        // The stored content names tick the matching checkboxes. A null list
                        // leaves all twelve as the markup sets them.
                        SetupUIForActionGenerateIncidentReport(transportRule.ActionIncidentReportContent);
                        tbActionGenerateNotification.Text = string.IsNullOrWhiteSpace(transportRule.ActionGenerateNotification) ? string.Empty : transportRule.ActionGenerateNotification;

                        #endregion
                        #region Conditions

                        // The Apply conditions are copied in the same order that the save
                        // initializer lists them, which makes it easier to check that each field
                        // has both a load and a save half.
                        acListApplyIfSenderIsThisPerson.SetItems(transportRule.ApplyIfFrom);
                        ddlApplyIfFromScope.SelectedValue = transportRule.ApplyIfFromScope == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleFromScopeEnum), transportRule.ApplyIfFromScope.Value);
                        acListApplyIfIsAMemberOfThisGroup.SetItems(transportRule.ApplyIfFromMemberOf);
                        tbApplyIfSenderAddressIncludeWords.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfFromAddressContainsWords) ? string.Empty : transportRule.ApplyIfFromAddressContainsWords;
                        tbApplyIfSenderAddressMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfFromAddressMatchesPatterns) ? string.Empty : transportRule.ApplyIfFromAddressMatchesPatterns;
                        dllApplyIfSenderIsOnARecipientList.SelectedValue = transportRule.ApplyIfSenderInRecipientList == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum), transportRule.ApplyIfSenderInRecipientList.Value);
                        mprApplyIfSenderADAttributeContainsWords.SetItems(transportRule.ApplyIfSenderADAttributeContainsWords);
                        mprApplyIfSenderADAttributeMatchesPatterns.SetItems(transportRule.ApplyIfSenderADAttributeMatchesPatterns);
                        chkApplyIfSenderHasOverriddenThePolicyTip.Checked = transportRule.ApplyIfHasSenderOverride;
                        tbApplyIfSenderIpRanges.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfSenderIpRanges) ? string.Empty : transportRule.ApplyIfSenderIpRanges;
                        tbApplyIfSenderDomainIs.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfSenderDomainIs) ? string.Empty : transportRule.ApplyIfSenderDomainIs;
                        acListApplyIfSentTo.SetItems(transportRule.ApplyIfSentTo);
                        ddlApplyIfSentToScope.SelectedValue = transportRule.ApplyIfSentToScope == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleSentToScopeEnum), transportRule.ApplyIfSentToScope.Value);
                        acListApplyIfSentToMemberOf.SetItems(transportRule.ApplyIfSentToMemberOf);
                        tbApplyIfRecipientAddressContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfRecipientAddressContainsWords) ? string.Empty : transportRule.ApplyIfRecipientAddressContainsWords;
                        tbApplyIfRecipientAddressMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfRecipientAddressMatchesPatterns) ? string.Empty : transportRule.ApplyIfRecipientAddressMatchesPatterns;
                        ddlApplyIfRecipientInSenderList.SelectedValue = transportRule.ApplyIfRecipientInSenderList == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum), transportRule.ApplyIfRecipientInSenderList.Value);
                        mprApplyIfRecipientADAttributeContainsWords.SetItems(transportRule.ApplyIfRecipientADAttributeContainsWords);
                        mprApplyIfRecipientADAttributeMatchesPatterns.SetItems(transportRule.ApplyIfRecipientADAttributeMatchesPatterns);
                        tbApplyIfRecipientDomainIs.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfRecipientDomainIs) ? string.Empty : transportRule.ApplyIfRecipientDomainIs;
                        tbApplyIfSubjectContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfSubjectContainsWords) ? string.Empty : transportRule.ApplyIfSubjectContainsWords;
                        tbApplyIfSubjectMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfSubjectMatchesPatterns) ? string.Empty : transportRule.ApplyIfSubjectMatchesPatterns;
                        tbApplyIfSubjectOrBodyContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfSubjectOrBodyContainsWords) ? string.Empty : transportRule.ApplyIfSubjectOrBodyContainsWords;
                        tbApplyIfSubjectOrBodyMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfSubjectOrBodyMatchesPatterns) ? string.Empty : transportRule.ApplyIfSubjectOrBodyMatchesPatterns;
                        tbApplyIfAttachmentContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfAttachmentContainsWords) ? string.Empty : transportRule.ApplyIfAttachmentContainsWords;
                        tbApplyIfAttachmentMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfAttachmentMatchesPatterns) ? string.Empty : transportRule.ApplyIfAttachmentMatchesPatterns;
                        cbApplyIfAttachmentIsUnsupported.Checked = transportRule.ApplyIfAttachmentIsUnsupported;
                        tbApplyIfAttachmentNameMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfAttachmentNameMatchesPatterns) ? string.Empty : transportRule.ApplyIfAttachmentNameMatchesPatterns;
                        tbApplyIfAttachmentExtensionMatchesWords.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfAttachmentExtensionMatchesWords) ? string.Empty : transportRule.ApplyIfAttachmentExtensionMatchesWords;
                        // Stored bytes are shown as whole units of 1024. With a stored 1048576 the
                        // box shows 1024, and the save multiplies by 1024 again.
                        tbApplyIfAttachmentSizeOver.Text = transportRule.ApplyIfAttachmentSizeOver == null ? string.Empty : $"{transportRule.ApplyIfAttachmentSizeOver.Value / 1024}";
                        cbApplyIfAttachmentProcessingLimitExceeded.Checked = transportRule.ApplyIfAttachmentProcessingLimitExceeded;
                        cbApplyIfAttachmentHasExecutableContent.Checked = transportRule.ApplyIfAttachmentHasExecutableContent;
                        cbApplyIfAttachmentIsPasswordProtected.Checked = transportRule.ApplyIfAttachmentIsPasswordProtected;
                        mprApplyIfAttachmentPropertyContainsWords.SetItems(transportRule.ApplyIfAttachmentPropertyContainsWords);
                        tbApplyIfAnyOfRecipientAddressContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfAnyOfRecipientAddressContainsWords) ? string.Empty : transportRule.ApplyIfAnyOfRecipientAddressContainsWords;
                        tbApplyIfAnyOfRecipientAddressMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfAnyOfRecipientAddressMatchesPatterns) ? string.Empty : transportRule.ApplyIfAnyOfRecipientAddressMatchesPatterns;
                        mrpApplyIfMessageContainsDataClassifications.SetItems(transportRule.ApplyIfMessageContainsDataClassifications);
                        acApplyIfAnyOfToHeader.SetItems(transportRule.ApplyIfAnyOfToHeader);
                        acApplyIfAnyOfToHeaderMemberOf.SetItems(transportRule.ApplyIfAnyOfToHeaderMemberOf);
                        acApplyIfAnyOfCcHeader.SetItems(transportRule.ApplyIfAnyOfCcHeader);
                        acApplyIfAnyOfCcHeaderMemberOf.SetItems(transportRule.ApplyIfAnyOfCcHeaderMemberOf);
                        acApplyIfAnyOfToCcHeader.SetItems(transportRule.ApplyIfAnyOfToCcHeader);
                        acApplyIfAnyOfToCcHeaderMemberOf.SetItems(transportRule.ApplyIfAnyOfToCcHeaderMemberOf);
                        tbApplyIfMessageSizeOver.Text = transportRule.ApplyIfMessageSizeOver == null ? string.Empty : $"{transportRule.ApplyIfMessageSizeOver.Value / 1024}";
                        tbApplyIfContentCharacterSetContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfContentCharacterSetContainsWords) ? string.Empty : transportRule.ApplyIfContentCharacterSetContainsWords;
                        ddlApplyIfSenderManagementRelationship.SelectedValue = transportRule.ApplyIfSenderManagementRelationship == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleSenderManagementRelationshipEnum), transportRule.ApplyIfSenderManagementRelationship.Value);
                        acListApplyIfBetweenMemberOf1.SetItems(transportRule.ApplyIfBetweenMemberOf1);
                        acListApplyIfBetweenMemberOf2.SetItems(transportRule.ApplyIfBetweenMemberOf2);
                        ddlApplyIfManagerForEvaluatedUser.SelectedValue = transportRule.ApplyIfManagerForEvaluatedUser == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum), transportRule.ApplyIfManagerForEvaluatedUser.Value);
                        acListApplyIfManagerAddresses.SetItems(transportRule.ApplyIfManagerAddresses);
                        ddlApplyIfADComparisonAttribute.SelectedValue = transportRule.ApplyIfADComparisonAttribute == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleADComparisonAttributeEnum), transportRule.ApplyIfADComparisonAttribute.Value);
                        ddlApplyIfADComparisonOperator.SelectedValue = transportRule.ApplyIfADComparisonOperator == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleADComparisonOperatorEnum), transportRule.ApplyIfADComparisonOperator.Value);
                        ddlApplyIfMessageTypeMatches.SelectedValue = transportRule.ApplyIfMessageTypeMatches == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleMessageTypeMatchesEnum), transportRule.ApplyIfMessageTypeMatches.Value);
                        ddlApplyIfHasClassification.SelectedValue = string.IsNullOrWhiteSpace(transportRule.ApplyIfHasClassification) ? string.Empty : transportRule.ApplyIfHasClassification;
                        cbApplyIfHasNoClassification.Checked = transportRule.ApplyIfHasNoClassification;
                        ddlApplyIfSCLOver.SelectedValue = transportRule.ApplyIfSCLOver?.ToString() ?? string.Empty;
                        ddlApplyIfWithImportance.SelectedValue = transportRule.ApplyIfWithImportance == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleWithImportanceEnum), transportRule.ApplyIfWithImportance.Value);
                        tbApplyIfHeaderContainsMessageHeader.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfHeaderContainsMessageHeader) ? string.Empty : transportRule.ApplyIfHeaderContainsMessageHeader;
                        tbApplyIfHeaderContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfHeaderContainsWords) ? string.Empty : transportRule.ApplyIfHeaderContainsWords;
                        tbApplyIfHeaderMatchesMessageHeader.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfHeaderMatchesMessageHeader) ? string.Empty : transportRule.ApplyIfHeaderMatchesMessageHeader;
                        tbApplyIfHeaderMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ApplyIfHeaderMatchesPatterns) ? string.Empty : transportRule.ApplyIfHeaderMatchesPatterns;

                        // The Except block mirrors the Apply block field for field, using the
                        // ExceptIf properties and controls.
                        acListExceptIfSenderIsThisPerson.SetItems(transportRule.ExceptIfFrom);
                        ddlExceptIfFromScope.SelectedValue = transportRule.ExceptIfFromScope == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleFromScopeEnum), transportRule.ExceptIfFromScope.Value);
                        acListExceptIfIsAMemberOfThisGroup.SetItems(transportRule.ExceptIfFromMemberOf);
                        tbExceptIfSenderAddressIncludeWords.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfFromAddressContainsWords) ? string.Empty : transportRule.ExceptIfFromAddressContainsWords;
                        tbExceptIfSenderAddressMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfFromAddressMatchesPatterns) ? string.Empty : transportRule.ExceptIfFromAddressMatchesPatterns;
                        dllExceptIfSenderIsOnARecipientList.SelectedValue = transportRule.ExceptIfSenderInRecipientList == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum), transportRule.ExceptIfSenderInRecipientList.Value);
                        mprExceptIfSenderADAttributeContainsWords.SetItems(transportRule.ExceptIfSenderADAttributeContainsWords);
                        mprExceptIfSenderADAttributeMatchesPatterns.SetItems(transportRule.ExceptIfSenderADAttributeMatchesPatterns);
                        chkExceptIfSenderHasOverriddenThePolicyTip.Checked = transportRule.ExceptIfHasSenderOverride;
                        tbExceptIfSenderIpRanges.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfSenderIpRanges) ? string.Empty : transportRule.ExceptIfSenderIpRanges;
                        tbExceptIfSenderDomainIs.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfSenderDomainIs) ? string.Empty : transportRule.ExceptIfSenderDomainIs;
                        acListExceptIfSentTo.SetItems(transportRule.ExceptIfSentTo);
                        ddlExceptIfSentToScope.SelectedValue = transportRule.ExceptIfSentToScope == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleSentToScopeEnum), transportRule.ExceptIfSentToScope.Value);
                        acListExceptIfSentToMemberOf.SetItems(transportRule.ExceptIfSentToMemberOf);
                        tbExceptIfRecipientAddressContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfRecipientAddressContainsWords) ? string.Empty : transportRule.ExceptIfRecipientAddressContainsWords;
                        tbExceptIfRecipientAddressMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfRecipientAddressMatchesPatterns) ? string.Empty : transportRule.ExceptIfRecipientAddressMatchesPatterns;
                        ddlExceptIfRecipientInSenderList.SelectedValue = transportRule.ExceptIfRecipientInSenderList == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum), transportRule.ExceptIfRecipientInSenderList.Value);
                        mprExceptIfRecipientADAttributeContainsWords.SetItems(transportRule.ExceptIfRecipientADAttributeContainsWords);
                        mprExceptIfRecipientADAttributeMatchesPatterns.SetItems(transportRule.ExceptIfRecipientADAttributeMatchesPatterns);
                        tbExceptIfRecipientDomainIs.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfRecipientDomainIs) ? string.Empty : transportRule.ExceptIfRecipientDomainIs;
                        tbExceptIfSubjectContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfSubjectContainsWords) ? string.Empty : transportRule.ExceptIfSubjectContainsWords;
                        tbExceptIfSubjectMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfSubjectMatchesPatterns) ? string.Empty : transportRule.ExceptIfSubjectMatchesPatterns;
                        tbExceptIfSubjectOrBodyContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfSubjectOrBodyContainsWords) ? string.Empty : transportRule.ExceptIfSubjectOrBodyContainsWords;
                        tbExceptIfSubjectOrBodyMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfSubjectOrBodyMatchesPatterns) ? string.Empty : transportRule.ExceptIfSubjectOrBodyMatchesPatterns;
                        tbExceptIfAttachmentContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfAttachmentContainsWords) ? string.Empty : transportRule.ExceptIfAttachmentContainsWords;
                        tbExceptIfAttachmentMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfAttachmentMatchesPatterns) ? string.Empty : transportRule.ExceptIfAttachmentMatchesPatterns;
                        cbExceptIfAttachmentIsUnsupported.Checked = transportRule.ExceptIfAttachmentIsUnsupported;
                        tbExceptIfAttachmentNameMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfAttachmentNameMatchesPatterns) ? string.Empty : transportRule.ExceptIfAttachmentNameMatchesPatterns;
                        tbExceptIfAttachmentExtensionMatchesWords.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfAttachmentExtensionMatchesWords) ? string.Empty : transportRule.ExceptIfAttachmentExtensionMatchesWords;
                        tbExceptIfAttachmentSizeOver.Text = transportRule.ExceptIfAttachmentSizeOver == null ? string.Empty : $"{transportRule.ExceptIfAttachmentSizeOver.Value / 1024}";
                        cbExceptIfAttachmentProcessingLimitExceeded.Checked = transportRule.ExceptIfAttachmentProcessingLimitExceeded;
                        cbExceptIfAttachmentHasExecutableContent.Checked = transportRule.ExceptIfAttachmentHasExecutableContent;
                        cbExceptIfAttachmentIsPasswordProtected.Checked = transportRule.ExceptIfAttachmentIsPasswordProtected;
                        mprExceptIfAttachmentPropertyContainsWords.SetItems(transportRule.ExceptIfAttachmentPropertyContainsWords);
                        tbExceptIfAnyOfRecipientAddressContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfAnyOfRecipientAddressContainsWords) ? string.Empty : transportRule.ExceptIfAnyOfRecipientAddressContainsWords;
                        tbExceptIfAnyOfRecipientAddressMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfAnyOfRecipientAddressMatchesPatterns) ? string.Empty : transportRule.ExceptIfAnyOfRecipientAddressMatchesPatterns;
                        mrpExceptIfMessageContainsDataClassifications.SetItems(transportRule.ExceptIfMessageContainsDataClassifications);
                        acExceptIfAnyOfToHeader.SetItems(transportRule.ExceptIfAnyOfToHeader);
                        acExceptIfAnyOfToHeaderMemberOf.SetItems(transportRule.ExceptIfAnyOfToHeaderMemberOf);
                        acExceptIfAnyOfCcHeader.SetItems(transportRule.ExceptIfAnyOfCcHeader);
                        acExceptIfAnyOfCcHeaderMemberOf.SetItems(transportRule.ExceptIfAnyOfCcHeaderMemberOf);
                        acExceptIfAnyOfToCcHeader.SetItems(transportRule.ExceptIfAnyOfToCcHeader);
                        acExceptIfAnyOfToCcHeaderMemberOf.SetItems(transportRule.ExceptIfAnyOfToCcHeaderMemberOf);
                        // Same 1024-byte units as the Apply message-size box. The save multiplies
                        // the typed number by 1024 with Convert.ToInt64.
                        tbExceptIfMessageSizeOver.Text = transportRule.ExceptIfMessageSizeOver == null ? string.Empty : $"{transportRule.ExceptIfMessageSizeOver.Value / 1024}";
                        tbExceptIfContentCharacterSetContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfContentCharacterSetContainsWords) ? string.Empty : transportRule.ExceptIfContentCharacterSetContainsWords;
                        ddlExceptIfSenderManagementRelationship.SelectedValue = transportRule.ExceptIfSenderManagementRelationship == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleSenderManagementRelationshipEnum), transportRule.ExceptIfSenderManagementRelationship.Value);
                        acListExceptIfBetweenMemberOf1.SetItems(transportRule.ExceptIfBetweenMemberOf1);
                        acListExceptIfBetweenMemberOf2.SetItems(transportRule.ExceptIfBetweenMemberOf2);
                        ddlExceptIfManagerForEvaluatedUser.SelectedValue = transportRule.ExceptIfManagerForEvaluatedUser == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum), transportRule.ExceptIfManagerForEvaluatedUser.Value);
                        acListExceptIfManagerAddresses.SetItems(transportRule.ExceptIfManagerAddresses);
                        ddlExceptIfADComparisonAttribute.SelectedValue = transportRule.ExceptIfADComparisonAttribute == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleADComparisonAttributeEnum), transportRule.ExceptIfADComparisonAttribute.Value);
                        ddlExceptIfADComparisonOperator.SelectedValue = transportRule.ExceptIfADComparisonOperator == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleADComparisonOperatorEnum), transportRule.ExceptIfADComparisonOperator.Value);
                        ddlExceptIfMessageTypeMatches.SelectedValue = transportRule.ExceptIfMessageTypeMatches == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleMessageTypeMatchesEnum), transportRule.ExceptIfMessageTypeMatches.Value);
                        ddlExceptIfHasClassification.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfHasClassification) ? string.Empty : transportRule.ExceptIfHasClassification;
                        cbExceptIfHasNoClassification.Checked = transportRule.ExceptIfHasNoClassification;
                        ddlExceptIfSCLOver.SelectedValue = transportRule.ExceptIfSCLOver?.ToString() ?? string.Empty;
                        ddlExceptIfWithImportance.SelectedValue = transportRule.ExceptIfWithImportance == null ? string.Empty : Enum.GetName(typeof(ExchangeOnlineTransportRuleWithImportanceEnum), transportRule.ExceptIfWithImportance.Value);
                        tbExceptIfHeaderContainsMessageHeader.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfHeaderContainsMessageHeader) ? string.Empty : transportRule.ExceptIfHeaderContainsMessageHeader;
                        tbExceptIfHeaderContainsWords.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfHeaderContainsWords) ? string.Empty : transportRule.ExceptIfHeaderContainsWords;
                        tbExceptIfHeaderMatchesMessageHeader.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfHeaderMatchesMessageHeader) ? string.Empty : transportRule.ExceptIfHeaderMatchesMessageHeader;
                        tbExceptIfHeaderMatchesPatterns.Text = string.IsNullOrWhiteSpace(transportRule.ExceptIfHeaderMatchesPatterns) ? string.Empty : transportRule.ExceptIfHeaderMatchesPatterns;

                        #endregion
                    }

                    // Runs in both modes, at the end of the first load, so the buttons match the
                    // mode even for a new rule.
                    buttonPanel.ButtonSaveExitVisible = IsEditMode;
                    buttonPanel.ButtonSaveText = IsEditMode ? GetLocalizedString("btnSave.Text") : GetLocalizedString("btnAdd.Text");
                    buttonPanel.OnSaveClientClick = IsEditMode ? "ShowProgressDialog('Updating ...');" : "ShowProgressDialog('Creating ...');";
                    buttonPanel.ButtonCancelVisible = !IsEditMode;
                    btnClose.Visible = IsEditMode;

                    // Putting both the name validator and the button panel in MainValidationGroup
                    // is what lets Page.Validate(MainValidationGroup) in the save path see the
                    // required-name check.
                    valRequiredName.ValidationGroup = MainValidationGroup;
                    buttonPanel.ValidationGroup = MainValidationGroup;
                }
            }
            catch (Exception ex)
            {
                // The message uses the id from the URL, which may be Guid.Empty in create mode.
                // Logging and display both happen, so the user sees the failure and the log keeps
                // the exception.
                EventLoggerHelperGeneral.WriteError(ex, $"Error on loading exchange online transport rule:'{TransportRuleId}'");
                OnMessage(MessageBoxType.Error, "EXCHANGE_ONLINE_LOADING_TRANSPORT_RULE", ex);
            }
        }

        /// <summary>
        /// Routes a text key to the message box by type. An empty key only clears the old message.
        /// Warning and Information map to their own styles, and every other type, including Error,
        /// shows an error that carries the optional exception.
        /// </summary>
        private void OnMessage(MessageBoxType type, string message, Exception ex = null)
        {
            messageBox.HideMessage();
            if (!string.IsNullOrEmpty(message))
            {
                switch (type)
                {
                    case MessageBoxType.Warning:
                        messageBox.ShowWarningMessage(message);
                        break;
                    case MessageBoxType.Information:
                        messageBox.ShowSuccessMessage(message);
                        break;
                    default:
                        messageBox.ShowErrorMessage(message, ex);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns true only after the server accepted the create or update. Each false return has
        /// already put a warning or error in the message box. The steps run in this order: group
        /// validation, duplicate-name lookup, OME scope checks, building the rule, condition and
        /// action checks, and then the server call.
        /// </summary>
        private bool SaveOrAddMailboxRule()
        {
            // Only validators in MainValidationGroup are run. When any of them fails, the method
            // returns false without a message, leaving the validators and the summary to show the
            // problem.
            Page.Validate(MainValidationGroup);
            if (!Page.IsValid)
                return false;

            try
            {
                var transportRuleName = txtName.Text.Trim();
                // Looks up a rule by the typed, trimmed name. A null result means the name is
                // free. The lookup sits inside the try, so a service failure here is reported as
                // the add or update error.
                var foundTransportRule = ES.Services.ExchangeOnline.GetTransportRule(PanelRequest.ItemID, transportRuleName.ToString(), true);
                if (foundTransportRule != null)
                {
                    // In create mode any rule with this name blocks the save.
                    if (!IsEditMode)
                    {
                        OnMessage(MessageBoxType.Warning, "EXCHANGE_ONLINE_TRANSPORT_WITH_SAME_NAME");
                        return false;
                    }
                    // In edit mode, finding the rule itself is fine, for example when the name is
                    // unchanged. A different rule with the same name is rejected, which stops a
                    // rename onto another rule's name.
                    if (foundTransportRule.Id != TransportRuleId)
                    {
                        OnMessage(MessageBoxType.Warning, "EXCHANGE_ONLINE_TRANSPORT_WITH_SAME_NAME");
                        return false;
                    }
                }

                // Parsed ahead of the rule object because the two OME checks below need it. An
                // empty selection becomes null, and a value that is not an enum member name throws
                // into the catch.
                ExchangeOnlineTransportRuleFromScopeEnum? applyIfFromScope = string.IsNullOrWhiteSpace(ddlApplyIfFromScope.SelectedValue) ? default(ExchangeOnlineTransportRuleFromScopeEnum?) : (ExchangeOnlineTransportRuleFromScopeEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleFromScopeEnum), ddlApplyIfFromScope.SelectedValue);

                //Removing OME v2 requires the sender to be inside the organization
                if (cbActionRemoveOMEv2.Checked && applyIfFromScope != ExchangeOnlineTransportRuleFromScopeEnum.InOrganization)
                {
                    // Also reached when no sender scope is selected, because null is not
                    // InOrganization. The method returns before anything is built or sent.
                    OnMessage(MessageBoxType.Warning, "EXCHANGE_ONLINE_TRANSPORT_WITH_ACTION_REMOVE_OME_V2");
                    return false;
                }

                //A custom OME template requires the sender to be inside the organization
                if (!string.IsNullOrWhiteSpace(ddlActionApplyRightsProtectionCustomizationTemplate.SelectedValue))
                {
                    // Applies to any non-empty OME configuration, with the same null-scope outcome
                    // as the OME v2 check.
                    if (applyIfFromScope != ExchangeOnlineTransportRuleFromScopeEnum.InOrganization)
                    {
                        OnMessage(MessageBoxType.Warning, "EXCHANGE_ONLINE_TRANSPORT_WITH_CUSTOM_OME_TEMPLATE");
                        return false;
                    }
                }

                // The selector may return several accounts, but the rule keeps only the first one,
                // so any extra selections are dropped on save.
                var incidentReportAccounts = acActionGenerateIncidentReport.GetAccounts(true);

                // Builds a complete rule from the controls, using a few conversions. Blank
                // condition text becomes string.Empty, while most blank action text becomes null.
                // Blank enum and integer dropdowns become null. Sizes are multiplied by 1024 and
                // account lists come from GetItems(SelectedState.All). Any Convert or Enum.Parse
                // failure throws into the catch and shows the add or update error.
                var transportRule = new ExchangeOnlineTransportRule()
                {
                    Id = TransportRuleId,
                    Name = txtName.Text.Trim(),
                    Comments = txtComments.Text.Trim(),
                    Priority = Convert.ToInt32(txtPriority.Text),
                    Enabled = cbEnabled.Checked,
                    SetAuditSeverity = cbSetAuditSeverity.Checked ? (!string.IsNullOrWhiteSpace(ddlSetAuditSeverity.SelectedValue) ? (ExchangeOnlineTransportRuleSetAuditSeverityEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleSetAuditSeverityEnum), ddlSetAuditSeverity.SelectedValue) == ExchangeOnlineTransportRuleSetAuditSeverityEnum.Low ? null : (ExchangeOnlineTransportRuleSetAuditSeverityEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleSetAuditSeverityEnum), ddlSetAuditSeverity.SelectedValue) : ExchangeOnlineTransportRuleSetAuditSeverityEnum.Low) : ExchangeOnlineTransportRuleSetAuditSeverityEnum.Low,
                    Mode = rbMode_Enforce.Checked ? ExchangeOnlineTransportRuleModeEnum.Enforce : (rbMode_AuditAndNotify.Checked ? ExchangeOnlineTransportRuleModeEnum.AuditAndNotify : (rbMode_Audit.Checked ? ExchangeOnlineTransportRuleModeEnum.Audit : ExchangeOnlineTransportRuleModeEnum.Enforce)),
                    ActivationDate = cbActivationDate.Checked ? dtDllActivationDate.GetDateTime() : default(DateTime?),
                    ExpiryDate = cbExpiryDate.Checked ? dtDllExpiryDate.GetDateTime() : default(DateTime?),
                    StopRuleProcessing = cbStopRuleProcessing.Checked,
                    RuleErrorAction = cbRuleErrorAction.Checked ? ExchangeOnlineTransportRuleErrorActionModeEnum.Defer : ExchangeOnlineTransportRuleErrorActionModeEnum.Ignore,
                    SenderAddressLocation = string.IsNullOrWhiteSpace(ddlSenderAddressLocation.SelectedValue) ? default(ExchangeOnlineTransportRuleSenderAddressLocationEnum?) : (ExchangeOnlineTransportRuleSenderAddressLocationEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleSenderAddressLocationEnum), ddlSenderAddressLocation.SelectedValue),

                    //Actions
                    ActionModerateMessageByUser = acListActionModerateMessageByUser.GetItems(SelectedState.All),
                    ActionModerateMessageByManager = cbActionModerateMessageByManager.Checked,
                    ActionRedirectMessageTo = acListActionRedirectMessageTo.GetItems(SelectedState.All),
                    ActionQuarantine = cbActionQuarantine.Checked,
                    ActionRouteMessageOutboundConnector = string.IsNullOrWhiteSpace(ddlActionRouteMessageOutboundConnector.SelectedValue) ? null : ddlActionRouteMessageOutboundConnector.SelectedValue,
                    ActionRejectMessageReasonText = string.IsNullOrWhiteSpace(tbActionRejectMessageReasonText.Text) ? null : tbActionRejectMessageReasonText.Text.Trim(),
                    ActionRejectMessageEnhancedStatusCode = string.IsNullOrWhiteSpace(tbActionRejectMessageEnhancedStatusCode.Text) ? null : tbActionRejectMessageEnhancedStatusCode.Text.Trim(),
                    ActionDeleteMessage = cbActionDeleteMessage.Checked,
                    ActionBlindCopyTo = acListActionBlindCopyTo.GetItems(SelectedState.All),
                    ActionAddToRecipients = acListActionAddToRecipients.GetItems(SelectedState.All),
                    ActionCopyTo = acListActionCopyTo.GetItems(SelectedState.All),
                    ActionAddManagerAsRecipientType = string.IsNullOrWhiteSpace(ddlActionAddManagerAsRecipientType.SelectedValue) ? default(ExchangeOnlineTransportRuleAddManagerAsRecipientTypeEnum?) : (ExchangeOnlineTransportRuleAddManagerAsRecipientTypeEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleAddManagerAsRecipientTypeEnum), ddlActionAddManagerAsRecipientType.SelectedValue),
                    ActionRemoveHeader = string.IsNullOrWhiteSpace(tbActionRemoveHeader.Text) ? null : tbActionRemoveHeader.Text.Trim(),
                    ActionSetHeaderName = string.IsNullOrWhiteSpace(tbActionSetHeaderName.Text) ? null : tbActionSetHeaderName.Text.Trim(),
                    ActionSetHeaderValue = string.IsNullOrWhiteSpace(tbActionSetHeaderValue.Text) ? null : tbActionSetHeaderValue.Text.Trim(),
                    ActionApplyClassification = string.IsNullOrWhiteSpace(ddlActionApplyClassification.SelectedValue) ? null : ddlActionApplyClassification.SelectedValue,
                    ActionSetSCL = string.IsNullOrWhiteSpace(ddlActionSetSCL.SelectedValue) ? default(int?) : Convert.ToInt32(ddlActionSetSCL.SelectedValue),
                    ActionApplyRightsProtectionTemplate = string.IsNullOrWhiteSpace(ddlActionApplyRightsProtectionTemplate.SelectedValue) ? null : ddlActionApplyRightsProtectionTemplate.SelectedValue,
                    ActionApplyRightsProtectionCustomizationTemplate = string.IsNullOrWhiteSpace(ddlActionApplyRightsProtectionCustomizationTemplate.SelectedValue) ? null : ddlActionApplyRightsProtectionCustomizationTemplate.SelectedValue,
                    ActionRouteMessageOutboundRequireTls = cbActionRouteMessageOutboundRequireTls.Checked,
                    ActionApplyOME = cbActionApplyOME.Checked,
                    ActionRemoveOME = cbActionRemoveOME.Checked,
                    ActionRemoveOMEv2 = cbActionRemoveOMEv2.Checked,
                    ActionPrependSubjectPrefix = string.IsNullOrWhiteSpace(tbActionPrependSubjectPrefix.Text) ? null : tbActionPrependSubjectPrefix.Text.Trim(),
                    ActionHtmlDisclaimerLocation = string.IsNullOrWhiteSpace(ddlActionHtmlDisclaimerLocation.SelectedValue) ? default(ExchangeOnlineTransportRuleDisclaimerLocationEnum?) : (ExchangeOnlineTransportRuleDisclaimerLocationEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleDisclaimerLocationEnum), ddlActionHtmlDisclaimerLocation.SelectedValue),
                    ActionHtmlDisclaimerFallbackAction = string.IsNullOrWhiteSpace(ddlActionHtmlDisclaimerFallbackAction.SelectedValue) ? default(ExchangeOnlineTransportRuleDisclaimerFallbackActionEnum?) : (ExchangeOnlineTransportRuleDisclaimerFallbackActionEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleDisclaimerFallbackActionEnum), ddlActionHtmlDisclaimerFallbackAction.SelectedValue),
                    ActionHtmlDisclaimerText = string.IsNullOrWhiteSpace(tbActionHtmlDisclaimerText.Text) ? string.Empty : tbActionHtmlDisclaimerText.Text.Trim(),
                    ActionNotifySender = string.IsNullOrWhiteSpace(ddlActionNotifySender.SelectedValue) ? default(ExchangeOnlineTransportRuleNotifySenderEnum?) : (ExchangeOnlineTransportRuleNotifySenderEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleNotifySenderEnum), ddlActionNotifySender.SelectedValue),
                    ActionGenerateIncidentReport = incidentReportAccounts != null && incidentReportAccounts.Count > 0 ? incidentReportAccounts.First() : null,
                    ActionIncidentReportContent = GetActionGenerateIncidentReportItems(),
                    ActionGenerateNotification = string.IsNullOrWhiteSpace(tbActionGenerateNotification.Text) ? null : tbActionGenerateNotification.Text.Trim(),

                    //Conditions
                    ApplyIfFrom = acListApplyIfSenderIsThisPerson.GetItems(SelectedState.All),
                    ApplyIfFromScope = string.IsNullOrWhiteSpace(ddlApplyIfFromScope.SelectedValue) ? default(ExchangeOnlineTransportRuleFromScopeEnum?) : (ExchangeOnlineTransportRuleFromScopeEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleFromScopeEnum), ddlApplyIfFromScope.SelectedValue),
                    ApplyIfFromMemberOf = acListApplyIfIsAMemberOfThisGroup.GetItems(SelectedState.All),
                    ApplyIfFromAddressContainsWords = string.IsNullOrWhiteSpace(tbApplyIfSenderAddressIncludeWords.Text) ? string.Empty : tbApplyIfSenderAddressIncludeWords.Text.Trim(),
                    ApplyIfFromAddressMatchesPatterns = string.IsNullOrWhiteSpace(tbApplyIfSenderAddressMatchesPatterns.Text) ? string.Empty : tbApplyIfSenderAddressMatchesPatterns.Text.Trim(),
                    ApplyIfSenderInRecipientList = string.IsNullOrWhiteSpace(dllApplyIfSenderIsOnARecipientList.SelectedValue) ? default(ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum?) : (ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum), dllApplyIfSenderIsOnARecipientList.SelectedValue),
                    ApplyIfSenderADAttributeContainsWords = mprApplyIfSenderADAttributeContainsWords.GetItems(SelectedState.All),
                    ApplyIfSenderADAttributeMatchesPatterns = mprApplyIfSenderADAttributeMatchesPatterns.GetItems(SelectedState.All),
                    ApplyIfHasSenderOverride = chkApplyIfSenderHasOverriddenThePolicyTip.Checked,
                    ApplyIfSenderIpRanges = string.IsNullOrWhiteSpace(tbApplyIfSenderIpRanges.Text) ? string.Empty : tbApplyIfSenderIpRanges.Text.Trim(),
                    ApplyIfSenderDomainIs = string.IsNullOrWhiteSpace(tbApplyIfSenderDomainIs.Text) ? string.Empty : tbApplyIfSenderDomainIs.Text.Trim(),
                    ApplyIfSentTo = acListApplyIfSentTo.GetItems(SelectedState.All),
                    ApplyIfSentToScope = string.IsNullOrWhiteSpace(ddlApplyIfSentToScope.SelectedValue) ? default(ExchangeOnlineTransportRuleSentToScopeEnum?) : (ExchangeOnlineTransportRuleSentToScopeEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleSentToScopeEnum), ddlApplyIfSentToScope.SelectedValue),
                    ApplyIfSentToMemberOf = acListApplyIfSentToMemberOf.GetItems(SelectedState.All),
                    ApplyIfRecipientAddressContainsWords = string.IsNullOrWhiteSpace(tbApplyIfRecipientAddressContainsWords.Text) ? string.Empty : tbApplyIfRecipientAddressContainsWords.Text.Trim(),
                    ApplyIfRecipientAddressMatchesPatterns = string.IsNullOrWhiteSpace(tbApplyIfRecipientAddressMatchesPatterns.Text) ? string.Empty : tbApplyIfRecipientAddressMatchesPatterns.Text.Trim(),
                    ApplyIfRecipientInSenderList = string.IsNullOrWhiteSpace(ddlApplyIfRecipientInSenderList.SelectedValue) ? default(ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum?) : (ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum), ddlApplyIfRecipientInSenderList.SelectedValue),
                    ApplyIfRecipientADAttributeContainsWords = mprApplyIfRecipientADAttributeContainsWords.GetItems(SelectedState.All),
                    ApplyIfRecipientADAttributeMatchesPatterns = mprApplyIfRecipientADAttributeMatchesPatterns.GetItems(SelectedState.All),
                    ApplyIfRecipientDomainIs = string.IsNullOrWhiteSpace(tbApplyIfRecipientDomainIs.Text) ? string.Empty : tbApplyIfRecipientDomainIs.Text.Trim(),
                    ApplyIfSubjectContainsWords = string.IsNullOrWhiteSpace(tbApplyIfSubjectContainsWords.Text) ? string.Empty : tbApplyIfSubjectContainsWords.Text.Trim(),
                    ApplyIfSubjectMatchesPatterns = string.IsNullOrWhiteSpace(tbApplyIfSubjectMatchesPatterns.Text) ? string.Empty : tbApplyIfSubjectMatchesPatterns.Text.Trim(),
                    ApplyIfSubjectOrBodyContainsWords = string.IsNullOrWhiteSpace(tbApplyIfSubjectOrBodyContainsWords.Text) ? string.Empty : tbApplyIfSubjectOrBodyContainsWords.Text.Trim(),
                    ApplyIfSubjectOrBodyMatchesPatterns = string.IsNullOrWhiteSpace(tbApplyIfSubjectOrBodyMatchesPatterns.Text) ? string.Empty : tbApplyIfSubjectOrBodyMatchesPatterns.Text.Trim(),
                    ApplyIfAttachmentContainsWords = string.IsNullOrWhiteSpace(tbApplyIfAttachmentContainsWords.Text) ? string.Empty : tbApplyIfAttachmentContainsWords.Text.Trim(),
                    ApplyIfAttachmentMatchesPatterns = string.IsNullOrWhiteSpace(tbApplyIfAttachmentMatchesPatterns.Text) ? string.Empty : tbApplyIfAttachmentMatchesPatterns.Text.Trim(),
                    ApplyIfAttachmentIsUnsupported = cbApplyIfAttachmentIsUnsupported.Checked,
                    ApplyIfAttachmentNameMatchesPatterns = string.IsNullOrWhiteSpace(tbApplyIfAttachmentNameMatchesPatterns.Text) ? string.Empty : tbApplyIfAttachmentNameMatchesPatterns.Text.Trim(),
                    ApplyIfAttachmentExtensionMatchesWords = string.IsNullOrWhiteSpace(tbApplyIfAttachmentExtensionMatchesWords.Text) ? string.Empty : tbApplyIfAttachmentExtensionMatchesWords.Text.Trim(),
                    ApplyIfAttachmentSizeOver = string.IsNullOrWhiteSpace(tbApplyIfAttachmentSizeOver.Text) ? default(long?) : Convert.ToInt64(tbApplyIfAttachmentSizeOver.Text) * 1024,
                    ApplyIfAttachmentProcessingLimitExceeded = cbApplyIfAttachmentProcessingLimitExceeded.Checked,
                    ApplyIfAttachmentHasExecutableContent = cbApplyIfAttachmentHasExecutableContent.Checked,
                    ApplyIfAttachmentIsPasswordProtected = cbApplyIfAttachmentIsPasswordProtected.Checked,
                    ApplyIfAttachmentPropertyContainsWords = mprApplyIfAttachmentPropertyContainsWords.GetItems(SelectedState.All),
                    ApplyIfAnyOfRecipientAddressContainsWords = string.IsNullOrWhiteSpace(tbApplyIfAnyOfRecipientAddressContainsWords.Text) ? string.Empty : tbApplyIfAnyOfRecipientAddressContainsWords.Text.Trim(),
                    ApplyIfAnyOfRecipientAddressMatchesPatterns = string.IsNullOrWhiteSpace(tbApplyIfAnyOfRecipientAddressMatchesPatterns.Text) ? string.Empty : tbApplyIfAnyOfRecipientAddressMatchesPatterns.Text.Trim(),
                    ApplyIfMessageContainsDataClassifications = mrpApplyIfMessageContainsDataClassifications.GetItems(SelectedState.All),
                    ApplyIfAnyOfToHeader = acApplyIfAnyOfToHeader.GetItems(SelectedState.All),
                    ApplyIfAnyOfToHeaderMemberOf = acApplyIfAnyOfToHeaderMemberOf.GetItems(SelectedState.All),
                    ApplyIfAnyOfCcHeader = acApplyIfAnyOfCcHeader.GetItems(SelectedState.All),
                    ApplyIfAnyOfCcHeaderMemberOf = acApplyIfAnyOfCcHeaderMemberOf.GetItems(SelectedState.All),
                    ApplyIfAnyOfToCcHeader = acApplyIfAnyOfToCcHeader.GetItems(SelectedState.All),
                    ApplyIfAnyOfToCcHeaderMemberOf = acApplyIfAnyOfToCcHeaderMemberOf.GetItems(SelectedState.All),
                    ApplyIfMessageSizeOver = string.IsNullOrWhiteSpace(tbApplyIfMessageSizeOver.Text) ? default(long?) : Convert.ToInt64(tbApplyIfMessageSizeOver.Text) * 1024,
                    ApplyIfContentCharacterSetContainsWords = string.IsNullOrWhiteSpace(tbApplyIfContentCharacterSetContainsWords.Text) ? string.Empty : tbApplyIfContentCharacterSetContainsWords.Text.Trim(),
                    ApplyIfSenderManagementRelationship = string.IsNullOrWhiteSpace(ddlApplyIfSenderManagementRelationship.SelectedValue) ? default(ExchangeOnlineTransportRuleSenderManagementRelationshipEnum?) : (ExchangeOnlineTransportRuleSenderManagementRelationshipEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleSenderManagementRelationshipEnum), ddlApplyIfSenderManagementRelationship.SelectedValue),
                    ApplyIfBetweenMemberOf1 = acListApplyIfBetweenMemberOf1.GetItems(SelectedState.All),
                    ApplyIfBetweenMemberOf2 = acListApplyIfBetweenMemberOf2.GetItems(SelectedState.All),
                    ApplyIfManagerForEvaluatedUser = string.IsNullOrWhiteSpace(ddlApplyIfManagerForEvaluatedUser.SelectedValue) ? default(ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum?) : (ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum), ddlApplyIfManagerForEvaluatedUser.SelectedValue),
                    ApplyIfManagerAddresses = acListApplyIfManagerAddresses.GetItems(SelectedState.All),
                    ApplyIfADComparisonAttribute = string.IsNullOrWhiteSpace(ddlApplyIfADComparisonAttribute.SelectedValue) ? default(ExchangeOnlineTransportRuleADComparisonAttributeEnum?) : (ExchangeOnlineTransportRuleADComparisonAttributeEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleADComparisonAttributeEnum), ddlApplyIfADComparisonAttribute.SelectedValue),
                    ApplyIfADComparisonOperator = string.IsNullOrWhiteSpace(ddlApplyIfADComparisonOperator.SelectedValue) ? default(ExchangeOnlineTransportRuleADComparisonOperatorEnum?) : (ExchangeOnlineTransportRuleADComparisonOperatorEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleADComparisonOperatorEnum), ddlApplyIfADComparisonOperator.SelectedValue),
                    ApplyIfMessageTypeMatches = string.IsNullOrWhiteSpace(ddlApplyIfMessageTypeMatches.SelectedValue) ? default(ExchangeOnlineTransportRuleMessageTypeMatchesEnum?) : (ExchangeOnlineTransportRuleMessageTypeMatchesEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleMessageTypeMatchesEnum), ddlApplyIfMessageTypeMatches.SelectedValue),
                    ApplyIfHasClassification = string.IsNullOrWhiteSpace(ddlApplyIfHasClassification.SelectedValue) ? null : ddlApplyIfHasClassification.SelectedValue,
                    ApplyIfHasNoClassification = cbApplyIfHasNoClassification.Checked,
                    ApplyIfSCLOver = string.IsNullOrWhiteSpace(ddlApplyIfSCLOver.SelectedValue) ? default(int?) : Convert.ToInt32(ddlApplyIfSCLOver.SelectedValue),
                    ApplyIfWithImportance = string.IsNullOrWhiteSpace(ddlApplyIfWithImportance.SelectedValue) ? default(ExchangeOnlineTransportRuleWithImportanceEnum?) : (ExchangeOnlineTransportRuleWithImportanceEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleWithImportanceEnum), ddlApplyIfWithImportance.SelectedValue),
                    ApplyIfHeaderContainsMessageHeader = string.IsNullOrWhiteSpace(tbApplyIfHeaderContainsMessageHeader.Text) ? string.Empty : tbApplyIfHeaderContainsMessageHeader.Text.Trim(),
                    ApplyIfHeaderContainsWords = string.IsNullOrWhiteSpace(tbApplyIfHeaderContainsWords.Text) ? string.Empty : tbApplyIfHeaderContainsWords.Text.Trim(),
                    ApplyIfHeaderMatchesMessageHeader = string.IsNullOrWhiteSpace(tbApplyIfHeaderMatchesMessageHeader.Text) ? string.Empty : tbApplyIfHeaderMatchesMessageHeader.Text.Trim(),
                    ApplyIfHeaderMatchesPatterns = string.IsNullOrWhiteSpace(tbApplyIfHeaderMatchesPatterns.Text) ? string.Empty : tbApplyIfHeaderMatchesPatterns.Text.Trim(),
                    ExceptIfFrom = acListExceptIfSenderIsThisPerson.GetItems(SelectedState.All),
                    ExceptIfFromScope = string.IsNullOrWhiteSpace(ddlExceptIfFromScope.SelectedValue) ? default(ExchangeOnlineTransportRuleFromScopeEnum?) : (ExchangeOnlineTransportRuleFromScopeEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleFromScopeEnum), ddlExceptIfFromScope.SelectedValue),
                    ExceptIfFromMemberOf = acListExceptIfIsAMemberOfThisGroup.GetItems(SelectedState.All),
                    ExceptIfFromAddressContainsWords = string.IsNullOrWhiteSpace(tbExceptIfSenderAddressIncludeWords.Text) ? string.Empty : tbExceptIfSenderAddressIncludeWords.Text.Trim(),
                    ExceptIfFromAddressMatchesPatterns = string.IsNullOrWhiteSpace(tbExceptIfSenderAddressMatchesPatterns.Text) ? string.Empty : tbExceptIfSenderAddressMatchesPatterns.Text.Trim(),
                    ExceptIfSenderInRecipientList = string.IsNullOrWhiteSpace(dllExceptIfSenderIsOnARecipientList.SelectedValue) ? default(ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum?) : (ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum), dllExceptIfSenderIsOnARecipientList.SelectedValue),
                    ExceptIfSenderADAttributeContainsWords = mprExceptIfSenderADAttributeContainsWords.GetItems(SelectedState.All),
                    ExceptIfSenderADAttributeMatchesPatterns = mprExceptIfSenderADAttributeMatchesPatterns.GetItems(SelectedState.All),
                    ExceptIfHasSenderOverride = chkExceptIfSenderHasOverriddenThePolicyTip.Checked,
                    ExceptIfSenderIpRanges = string.IsNullOrWhiteSpace(tbExceptIfSenderIpRanges.Text) ? string.Empty : tbExceptIfSenderIpRanges.Text.Trim(),
                    ExceptIfSenderDomainIs = string.IsNullOrWhiteSpace(tbExceptIfSenderDomainIs.Text) ? string.Empty : tbExceptIfSenderDomainIs.Text.Trim(),
                    ExceptIfSentTo = acListExceptIfSentTo.GetItems(SelectedState.All),
                    ExceptIfSentToScope = string.IsNullOrWhiteSpace(ddlExceptIfSentToScope.SelectedValue) ? default(ExchangeOnlineTransportRuleSentToScopeEnum?) : (ExchangeOnlineTransportRuleSentToScopeEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleSentToScopeEnum), ddlExceptIfSentToScope.SelectedValue),
                    ExceptIfSentToMemberOf = acListExceptIfSentToMemberOf.GetItems(SelectedState.All),
                    ExceptIfRecipientAddressContainsWords = string.IsNullOrWhiteSpace(tbExceptIfRecipientAddressContainsWords.Text) ? string.Empty : tbExceptIfRecipientAddressContainsWords.Text.Trim(),
                    ExceptIfRecipientAddressMatchesPatterns = string.IsNullOrWhiteSpace(tbExceptIfRecipientAddressMatchesPatterns.Text) ? string.Empty : tbExceptIfRecipientAddressMatchesPatterns.Text.Trim(),
                    ExceptIfRecipientInSenderList = string.IsNullOrWhiteSpace(ddlExceptIfRecipientInSenderList.SelectedValue) ? default(ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum?) : (ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum), ddlExceptIfRecipientInSenderList.SelectedValue),
                    ExceptIfRecipientADAttributeContainsWords = mprExceptIfRecipientADAttributeContainsWords.GetItems(SelectedState.All),
                    ExceptIfRecipientADAttributeMatchesPatterns = mprExceptIfRecipientADAttributeMatchesPatterns.GetItems(SelectedState.All),
                    ExceptIfRecipientDomainIs = string.IsNullOrWhiteSpace(tbExceptIfRecipientDomainIs.Text) ? string.Empty : tbExceptIfRecipientDomainIs.Text.Trim(),
                    ExceptIfSubjectContainsWords = string.IsNullOrWhiteSpace(tbExceptIfSubjectContainsWords.Text) ? string.Empty : tbExceptIfSubjectContainsWords.Text.Trim(),
                    ExceptIfSubjectMatchesPatterns = string.IsNullOrWhiteSpace(tbExceptIfSubjectMatchesPatterns.Text) ? string.Empty : tbExceptIfSubjectMatchesPatterns.Text.Trim(),
                    ExceptIfSubjectOrBodyContainsWords = string.IsNullOrWhiteSpace(tbExceptIfSubjectOrBodyContainsWords.Text) ? string.Empty : tbExceptIfSubjectOrBodyContainsWords.Text.Trim(),
                    ExceptIfSubjectOrBodyMatchesPatterns = string.IsNullOrWhiteSpace(tbExceptIfSubjectOrBodyMatchesPatterns.Text) ? string.Empty : tbExceptIfSubjectOrBodyMatchesPatterns.Text.Trim(),
                    ExceptIfAttachmentContainsWords = string.IsNullOrWhiteSpace(tbExceptIfAttachmentContainsWords.Text) ? string.Empty : tbExceptIfAttachmentContainsWords.Text.Trim(),
                    ExceptIfAttachmentMatchesPatterns = string.IsNullOrWhiteSpace(tbExceptIfAttachmentMatchesPatterns.Text) ? string.Empty : tbExceptIfAttachmentMatchesPatterns.Text.Trim(),
                    ExceptIfAttachmentIsUnsupported = cbExceptIfAttachmentIsUnsupported.Checked,
                    ExceptIfAttachmentNameMatchesPatterns = string.IsNullOrWhiteSpace(tbExceptIfAttachmentNameMatchesPatterns.Text) ? string.Empty : tbExceptIfAttachmentNameMatchesPatterns.Text.Trim(),
                    ExceptIfAttachmentExtensionMatchesWords = string.IsNullOrWhiteSpace(tbExceptIfAttachmentExtensionMatchesWords.Text) ? string.Empty : tbExceptIfAttachmentExtensionMatchesWords.Text.Trim(),
                    ExceptIfAttachmentSizeOver = string.IsNullOrWhiteSpace(tbExceptIfAttachmentSizeOver.Text) ? default(long?) : Convert.ToInt64(tbExceptIfAttachmentSizeOver.Text) * 1024,
                    ExceptIfAttachmentProcessingLimitExceeded = cbExceptIfAttachmentProcessingLimitExceeded.Checked,
                    ExceptIfAttachmentHasExecutableContent = cbExceptIfAttachmentHasExecutableContent.Checked,
                    ExceptIfAttachmentIsPasswordProtected = cbExceptIfAttachmentIsPasswordProtected.Checked,
                    ExceptIfAttachmentPropertyContainsWords = mprExceptIfAttachmentPropertyContainsWords.GetItems(SelectedState.All),
                    ExceptIfAnyOfRecipientAddressContainsWords = string.IsNullOrWhiteSpace(tbExceptIfAnyOfRecipientAddressContainsWords.Text) ? string.Empty : tbExceptIfAnyOfRecipientAddressContainsWords.Text.Trim(),
                    ExceptIfAnyOfRecipientAddressMatchesPatterns = string.IsNullOrWhiteSpace(tbExceptIfAnyOfRecipientAddressMatchesPatterns.Text) ? string.Empty : tbExceptIfAnyOfRecipientAddressMatchesPatterns.Text.Trim(),
                    ExceptIfMessageContainsDataClassifications = mrpExceptIfMessageContainsDataClassifications.GetItems(SelectedState.All),
                    ExceptIfAnyOfToHeader = acExceptIfAnyOfToHeader.GetItems(SelectedState.All),
                    ExceptIfAnyOfToHeaderMemberOf = acExceptIfAnyOfToHeaderMemberOf.GetItems(SelectedState.All),
                    ExceptIfAnyOfCcHeader = acExceptIfAnyOfCcHeader.GetItems(SelectedState.All),
                    ExceptIfAnyOfCcHeaderMemberOf = acExceptIfAnyOfCcHeaderMemberOf.GetItems(SelectedState.All),
                    ExceptIfAnyOfToCcHeader = acExceptIfAnyOfToCcHeader.GetItems(SelectedState.All),
                    ExceptIfAnyOfToCcHeaderMemberOf = acExceptIfAnyOfToCcHeaderMemberOf.GetItems(SelectedState.All),
                    ExceptIfMessageSizeOver = string.IsNullOrWhiteSpace(tbExceptIfMessageSizeOver.Text) ? default(long?) : Convert.ToInt64(tbExceptIfMessageSizeOver.Text) * 1024,
                    ExceptIfContentCharacterSetContainsWords = string.IsNullOrWhiteSpace(tbExceptIfContentCharacterSetContainsWords.Text) ? string.Empty : tbExceptIfContentCharacterSetContainsWords.Text.Trim(),
                    ExceptIfSenderManagementRelationship = string.IsNullOrWhiteSpace(ddlExceptIfSenderManagementRelationship.SelectedValue) ? default(ExchangeOnlineTransportRuleSenderManagementRelationshipEnum?) : (ExchangeOnlineTransportRuleSenderManagementRelationshipEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleSenderManagementRelationshipEnum), ddlExceptIfSenderManagementRelationship.SelectedValue),
                    ExceptIfBetweenMemberOf1 = acListExceptIfBetweenMemberOf1.GetItems(SelectedState.All),
                    ExceptIfBetweenMemberOf2 = acListExceptIfBetweenMemberOf2.GetItems(SelectedState.All),
                    ExceptIfManagerForEvaluatedUser = string.IsNullOrWhiteSpace(ddlExceptIfManagerForEvaluatedUser.SelectedValue) ? default(ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum?) : (ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum), ddlExceptIfManagerForEvaluatedUser.SelectedValue),
                    ExceptIfManagerAddresses = acListExceptIfManagerAddresses.GetItems(SelectedState.All),
                    ExceptIfADComparisonAttribute = string.IsNullOrWhiteSpace(ddlExceptIfADComparisonAttribute.SelectedValue) ? default(ExchangeOnlineTransportRuleADComparisonAttributeEnum?) : (ExchangeOnlineTransportRuleADComparisonAttributeEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleADComparisonAttributeEnum), ddlExceptIfADComparisonAttribute.SelectedValue),
                    ExceptIfADComparisonOperator = string.IsNullOrWhiteSpace(ddlExceptIfADComparisonOperator.SelectedValue) ? default(ExchangeOnlineTransportRuleADComparisonOperatorEnum?) : (ExchangeOnlineTransportRuleADComparisonOperatorEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleADComparisonOperatorEnum), ddlExceptIfADComparisonOperator.SelectedValue),
                    ExceptIfMessageTypeMatches = string.IsNullOrWhiteSpace(ddlExceptIfMessageTypeMatches.SelectedValue) ? default(ExchangeOnlineTransportRuleMessageTypeMatchesEnum?) : (ExchangeOnlineTransportRuleMessageTypeMatchesEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleMessageTypeMatchesEnum), ddlExceptIfMessageTypeMatches.SelectedValue),
                    ExceptIfHasClassification = string.IsNullOrWhiteSpace(ddlExceptIfHasClassification.SelectedValue) ? null : ddlExceptIfHasClassification.SelectedValue,
                    ExceptIfHasNoClassification = cbExceptIfHasNoClassification.Checked,
                    ExceptIfSCLOver = string.IsNullOrWhiteSpace(ddlExceptIfSCLOver.SelectedValue) ? default(int?) : Convert.ToInt32(ddlExceptIfSCLOver.SelectedValue),
                    ExceptIfWithImportance = string.IsNullOrWhiteSpace(ddlExceptIfWithImportance.SelectedValue) ? default(ExchangeOnlineTransportRuleWithImportanceEnum?) : (ExchangeOnlineTransportRuleWithImportanceEnum?)Enum.Parse(typeof(ExchangeOnlineTransportRuleWithImportanceEnum), ddlExceptIfWithImportance.SelectedValue),
                    ExceptIfHeaderContainsMessageHeader = string.IsNullOrWhiteSpace(tbExceptIfHeaderContainsMessageHeader.Text) ? string.Empty : tbExceptIfHeaderContainsMessageHeader.Text.Trim(),
                    ExceptIfHeaderContainsWords = string.IsNullOrWhiteSpace(tbExceptIfHeaderContainsWords.Text) ? string.Empty : tbExceptIfHeaderContainsWords.Text.Trim(),
                    ExceptIfHeaderMatchesMessageHeader = string.IsNullOrWhiteSpace(tbExceptIfHeaderMatchesMessageHeader.Text) ? string.Empty : tbExceptIfHeaderMatchesMessageHeader.Text.Trim(),
                    ExceptIfHeaderMatchesPatterns = string.IsNullOrWhiteSpace(tbExceptIfHeaderMatchesPatterns.Text) ? string.Empty : tbExceptIfHeaderMatchesPatterns.Text.Trim(),
                };


                // Both checks run on the built object, so they see the trimmed and converted
                // values. A rule with no condition passes only when apply-to-all is checked, and a
                // rule with no action never passes.
                if (!transportRule.AnyCondition() && !cbApplyToAll.Checked)
                {
                    OnMessage(MessageBoxType.Warning, "EXCHANGE_ONLINE_SAVE_TRANSPORT_RULE_CONDITION_NEEDED");
                    return false;
                }
                if (!transportRule.AnyAction())
                {
                    OnMessage(MessageBoxType.Warning, "EXCHANGE_ONLINE_SAVE_TRANSPORT_RULE_ACTION_NEEDED");
                    return false;
                }

                if (IsEditMode)
                {
                    // The caption is updated before the service call, so it shows the new name
                    // even when the update then returns false.
                    locTitle.Text = string.Format(GetLocalizedString("locTitleEdit.Text"), transportRule.Name);
                    // The service reports failure as false, and that gets the update error. An
                    // exception from the call goes to the catch instead and gets the same key
                    // along with the exception.
                    if (!ES.Services.ExchangeOnline.UpdateTransportRule(PanelRequest.ItemID, transportRule))
                    {
                        OnMessage(MessageBoxType.Error, "EXCHANGE_ONLINE_UPDATE_TRANSPORT_RULE");
                        return false;
                    }
                }
                else
                {
                    // Success is judged only by a non-blank returned string. A null, empty or
                    // whitespace result is treated as a failed create.
                    if (string.IsNullOrWhiteSpace(ES.Services.ExchangeOnline.CreateTransportRule(PanelRequest.ItemID, transportRule)))
                    {
                        OnMessage(MessageBoxType.Error, "EXCHANGE_ONLINE_ADD_TRANSPORT_RULE");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The message uses the key for the current mode, and the log includes the id,
                // which is Guid.Empty when creating.
                OnMessage(MessageBoxType.Error, IsEditMode ? "EXCHANGE_ONLINE_UPDATE_TRANSPORT_RULE" : "EXCHANGE_ONLINE_ADD_TRANSPORT_RULE", ex);
                EventLoggerHelperGeneral.WriteError(ex, $"Error on {(IsEditMode ? "update" : "create")} exchange online transport rule:'{TransportRuleId}'");
                return false;
            }

            // Reached only when the service accepted the rule. The click handlers use this result
            // to decide whether to redirect or to show the success message.
            return true;
        }

        /// <summary>
        /// Loads mailboxes, distribution groups and mail contacts and hands them
        /// to the account selectors as their cached items.
        /// </summary>
        private void SetupAccountsListCache()
        {
            // One list collects all three sources. If a later service call throws, the list keeps
            // what was added before it, for example mailboxes but no groups, and the assignments
            // below still run, so the selectors get a partial set instead of none.
            List<ExchangeOnlineAccount> accounts = new List<ExchangeOnlineAccount>();
            try
            {
                // Asks for rows 0 to int.MaxValue with empty filters, so all mailboxes come back
                // in one page. A mailbox's Name becomes its account Id.
                ExchangeOnlineMailboxTableItem[] mailboxes = ES.Services.ExchangeOnline.GetExchangeOnlineMailboxes(PanelRequest.ItemID, string.Empty, string.Empty, string.Empty, string.Empty, 0, int.MaxValue, true, false, true).Items.ToArray();
                accounts.AddRange(mailboxes.Select(x => new ExchangeOnlineAccount() { Id = x.Name, PrimaryEmailAddress = x.PrimaryEmailAddress, DisplayName = x.DisplayName, SelectorGroupType = ExchangeOnlineAccountSelectorGroupType.Mailboxes }));

                // Groups map EmailAddress, not PrimaryEmailAddress, onto the account's primary
                // address, and they are tagged as distribution groups for the selector.
                ExchangeOnlineDistributionGroupTableItem[] distributionGroups = ES.Services.ExchangeOnline.GetExchangeOnlineDistributionGroups(PanelRequest.ItemID, string.Empty, string.Empty, string.Empty, 0, int.MaxValue).Items.ToArray();
                accounts.AddRange(distributionGroups.Select(x => new ExchangeOnlineAccount() { Id = x.Name, PrimaryEmailAddress = x.EmailAddress, DisplayName = x.DisplayName, SelectorGroupType = ExchangeOnlineAccountSelectorGroupType.Distribution_Groups }));

                // Contacts come back already usable as accounts, so only their selector group type
                // is set, on the returned objects themselves, before they are added.
                var mailContacts = ES.Services.ExchangeOnline.GetMailContactsPaged(PanelRequest.ItemID, string.Empty, string.Empty, string.Empty, 0, int.MaxValue).Items.ToArray();
                foreach (var contacts in mailContacts)
                {
                    contacts.SelectorGroupType = ExchangeOnlineAccountSelectorGroupType.Contacts;
                }
                accounts.AddRange(mailContacts);
            }
            catch (Exception ex)
            {
                // Only logs. No message is shown, so a failed load shows up to the user only as
                // missing accounts.
                EventLoggerHelperGeneral.WriteError(ex, $"Error on loading exchange online mailboxes. Transport Rule Id:'{TransportRuleId}'. Item Id:'{PanelRequest.ItemID}'");
            }

            // Every selector, Apply, Except and action alike, gets the same list instance, not a
            // copy. A change made to it through one control would be seen by all of them.
            acListApplyIfSenderIsThisPerson.CacheItems = accounts;
            acListApplyIfIsAMemberOfThisGroup.CacheItems = accounts;
            acListApplyIfSentTo.CacheItems = accounts;
            acListApplyIfSentToMemberOf.CacheItems = accounts;
            acApplyIfAnyOfToHeader.CacheItems = accounts;
            acApplyIfAnyOfToHeaderMemberOf.CacheItems = accounts;
            acApplyIfAnyOfCcHeader.CacheItems = accounts;
            acApplyIfAnyOfCcHeaderMemberOf.CacheItems = accounts;
            acApplyIfAnyOfToCcHeader.CacheItems = accounts;
            acApplyIfAnyOfToCcHeaderMemberOf.CacheItems = accounts;
            acListApplyIfBetweenMemberOf1.CacheItems = accounts;
            acListApplyIfBetweenMemberOf2.CacheItems = accounts;
            acListApplyIfManagerAddresses.CacheItems = accounts;

            acListExceptIfSenderIsThisPerson.CacheItems = accounts;
            acListExceptIfIsAMemberOfThisGroup.CacheItems = accounts;
            acListExceptIfSentTo.CacheItems = accounts;
            acListExceptIfSentToMemberOf.CacheItems = accounts;
            acExceptIfAnyOfToHeader.CacheItems = accounts;
            acExceptIfAnyOfToHeaderMemberOf.CacheItems = accounts;
            acExceptIfAnyOfCcHeader.CacheItems = accounts;
            acExceptIfAnyOfCcHeaderMemberOf.CacheItems = accounts;
            acExceptIfAnyOfToCcHeader.CacheItems = accounts;
            acExceptIfAnyOfToCcHeaderMemberOf.CacheItems = accounts;
            acListExceptIfBetweenMemberOf1.CacheItems = accounts;
            acListExceptIfBetweenMemberOf2.CacheItems = accounts;
            acListExceptIfManagerAddresses.CacheItems = accounts;

            acListActionModerateMessageByUser.CacheItems = accounts;
            acListActionRedirectMessageTo.CacheItems = accounts;
            acListActionBlindCopyTo.CacheItems = accounts;
            acListActionAddToRecipients.CacheItems = accounts;
            acListActionCopyTo.CacheItems = accounts;
            // The incident report selector is a single-account selector, yet it gets the same
            // cache as the lists.
            acActionGenerateIncidentReport.CacheItems = accounts;
        }

        /// <summary>
        /// Binds the lookup-driven dropdowns. Each of the five sources sits in its own try, so a
        /// failure in one, for example the RMS templates, is logged and leaves that control empty
        /// while the others still load.
        /// </summary>
        private void SetupDropdownListsData()
        {
            try
            {
                //Message classifications
                List<ExchangeOnlineMailboxRuleMessageClassification> messageClassifications = ES.Services.ExchangeOnline.GetExchangeOnlineMessageClassification(PanelRequest.ItemID).ToList();
                // The placeholder has an empty Identity and is inserted at the top. Load selects
                // the empty value for a rule without a classification, and save turns an empty
                // selected value into null.
                messageClassifications.Insert(0, new ExchangeOnlineMailboxRuleMessageClassification() { DisplayName = "-- Select --", Identity = string.Empty });
                //Conditions
                ddlApplyIfHasClassification.DataSource = messageClassifications;
                // One list serves three dropdowns: has-classification for Apply and Except, and
                // apply-classification under actions. All three show the same placeholder and
                // order.
                ddlApplyIfHasClassification.DataBind();
                ddlExceptIfHasClassification.DataSource = messageClassifications;
                ddlExceptIfHasClassification.DataBind();
                //Actions
                ddlActionApplyClassification.DataSource = messageClassifications;
                ddlActionApplyClassification.DataBind();
            }
            catch (Exception ex)
            {
                EventLoggerHelperGeneral.WriteError(ex, $"Error on loading message classifications. Transport Rule Id:'{TransportRuleId}'. Item Id:'{PanelRequest.ItemID}'");
            }

            try
            {
                //Connectors
                List<ExchangeOnlineOutboundConnector> outboundConnectors = ES.Services.ExchangeOnline.GetOutboundConnectorList(PanelRequest.ItemID).ToList();
                // Same placeholder pattern as the classifications, so an empty connector selection
                // on load or save lines up with this entry.
                outboundConnectors.Insert(0, new ExchangeOnlineOutboundConnector() { Name = "-- Select --", Identity = string.Empty });
                //Actions
                ddlActionRouteMessageOutboundConnector.DataSource = outboundConnectors;
                ddlActionRouteMessageOutboundConnector.DataBind();
            }
            catch (Exception ex)
            {
                EventLoggerHelperGeneral.WriteError(ex, $"Error on loading outbound connectors. Transport Rule Id:'{TransportRuleId}'. Item Id:'{PanelRequest.ItemID}'");
            }

            try
            {
                //RMS Templates
                List<ExchangeOnlineRMSTemplate> rmsTemplates = ES.Services.ExchangeOnline.GetRMSTemplate(PanelRequest.ItemID).ToList();
                // A template with a blank name gets its Identity as its name, so no option shows
                // an empty label. The names are changed on the returned objects before binding.
                foreach (var tmpl in rmsTemplates)
                {
                    if (string.IsNullOrWhiteSpace(tmpl.Name))
                        tmpl.Name = tmpl.Identity;
                }
                rmsTemplates.Insert(0, new ExchangeOnlineRMSTemplate() { Name = "-- Select --", Identity = string.Empty });
                //Actions
                ddlActionApplyRightsProtectionTemplate.DataSource = rmsTemplates;
                ddlActionApplyRightsProtectionTemplate.DataBind();
            }
            catch (Exception ex)
            {
                EventLoggerHelperGeneral.WriteError(ex, $"Error on loading rms templates. Transport Rule Id:'{TransportRuleId}'. Item Id:'{PanelRequest.ItemID}'");
            }

            try
            {
                //OME configurations
                List<ExchangeOnlineOMEConfiguration> omeConfigurations = ES.Services.ExchangeOnline.GetOMEConfiguration(PanelRequest.ItemID).ToList();
                foreach (var config in omeConfigurations)
                {
                    if (string.IsNullOrWhiteSpace(config.Name))
                        config.Name = config.Identity;
                }
                // Inserted after the name fallback, so the placeholder keeps its own label and its
                // empty Identity.
                omeConfigurations.Insert(0, new ExchangeOnlineOMEConfiguration() { Name = "-- Select --", Identity = string.Empty });
                //Actions
                ddlActionApplyRightsProtectionCustomizationTemplate.DataSource = omeConfigurations;
                ddlActionApplyRightsProtectionCustomizationTemplate.DataBind();
            }
            catch (Exception ex)
            {
                EventLoggerHelperGeneral.WriteError(ex, $"Error on loading ome configurations. Transport Rule Id:'{TransportRuleId}'. Item Id:'{PanelRequest.ItemID}'");
            }

            try
            {
                //Data classification
                List<ExchangeOnlineDataClassification> dataClassifications = ES.Services.ExchangeOnline.GetDataClassification(PanelRequest.ItemID).OrderBy(x => x.Name).ToList();
                // Sorting happens before the name fallback, so entries with a null or empty name
                // sort to the front. After they take their Identity as a name, they stay at the
                // top, just below the placeholder added next, and out of alphabetical order.
                foreach (var clsf in dataClassifications)
                {
                    if (string.IsNullOrWhiteSpace(clsf.Name))
                        clsf.Name = clsf.Identity;
                }
                // The placeholder is inserted after the sort, which keeps it first whatever the
                // other names are.
                dataClassifications.Insert(0, new ExchangeOnlineDataClassification() { Name = "-- Select --", Identity = string.Empty });
                //Conditions
                mrpApplyIfMessageContainsDataClassifications.DataClassificationsList = dataClassifications;
                // Both data-classification editors, Apply and Except, share this one list
                // instance.
                mrpExceptIfMessageContainsDataClassifications.DataClassificationsList = dataClassifications;
            }
            catch (Exception ex)
            {
                EventLoggerHelperGeneral.WriteError(ex, $"Error on loading data classifications. Transport Rule Id:'{TransportRuleId}'. Item Id:'{PanelRequest.ItemID}'");
            }
        }

        /// <summary>
        /// Gives the attribute editors their fixed name lists: one list for sender and recipient
        /// directory attributes, and another for attachment properties. Each is in its own try, so
        /// a failure only logs and leaves that group of editors without names.
        /// </summary>
        private void SetupPropertiesListsData()
        {
            try
            {
                //Conditions
                var propertiesSenderRecipient = new List<string>()
                {
                    "City", "Company", "Country", "Department", "DisplayName", "Email",
                    "FaxNumber", "FirstName", "HomePhoneNumber", "Initials", "LastName", "Manager",
                    "MobileNumber", "Notes", "Office", "OtherFaxNumber", "OtherHomePhoneNumber",
                    "OtherPhoneNumber", "PagerNumber", "PhoneNumber", "POBox", "State", "Street", "Title",
                    "UserLogonName", "ZipCode", "CustomAttribute1", "CustomAttribute2", "CustomAttribute3",
                    "CustomAttribute4", "CustomAttribute5", "CustomAttribute6", "CustomAttribute7", "CustomAttribute8",
                    "CustomAttribute9", "CustomAttribute10", "CustomAttribute11", "CustomAttribute12", "CustomAttribute13",
                    "CustomAttribute14", "CustomAttribute15"
                };
                // One list instance is shared by the eight sender and recipient editors across
                // Apply and Except, so they all offer the same names in the same order.
                mprApplyIfSenderADAttributeContainsWords.PropertiesNamesList = propertiesSenderRecipient;
                mprApplyIfSenderADAttributeMatchesPatterns.PropertiesNamesList = propertiesSenderRecipient;
                mprApplyIfRecipientADAttributeContainsWords.PropertiesNamesList = propertiesSenderRecipient;
                mprApplyIfRecipientADAttributeMatchesPatterns.PropertiesNamesList = propertiesSenderRecipient;

                mprExceptIfSenderADAttributeContainsWords.PropertiesNamesList = propertiesSenderRecipient;
                mprExceptIfSenderADAttributeMatchesPatterns.PropertiesNamesList = propertiesSenderRecipient;
                mprExceptIfRecipientADAttributeContainsWords.PropertiesNamesList = propertiesSenderRecipient;
                mprExceptIfRecipientADAttributeMatchesPatterns.PropertiesNamesList = propertiesSenderRecipient;
            }
            catch (Exception ex)
            {
                EventLoggerHelperGeneral.WriteError(ex, $"Error on loading sender and recipient properties. Transport Rule Id:'{TransportRuleId}'. Item Id:'{PanelRequest.ItemID}'");
            }

            try
            {
                //Conditions
                var propertiesAttachments = new List<string>()
                {
                    "Business Impact", "Compliancy", "Confidentiality", "Department", "Impact", "Intellectual Property",
                    "Personally Identifiable Information", "Personal Information", "Personal Use", "Required Clearance",
                    "PHI", "PII", "Project", "Protected Health Information"
                };
                // Only the two attachment-property editors get this list, and only they allow
                // custom property names beyond it.
                mprApplyIfAttachmentPropertyContainsWords.PropertiesNamesList = propertiesAttachments;
                mprExceptIfAttachmentPropertyContainsWords.PropertiesNamesList = propertiesAttachments;
                // The sender and recipient attribute editors never get this flag here, so they are
                // limited to the fixed names above.
                mprApplyIfAttachmentPropertyContainsWords.EnableCustomProperty = true;
                mprExceptIfAttachmentPropertyContainsWords.EnableCustomProperty = true;
            }
            catch (Exception ex)
            {
                EventLoggerHelperGeneral.WriteError(ex, $"Error on loading attachments properties. Transport Rule Id:'{TransportRuleId}'. Item Id:'{PanelRequest.ItemID}'");
            }
        }

        /// <summary>
        /// Ticks the incident-report content checkboxes from the stored names. A null list returns
        /// at once, leaving all twelve boxes untouched.
        /// </summary>
        private void SetupUIForActionGenerateIncidentReport(List<string> items)
        {
            if (items == null)
                return;

            // ConvertAll builds a new lowercased list, so the rule's own list is not changed. A
            // null entry would throw here, and BindForm's catch would turn that into the loading
            // error.
            items = items.ConvertAll(d => d.ToLower());

            // The match ignores case because both sides are lowercased. A stored "sender",
            // "Sender" or "SENDER" all tick the Sender box, while a name that matches no member
            // ticks nothing.
            cbActionIncidentReportContent_Sender.Checked = items.Any(x => x == ExchangeOnlineTransportRuleIncidentReportContentEnum.Sender.ToString().ToLower());
            cbActionIncidentReportContent_Recipients.Checked = items.Any(x => x == ExchangeOnlineTransportRuleIncidentReportContentEnum.Recipients.ToString().ToLower());
            cbActionIncidentReportContent_Subject.Checked = items.Any(x => x == ExchangeOnlineTransportRuleIncidentReportContentEnum.Subject.ToString().ToLower());
            cbActionIncidentReportContent_CC.Checked = items.Any(x => x == ExchangeOnlineTransportRuleIncidentReportContentEnum.CC.ToString().ToLower());
            cbActionIncidentReportContent_BCC.Checked = items.Any(x => x == ExchangeOnlineTransportRuleIncidentReportContentEnum.BCC.ToString().ToLower());
            cbActionIncidentReportContent_Severity.Checked = items.Any(x => x == ExchangeOnlineTransportRuleIncidentReportContentEnum.Severity.ToString().ToLower());
            cbActionIncidentReportContent_Override.Checked = items.Any(x => x == ExchangeOnlineTransportRuleIncidentReportContentEnum.Override.ToString().ToLower());
            cbActionIncidentReportContent_RuleDetections.Checked = items.Any(x => x == ExchangeOnlineTransportRuleIncidentReportContentEnum.RuleDetections.ToString().ToLower());
            cbActionIncidentReportContent_FalsePositive.Checked = items.Any(x => x == ExchangeOnlineTransportRuleIncidentReportContentEnum.FalsePositive.ToString().ToLower());
            cbActionIncidentReportContent_DataClassifications.Checked = items.Any(x => x == ExchangeOnlineTransportRuleIncidentReportContentEnum.DataClassifications.ToString().ToLower());
            cbActionIncidentReportContent_IdMatch.Checked = items.Any(x => x == ExchangeOnlineTransportRuleIncidentReportContentEnum.IdMatch.ToString().ToLower());
            cbActionIncidentReportContent_AttachOriginalMail.Checked = items.Any(x => x == ExchangeOnlineTransportRuleIncidentReportContentEnum.AttachOriginalMail.ToString().ToLower());
        }

        /// <summary>
        /// Builds the content list for saving from the checkboxes, in the fixed order Sender,
        /// Recipients, Subject, CC, BCC, Severity, Override, RuleDetections, FalsePositive,
        /// DataClassifications, IdMatch, AttachOriginalMail. The order the user ticked the boxes
        /// does not matter.
        /// </summary>
        private List<string> GetActionGenerateIncidentReportItems()
        {
            List<string> items = new List<string>();

            if (cbActionIncidentReportContent_Sender.Checked)
                items.Add(ExchangeOnlineTransportRuleIncidentReportContentEnum.Sender.ToString());
            if (cbActionIncidentReportContent_Recipients.Checked)
                items.Add(ExchangeOnlineTransportRuleIncidentReportContentEnum.Recipients.ToString());
            if (cbActionIncidentReportContent_Subject.Checked)
                items.Add(ExchangeOnlineTransportRuleIncidentReportContentEnum.Subject.ToString());
            if (cbActionIncidentReportContent_CC.Checked)
                items.Add(ExchangeOnlineTransportRuleIncidentReportContentEnum.CC.ToString());
            if (cbActionIncidentReportContent_BCC.Checked)
                items.Add(ExchangeOnlineTransportRuleIncidentReportContentEnum.BCC.ToString());
            if (cbActionIncidentReportContent_Severity.Checked)
                items.Add(ExchangeOnlineTransportRuleIncidentReportContentEnum.Severity.ToString());
            if (cbActionIncidentReportContent_Override.Checked)
                items.Add(ExchangeOnlineTransportRuleIncidentReportContentEnum.Override.ToString());
            if (cbActionIncidentReportContent_RuleDetections.Checked)
                items.Add(ExchangeOnlineTransportRuleIncidentReportContentEnum.RuleDetections.ToString());
            if (cbActionIncidentReportContent_FalsePositive.Checked)
                items.Add(ExchangeOnlineTransportRuleIncidentReportContentEnum.FalsePositive.ToString());
            if (cbActionIncidentReportContent_DataClassifications.Checked)
                items.Add(ExchangeOnlineTransportRuleIncidentReportContentEnum.DataClassifications.ToString());
            if (cbActionIncidentReportContent_IdMatch.Checked)
                items.Add(ExchangeOnlineTransportRuleIncidentReportContentEnum.IdMatch.ToString());
            if (cbActionIncidentReportContent_AttachOriginalMail.Checked)
                items.Add(ExchangeOnlineTransportRuleIncidentReportContentEnum.AttachOriginalMail.ToString());

            // Returns an empty list, not null, when nothing is ticked. The names are in enum
            // casing, which the case-insensitive load reads back.
            return items;
        }

        #endregion
    }
}
