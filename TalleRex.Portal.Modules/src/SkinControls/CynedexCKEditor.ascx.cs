/*
 * Wraps a text box that CKEditor attaches to and converts its HTML on every read and write.
 * Reading Text returns editor HTML in which each '#' inside a style block or style attribute is
 * doubled. Inside '#iif…#' spans, &quot; is turned back into quotes. Self-closing tags named by
 * ad:template declarations are expanded into open and close pairs. Writing Text un-doubles the '#'
 * signs and expands the same tags, so the editor works with plain CSS. Model and Json expose
 * statement metadata for TemplateModelType to the embedded client scripts that Page_Load
 * registers.
 */
using TalleRex.EnterpriseServer.MailTemplate.Models;
using TalleRex.Templates.Attributes;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;

[assembly: WebResource("TalleRex.Portal.Scripts.MscpCKEditorStatements.js", "application/javascript")]
[assembly: WebResource("TalleRex.Portal.Scripts.CynedexCKEditorConfiguration.js", "application/javascript")]

namespace TalleRex.Portal.SkinControls
{
	public partial class CynedexCKEditor : UserControl
	{
		public string Text
		{
			get
			{
				var text = txtNotes.Text;
				// Un-doubling before doubling keeps the result stable however many times the text
				// has been through this getter. For example, "color:#fff" and "color:##fff" both
				// come out as "color:##fff".
				text = RemoveDoubleSSInStyle(text);
				text = AddDoubleSSInStyle(text);
				text = FixIFFFunction(text);
				text = FixAdTemplate(text);
				return text;
			}
			set
			{
				if (value == null)
				{
					return;
				}

				// A null value is ignored, leaving the current editor text. Only the un-doubling
				// runs here, so the editor shows single '#' signs.
				var text = RemoveDoubleSSInStyle(value);
				text = FixAdTemplate(text);
				txtNotes.Text = text;
			}
		}

		private string AddDoubleSSInStyle(string text)
		{
			text = Regex.Replace(text, @"<style((.|\n)*?)</style>", m => m.Value.Replace("#", "##"), RegexOptions.IgnoreCase);
			text = Regex.Replace(text, "<[^<>]*?style=\"([^\"]*)\"[^<>]*?>", m => m.Value.Replace("#", "##"), RegexOptions.IgnoreCase);
			return text;
		}

		private string RemoveDoubleSSInStyle(string text)
		{
			text = Regex.Replace(text, @"<style((.|\n)*?)</style>", m => m.Value.Replace("##", "#"), RegexOptions.IgnoreCase);
			text = Regex.Replace(text, "<[^<>]*?style=\"([^\"]*)\"[^<>]*?>", m => m.Value.Replace("##", "#"), RegexOptions.IgnoreCase);
			return text;
		}

		private string FixIFFFunction(string text)
		{
			// The lazy match runs from "#iif" to the next '#'. For example,
			// "#iif(x,&quot;a&quot;,&quot;b&quot;)#" becomes "#iif(x,"a","b")#".
			text = Regex.Replace(text, @"#iif((.|\n)*?)#", m => m.Value.Replace("&quot;", "\""), RegexOptions.IgnoreCase);
			return text;
		}

		private string FixAdTemplate(string text)
		{
			// Every named ad:template tag makes its named element, self-closing or broken as
			// ">/&gt;", into an explicit open and close pair.
			var matches = Regex.Matches(text, "<ad:template.*?name=\"(.*?)\".*?>", RegexOptions.IgnoreCase);
			foreach (Match match in matches)
			{
				var tag = "ad:" + match.Groups[1].Value;
				// For example, after <ad:template name="Row">, the tag <ad:Row x="1" /> becomes
				// <ad:Row x="1"></ad:Row>. A tag that is already expanded no longer matches, so
				// repeated template names change nothing further.
				text = Regex.Replace(text, "(<" + tag + "[^>]*?)(\\s*/>|>/&gt;)", m => (m.Groups[1])?.ToString() + "></" + tag + ">", RegexOptions.IgnoreCase);
			}

			return text;
		}

		public System.Type TemplateModelType { get; set; }

		private IEnumerable<StatementAttribute> _model;

		public IEnumerable<StatementAttribute> Model
		{
			get
			{
				if (TemplateModelType == null)
				{
					return null;
				}

				// Statements are computed on the first read and then cached. A later change to
				// TemplateModelType does not refresh them. When the type is null, Json serializes
				// the result as "null".
				return _model ?? (_model = new StatementModel().GetStatements(TemplateModelType));
			}
		}

		public string Json => Newtonsoft.Json.JsonConvert.SerializeObject(Model, Newtonsoft.Json.Formatting.Indented);

		protected void Page_Load(object sender, EventArgs e)
		{
			// This session entry is overwritten on every load, postbacks included, with the
			// currently selected user id.
			HttpContext.Current.Session["MailTemplatesUserId"] = PanelSecurity.SelectedUserId;

			RegisterScripts();
		}

		private void RegisterScripts()
		{
			Page.ClientScript.RegisterClientScriptInclude("touch-punch", ResolveUrl("~/Scripts/plugin/jquery-touch/jquery.ui.touch-punch.min.js"));
			Page.ClientScript.RegisterClientScriptInclude("knockout", ResolveUrl("~/Scripts/knockout-3.4.0.js"));
			Page.ClientScript.RegisterClientScriptInclude("ckeditor", ResolveUrl("~/Scripts/plugin/ckeditor/ckeditor.js"));
			Page.ClientScript.RegisterClientScriptInclude("jarvis_widget", ResolveUrl("~/Scripts/smartwidgets/jarvis.widget.min.js"));
			string scriptUrl = Page.ClientScript.GetWebResourceUrl(typeof(CynedexCKEditor), "TalleRex.Portal.Scripts.MscpCKEditorStatements.js");
			string scriptConfigurationUrl = Page.ClientScript.GetWebResourceUrl(typeof(CynedexCKEditor), "TalleRex.Portal.Scripts.CynedexCKEditorConfiguration.js");
			// The two embedded scripts are served through WebResource URLs. They resolve only
			// because of the WebResource assembly attributes at the top of this file.
			Page.ClientScript.RegisterClientScriptInclude("statementModel", scriptUrl);
			Page.ClientScript.RegisterClientScriptInclude("configuration", scriptConfigurationUrl);
		}
	}
}
