using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.UserControls
{
    /// <summary>
    /// An IP address field (v4 or v6). Validate, a server-validation step the page's own validator calls, checks the
    /// text and records IsV6 (an IPv6 address) and IsMask (an IPv4 subnet mask: leading one bits, then zeros).
    /// </summary>
    public class EditIPAddressControl : UserControl
    {
        private readonly TextBox _address = new TextBox { ID = "txtAddress", CssClass = "form-control" };

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            Controls.Add(_address);
        }

        public string Text
        {
            get => _address.Text.Trim();
            set => _address.Text = value;
        }

        public bool IsV6 { get; private set; }

        public bool IsMask { get; private set; }

        /// <summary>An empty field passes; otherwise the text must be an address. Keeps args invalid once another step failed it.</summary>
        public void Validate(object sender, ServerValidateEventArgs args)
        {
            IsV6 = IsMask = false;
            if (Text.Length == 0) return;
            if (!IPAddress.TryParse(Text, out var address))
            {
                args.IsValid = false;
                return;
            }
            IsV6 = address.AddressFamily == AddressFamily.InterNetworkV6;
            if (!IsV6)
            {
                var bits = string.Concat(address.GetAddressBytes().Select(b => System.Convert.ToString(b, 2).PadLeft(8, '0')));
                IsMask = !bits.TrimStart('1').Contains('1');
            }
        }
    }
}
