/*
 * Shows a form for one mailbox rule's actions, conditions and exception conditions, loads the rule
 * from the ExchangeOnline service and sends edits back as an add or an update. The host picks one
 * of two modes through IsInstance. In standalone mode the rule ID comes from the request and
 * finishing redirects through EditUrl. In instance mode the rule is found by the identity kept in
 * a hidden field, and redirects are handed to the host through the ResponseRedirect event;
 * messages reach the host through the Message event in both modes. Page_Load calls BindForm, which
 * refills every field only on the first request or when SetIdentity forces it, so postbacks keep
 * what the user typed. The save buttons call SaveOrAddMailboxRule, which validates, rebuilds a
 * rule from every field, checks it and calls the service method the mode selects; the handlers
 * then report and redirect.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    /// <summary>
    /// Code-behind whose protected fields are matched by ID to the controls declared in the markup,
    /// so renaming a field means renaming its control there too.
    /// </summary>
    public class ExchangeOnlineMailboxRuleControl : TalleRexModuleBase
    {
        protected HtmlGenericControl divTitle;
        protected Image Image1;
        protected Localize locTitle;
        protected SimpleMessageBox messageBox;
        protected CollapsiblePanel secGeneral;
        protected Panel pnlGeneral;
        protected Label lblName;
        protected TextBox txtMailboxRule;
        protected RequiredFieldValidator valRequireMailboxRule;
        /// <summary>
        /// BindForm hides this row, together with rowComments, whenever IsInstance is true.
        /// </summary>
        protected HtmlTableRow rowAddToNewMailboxesAutomatically;
        protected Label lblAddToNewMailboxesAutomatically;
        protected SkinControls.SimpleCheckBox chkAddToNewMailboxesAutomatically;
        protected HtmlTableRow rowComments;
        protected Label lblComments;
        protected TextBox txtComments;
        protected CollapsiblePanel secActions;
        protected Panel pnlActions;
        protected Label lblApplyCategory;
        protected TextBox tbApplyCategory;
        protected Label lblApplySystemCategory;
        /// <summary>
        /// The rule stores the checked values as one string joined by "\r\n", and BindForm splits
        /// that string to check them again. Item values therefore must not contain a carriage
        /// return, or they will not be found on reload.
        /// </summary>
        protected CheckBoxList chkListApplySystemCategory;
        protected Label lblCopyToFolder;
        protected TextBox tbCopyToFolder;
        protected Label lblDeleteMessage;
        protected CheckBox chkDeleteMessage;
        protected Label lblDeleteSystemCategory;
        protected CheckBoxList chkListDeleteSystemCategory;
        protected Label lblForwardTo;
        protected TextBox tbForwardTo;
        protected RegularExpressionValidator valRegexForwardTo;
        protected Label lblForwardAsAttachmentTo;
        protected TextBox tbForwardAsAttachmentTo;
        protected RegularExpressionValidator valRegexForwardAsAttachmentTo;
        protected Label lblMarkAsRead;
        protected CheckBox chkMarkAsRead;
        protected Label lblMarkImportance;
        protected SkinControls.BootstrapDropDownList ddlMarkImportance;
        protected Label lblMoveToFolder;
        protected TextBox tbMoveToFolder;
        protected Label lblPinMessage;
        protected CheckBox chkPinMessage;
        protected Label lblRedirectTo;
        protected TextBox tbRedirectTo;
        protected RegularExpressionValidator valRegexRedirectTo;
        protected Label lblStopProcessingRules;
        protected CheckBox chkStopProcessingRules;
        protected CollapsiblePanel secConditions;
        protected Panel pnlConditions;
        protected Label lblbBodyContainsWords;
        protected TextBox tbBodyContainsWords;
        protected Label lblFlaggedForAction;
        protected SkinControls.BootstrapDropDownList ddlFlaggedForAction;
        protected Label lblFrom;
        protected TextBox tbFrom;
        protected RegularExpressionValidator valRegexFrom;
        protected Label lblFromAddressContainsWords;
        protected TextBox tbFromAddressContainsWords;
        protected Label lblHasAttachment;
        protected CheckBox chkHasAttachment;
        protected Label lblHasClassification;
        /// <summary>
        /// Its items come from the service's classification list with a blank entry placed first.
        /// The blank entry's empty value is what an unset HasClassification selects, and it is what
        /// gets saved when no classification is chosen.
        /// </summary>
        protected SkinControls.BootstrapDropDownList ddlHasClassification;
        protected Label lblHeaderContainsWords;
        protected TextBox tbHeaderContainsWords;
        protected Label lblMessageTypeMatches;
        protected SkinControls.BootstrapDropDownList ddlMessageTypeMatches;
        protected Label lblMyNameInCcBox;
        protected CheckBox chkMyNameInCcBox;
        protected Label lblMyNameInToBox;
        protected CheckBox chkMyNameInToBox;
        protected Label lblMyNameInToOrCcBox;
        protected CheckBox chkMyNameInToOrCcBox;
        protected Label lblMyNameNotInToBox;
        protected CheckBox chkMyNameNotInToBox;
        protected Label lblReceivedAfterDate;
        protected TextBox tbReceivedAfterDate;
        protected Label lblReceivedBeforeDate;
        protected TextBox tbReceivedBeforeDate;
        protected Label lblRecipientAddressContainsWords;
        protected TextBox tbRecipientAddressContainsWords;
        protected Label lblSentOnlyToMe;
        protected CheckBox chkSentOnlyToMe;
        protected Label lblSentTo;
        protected TextBox tbSentTo;
        protected RegularExpressionValidator valRegexSentTo;
        protected Label lblSubjectContainsWords;
        protected TextBox tbSubjectContainsWords;
        protected Label lblSubjectOrBodyContainsWords;
        protected TextBox tbSubjectOrBodyContainsWords;
        protected Label lblWithImportance;
        protected SkinControls.BootstrapDropDownList ddlWithImportance;
        protected Label lblWithinSizeRangeMaximum;
        protected TextBox tbWithinSizeRangeMaximum;
        protected RegularExpressionValidator valRegexWithinSizeRangeMaximum;
        protected Label lblWithinSizeRangeMinimum;
        protected TextBox tbWithinSizeRangeMinimum;
        protected RegularExpressionValidator valRegexWithinSizeRangeMinimum;
        protected Label lblWithSensitivity;
        protected SkinControls.BootstrapDropDownList ddlWithSensitivity;
        /// <summary>
        /// BindForm collapses this section unless the loaded rule reports at least one exception
        /// condition.
        /// </summary>
        protected CollapsiblePanel secExceptConditions;
        protected Panel pnlExceptConditions;
        protected Label lblExceptIfbBodyContainsWords;
        protected TextBox tbExceptIfBodyContainsWords;
        protected Label lblExceptIfFlaggedForAction;
        protected SkinControls.BootstrapDropDownList ddlExceptIfFlaggedForAction;
        protected Label lblExceptIfFrom;
        protected TextBox tbExceptIfFrom;
        protected RegularExpressionValidator valRegexExceptIfFrom;
        protected Label lblExceptIfFromAddressContainsWords;
        protected TextBox tbExceptIfFromAddressContainsWords;
        protected Label lblExceptIfHasAttachment;
        protected CheckBox chkExceptIfHasAttachment;
        protected Label lblExceptIfHasClassification;
        protected SkinControls.BootstrapDropDownList ddlExceptIfHasClassification;
        protected Label lblExceptIfHeaderContainsWords;
        protected TextBox tbExceptIfHeaderContainsWords;
        protected Label lblExceptIfMessageTypeMatches;
        protected SkinControls.BootstrapDropDownList ddlExceptIfMessageTypeMatches;
        protected Label lblExceptIfMyNameInCcBox;
        protected CheckBox chkExceptIfMyNameInCcBox;
        protected Label lblExceptIfMyNameInToBox;
        protected CheckBox chkExceptIfMyNameInToBox;
        protected Label lblExceptIfMyNameInToOrCcBox;
        protected CheckBox chkExceptIfMyNameInToOrCcBox;
        protected Label lblExceptIfMyNameNotInToBox;
        protected CheckBox chkExceptIfMyNameNotInToBox;
        protected Label lblExceptIfReceivedAfterDate;
        protected TextBox tbExceptIfReceivedAfterDate;
        protected Label lblExceptIfReceivedBeforeDate;
        protected TextBox tbExceptIfReceivedBeforeDate;
        protected Label lblExceptIfRecipientAddressContainsWords;
        protected TextBox tbExceptIfRecipientAddressContainsWords;
        protected Label lblExceptIfSentOnlyToMe;
        protected CheckBox chkExceptIfSentOnlyToMe;
        protected Label lblExceptIfSentTo;
        protected TextBox tbExceptIfSentTo;
        protected RegularExpressionValidator valRegexExceptIfSentTo;
        protected Label lblExceptIfSubjectContainsWords;
        protected TextBox tbExceptIfSubjectContainsWords;
        protected Label lblExceptIfSubjectOrBodyContainsWords;
        protected TextBox tbExceptIfSubjectOrBodyContainsWords;
        protected Label lblExceptIfWithImportance;
        protected SkinControls.BootstrapDropDownList ddlExceptIfWithImportance;
        protected Label lblExceptIfWithinSizeRangeMaximum;
        protected TextBox tbExceptIfWithinSizeRangeMaximum;
        protected RegularExpressionValidator valRegexExceptIfWithinSizeRangeMaximum;
        protected Label lblExceptIfWithinSizeRangeMinimum;
        protected TextBox tbExceptIfWithinSizeRangeMinimum;
        protected RegularExpressionValidator valRegexExceptIfWithinSizeRangeMinimum;
        protected Label lblExceptIfWithSensitivity;
        protected SkinControls.BootstrapDropDownList ddlExceptIfWithSensitivity;
        /// <summary>
        /// BindForm sets its save caption, client-side progress script, cancel and save-and-exit
        /// visibility, and validation group from the edit and instance modes.
        /// </summary>
        protected ItemButtonPanel buttonPanel;
        protected ValidationSummary ValidationSummary1;
        /// <summary>
        /// Holds the rule identity in the posted form data so it survives postbacks; the Identity
        /// property reads and writes only this field.
        /// </summary>
        protected HiddenField hfIdentity;

        #region Fields
        /// <summary>
        /// One group name is shared by the name validator, the button panel and Page.Validate in
        /// SaveOrAddMailboxRule. If these differ, Page.Validate(group) does not run the
        /// required-name validator.
        /// </summary>
        private string MainValidationGroup { get { return "CreateMailboxRule"; } }

        /// <summary>
        /// Read from the request on every access. When true, BindForm disables every input, and
        /// SaveOrAddMailboxRule returns true without calling any service.
        /// </summary>
        public bool IsExchangeGlobalRule { get { return PanelRequest.IsExchangeGlobalRule; } }

        #region Instance fields
        /// <summary>
        /// Raised in place of Response.Redirect when IsInstance is true, after a successful add or
        /// save-and-exit and on cancel, so the host chooses what happens next.
        /// </summary>
        public event EventHandler ResponseRedirect;

        /// <summary>
        /// Raised on every OnMessage call in both modes, carrying the message key, its type and any
        /// exception. In standalone mode the control's own message box is updated as well.
        /// </summary>
        public event MessageEventHandler Message;

        /// <summary>
        /// Gets or sets a value indicating if current user control is instance.
        /// </summary>
        public bool IsInstance { get; set; }

        /// <summary>
        /// Gets or sets the GUID of mailbox rule instance when running instance mode.
        /// But set has not actual effect since value will be get from HiddenField.
        /// </summary>
        public string Identity
        {
            get
            {
                return hfIdentity.Value;
            }
            // Writing here changes the value the next postback sends back, which is how
            // SetIdentity switches the rule that is shown.
            set { hfIdentity.Value = value; }
        }

        /// <summary>
        /// Sets the identity and updates displayed information from PW to BS.
        /// </summary>
        /// <param name="identity">The mailbox rule GUID in PW.</param>
        public void SetIdentity(string identity)
        {
            // Stored before any rebinding so that IsEditMode, and the instance lookup in BindForm,
            // see the new identity.
            Identity = identity;

            // Only refresh, if user control was loaded to avoid NPE.
            if (IsPostBack)
            {
                // force makes BindForm reload from the service even on a postback, replacing
                // whatever the user had typed with the stored rule.
                BindForm(true);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Indicates if current instance of ExchangeOnlineRuleControl is used in mailbox rule adding or editing mode.
        /// If instance is set to display PW mailbox rule properies (non-instance mode), then read mailbox rule ID from HTTP request.
        /// If instance is set to display BS instance properies (instance mode), then read mailbox rule identity from the information the instance has.
        /// Without any of the above IDs or identity, initial display mode (without editing) is used
        /// </summary>
        private bool IsEditMode { get { return (IsInstance && !string.IsNullOrEmpty(Identity)) || (PanelRequest.GetInt("MailboxRuleID") != 0); } }

        #region Events
        /// <summary>
        /// Moved initial BindForm from OnInit to OnLoad
        /// due to any PW postbacks will reset control to avoid
        /// changes of mailbox rule selection when using instance.
        /// </summary>
        /// <param name="sender">IgnoreItem.</param>
        /// <param name="e">IgnoreItem.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // With force false, fields are filled from the service only when IsPostBack is false.
            // On postbacks, only the mode-dependent visibility is reapplied and the posted values
            // are kept.
            BindForm(false);
        }

        protected void btnAdd_Click(object sender, System.EventArgs e)
        {
            // Nothing is reported here on failure, because SaveOrAddMailboxRule has already raised
            // its own warning or error, or stopped on invalid input.
            if (!SaveOrAddMailboxRule())
            {
                return;
            }
            // A resource key, not display text, is passed on to OnMessage, which shows it locally
            // in standalone mode and raises the Message event in both modes.
            OnMessage(MessageBoxType.Information, "REQUEST_COMPLETED_SUCCESFULLY");

            //Only allow adding new rule on PW or a new instance for BS which does not have
            //rule GUID. Additionally existing instance cannot be added.
            if (!IsEditMode || IsInstance)
            {
                // Trace: in standalone edit, IsEditMode is true and IsInstance is false, so the
                // page stays open with the success message. A standalone add, and both instance
                // cases, leave through RedirectToRules.
                RedirectToRules();
            }
        }

        /// <summary>
        /// The save-and-exit button is visible only in standalone edit mode (see BindForm), and
        /// this handler always leaves after a successful save.
        /// </summary>
        protected void btnSaveExit_Click(object sender, System.EventArgs e)
        {
            if (!SaveOrAddMailboxRule())
            {
                return;
            }
            RedirectToRules();
        }

        /// <summary>
        /// Refactored redirect code.
        /// </summary>
        private void RedirectToRules()
        {
            // In instance mode this control issues no redirect; the host is told through
            // ResponseRedirect and decides for itself.
            if (IsInstance)
            {
                OnResponseRedirect();
                return;
            }

            //Redirect to edit URL in all other cases.
            Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "exchangeonlinemailboxrules", "SpaceID=" + PanelSecurity.PackageId));
        }
        #endregion


        #region Event handlers

        /// <summary>
        /// Event handler to communicate response redirect to the parent.
        /// </summary>
        private void OnResponseRedirect()
        {
            // Copying the delegate to a local first keeps the null check and the call on the same
            // invocation list, even if a subscriber detaches in between.
            EventHandler handler = ResponseRedirect;
            if (handler != null)
            {
                // Invokes the delegates.
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Event handler to communicate response message to the parent.
        /// </summary>
        private void OnMessage(MessageBoxType type, string message, Exception ex = null)
        {
            // Only standalone mode uses the control's own message box; in instance mode the
            // message reaches the host solely through the event below.
            if (!IsInstance)
            {
                // Cleared first so an earlier message does not stay next to the new one; an empty
                // message therefore only hides the box.
                messageBox.HideMessage();
                if (!String.IsNullOrEmpty(message))
                {
                    switch (type)
                    {
                        case MessageBoxType.Warning:
                            ShowWarningMessage(message);
                            break;
                        case MessageBoxType.Information:
                            messageBox.ShowSuccessMessage(message);
                            break;
                        // Error and any other type fall through to the error display, which also
                        // receives the exception, if there is one.
                        default:
                            ShowErrorMessage(message, ex);
                            break;
                    }
                }
            }
            // Raised after the local display, in both modes, so a host can show or log the same
            // message; the exception is passed on as given.
            MessageEventHandler handler = Message;
            if (handler != null)
            {
                // Invokes the delegates.
                handler(this, new MessageEventArgs { Type = type, Message = message, Exception = ex });
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Binds the TalleRex portal page and updates the displayed properties of the user control.
        /// </summary>
        /// <param name="force">Force the binding, either when page loading or when updating an instance.</param>
        private void BindForm(bool force)
        {
            // These visibility settings run on every call, postback or not, because they depend
            // only on IsInstance.
            divTitle.Visible = !IsInstance;
            // Cancel is offered only in instance mode, where buttonPanel_CancelClick hands control
            // back to the host.
            buttonPanel.ButtonCancelVisible = IsInstance;
            rowAddToNewMailboxesAutomatically.Visible = rowComments.Visible = !IsInstance;
            // On the first request or a forced refresh, load the rule and reset every input;
            // otherwise the posted values stay in place.
            if (!IsPostBack || force)
            {
                //Always fetch the current classification options from BS and bind it to the dropdown lists.
                ddlHasClassification.DataSource = ddlExceptIfHasClassification.DataSource =
                        new ExchangeOnlineMailboxRuleMessageClassification[] { new ExchangeOnlineMailboxRuleMessageClassification() { DisplayName = "", Identity = "" } }
                        .Union(ES.Services.ExchangeOnline.GetExchangeOnlineMessageClassification(
                            PanelRequest.ItemID))
                        .ToArray();

                // Each list needs its own DataBind, even though both share one data source array.
                ddlHasClassification.DataBind();
                ddlExceptIfHasClassification.DataBind();

                // The title defaults to the add caption and is replaced below in edit mode.
                locTitle.Text = GetLocalizedString("locTitle.Text");
                // A blank rule drives the add form, so the same assignments below serve both add
                // and edit.
                ExchangeOnlineMailboxRule rule = new ExchangeOnlineMailboxRule();
                if (IsEditMode)
                {
                    // Instance mode looks the rule up by account and hidden-field identity;
                    // standalone mode uses the numeric ID from the request together with the
                    // global-rule flag.
                    rule = IsInstance
                            ? ES.Services.ExchangeOnline.GetExchangeOnlineMailboxRuleInstance(PanelRequest.AccountID, Identity)
                            : ES.Services.ExchangeOnline.GetExchangeOnlineMailboxRule(PanelRequest.GetInt("MailboxRuleID"), IsExchangeGlobalRule);
                }

                // Only in edit mode does the title show the rule name and the auto-add box take
                // the stored value; in add mode the box keeps its current state.
                if (IsEditMode)
                {
                    locTitle.Text = string.Format(GetLocalizedString("locTitleEdit.Text"), rule.MailboxRuleName);
                    chkAddToNewMailboxesAutomatically.Checked = rule.AddToNewMailboxesAutomatically;
                }

                txtMailboxRule.Text = rule.MailboxRuleName;
                txtComments.Text = rule.Comments;
                tbApplyCategory.Text = rule.ApplyCategory;
                // The stored list is saved as values joined by "\r\n", so splitting on '\r' leaves
                // a leading '\n' on every value but the first, and Trim removes it. For example,
                // "A\r\nB" splits into "A" and "\nB", which trim to "A" and "B". Blank entries are
                // dropped, so a null or empty list selects nothing. Earlier selections are cleared
                // first, then this loop sets Selected to true for each stored value.
                chkListApplySystemCategory.ClearSelection();
                foreach (ListItem item in chkListApplySystemCategory.Items.Cast<ListItem>().Where(o => (rule.ApplySystemCategory ?? "").Split('\r').Select(o1 => o1.Trim()).Where(o1 => !string.IsNullOrEmpty(o1)).ToArray().Contains(o.Value)))
                {
                    item.Selected = true;
                }
                tbCopyToFolder.Text = rule.CopyToFolder;
                chkDeleteMessage.Checked = rule.DeleteMessage;
                // The same split-and-match as the apply list above, used for the delete categories
                // and cleared first for the same reason.
                chkListDeleteSystemCategory.ClearSelection();
                foreach (ListItem item in chkListDeleteSystemCategory.Items.Cast<ListItem>().Where(o => (rule.DeleteSystemCategory ?? "").Split('\r').Select(o1 => o1.Trim()).Where(o1 => !string.IsNullOrEmpty(o1)).ToArray().Contains(o.Value)))
                {
                    item.Selected = true;
                }
                tbForwardTo.Text = rule.ForwardTo;
                tbForwardAsAttachmentTo.Text = rule.ForwardAsAttachmentTo;
                chkMarkAsRead.Checked = rule.MarkAsRead;
                // Nullable enum fields map null to the blank item, and a value to its member name,
                // which must match an item value. SaveOrAddMailboxRule parses the name back with
                // Enum.Parse, so values round-trip. For example, a null MarkImportance selects ""
                // and is saved as null again.
                ddlMarkImportance.SelectedValue = rule.MarkImportance == null ? "" : Enum.GetName(typeof(ExchangeOnlineMailboxRuleImportance), rule.MarkImportance.Value);
                tbMoveToFolder.Text = rule.MoveToFolder;
                chkPinMessage.Checked = rule.PinMessage;
                tbRedirectTo.Text = rule.RedirectTo;
                chkStopProcessingRules.Checked = rule.StopProcessingRules;
                tbBodyContainsWords.Text = rule.BodyContainsWords;
                ddlFlaggedForAction.SelectedValue = rule.FlaggedForAction == null ? "" : Enum.GetName(typeof(ExchangeOnlineMailboxRuleFlaggedForAction), rule.FlaggedForAction.Value);
                tbFrom.Text = rule.From;
                tbFromAddressContainsWords.Text = rule.FromAddressContainsWords;
                chkHasAttachment.Checked = rule.HasAttachment;
                // Classification stays a plain string: null selects the blank item, but saving
                // with the blank item selected stores "" rather than null.
                ddlHasClassification.SelectedValue = rule.HasClassification ?? "";
                tbHeaderContainsWords.Text = rule.HeaderContainsWords;
                ddlMessageTypeMatches.SelectedValue = rule.MessageTypeMatches == null ? "" : Enum.GetName(typeof(ExchangeOnlineMailboxRuleMessageType), rule.MessageTypeMatches.Value);
                chkMyNameInCcBox.Checked = rule.MyNameInCcBox;
                chkMyNameInToBox.Checked = rule.MyNameInToBox;
                chkMyNameInToOrCcBox.Checked = rule.MyNameInToOrCcBox;
                chkMyNameNotInToBox.Checked = rule.MyNameNotInToBox;
                // Formatting a null nullable with "{0}" gives an empty string, which
                // SaveOrAddMailboxRule reads back as null. A set date is written in the current
                // culture's default format and parsed back with DateTime.Parse in that same
                // culture.
                tbReceivedAfterDate.Text = string.Format("{0}", rule.ReceivedAfterDate);
                tbReceivedBeforeDate.Text = string.Format("{0}", rule.ReceivedBeforeDate);
                tbRecipientAddressContainsWords.Text = rule.RecipientAddressContainsWords;
                chkSentOnlyToMe.Checked = rule.SentOnlyToMe;
                tbSentTo.Text = rule.SentTo;
                tbSubjectContainsWords.Text = rule.SubjectContainsWords;
                tbSubjectOrBodyContainsWords.Text = rule.SubjectOrBodyContainsWords;
                ddlWithImportance.SelectedValue = rule.WithImportance == null ? "" : Enum.GetName(typeof(ExchangeOnlineMailboxRuleImportance), rule.WithImportance.Value);
                // Sizes round-trip the same way: null becomes "", and 5000 becomes "5000", which
                // int.Parse turns back into 5000.
                tbWithinSizeRangeMaximum.Text = string.Format("{0}", rule.WithinSizeRangeMaximum);
                tbWithinSizeRangeMinimum.Text = string.Format("{0}", rule.WithinSizeRangeMinimum);
                ddlWithSensitivity.SelectedValue = rule.WithSensitivity == null ? "" : Enum.GetName(typeof(ExchangeOnlineMailboxRuleSensitivity), rule.WithSensitivity.Value);
                tbExceptIfBodyContainsWords.Text = rule.ExceptIfBodyContainsWords;
                ddlExceptIfFlaggedForAction.SelectedValue = rule.ExceptIfFlaggedForAction == null ? "" : Enum.GetName(typeof(ExchangeOnlineMailboxRuleFlaggedForAction), rule.ExceptIfFlaggedForAction.Value);
                tbExceptIfFrom.Text = rule.ExceptIfFrom;
                tbExceptIfFromAddressContainsWords.Text = rule.ExceptIfFromAddressContainsWords;
                chkExceptIfHasAttachment.Checked = rule.ExceptIfHasAttachment;
                ddlExceptIfHasClassification.SelectedValue = rule.ExceptIfHasClassification ?? "";
                tbExceptIfHeaderContainsWords.Text = rule.ExceptIfHeaderContainsWords;
                ddlExceptIfMessageTypeMatches.SelectedValue = rule.ExceptIfMessageTypeMatches == null ? "" : Enum.GetName(typeof(ExchangeOnlineMailboxRuleMessageType), rule.ExceptIfMessageTypeMatches.Value);
                chkExceptIfMyNameInCcBox.Checked = rule.ExceptIfMyNameInCcBox;
                chkExceptIfMyNameInToBox.Checked = rule.ExceptIfMyNameInToBox;
                chkExceptIfMyNameInToOrCcBox.Checked = rule.ExceptIfMyNameInToOrCcBox;
                chkExceptIfMyNameNotInToBox.Checked = rule.ExceptIfMyNameNotInToBox;
                tbExceptIfReceivedAfterDate.Text = string.Format("{0}", rule.ExceptIfReceivedAfterDate);
                tbExceptIfReceivedBeforeDate.Text = string.Format("{0}", rule.ExceptIfReceivedBeforeDate);
                tbExceptIfRecipientAddressContainsWords.Text = rule.ExceptIfRecipientAddressContainsWords;
                chkExceptIfSentOnlyToMe.Checked = rule.ExceptIfSentOnlyToMe;
                tbExceptIfSentTo.Text = rule.ExceptIfSentTo;
                tbExceptIfSubjectContainsWords.Text = rule.ExceptIfSubjectContainsWords;
                tbExceptIfSubjectOrBodyContainsWords.Text = rule.ExceptIfSubjectOrBodyContainsWords;
                ddlExceptIfWithImportance.SelectedValue = rule.ExceptIfWithImportance == null ? "" : Enum.GetName(typeof(ExchangeOnlineMailboxRuleImportance), rule.ExceptIfWithImportance.Value);
                tbExceptIfWithinSizeRangeMaximum.Text = string.Format("{0}", rule.ExceptIfWithinSizeRangeMaximum);
                tbExceptIfWithinSizeRangeMinimum.Text = string.Format("{0}", rule.ExceptIfWithinSizeRangeMinimum);
                ddlExceptIfWithSensitivity.SelectedValue = rule.ExceptIfWithSensitivity == null ? "" : Enum.GetName(typeof(ExchangeOnlineMailboxRuleSensitivity), rule.ExceptIfWithSensitivity.Value);
                // AnyExceptCondition decides whether the exception section opens expanded, so
                // stored exceptions are visible as soon as the form loads.
                secExceptConditions.IsCollapsed = !rule.AnyExceptCondition();

                // Chained assignment gives every input the same Enabled value, which is false for
                // a global rule, so that form is read only.
                txtMailboxRule.Enabled = txtComments.Enabled =
                    tbApplyCategory.Enabled = chkListApplySystemCategory.Enabled =
                    tbCopyToFolder.Enabled = chkDeleteMessage.Enabled =
                    chkListDeleteSystemCategory.Enabled = tbForwardTo.Enabled =
                    tbForwardAsAttachmentTo.Enabled = chkMarkAsRead.Enabled =
                    ddlMarkImportance.Enabled = tbMoveToFolder.Enabled =
                    chkPinMessage.Enabled = tbRedirectTo.Enabled =
                    chkStopProcessingRules.Enabled = tbBodyContainsWords.Enabled =
                    ddlFlaggedForAction.Enabled = tbFrom.Enabled =
                    tbFromAddressContainsWords.Enabled = chkHasAttachment.Enabled =
                    ddlHasClassification.Enabled = tbHeaderContainsWords.Enabled =
                    ddlMessageTypeMatches.Enabled = chkMyNameInCcBox.Enabled =
                    chkMyNameInToBox.Enabled = chkMyNameInToOrCcBox.Enabled =
                    chkMyNameNotInToBox.Enabled = tbReceivedAfterDate.Enabled =
                    tbReceivedBeforeDate.Enabled = tbRecipientAddressContainsWords.Enabled =
                    chkSentOnlyToMe.Enabled = tbSentTo.Enabled =
                    tbSubjectContainsWords.Enabled = tbSubjectOrBodyContainsWords.Enabled =
                    ddlWithImportance.Enabled = tbWithinSizeRangeMaximum.Enabled =
                    tbWithinSizeRangeMinimum.Enabled = ddlWithSensitivity.Enabled =
                    tbExceptIfBodyContainsWords.Enabled = ddlExceptIfFlaggedForAction.Enabled =
                    tbExceptIfFrom.Enabled = tbExceptIfFromAddressContainsWords.Enabled =
                    chkExceptIfHasAttachment.Enabled = ddlExceptIfHasClassification.Enabled =
                    tbExceptIfHeaderContainsWords.Enabled = ddlExceptIfMessageTypeMatches.Enabled =
                    chkExceptIfMyNameInCcBox.Enabled = chkExceptIfMyNameInToBox.Enabled =
                    chkExceptIfMyNameInToOrCcBox.Enabled = chkExceptIfMyNameNotInToBox.Enabled =
                    tbExceptIfReceivedAfterDate.Enabled = tbExceptIfReceivedBeforeDate.Enabled =
                    tbExceptIfRecipientAddressContainsWords.Enabled = chkExceptIfSentOnlyToMe.Enabled =
                    tbExceptIfSentTo.Enabled = tbExceptIfSubjectContainsWords.Enabled =
                    tbExceptIfSubjectOrBodyContainsWords.Enabled = ddlExceptIfWithImportance.Enabled =
                    tbExceptIfWithinSizeRangeMaximum.Enabled = tbExceptIfWithinSizeRangeMinimum.Enabled = !IsExchangeGlobalRule;
                // The auto-add checkbox and the last exception dropdown get the same flag here,
                // completing the set disabled above.
                chkAddToNewMailboxesAutomatically.Enabled = ddlExceptIfWithSensitivity.Enabled = !IsExchangeGlobalRule;

                // Save-and-exit appears only in standalone edit mode, which is the only case where
                // btnAdd_Click stays on the page after saving.
                buttonPanel.ButtonSaveExitVisible = IsEditMode && !IsInstance;
                //Display single save button when in edit mode dependant on instance mode.
                //Display single add button when not in edit mode.
                buttonPanel.ButtonSaveText = IsEditMode ? GetLocalizedString("btnSave.Text") : GetLocalizedString("btnAdd.Text");
                buttonPanel.OnSaveClientClick = IsEditMode ? "ShowProgressDialog('Updating ...');" : "ShowProgressDialog('Creating ...');";
                // Puts the required-name validator in the group that Page.Validate checks on save.
                valRequireMailboxRule.ValidationGroup = MainValidationGroup;
                buttonPanel.ValidationGroup = MainValidationGroup;
            }

            // Bind data.
            DataBind();
        }

        #endregion

        /// <summary>
        /// Save information to the BS instance or server depending on the mode of user control.
        /// </summary>
        /// <returns>Returns true when function ended without any errors or warnings and false otherwise.</returns>
        private bool SaveOrAddMailboxRule()
        {
            // Validation runs first, on the group shared with the name validator; invalid input
            // returns false without calling OnMessage.
            Page.Validate(MainValidationGroup);
            if (!Page.IsValid)
            {
                return false;
            }
            try
            {
                // A global rule is shown read only, so nothing is built or sent. The caller then
                // treats the result as a success, showing the success message and redirecting as
                // it would for any successful save.
                if (IsExchangeGlobalRule)
                {
                    return true;
                }
                // Every field is read back from its input, and text is trimmed. Empty text becomes
                // null for dates, numbers and enums, but stays "" for string fields. MailboxRuleID
                // is 0 in add mode because it comes from the same request value IsEditMode checks.
                // A parse failure throws into the catch below.
                var rule = new ExchangeOnlineMailboxRule()
                {
                    MailboxRuleID = PanelRequest.GetInt("MailboxRuleID"),
                    ItemId = PanelRequest.ItemID,
                    MailboxRuleName = txtMailboxRule.Text.Trim(),
                    AddToNewMailboxesAutomatically = chkAddToNewMailboxesAutomatically.Checked,
                    Comments = txtComments.Text.Trim(),
                    ApplyCategory = tbApplyCategory.Text.Trim(),
                    ApplySystemCategory = string.Join("\r\n", chkListApplySystemCategory.Items.Cast<ListItem>().Where(o => o.Selected).Select(o => o.Value))
                    ,
                    CopyToFolder = tbCopyToFolder.Text.Trim(),
                    DeleteMessage = chkDeleteMessage.Checked,
                    DeleteSystemCategory = string.Join("\r\n", chkListDeleteSystemCategory.Items.Cast<ListItem>().Where(o => o.Selected).Select(o => o.Value)),
                    ForwardTo = tbForwardTo.Text.Trim(),
                    ForwardAsAttachmentTo = tbForwardAsAttachmentTo.Text.Trim(),
                    MarkAsRead = chkMarkAsRead.Checked,
                    MarkImportance = !string.IsNullOrEmpty(ddlMarkImportance.SelectedValue) ? (ExchangeOnlineMailboxRuleImportance?)Enum.Parse(typeof(ExchangeOnlineMailboxRuleImportance), ddlMarkImportance.SelectedValue) : null,
                    MoveToFolder = tbMoveToFolder.Text.Trim(),
                    PinMessage = chkPinMessage.Checked,
                    RedirectTo = tbRedirectTo.Text.Trim(),
                    StopProcessingRules = chkStopProcessingRules.Checked,
                    BodyContainsWords = tbBodyContainsWords.Text.Trim(),
                    FlaggedForAction = !string.IsNullOrEmpty(ddlFlaggedForAction.SelectedValue) ? (ExchangeOnlineMailboxRuleFlaggedForAction?)Enum.Parse(typeof(ExchangeOnlineMailboxRuleFlaggedForAction), ddlFlaggedForAction.SelectedValue) : null,
                    From = tbFrom.Text.Trim(),
                    FromAddressContainsWords = tbFromAddressContainsWords.Text.Trim(),
                    HasAttachment = chkHasAttachment.Checked,
                    HasClassification = ddlHasClassification.SelectedValue,
                    HeaderContainsWords = tbHeaderContainsWords.Text.Trim(),
                    MessageTypeMatches = !string.IsNullOrEmpty(ddlMessageTypeMatches.SelectedValue) ? (ExchangeOnlineMailboxRuleMessageType?)Enum.Parse(typeof(ExchangeOnlineMailboxRuleMessageType), ddlMessageTypeMatches.SelectedValue) : null,
                    MyNameInCcBox = chkMyNameInCcBox.Checked,
                    MyNameInToBox = chkMyNameInToBox.Checked,
                    MyNameInToOrCcBox = chkMyNameInToOrCcBox.Checked,
                    MyNameNotInToBox = chkMyNameNotInToBox.Checked,
                    ReceivedAfterDate = !string.IsNullOrEmpty(tbReceivedAfterDate.Text.Trim()) ? DateTime.Parse(tbReceivedAfterDate.Text.Trim()) : (DateTime?)null,
                    ReceivedBeforeDate = !string.IsNullOrEmpty(tbReceivedBeforeDate.Text.Trim()) ? DateTime.Parse(tbReceivedBeforeDate.Text.Trim()) : (DateTime?)null,
                    RecipientAddressContainsWords = tbRecipientAddressContainsWords.Text.Trim(),
                    SentOnlyToMe = chkSentOnlyToMe.Checked,
                    SentTo = tbSentTo.Text.Trim(),
                    SubjectContainsWords = tbSubjectContainsWords.Text.Trim(),
                    SubjectOrBodyContainsWords = tbSubjectOrBodyContainsWords.Text.Trim(),
                    WithImportance = !string.IsNullOrEmpty(ddlWithImportance.SelectedValue) ? (ExchangeOnlineMailboxRuleImportance?)Enum.Parse(typeof(ExchangeOnlineMailboxRuleImportance), ddlWithImportance.SelectedValue) : null,
                    WithinSizeRangeMaximum = !string.IsNullOrEmpty(tbWithinSizeRangeMaximum.Text.Trim()) ? int.Parse(tbWithinSizeRangeMaximum.Text.Trim()) : (int?)null,
                    WithinSizeRangeMinimum = !string.IsNullOrEmpty(tbWithinSizeRangeMinimum.Text.Trim()) ? int.Parse(tbWithinSizeRangeMinimum.Text.Trim()) : (int?)null,
                    WithSensitivity = !string.IsNullOrEmpty(ddlWithSensitivity.SelectedValue) ? (ExchangeOnlineMailboxRuleSensitivity?)Enum.Parse(typeof(ExchangeOnlineMailboxRuleSensitivity), ddlWithSensitivity.SelectedValue) : null,
                    ExceptIfBodyContainsWords = tbExceptIfBodyContainsWords.Text.Trim(),
                    ExceptIfFlaggedForAction = !string.IsNullOrEmpty(ddlExceptIfFlaggedForAction.SelectedValue) ? (ExchangeOnlineMailboxRuleFlaggedForAction?)Enum.Parse(typeof(ExchangeOnlineMailboxRuleFlaggedForAction), ddlExceptIfFlaggedForAction.SelectedValue) : null,
                    ExceptIfFrom = tbExceptIfFrom.Text.Trim(),
                    ExceptIfFromAddressContainsWords = tbExceptIfFromAddressContainsWords.Text.Trim(),
                    ExceptIfHasAttachment = chkExceptIfHasAttachment.Checked,
                    ExceptIfHasClassification = ddlExceptIfHasClassification.SelectedValue,
                    ExceptIfHeaderContainsWords = tbExceptIfHeaderContainsWords.Text.Trim(),
                    ExceptIfMessageTypeMatches = !string.IsNullOrEmpty(ddlExceptIfMessageTypeMatches.SelectedValue) ? (ExchangeOnlineMailboxRuleMessageType?)Enum.Parse(typeof(ExchangeOnlineMailboxRuleMessageType), ddlExceptIfMessageTypeMatches.SelectedValue) : null,
                    ExceptIfMyNameInCcBox = chkExceptIfMyNameInCcBox.Checked,
                    ExceptIfMyNameInToBox = chkExceptIfMyNameInToBox.Checked,
                    ExceptIfMyNameInToOrCcBox = chkExceptIfMyNameInToOrCcBox.Checked,
                    ExceptIfMyNameNotInToBox = chkExceptIfMyNameNotInToBox.Checked,
                    ExceptIfReceivedAfterDate = !string.IsNullOrEmpty(tbExceptIfReceivedAfterDate.Text.Trim()) ? DateTime.Parse(tbExceptIfReceivedAfterDate.Text.Trim()) : (DateTime?)null,
                    ExceptIfReceivedBeforeDate = !string.IsNullOrEmpty(tbExceptIfReceivedBeforeDate.Text.Trim()) ? DateTime.Parse(tbExceptIfReceivedBeforeDate.Text.Trim()) : (DateTime?)null,
                    ExceptIfRecipientAddressContainsWords = tbExceptIfRecipientAddressContainsWords.Text.Trim(),
                    ExceptIfSentOnlyToMe = chkExceptIfSentOnlyToMe.Checked,
                    ExceptIfSentTo = tbExceptIfSentTo.Text.Trim(),
                    ExceptIfSubjectContainsWords = tbExceptIfSubjectContainsWords.Text.Trim(),
                    ExceptIfSubjectOrBodyContainsWords = tbExceptIfSubjectOrBodyContainsWords.Text.Trim(),
                    ExceptIfWithImportance = !string.IsNullOrEmpty(ddlExceptIfWithImportance.SelectedValue) ? (ExchangeOnlineMailboxRuleImportance?)Enum.Parse(typeof(ExchangeOnlineMailboxRuleImportance), ddlExceptIfWithImportance.SelectedValue) : null,
                    ExceptIfWithinSizeRangeMaximum = !string.IsNullOrEmpty(tbExceptIfWithinSizeRangeMaximum.Text.Trim()) ? int.Parse(tbExceptIfWithinSizeRangeMaximum.Text.Trim()) : (int?)null,
                    ExceptIfWithinSizeRangeMinimum = !string.IsNullOrEmpty(tbExceptIfWithinSizeRangeMinimum.Text.Trim()) ? int.Parse(tbExceptIfWithinSizeRangeMinimum.Text.Trim()) : (int?)null,
                    ExceptIfWithSensitivity = !string.IsNullOrEmpty(ddlExceptIfWithSensitivity.SelectedValue) ? (ExchangeOnlineMailboxRuleSensitivity?)Enum.Parse(typeof(ExchangeOnlineMailboxRuleSensitivity), ddlExceptIfWithSensitivity.SelectedValue) : null
                };

                // Checks run in the order action, condition, size, and the first failure returns
                // false with a single warning. A rule with no action and no condition therefore
                // reports only that an action is needed.
                if (!rule.AnyAction())
                {
                    OnMessage(MessageBoxType.Warning, "EXCHANGE_SAVE_RULE_ACTION_NEEDED");
                    return false;
                }

                if (!rule.AnyCondition())
                {
                    OnMessage(MessageBoxType.Warning, "EXCHANGE_SAVE_RULE_CONDITION_NEEDED");
                    return false;
                }

                // Applies only when both bounds of a pair are set, and equal bounds pass. For
                // example, a minimum of 100 and a maximum of 50 gives 50 < 100 and stops the save,
                // while a maximum on its own is accepted.
                if ((rule.ExceptIfWithinSizeRangeMaximum != null && rule.ExceptIfWithinSizeRangeMinimum != null &&
                    rule.ExceptIfWithinSizeRangeMaximum.Value < rule.ExceptIfWithinSizeRangeMinimum.Value) ||
                    (rule.WithinSizeRangeMaximum != null && rule.WithinSizeRangeMinimum != null &&
                    rule.WithinSizeRangeMaximum.Value < rule.WithinSizeRangeMinimum.Value)
                    )
                {
                    OnMessage(MessageBoxType.Warning, "EXCHANGE_SAVE_RULE_SIZE_MAXIMUM_IS_LESS_THAN_MINIMUM");
                    return false;
                }

                //Perform insert into DB and update provider on server with mailbox rule from PW.
                if (IsInstance)
                {
                    // Instance mode with no identity creates a new instance for the account; with
                    // an identity, it updates the instance that identity names.
                    if (!IsEditMode)
                    {
                        ES.Services.ExchangeOnline.CreateExchangeOnlineMailboxRuleInstance(
                           rule, 
                           PanelRequest.AccountID);
                    }
                    else
                    {
                        ES.Services.ExchangeOnline.UpdateExchangeOnlineMailboxRuleInstance(
                           rule,
                           PanelRequest.AccountID, Identity);
                    }
                }
                else if (!IsEditMode)
                {
                    // Standalone add; the rule's MailboxRuleID is 0 here because the request
                    // carried no rule ID.
                    ES.Services.ExchangeOnline.AddExchangeOnlineMailboxRule(rule);
                }
                else
                {
                    // Standalone update of the rule whose ID came from the request.
                    ES.Services.ExchangeOnline.UpdateExchangeOnlineMailboxRule(rule);
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing or from the service ends here. It is reported as an
                // error with its exception, and false is returned, so no success message or
                // redirect follows.
                OnMessage(MessageBoxType.Error, "EXCHANGE_SAVE_RULE", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Goes through RedirectToRules without saving, so in instance mode the host is notified
        /// and in standalone mode the browser is redirected.
        /// </summary>
        protected void buttonPanel_CancelClick(object sender, EventArgs e)
        {
            // Go back to mailbox rules.
            RedirectToRules();
        }
    }
}
