using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.Portal.UserControls
{
    /// <summary>
    /// A new password with its confirmation, laid out in table rows: both boxes are required in ValidationGroup and
    /// must match; a policy set through SetUserPolicy/SetPackagePolicy adds its length and character-count rules.
    /// Position places the rules hint ("top" above the boxes, otherwise below).
    /// </summary>
    public class PasswordControlTable : UserControl
    {
        protected readonly TextBox txtPassword = new TextBox { ID = "txtPassword", TextMode = TextBoxMode.Password, CssClass = "form-control" };
        protected readonly TextBox txtConfirmPassword = new TextBox { ID = "txtConfirmPassword", TextMode = TextBoxMode.Password, CssClass = "form-control" };
        private readonly RequiredFieldValidator _required = new RequiredFieldValidator { ID = "valRequirePassword", ControlToValidate = "txtPassword", ErrorMessage = "Enter the password", Text = "*", Display = ValidatorDisplay.Dynamic };
        private readonly CompareValidator _compare = new CompareValidator { ID = "valComparePassword", ControlToValidate = "txtConfirmPassword", ControlToCompare = "txtPassword", ErrorMessage = "Passwords do not match", Display = ValidatorDisplay.Dynamic };
        private readonly CustomValidator _policy = new CustomValidator { ID = "valPasswordPolicy", ControlToValidate = "txtPassword", Display = ValidatorDisplay.Dynamic };

        public string Position { get; set; }

        public string Password
        {
            get => txtPassword.Text;
            set
            {
                txtPassword.Attributes["value"] = value;
                txtConfirmPassword.Attributes["value"] = value;
                txtPassword.Text = txtConfirmPassword.Text = value;
            }
        }

        // Kept in this control's own view state: the child validators join the tree (and track theirs) only later.
        public string ValidationGroup
        {
            get => ViewState["ValidationGroup"] as string ?? "";
            set => ViewState["ValidationGroup"] = value;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            _required.ValidationGroup = _compare.ValidationGroup = _policy.ValidationGroup = ValidationGroup;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            _required.ValidationGroup = _compare.ValidationGroup = _policy.ValidationGroup = ValidationGroup;
        }

        // Kept across postbacks as "min;max;upper;numbers;symbols" (the policy class is not serializable).
        public UserPasswordPolicy Policy
        {
            get
            {
                var parts = (ViewState["Policy"] as string)?.Split(';');
                if (parts == null) return null;
                int? At(int i) => string.IsNullOrEmpty(parts[i]) ? (int?)null : int.Parse(parts[i]);
                return new UserPasswordPolicy { MinLength = At(0), MaxLength = At(1), MinUpperCase = At(2), MinNumbers = At(3), MinSymbols = At(4) };
            }
            private set => ViewState["Policy"] = value == null ? null
                : string.Join(";", value.MinLength, value.MaxLength, value.MinUpperCase, value.MinNumbers, value.MinSymbols);
        }

        /// <summary>The policy text a user's or package's settings hold under settingName; shown as given.</summary>
        public string PolicyText
        {
            get => ViewState["PolicyText"] as string;
            private set => ViewState["PolicyText"] = value;
        }

        public void SetUserPolicy(UserSettings settings, string settingName = "PasswordPolicy") => PolicyText = settings?[settingName];

        public void SetPackagePolicy(int packageId, string settingsName, string key)
            => PolicyText = ES.Services.Packages.GetPackageSettings(packageId, settingsName)?[key];

        public void SetUserPolicy(UserPasswordPolicy policy) => Policy = policy;
        /// <summary>The policy text as the enterprise server hands it to a restoring user.</summary>
        public void SetUserPolicy(string policyText) => PolicyText = policyText;


        // The organization's password settings give the same rules as the enterprise server's own policy of an organization.
        public void SetUserPolicy(OrganizationPasswordSettings settings)
        {
            if (settings == null) { Policy = null; return; }
            SetUserPolicy(new UserPasswordPolicy
            {
                BreachTolerance = settings.PasswordBreachTolerance,
                MaxLength = settings.MaximumLength,
                MinLength = settings.MinimumLength,
                MinNumbers = settings.NumbersCount,
                MinSymbols = settings.SymbolsCount,
                MinUpperCase = settings.UppercaseLettersCount,
                NotEqualToUserName = settings.NotEqualedUserName
            });
        }

        /// <summary>The first rule of the policy that the password breaks, or null.</summary>
        public static string CheckPolicy(UserPasswordPolicy policy, string password)
        {
            if (policy == null) return null;
            password = password ?? "";
            if (policy.MinLength > 0 && password.Length < policy.MinLength) return "The password must be at least " + policy.MinLength + " characters long";
            if (policy.MaxLength > 0 && password.Length > policy.MaxLength) return "The password must be at most " + policy.MaxLength + " characters long";
            if (policy.MinUpperCase > 0 && password.Count(char.IsUpper) < policy.MinUpperCase) return "The password must hold at least " + policy.MinUpperCase + " upper-case letters";
            if (policy.MinNumbers > 0 && password.Count(char.IsDigit) < policy.MinNumbers) return "The password must hold at least " + policy.MinNumbers + " digits";
            if (policy.MinSymbols > 0 && password.Count(c => !char.IsLetterOrDigit(c)) < policy.MinSymbols) return "The password must hold at least " + policy.MinSymbols + " symbols";
            return null;
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            _policy.ServerValidate += (s, e) =>
            {
                var error = CheckPolicy(Policy, e.Value);
                _policy.ErrorMessage = error;
                e.IsValid = error == null;
            };
            Controls.Add(txtPassword); Controls.Add(_required); Controls.Add(_policy);
            Controls.Add(txtConfirmPassword); Controls.Add(_compare);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            EnsureChildControls();
            if (Position == "top") RenderHint(writer);
            writer.Write("<table class=\"table\"><tr><td>Password</td><td>");
            txtPassword.RenderControl(writer); _required.RenderControl(writer); _policy.RenderControl(writer);
            writer.Write("</td></tr><tr><td>Confirm password</td><td>");
            txtConfirmPassword.RenderControl(writer); _compare.RenderControl(writer);
            writer.Write("</td></tr></table>");
            if (Position != "top") RenderHint(writer);
        }

        protected void RenderHint(HtmlTextWriter writer)
        {
            var p = Policy;
            if (p == null) return;
            writer.Write("<div class=\"help-block\">");
            writer.WriteEncodedText("Length " + (p.MinLength ?? 0) + (p.MaxLength > 0 ? "-" + p.MaxLength : "+")
                + "; upper-case " + (p.MinUpperCase ?? 0) + "; digits " + (p.MinNumbers ?? 0) + "; symbols " + (p.MinSymbols ?? 0));
            writer.Write("</div>");
        }
    }

    /// <summary>The same password pair in Bootstrap form groups instead of table rows.</summary>
    public class PasswordControlBlock : PasswordControlTable
    {
        protected override void Render(HtmlTextWriter writer)
        {
            EnsureChildControls();
            if (Position == "top") RenderHint(writer);
            writer.Write("<div class=\"form-group\"><label>Password</label>");
            base.RenderChildren(writer);
            writer.Write("</div>");
            if (Position != "top") RenderHint(writer);
        }
    }
}
