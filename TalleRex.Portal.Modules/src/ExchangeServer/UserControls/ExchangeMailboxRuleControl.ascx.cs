/*
 * An ASP.NET user control that loads one Exchange mailbox rule into a large form and writes the
 * form back as a rule. It works in three contexts: the global rules page (chosen by the "pid"
 * request value), an organization rule named by the MailboxRuleID request value, and instance
 * mode, where the host sets IsInstance and Identity to edit a rule on one account. Page_Load calls
 * BindForm, which fills the controls only on the first request or when forced. BindForm also
 * stores in ViewState whether the rule being edited is global, and later postbacks read that flag.
 * The save buttons call SaveOrAddMailboxRule, which validates the form, builds a rule and calls
 * the create or update service, then RedirectToRules leaves the page or raises ResponseRedirect
 * for the host.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer;
using TalleRex.Portal;
using TalleRex.Providers.HostedSolution;


namespace TalleRex.Portal.ExchangeServer.UserControls
{
	public partial class ExchangeMailboxRuleControl : TalleRexModuleBase
	{
		/// <summary>
		/// Used by both the required-name validator and the button panel, so Page.Validate in
		/// SaveOrAddMailboxRule checks the validators in this group.
		/// </summary>
		private const string MainValidationGroup = "CreateMailboxRule";

		public bool IsGlobal
		{
			// True only when the request's "pid" value is exactly this page id. It decides
			// free-text versus dropdown classification fields, the null ItemId and the redirect
			// target.
			get { return Request["pid"] == "GlobalExchangeMailboxRules"; }
		}

		/// <summary>
		/// Null on the global page, so global rules are saved without an item; otherwise it is the
		/// panel's ItemID.
		/// </summary>
		public int? ItemId
		{
			get
			{
				if (IsGlobal)
					return null;
				return PanelRequest.ItemID;
			}
		}

		/// <summary>
		/// Set by the hosting page, not by this control. In instance mode the rule belongs to the
		/// account in PanelRequest.AccountID and is addressed by Identity.
		/// </summary>
		public bool IsInstance
		{
			get;
			set;
		}

		/// <summary>
		/// Kept in a hidden field so the identity survives postbacks.
		/// </summary>
		public string Identity
		{
			get { return hfIdentity.Value; }
			set { hfIdentity.Value = value; }
		}

		/// <summary>
		/// On a postback the data-filling part of BindForm is skipped, so a forced rebind is needed
		/// to load the rule for the new identity. On a first request it relies on Page_Load's
		/// normal binding.
		/// </summary>
		public void SetIdentity(string identity)
		{
			Identity = identity;
			if (IsPostBack)
				BindForm(true);
		}

		/// <summary>
		/// True when a global rule was opened from a non-global page. In that mode only the
		/// automatic flag is editable. It reads the value BindForm stored on the first request;
		/// when IsGlobal is true, short-circuiting skips the cast.
		/// </summary>
		public bool AutomaticlyAddToNewMailbxesEditMode
		{
			get { return (IsGlobal || !(bool)ViewState["IsGlobal"]) ? false : true; }
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||. With IsInstance false and MailboxRuleID 7, this is
		/// edit mode. With IsInstance true, an empty Identity and MailboxRuleID 0, this is create
		/// mode.
		/// </summary>
		private bool IsEditMode
		{
			get
			{
				return IsInstance && !string.IsNullOrEmpty(Identity)
					|| PanelRequest.GetInt("MailboxRuleID") != 0;
			}
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			BindForm(false);
		}

		/// <summary>
		/// The visibility settings run on every call. Loading the rule and filling the controls
		/// runs only on the first request or when forced, so posted-back user input is not
		/// overwritten.
		/// </summary>
		private void BindForm(bool force)
		{
			divTitle.Visible = !IsInstance;
			buttonPanel.ButtonCancelVisible = IsInstance;
			tbHasClassification.Visible = tbExceptIfHasClassification.Visible = IsGlobal;
			ddlHasClassification.Visible = ddlExceptIfHasClassification.Visible = !IsGlobal;
			rowAddToNewMailboxesAutomatically.Visible = rowComments.Visible = !IsInstance;

			if (IsGlobal)
				divTitle.Style.Add("display", "none");

			if (!IsPostBack || force)
			{
				if (!IsGlobal)
				{
					// A blank entry is placed first so that "no classification" can be selected;
					// it matches the "" values assigned to these dropdowns below.
					ddlHasClassification.DataSource = ddlExceptIfHasClassification.DataSource = (new[]
                    {
                        new MailboxrRuleMessageClassification {DisplayName = "", Identity = ""}
                    }).Union(ES.Services.ExchangeServer.GetMessageClassification(PanelRequest.ItemID)).ToArray();
					ddlHasClassification.DataBind();
					ddlExceptIfHasClassification.DataBind();
				}

				locTitle.Text = GetLocalizedString("locTitle.Text");

				ViewState["IsGlobal"] = IsGlobal;

				// A new rule is an empty object for create. Instance rules are fetched by account
				// and identity, and organization or global rules by MailboxRuleID.
				var rule = !IsEditMode
					? new ExchangeMailboxRule()
					: IsInstance
						? ES.Services.ExchangeServer.GetExchangeMailboxRuleInstance(PanelRequest.AccountID, Identity)
						: ES.Services.ExchangeServer.GetExchangeMailboxRule(PanelRequest.GetInt("MailboxRuleID"));

				// This is the value that later postbacks read through
				// AutomaticlyAddToNewMailbxesEditMode. It is true only when editing a non-instance
				// rule that is itself global.
				ViewState["IsGlobal"] = IsEditMode && !IsInstance && rule.IsGlobal;

				if (IsEditMode)
				{
					locTitle.Text = string.Format(GetLocalizedString("locTitleEdit.Text"), rule.MailboxRuleName);
					// In automatic-only mode the checkbox shows this organization's automatic
					// setting from the service, not the rule's own flag.
					chkAddToNewMailboxesAutomatically.Checked = AutomaticlyAddToNewMailbxesEditMode
						? ES.Services.ExchangeServer.GetIsMailboxRuleAutomatic(PanelRequest.ItemID, rule.MailboxRuleID)
						: rule.AddToNewMailboxesAutomatically;
				}

				txtMailboxRule.Text = rule.MailboxRuleName;
				txtComments.Text = rule.Comments;

				tbApplyCategory.Text = rule.ApplyCategory;
				chkListApplySystemCategory.ClearSelection();
				// The categories are stored joined by "\r\n". Splitting on '\r' leaves a leading
				// "\n", which Trim removes. For example, "A\r\nB" gives "A" and "\nB", then "A"
				// and "B". A null value selects nothing.
				foreach (var item in chkListApplySystemCategory.Items.Cast<ListItem>()
						.Where(o => ((rule.ApplySystemCategory ?? "")
								.Split('\r').Select(o1 => o1.Trim()).Where(o1 => !string.IsNullOrEmpty(o1)).ToArray())
							.Contains(o.Value)))
					item.Selected = true;

				tbCopyToFolder.Text = rule.CopyToFolder;

				chkDeleteMessage.Checked = rule.DeleteMessage;
				chkListDeleteSystemCategory.ClearSelection();
				foreach (var item in chkListDeleteSystemCategory.Items.Cast<ListItem>()
						.Where(o => ((rule.DeleteSystemCategory ?? "")
								.Split('\r').Select(o1 => o1.Trim()).Where(o1 => !string.IsNullOrEmpty(o1)).ToArray())
							.Contains(o.Value)))
					item.Selected = true;

				tbForwardTo.Text = rule.ForwardTo;

				tbForwardAsAttachmentTo.Text = rule.ForwardAsAttachmentTo;

				chkMarkAsRead.Checked = rule.MarkAsRead;
				// Null maps to the blank "" item; otherwise the enum member's name is used. The
				// dropdown values must therefore be "" plus enum names, which is what Enum.Parse
				// expects on save.
				ddlMarkImportance.SelectedValue = !rule.MarkImportance.HasValue
					? ""
					: Enum.GetName(typeof(MailboxrRuleImportance), rule.MarkImportance.Value);

				tbMoveToFolder.Text = rule.MoveToFolder;

				chkPinMessage.Checked = rule.PinMessage;

				tbRedirectTo.Text = rule.RedirectTo;

				chkStopProcessingRules.Checked = rule.StopProcessingRules;

				tbBodyContainsWords.Text = rule.BodyContainsWords;

				ddlFlaggedForAction.SelectedValue = !rule.FlaggedForAction.HasValue
					? ""
					: Enum.GetName(typeof(MailboxrRuleFlaggedForAction), rule.FlaggedForAction.Value);

				tbFrom.Text = rule.From;

				tbFromAddressContainsWords.Text = rule.FromAddressContainsWords;

				chkHasAttachment.Checked = rule.HasAttachment;

				if (IsGlobal)
					tbHasClassification.Text = rule.HasClassification;
				else
					ddlHasClassification.SelectedValue = rule.HasClassification ?? "";

				tbHeaderContainsWords.Text = rule.HeaderContainsWords;

				ddlMessageTypeMatches.SelectedValue = !rule.MessageTypeMatches.HasValue
					? ""
					: Enum.GetName(typeof(MailboxrRuleMessageType), rule.MessageTypeMatches.Value);

				chkMyNameInCcBox.Checked = rule.MyNameInCcBox;

				chkMyNameInToBox.Checked = rule.MyNameInToBox;

				chkMyNameInToOrCcBox.Checked = rule.MyNameInToOrCcBox;

				chkMyNameNotInToBox.Checked = rule.MyNameNotInToBox;

				// Interpolating a null nullable gives "", so the box stays empty. A value is
				// formatted with the current culture and read back with DateTime.Parse on save.
				tbReceivedAfterDate.Text = $"{rule.ReceivedAfterDate}";

				tbReceivedBeforeDate.Text = $"{rule.ReceivedBeforeDate}";

				tbRecipientAddressContainsWords.Text = rule.RecipientAddressContainsWords;

				chkSentOnlyToMe.Checked = rule.SentOnlyToMe;

				tbSentTo.Text = rule.SentTo;

				tbSubjectContainsWords.Text = rule.SubjectContainsWords;

				tbSubjectOrBodyContainsWords.Text = rule.SubjectOrBodyContainsWords;

				ddlWithImportance.SelectedValue = !rule.WithImportance.HasValue
					? ""
					: Enum.GetName(typeof(MailboxrRuleImportance), rule.WithImportance.Value);

				tbWithinSizeRangeMaximum.Text = $"{rule.WithinSizeRangeMaximum}";

				tbWithinSizeRangeMinimum.Text = $"{rule.WithinSizeRangeMinimum}";

				ddlWithSensitivity.SelectedValue = !rule.WithSensitivity.HasValue
					? ""
					: Enum.GetName(typeof(MailboxrRuleSensitivity), rule.WithSensitivity.Value);

				tbExceptIfBodyContainsWords.Text = rule.ExceptIfBodyContainsWords;

				ddlExceptIfFlaggedForAction.SelectedValue = !rule.ExceptIfFlaggedForAction.HasValue
					? ""
					: Enum.GetName(typeof(MailboxrRuleFlaggedForAction), rule.ExceptIfFlaggedForAction.Value);

				tbExceptIfFrom.Text = rule.ExceptIfFrom;

				tbExceptIfFromAddressContainsWords.Text = rule.ExceptIfFromAddressContainsWords;

				chkExceptIfHasAttachment.Checked = rule.ExceptIfHasAttachment;

				if (IsGlobal)
					tbExceptIfHasClassification.Text = rule.ExceptIfHasClassification;
				else
					ddlExceptIfHasClassification.SelectedValue = rule.ExceptIfHasClassification ?? "";

				tbExceptIfHeaderContainsWords.Text = rule.ExceptIfHeaderContainsWords;

				ddlExceptIfMessageTypeMatches.SelectedValue = !rule.ExceptIfMessageTypeMatches.HasValue
					? ""
					: Enum.GetName(typeof(MailboxrRuleMessageType), rule.ExceptIfMessageTypeMatches.Value);

				chkExceptIfMyNameInCcBox.Checked = rule.ExceptIfMyNameInCcBox;

				chkExceptIfMyNameInToBox.Checked = rule.ExceptIfMyNameInToBox;

				chkExceptIfMyNameInToOrCcBox.Checked = rule.ExceptIfMyNameInToOrCcBox;

				chkExceptIfMyNameNotInToBox.Checked = rule.ExceptIfMyNameNotInToBox;

				tbExceptIfReceivedAfterDate.Text = $"{rule.ExceptIfReceivedAfterDate}";

				tbExceptIfReceivedBeforeDate.Text = $"{rule.ExceptIfReceivedBeforeDate}";

				tbExceptIfRecipientAddressContainsWords.Text = rule.ExceptIfRecipientAddressContainsWords;

				chkExceptIfSentOnlyToMe.Checked = rule.ExceptIfSentOnlyToMe;

				tbExceptIfSentTo.Text = rule.ExceptIfSentTo;

				tbExceptIfSubjectContainsWords.Text = rule.ExceptIfSubjectContainsWords;

				tbExceptIfSubjectOrBodyContainsWords.Text = rule.ExceptIfSubjectOrBodyContainsWords;

				ddlExceptIfWithImportance.SelectedValue = !rule.ExceptIfWithImportance.HasValue
					? ""
					: Enum.GetName(typeof(MailboxrRuleImportance), rule.ExceptIfWithImportance.Value);

				tbExceptIfWithinSizeRangeMaximum.Text = $"{rule.ExceptIfWithinSizeRangeMaximum}";

				tbExceptIfWithinSizeRangeMinimum.Text = $"{rule.ExceptIfWithinSizeRangeMinimum}";

				ddlExceptIfWithSensitivity.SelectedValue = !rule.ExceptIfWithSensitivity.HasValue
					? ""
					: Enum.GetName(typeof(MailboxrRuleSensitivity), rule.ExceptIfWithSensitivity.Value);

				// The except section starts collapsed unless the rule has an except condition, so
				// it is always collapsed for a new rule.
				secExceptConditions.IsCollapsed = rule.AnyExceptCondition() == false;

				// Every rule field is disabled in automatic-only mode.
				// chkAddToNewMailboxesAutomatically is not in this chain, so it stays editable and
				// is the only value saved in that mode.
				txtMailboxRule.Enabled =
				txtComments.Enabled =
				tbApplyCategory.Enabled =
				chkListApplySystemCategory.Enabled =
				tbCopyToFolder.Enabled =
				chkDeleteMessage.Enabled =
				chkListDeleteSystemCategory.Enabled =
				tbForwardTo.Enabled =
				tbForwardAsAttachmentTo.Enabled =
				chkMarkAsRead.Enabled =
				ddlMarkImportance.Enabled =
				tbMoveToFolder.Enabled =
				chkPinMessage.Enabled =
				tbRedirectTo.Enabled =
				chkStopProcessingRules.Enabled =
				tbBodyContainsWords.Enabled =
				ddlFlaggedForAction.Enabled =
				tbFrom.Enabled =
				tbFromAddressContainsWords.Enabled =
				chkHasAttachment.Enabled =
				tbHasClassification.Enabled =
				ddlHasClassification.Enabled =
				tbHeaderContainsWords.Enabled =
				ddlMessageTypeMatches.Enabled =
				chkMyNameInCcBox.Enabled =
				chkMyNameInToBox.Enabled =
				chkMyNameInToOrCcBox.Enabled =
				chkMyNameNotInToBox.Enabled =
				tbReceivedAfterDate.Enabled =
				tbReceivedBeforeDate.Enabled =
				tbRecipientAddressContainsWords.Enabled =
				chkSentOnlyToMe.Enabled =
				tbSentTo.Enabled =
				tbSubjectContainsWords.Enabled =
				tbSubjectOrBodyContainsWords.Enabled =
				ddlWithImportance.Enabled =
				tbWithinSizeRangeMaximum.Enabled =
				tbWithinSizeRangeMinimum.Enabled =
				ddlWithSensitivity.Enabled =
				tbExceptIfBodyContainsWords.Enabled =
				ddlExceptIfFlaggedForAction.Enabled =
				tbExceptIfFrom.Enabled =
				tbExceptIfFromAddressContainsWords.Enabled =
				chkExceptIfHasAttachment.Enabled =
				tbExceptIfHasClassification.Enabled =
				ddlExceptIfHasClassification.Enabled =
				tbExceptIfHeaderContainsWords.Enabled =
				ddlExceptIfMessageTypeMatches.Enabled =
				chkExceptIfMyNameInCcBox.Enabled =
				chkExceptIfMyNameInToBox.Enabled =
				chkExceptIfMyNameInToOrCcBox.Enabled =
				chkExceptIfMyNameNotInToBox.Enabled =
				tbExceptIfReceivedAfterDate.Enabled =
				tbExceptIfReceivedBeforeDate.Enabled =
				tbExceptIfRecipientAddressContainsWords.Enabled =
				chkExceptIfSentOnlyToMe.Enabled =
				tbExceptIfSentTo.Enabled =
				tbExceptIfSubjectContainsWords.Enabled =
				tbExceptIfSubjectOrBodyContainsWords.Enabled =
				ddlExceptIfWithImportance.Enabled =
				tbExceptIfWithinSizeRangeMaximum.Enabled =
				tbExceptIfWithinSizeRangeMinimum.Enabled =
				ddlExceptIfWithSensitivity.Enabled = AutomaticlyAddToNewMailbxesEditMode == false;

				// Save-and-exit appears only when editing a non-instance rule. In every other case
				// the main button already redirects after saving.
				buttonPanel.ButtonSaveExitVisible = IsEditMode && !IsInstance;
				buttonPanel.ButtonSaveText = IsEditMode
					? GetLocalizedString("btnSave.Text")
					: GetLocalizedString("btnAdd.Text");
				buttonPanel.OnSaveClientClick = IsEditMode
					? "ShowProgressDialog('Updating ...');"
					: "ShowProgressDialog('Creating ...');";

				valRequireMailboxRule.ValidationGroup = MainValidationGroup;
				buttonPanel.ValidationGroup = MainValidationGroup;
			}

			// Runs on every call so that data-binding expressions in the markup are evaluated even
			// on postbacks.
			DataBind();
		}

		/// <summary>
		/// After a successful save, it stays on the form when editing a non-instance rule and
		/// redirects otherwise. A failed save has already shown its own message.
		/// </summary>
		protected void btnAdd_Click(object sender, EventArgs e)
		{
			if (!SaveOrAddMailboxRule())
				return;

			OnMessage(MessageBoxType.Information, "REQUEST_COMPLETED_SUCCESFULLY");

			if (!IsEditMode || IsInstance)
			{
				RedirectToRules();
			}
		}

		protected void btnSaveExit_Click(object sender, EventArgs e)
		{
			if (!SaveOrAddMailboxRule())
				return;

			RedirectToRules();
		}

		/// <summary>
		/// Instance mode hands navigation to the host through the ResponseRedirect event. The
		/// global page returns to the space with no control key, and any other case goes to the
		/// organization's mailbox rules list.
		/// </summary>
		private void RedirectToRules()
		{
			if (IsInstance)
			{
				OnResponseRedirect();
				return;
			}

			if (IsGlobal)
			{
				Response.Redirect(EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), ""));
				return;
			}

			Response.Redirect(EditUrl("ItemID", PanelRequest.ItemID.ToString(), "exchangemailboxrules",
					"SpaceID=" + PanelSecurity.PackageId));
		}

		/// <summary>
		/// Raised only in instance mode, where this control returns control to its host instead of
		/// redirecting.
		/// </summary>
		public event EventHandler ResponseRedirect;
		/// <summary>
		/// Raised for every message in every mode, so the host can display messages itself.
		/// </summary>
		public event MessageEventHandler Message;

		private void OnResponseRedirect()
		{
			ResponseRedirect?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// In instance mode the control's own messageBox is left alone and the host is expected to
		/// show the Message event. Otherwise the box is cleared first, and an empty message leaves
		/// it hidden. Information shows as success, Warning as a warning and anything else as an
		/// error with the exception.
		/// </summary>
		private void OnMessage(MessageBoxType type, string message, Exception ex = null)
		{
			if (!IsInstance)
			{
				messageBox.HideMessage();
				if (!string.IsNullOrEmpty(message))
				{
					if (type == MessageBoxType.Warning)
						ShowWarningMessage(message);
					else if (type == MessageBoxType.Information)
						messageBox.ShowSuccessMessage(message);
					else
						ShowErrorMessage(message, ex);
				}
			}
			Message?.Invoke(this, new MessageEventArgs { Type = type, Message = message, Exception = ex });
		}

		/// <summary>
		/// Returns true only when the change was stored. The order is: validate, check the quota
		/// for a new organization rule, take the automatic-only shortcut, build the rule, check it,
		/// then call the service. Parse failures (DateTime, int, enum) and service exceptions all
		/// end in the catch as an error message.
		/// </summary>
		private bool SaveOrAddMailboxRule()
		{
			Page.Validate(MainValidationGroup);

			if (!Page.IsValid)
				return false;

			try
			{
				// The quota applies only when creating an organization-level rule. An allocated
				// value of -1 means unlimited. With 5 allocated and 5 used, the rule is refused.
				if (!IsGlobal && !IsEditMode && !IsInstance)
				{
					var packageContext = PackagesHelper.GetCachedPackageContext(PanelSecurity.PackageId);
					var quota = packageContext.Quotas["Exchange2013.MailboxRulesCount"];
					var quotaValue = quota.QuotaAllocatedValue;
					if (quotaValue != -1 && quota.QuotaUsedValue >= quotaValue)
					{
						OnMessage(MessageBoxType.Warning, "EXCHANGE_MAILBOX_RULE_QUOTA_REACHED");
						return false;
					}
				}

				// In automatic-only mode only this organization's automatic flag for the rule is
				// stored, and the rest of the form is ignored.
				if (AutomaticlyAddToNewMailbxesEditMode)
				{
					ES.Services.ExchangeServer.SetIsMailboxRuleAutomatic(PanelRequest.ItemID,
						PanelRequest.GetInt("MailboxRuleID"), chkAddToNewMailboxesAutomatically.Checked);
					return true;
				}

				// Text fields are trimmed, and empty optional boxes and blank dropdowns become
				// null. The category lists are joined with "\r\n", the format BindForm splits.
				// Classifications come from free text on the global page and from the dropdown
				// elsewhere, where "" means none.
				var rule = new ExchangeMailboxRule
				{
					MailboxRuleID = PanelRequest.GetInt("MailboxRuleID"),

					ItemId = ItemId,
					MailboxRuleName = txtMailboxRule.Text.Trim(),

					AddToNewMailboxesAutomatically = chkAddToNewMailboxesAutomatically.Checked,

					Comments = txtComments.Text.Trim(),

					ApplyCategory = tbApplyCategory.Text.Trim(),

					ApplySystemCategory = string.Join("\r\n",
						chkListApplySystemCategory.Items.Cast<ListItem>()
							.Where(o => o.Selected)
							.Select(o => o.Value)),

					CopyToFolder = tbCopyToFolder.Text.Trim(),

					DeleteMessage = chkDeleteMessage.Checked,

					DeleteSystemCategory = string.Join("\r\n",
						chkListDeleteSystemCategory.Items.Cast<ListItem>()
							.Where(o => o.Selected)
							.Select(o => o.Value)),

					ForwardTo = tbForwardTo.Text.Trim(),

					ForwardAsAttachmentTo = tbForwardAsAttachmentTo.Text.Trim(),

					MarkAsRead = chkMarkAsRead.Checked,

					MarkImportance = !string.IsNullOrEmpty(ddlMarkImportance.SelectedValue)
						? (MailboxrRuleImportance?)Enum.Parse(typeof(MailboxrRuleImportance), ddlMarkImportance.SelectedValue)
						: null,

					MoveToFolder = tbMoveToFolder.Text.Trim(),

					PinMessage = chkPinMessage.Checked,

					RedirectTo = tbRedirectTo.Text.Trim(),

					StopProcessingRules = chkStopProcessingRules.Checked,

					BodyContainsWords = tbBodyContainsWords.Text.Trim(),

					FlaggedForAction = !string.IsNullOrEmpty(ddlFlaggedForAction.SelectedValue)
						? (MailboxrRuleFlaggedForAction?)Enum.Parse(typeof(MailboxrRuleFlaggedForAction), ddlFlaggedForAction.SelectedValue)
						: null,

					From = tbFrom.Text.Trim(),

					FromAddressContainsWords = tbFromAddressContainsWords.Text.Trim(),

					HasAttachment = chkHasAttachment.Checked,

					HasClassification = IsGlobal
						? tbHasClassification.Text.Trim()
						: ddlHasClassification.SelectedValue,

					HeaderContainsWords = tbHeaderContainsWords.Text.Trim(),

					MessageTypeMatches = !string.IsNullOrEmpty(ddlMessageTypeMatches.SelectedValue)
						? (MailboxrRuleMessageType?)Enum.Parse(typeof(MailboxrRuleMessageType), ddlMessageTypeMatches.SelectedValue)
						: null,

					MyNameInCcBox = chkMyNameInCcBox.Checked,

					MyNameInToBox = chkMyNameInToBox.Checked,

					MyNameInToOrCcBox = chkMyNameInToOrCcBox.Checked,

					MyNameNotInToBox = chkMyNameNotInToBox.Checked,

					ReceivedAfterDate = !string.IsNullOrEmpty(tbReceivedAfterDate.Text.Trim())
						? DateTime.Parse(tbReceivedAfterDate.Text.Trim())
						: (DateTime?)null,

					ReceivedBeforeDate = !string.IsNullOrEmpty(tbReceivedBeforeDate.Text.Trim())
						? DateTime.Parse(tbReceivedBeforeDate.Text.Trim())
						: (DateTime?)null,

					RecipientAddressContainsWords = tbRecipientAddressContainsWords.Text.Trim(),

					SentOnlyToMe = chkSentOnlyToMe.Checked,

					SentTo = tbSentTo.Text.Trim(),

					SubjectContainsWords = tbSubjectContainsWords.Text.Trim(),

					SubjectOrBodyContainsWords = tbSubjectOrBodyContainsWords.Text.Trim(),

					WithImportance = !string.IsNullOrEmpty(ddlWithImportance.SelectedValue)
						? (MailboxrRuleImportance?)Enum.Parse(typeof(MailboxrRuleImportance), ddlWithImportance.SelectedValue)
						: null,

					WithinSizeRangeMaximum = !string.IsNullOrEmpty(tbWithinSizeRangeMaximum.Text.Trim())
						? int.Parse(tbWithinSizeRangeMaximum.Text.Trim())
						: (int?)null,

					WithinSizeRangeMinimum = !string.IsNullOrEmpty(tbWithinSizeRangeMinimum.Text.Trim())
						? int.Parse(tbWithinSizeRangeMinimum.Text.Trim())
						: (int?)null,

					WithSensitivity = !string.IsNullOrEmpty(ddlWithSensitivity.SelectedValue)
						? (MailboxrRuleSensitivity?)Enum.Parse(typeof(MailboxrRuleSensitivity), ddlWithSensitivity.SelectedValue)
						: null,

					ExceptIfBodyContainsWords = tbExceptIfBodyContainsWords.Text.Trim(),

					ExceptIfFlaggedForAction = !string.IsNullOrEmpty(ddlExceptIfFlaggedForAction.SelectedValue)
						? (MailboxrRuleFlaggedForAction?)Enum.Parse(typeof(MailboxrRuleFlaggedForAction), ddlExceptIfFlaggedForAction.SelectedValue)
						: null,

					ExceptIfFrom = tbExceptIfFrom.Text.Trim(),

					ExceptIfFromAddressContainsWords = tbExceptIfFromAddressContainsWords.Text.Trim(),

					ExceptIfHasAttachment = chkExceptIfHasAttachment.Checked,

					ExceptIfHasClassification = IsGlobal
						? tbExceptIfHasClassification.Text.Trim()
						: ddlExceptIfHasClassification.SelectedValue,

					ExceptIfHeaderContainsWords = tbExceptIfHeaderContainsWords.Text.Trim(),

					ExceptIfMessageTypeMatches = !string.IsNullOrEmpty(ddlExceptIfMessageTypeMatches.SelectedValue)
						? (MailboxrRuleMessageType?)Enum.Parse(typeof(MailboxrRuleMessageType), ddlExceptIfMessageTypeMatches.SelectedValue)
						: null,

					ExceptIfMyNameInCcBox = chkExceptIfMyNameInCcBox.Checked,

					ExceptIfMyNameInToBox = chkExceptIfMyNameInToBox.Checked,

					ExceptIfMyNameInToOrCcBox = chkExceptIfMyNameInToOrCcBox.Checked,

					ExceptIfMyNameNotInToBox = chkExceptIfMyNameNotInToBox.Checked,

					ExceptIfReceivedAfterDate = !string.IsNullOrEmpty(tbExceptIfReceivedAfterDate.Text.Trim())
						? DateTime.Parse(tbExceptIfReceivedAfterDate.Text.Trim())
						: (DateTime?)null,

					ExceptIfReceivedBeforeDate = !string.IsNullOrEmpty(tbExceptIfReceivedBeforeDate.Text.Trim())
						? DateTime.Parse(tbExceptIfReceivedBeforeDate.Text.Trim())
						: (DateTime?)null,

					ExceptIfRecipientAddressContainsWords = tbExceptIfRecipientAddressContainsWords.Text.Trim(),

					ExceptIfSentOnlyToMe = chkExceptIfSentOnlyToMe.Checked,

					ExceptIfSentTo = tbExceptIfSentTo.Text.Trim(),

					ExceptIfSubjectContainsWords = tbExceptIfSubjectContainsWords.Text.Trim(),

					ExceptIfSubjectOrBodyContainsWords = tbExceptIfSubjectOrBodyContainsWords.Text.Trim(),

					ExceptIfWithImportance = !string.IsNullOrEmpty(ddlExceptIfWithImportance.SelectedValue)
						? (MailboxrRuleImportance?)Enum.Parse(typeof(MailboxrRuleImportance), ddlExceptIfWithImportance.SelectedValue)
						: null,

					ExceptIfWithinSizeRangeMaximum = !string.IsNullOrEmpty(tbExceptIfWithinSizeRangeMaximum.Text.Trim())
						? int.Parse(tbExceptIfWithinSizeRangeMaximum.Text.Trim())
						: (int?)null,

					ExceptIfWithinSizeRangeMinimum = !string.IsNullOrEmpty(tbExceptIfWithinSizeRangeMinimum.Text.Trim())
						? int.Parse(tbExceptIfWithinSizeRangeMinimum.Text.Trim())
						: (int?)null,

					ExceptIfWithSensitivity = !string.IsNullOrEmpty(ddlExceptIfWithSensitivity.SelectedValue)
						? (MailboxrRuleSensitivity?)Enum.Parse(typeof(MailboxrRuleSensitivity), ddlExceptIfWithSensitivity.SelectedValue)
						: null
				};

				// A rule needs at least one action and at least one condition, as decided by the
				// rule's AnyAction and AnyCondition.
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

				// Each side of || checks one pair and applies only when both bounds are given. A
				// minimum of 100 with a maximum of 50 is rejected; a maximum alone is accepted.
				if (rule.ExceptIfWithinSizeRangeMaximum.HasValue
					&& rule.ExceptIfWithinSizeRangeMinimum.HasValue
					&& rule.ExceptIfWithinSizeRangeMaximum.Value < rule.ExceptIfWithinSizeRangeMinimum.Value
					|| rule.WithinSizeRangeMaximum.HasValue
					&& rule.WithinSizeRangeMinimum.HasValue
					&& rule.WithinSizeRangeMaximum.Value < rule.WithinSizeRangeMinimum.Value)
				{
					OnMessage(MessageBoxType.Warning, "EXCHANGE_SAVE_RULE_SIZE_MAXIMUM_IS_LESS_THAN_MINIMUM");
					return false;
				}

				// Instance rules go to the account-level services keyed by AccountID, and an
				// update also passes Identity to name the existing rule. Other rules are added or
				// updated by their own fields.
				if (IsInstance)
				{
					if (!IsEditMode)
						ES.Services.ExchangeServer.CreateExchangeMailboxRuleInstance(rule, PanelRequest.AccountID);
					else
						ES.Services.ExchangeServer.UpdateExchangeMailboxRuleInstance(rule, PanelRequest.AccountID, Identity);
				}
				else
				{
					if (!IsEditMode)
						ES.Services.ExchangeServer.AddExchangeMailboxRule(rule);
					else
						ES.Services.ExchangeServer.UpdateExchangeMailboxRule(rule);
				}
			}
			catch (Exception ex)
			{
				OnMessage(MessageBoxType.Error, "EXCHANGE_SAVE_RULE", ex);
				return false;
			}

			return true;
		}

		/// <summary>
		/// The cancel button is visible only in instance mode, so this normally raises
		/// ResponseRedirect for the host.
		/// </summary>
		protected void buttonPanel_CancelClick(object sender, EventArgs e)
		{
			RedirectToRules();
		}

	}
}
