/*
 * Base types for data table fields. Every field has an ID, a CssClass and a Visible flag, which
 * the constructor sets to true. CalculatedCssClass joins the subclass's base classes and then
 * CssClass with single spaces. Content fields add a template property for inner markup.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;

namespace TalleRex.Portal.SkinControls.CynedexDataTableElements
{
    public abstract class CynedexDataControlField
    {
        public string ID { get; set; }

        public virtual bool Visible { get; set; }

        public virtual string CssClass { get; set; }

        protected abstract IEnumerable<string> GetBaseCssClass();

        public virtual string CalculatedCssClass
        {
            get
            {
                var cssClasses = GetBaseCssClass().ToList();
                if (!string.IsNullOrEmpty(CssClass))
                    cssClasses.Add(CssClass);
                return string.Join(" ", cssClasses);
            }
        }

        public CynedexDataControlField()
        {
            this.Visible = true;
        }
    }
    public abstract class CynedexDataContentControlField : CynedexDataControlField
    {
        /// <summary>
        /// These attributes let page markup declare Content as an inner template element.
        /// </summary>
        [Browsable(true)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DefaultValue(null)]
        [TemplateContainer(typeof(IDataItemContainer))]
        [Description("Content")]
        public ITemplate Content { get; set; }
    }
}
