/*
 * Edits a mailbox's unified messaging settings: a drop-down of mailbox policies, an extension
 * number and, depending on the policy's dial plan, a resource identifier. SetUmPolicies must run
 * first, because it keeps the policies in ViewState and binds their ids to the drop-down.
 * SetCurrentPolicy, called directly or when the selection changes, then shows the matching rows
 * and sets each validator's pattern and message from the policy's dial plan. The internal getters
 * read back the entered values and the selected policy. SipIsValid checks a SIP address's domain
 * through the service helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.Enums;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeOnline.UserControls
{
    public partial class ExchangeOnlineUm : System.Web.UI.UserControl
    {
        private const string PoliciesKey = "PoliciesKey";

        /// <summary>
        /// The triple braces let string.Format keep literal braces; Digits = 5 gives ^\d{5}$,
        /// exactly five digits.
        /// </summary>
        private const string ExtensionNumberRegex = @"^\d{{{0}}}$";
        /// <summary>
        /// A plus sign followed by 1 to 15 digits.
        /// </summary>
        private const string E164Regex = @"^\+\d{1,15}$";
        /// <summary>
        /// Matches a SIP address: a local part of letters, digits and listed symbols in
        /// dot-separated runs, then an @. After it comes either dot-separated labels ending in a
        /// two to four letter top-level name, or four dot-separated groups of one to three digits.
        /// </summary>
        private const string SipRegex = @"^[\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*@((([\-\w]+\.)+[a-zA-Z]{2,4})|(([0-9]{1,3}\.){3}[0-9]{1,3}))$";

        #region Properties

        private IEnumerable<ExchangeOnlineUmMailboxPolicy> Policies
        {
            get { return ViewState[PoliciesKey] as IEnumerable<ExchangeOnlineUmMailboxPolicy>; }
            set { ViewState[PoliciesKey] = value; }
        }

        public string LabelText
        {
            get { return ModelLabelText.Text; }
            set { ModelLabelText.Text = value; }
        }

        /// <summary>
        /// Gives all four validators the same group so they are checked together on the same
        /// submit.
        /// </summary>
        public string ValidationGroup
        {
            set
            {
                valReqResourceIdentifier.ValidationGroup = value;
                valRegResourceIdentifier.ValidationGroup = value;
                valRegExtensionNumber.ValidationGroup = value;
                valExtensionNumber.ValidationGroup = value;
            }
        }

        #endregion
        
        public void SetUmPolicies(IEnumerable<ExchangeOnlineUmMailboxPolicy> policies)
        {
            Policies = policies;
            ddlUmPolicies.DataSource = policies.Select(x => x.Id);
            ddlUmPolicies.DataBind();
        }

        /// <summary>
        /// Text boxes are overwritten only when a non-empty value is passed, so a call with just
        /// the policy id keeps whatever the user typed. An id that matches no policy hides both
        /// input rows.
        /// </summary>
        public void SetCurrentPolicy(string policyId, string extension = null, string resourceId = null)
        {
            var policy = Policies.FirstOrDefault(x => x.Id == policyId);

            if (policy == null)
            {
                rowExtensionNumber.Visible = false;
                rowResourceIdentifier.Visible = false;
                return;
            }

            if (!String.IsNullOrEmpty(extension))
            {
                txtExtensionNumber.Text = extension;
            }
            if (!String.IsNullOrEmpty(resourceId))
            {
                txtResourceIdentifier.Text = resourceId;
            }

            ddlUmPolicies.SelectedValue = policy.Id;
            rowExtensionNumber.Visible = true;
            
            // With Digits = 4 the pattern becomes ^\d{4}$, and the error message is formatted with
            // 4.
            valRegExtensionNumber.ValidationExpression = string.Format(ExtensionNumberRegex, policy.UmDialPlan.Digits);
            valRegExtensionNumber.ErrorMessage = string.Format(GetLocalResourceObject("ExtensionNumberError").ToString(), policy.UmDialPlan.Digits);

            // TelExtn expects an E.164 number and Sip expects a SIP address. Any other URI type
            // needs no resource identifier, so its row is hidden.
            if (policy.UmDialPlan.UriType == ExchangeOnlineUmDialPlanUriTypes.TelExtn)
            {
                rowResourceIdentifier.Visible = true;
                valRegResourceIdentifier.ValidationExpression = E164Regex;
                valRegResourceIdentifier.ErrorMessage = GetLocalResourceObject("E164Error").ToString();
            }
            else if (policy.UmDialPlan.UriType == ExchangeOnlineUmDialPlanUriTypes.Sip)
            {
                rowResourceIdentifier.Visible = true;
                valRegResourceIdentifier.ValidationExpression = SipRegex;
                valRegResourceIdentifier.ErrorMessage = GetLocalResourceObject("SipError").ToString();
            }
            else
            {
                rowResourceIdentifier.Visible = false;
            }
        }

        protected void ModelList_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetCurrentPolicy(ddlUmPolicies.SelectedValue);
        }
        #region Getters

        /// <summary>
        /// Returns null when the selected id matches none of the stored policies.
        /// </summary>
        internal ExchangeOnlineUmDialPlanUriTypes? GetPolicyUriType()
        {
            var policy = Policies.FirstOrDefault(x => x.Id == ddlUmPolicies.SelectedValue);
            return policy == null ? null as ExchangeOnlineUmDialPlanUriTypes? : policy.UmDialPlan.UriType;
        }

        internal bool SipIsValid()
            {
                if (GetPolicyUriType().HasValue)
                    {

                        if (GetPolicyUriType().Value == ExchangeOnlineUmDialPlanUriTypes.Sip)
                        {
                            var serviceHelper = new ExchangeOnlineHelper();
                            var sipDomain = GetResourceIdentifier().Split('@').LastOrDefault();
                            return (serviceHelper.CheckIfDomainIsAccepted(PanelRequest.ItemID, sipDomain));
                        }
                    }
                    // Non-SIP policies, and a selection with no matching policy, pass without a
                    // domain check.
                    return true;
            }

        internal string GetResourceIdentifier()
        {
            return txtResourceIdentifier.Text;
        }

        internal string GetMailboxPolicy()
        {
            return ddlUmPolicies.SelectedValue;
        }

        internal string GetPhoneNumber()
        {
            return txtExtensionNumber.Text;
        }

        #endregion
    }
}
