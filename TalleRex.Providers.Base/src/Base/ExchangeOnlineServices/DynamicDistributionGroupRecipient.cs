/*
 * Describes a recipient as a dynamic distribution group sees it. It inherits every identity and
 * address field of ExchangeOnlineAccount and adds department, company, state or province and
 * fifteen custom attribute strings. Each added property carries a PsObjectProperty attribute whose
 * string is the same as the property name, so the C# names and the attribute strings match one to
 * one.
 */
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class DynamicDistributionGroupRecipient : ExchangeOnlineAccount
    {
        [PsObjectProperty("Department")]
        public virtual string Department { get; set; }

        [PsObjectProperty("Company")]
        public virtual string Company { get; set; }

        [PsObjectProperty("StateOrProvince")]
        public virtual string StateOrProvince { get; set; }

        /// <summary>
        /// CustomAttribute1 through CustomAttribute15 follow one pattern with no indexed form, so
        /// another attribute would need its own property and tag.
        /// </summary>
        [PsObjectProperty("CustomAttribute1")]
        public virtual string CustomAttribute1 { get; set; }

        [PsObjectProperty("CustomAttribute2")]
        public virtual string CustomAttribute2 { get; set; }

        [PsObjectProperty("CustomAttribute3")]
        public virtual string CustomAttribute3 { get; set; }

        [PsObjectProperty("CustomAttribute4")]
        public virtual string CustomAttribute4 { get; set; }

        [PsObjectProperty("CustomAttribute5")]
        public virtual string CustomAttribute5 { get; set; }

        [PsObjectProperty("CustomAttribute6")]
        public virtual string CustomAttribute6 { get; set; }

        [PsObjectProperty("CustomAttribute7")]
        public virtual string CustomAttribute7 { get; set; }

        [PsObjectProperty("CustomAttribute8")]
        public virtual string CustomAttribute8 { get; set; }

        [PsObjectProperty("CustomAttribute9")]
        public virtual string CustomAttribute9 { get; set; }

        [PsObjectProperty("CustomAttribute10")]
        public virtual string CustomAttribute10 { get; set; }

        [PsObjectProperty("CustomAttribute11")]
        public virtual string CustomAttribute11 { get; set; }

        [PsObjectProperty("CustomAttribute12")]
        public virtual string CustomAttribute12 { get; set; }

        [PsObjectProperty("CustomAttribute13")]
        public virtual string CustomAttribute13 { get; set; }

        [PsObjectProperty("CustomAttribute14")]
        public virtual string CustomAttribute14 { get; set; }

        [PsObjectProperty("CustomAttribute15")]
        public virtual string CustomAttribute15 { get; set; }
    }
}
