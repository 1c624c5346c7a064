/*
 * Renders a Menu's item tree as nested ul, li and a elements instead of the base menu markup.
 * Render and RenderControl both start BuildItems on the root Items, which writes one ul per
 * non-empty collection and calls BuildItem for each entry. BuildItem in turn renders the link and
 * recurses into child items. The begin and end tag overrides are empty, so no wrapper element
 * surrounds the list. Selected items get the "active" class, and ImageUrl values starting with
 * "fa" become icon elements.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TalleRex.Portal.SkinControls.Bootstrap
{

    /// <summary>
    ///  Mehtoda suprascrise pentru a oferi o nanaumenea de afisare a item-urilor din Meniu, corespunzatoare elementelor acceptate
    /// </summary>
    [DefaultEvent("MenuItemClick")]
    [ToolboxData("<{0}:BootstrapMenu runat=\"server\"></{0}:SmartAdminMenu>")]
    [SupportsEventValidation()]
    [ControlValueProperty("SelectedValue")]
    public sealed class SmartAdminMenu : Menu
    {
        /// <summary>
        /// A hidden menu writes nothing; a visible one writes its item list straight to the writer.
        /// </summary>
        public override void RenderControl(HtmlTextWriter writer)
        {
            if (!Visible) return;
            BuildItems(writer, Items, true);
        }

        /// <summary>
        /// Left empty so no outer container tag is written around the list.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }

        /// <summary>
        /// Binds any data source before rendering so Items is populated when BuildItems walks it.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            EnsureDataBound();
        }

        protected override void EnsureDataBound()
        {
            base.EnsureDataBound();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            BuildItems(writer, Items, true);
        }




        /// <summary>
        /// An empty collection writes nothing, so leaf items get no empty nested ul.
        /// </summary>
        private void BuildItems(HtmlTextWriter writer, MenuItemCollection items, bool isRoot = false)
        {
            if (items.Count <= 0) return;

            writer.RenderBeginTag(HtmlTextWriterTag.Ul);
            foreach (MenuItem item in items)
            {
                BuildItem(writer, item);
            }
            writer.RenderEndTag();
        }

        private void BuildItem(HtmlTextWriter writer, MenuItem item)
        {
            if (item == null) throw new ArgumentNullException("item");
            if (writer == null) throw new ArgumentNullException("writer");

            // Items that are not selected still get a class attribute, with an empty value.
            string active = "";
            if (item.Selected)
                active = "active";

            // AddAttribute applies to the next RenderBeginTag call, so it must come before the li
            // is opened.
            writer.AddAttribute("class", active);
            writer.RenderBeginTag(HtmlTextWriterTag.Li);

            RenderLink(writer, item);


            // Child items go inside this li, after the link, as a nested ul; this recursion
            // continues to any depth.
            if (item.ChildItems.Count > 0)
            {
                BuildItems(writer, item.ChildItems);
            }
            writer.RenderEndTag();

        }


        private void RenderLink(HtmlTextWriter writer, MenuItem item)
        {
            if (item == null) throw new ArgumentNullException("item");
            if (writer == null) throw new ArgumentNullException("writer");

            writer.AddAttribute(HtmlTextWriterAttribute.Href, GetLink(item));
            // The title falls back to the item text when there is no tooltip.
            var title = !string.IsNullOrEmpty(item.ToolTip) ? item.ToolTip : item.Text;
            writer.AddAttribute(HtmlTextWriterAttribute.Title, title);
            writer.RenderBeginTag(HtmlTextWriterTag.A);


            // A value such as "fa fa-home" is used as the class list of an empty i element. Any
            // other ImageUrl value renders no image at all.
            if (item.ImageUrl.StartsWith("fa"))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, item.ImageUrl);
                writer.RenderBeginTag(HtmlTextWriterTag.I);
                writer.RenderEndTag();
            }
            
           

            // Every item's text goes in a span with class "menu-item-parent", whether or not the
            // item has children.
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "menu-item-parent");
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.Write(item.Text);

            // Closes the span first, then the anchor opened in this method.
            writer.RenderEndTag();

            writer.RenderEndTag();
        }

        private string GetLink(MenuItem item)
        {

            // Items without a NavigateUrl link to "#"; all other items have their URL resolved for
            // the client, so an app-relative "~/" path becomes usable in the browser.
            if (string.IsNullOrEmpty(item.NavigateUrl))
                return "#";

            return ResolveClientUrl(item.NavigateUrl);


        }
 
    }
}
