/*
 * Server-side wrapper for a text input that a Bootstrap color picker plugin attaches to, exposing
 * the chosen color as hex digits without the leading #. The input's background is kept equal to
 * its value on the server whenever ColorHex is read or set, and in the browser on each changeColor
 * event.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace TalleRex.Portal.SkinControls
{
	public class ColorPicker : WebPortalControlBase
	{
        protected HtmlInputText colorSelector;

        /// <summary>
        /// Stored in the input with a leading #: setting "1A2B3C" stores "#1A2B3C", and reading
        /// strips the first character back off.
        /// </summary>
        public string ColorHex
        {
            get
            {
                string hex = this.colorSelector.Value;
                this.colorSelector.Attributes.CssStyle["background-color"] = this.colorSelector.Value;
                // An empty input has no leading "#" to strip.
                return string.IsNullOrEmpty(hex) ? hex : hex.Substring(1);
            }
            set
            {
                this.colorSelector.Value = '#' + value;
                this.colorSelector.Attributes.CssStyle["background-color"] = this.colorSelector.Value;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            ClientScriptManager cs = Page.ClientScript;
            cs.RegisterClientScriptInclude("colorpicker", ResolveUrl("~/Scripts/plugin/colorpicker/bootstrap-colorpicker.min.js"));
            // The element id token is replaced with the input's ClientID and the function name
            // gets it as a suffix, so several pickers on one page get separate functions; the
            // final true wraps the text in script tags.
            cs.RegisterStartupScript(typeof(Page), "ColorSelector_" + this.colorSelector.ClientID, @"
                    function _AttachColorPicker() {
                        $('#_colorSelector').colorpicker()
                        .on('changeColor', function(ev) {
                            var cs = $('#_colorSelector');
                            cs.attr('value', ev.color.toHex());
                            cs.css('background-color', ev.color.toHex());
                        });
                    }
                    _AttachColorPicker();
                    RegisterFunctionForAjaxPostBack(_AttachColorPicker);
                ".Replace("_colorSelector", this.colorSelector.ClientID)
                .Replace("_AttachColorPicker", "AttachColorPicker_" + this.colorSelector.ClientID), true);
        }
    }
}
