/*
 * Reshapes the standard checkbox markup through a wrapping writer. Outer span tags are written as
 * label tags, "state-disabled" is added to class attributes when the control is disabled, and an
 * empty <i> is emitted right after the input tag closes.
 */
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.SkinControls
{
	public class CheckBoxHtmlTextWriter : HtmlTextWriter
	{
		public bool controlEnabled = true;
		public CheckBoxHtmlTextWriter(TextWriter writer, bool enabled) : base(writer)
		{
			this.controlEnabled = enabled;
		}

		public override void RenderBeginTag(HtmlTextWriterTag tagKey)
		{
			if (tagKey == HtmlTextWriterTag.Span)
			{
				tagKey = HtmlTextWriterTag.Label;
			}

			base.RenderBeginTag(tagKey);
		}

		public override void AddAttribute(HtmlTextWriterAttribute key, string value)
		{
			if (!this.controlEnabled && key == HtmlTextWriterAttribute.Class)
			{
				// For example, the class "x" becomes "x state-disabled", and an empty class
				// becomes "state-disabled".
				value += (string.IsNullOrEmpty(value) ? "" : " ") + "state-disabled";
			}
			base.AddAttribute(key, value);
		}

		public override void RenderEndTag()
		{

			// The tag being closed (Mono's writer has no current tag once the last one is closed).
			var closingTag = this.TagKey;
			base.RenderEndTag();
			if (closingTag == HtmlTextWriterTag.Input)
			{
				// The nested tag is an I, not an Input, so this call back into the override stops
				// after one level.
				RenderBeginTag(HtmlTextWriterTag.I);
				RenderEndTag();
			}
		}
	}

	public class SimpleCheckBox : CheckBox
	{
		protected override void Render(HtmlTextWriter writer)
		{
			writer = new CheckBoxHtmlTextWriter(writer, this.Enabled);
			base.Render(writer);
		}
	}
}
