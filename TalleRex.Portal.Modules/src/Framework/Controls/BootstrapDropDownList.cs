using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.SkinControls
{
    /// <summary>A drop-down list in the skin's Bootstrap style: "form-control" is added to its CSS classes.</summary>
    public class BootstrapDropDownList : DropDownList
    {
        /// <summary>Script the list runs when clicked (its onclick attribute), as a button's OnClientClick.</summary>
        public string OnClientClick
        {
            get { return (string)ViewState["OnClientClick"] ?? string.Empty; }
            set { ViewState["OnClientClick"] = value; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(OnClientClick))
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, OnClientClick);
            var css = CssClass;
            if (string.IsNullOrEmpty(css) || !(" " + css + " ").Contains(" form-control "))
                CssClass = string.IsNullOrEmpty(css) ? "form-control" : css + " form-control";
            base.AddAttributesToRender(writer);
            CssClass = css;
        }
    }
}
