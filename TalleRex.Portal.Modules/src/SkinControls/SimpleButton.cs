/*
 * Renders a button element instead of an input, so that it can hold an icon and inner text. The
 * literal content between the control's tags becomes Text. The submitted value lives in Value,
 * which maps to Button.Text.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.SkinControls
{
	[ParseChildren]
	public class SimpleButton : Button
	{
		protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Button;

		public string Icon
		{
			get
			{
				return (string)ViewState["Icon"] ?? "";
			}
			set
			{
				ViewState["Icon"] = value;
			}
		}

		public string Text
		{
			get
			{
				return (string)ViewState["SubObjectText"] ?? "";
			}
			set
			{
				ViewState["SubObjectText"] = value;
			}
		}

		public string Value
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
			}
		}

		protected override void AddParsedSubObject(object obj)
		{
			// Only literal content is kept, and each literal overwrites Text. Child controls of
			// any other kind are dropped.
			var control = obj as LiteralControl;
			if (control == null)
			{
				return;
			}

			Text = control.Text;
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (!string.IsNullOrWhiteSpace(Icon))
			{
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "btn-label");
				writer.RenderBeginTag(HtmlTextWriterTag.Span);
				writer.AddAttribute(HtmlTextWriterAttribute.Class, Icon);
				writer.RenderBeginTag(HtmlTextWriterTag.I);
				writer.RenderEndTag();
				writer.RenderEndTag();
			}
			if (!string.IsNullOrWhiteSpace(Text))
			{
				// Text is written unencoded, so any markup in it renders as HTML. For example,
				// Icon "fa fa-save" with Text "Save" gives <span class="btn-label"><i class="fa
				// fa-save"></i></span>Save.
				writer.Write(Text);
			}
		}
	}
}
