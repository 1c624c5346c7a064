// Stands in for AjaxControlToolkit's ModalPopupExtender: the members the portal calls (Show, Hide, PopupControlID).
// The popup control (a panel beside it) renders hidden until Show() is called in the request; no client script.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    public class ModalPopupExtender : Control
    {
        private bool _shown;

        /// <summary>The control that opens the popup on the client; kept for the markup, not used here.</summary>
        public string TargetControlID { get; set; }

        /// <summary>The ID of the control (beside this one) shown as the popup.</summary>
        public string PopupControlID { get; set; }

        public string BackgroundCssClass { get; set; }

        public void Show()
        {
            _shown = true;
        }

        public void Hide()
        {
            _shown = false;
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            if (string.IsNullOrEmpty(PopupControlID) || NamingContainer == null) return;
            var popup = NamingContainer.FindControl(PopupControlID);
            var web = popup as WebControl;
            if (web != null)
            {
                if (_shown) web.Style.Remove(HtmlTextWriterStyle.Display);
                else web.Style[HtmlTextWriterStyle.Display] = "none";
            }
            else if (popup != null)
            {
                popup.Visible = _shown;
            }
        }
    }
}
