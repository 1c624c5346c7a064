/*
 * Declares two attributes that each hold one value, set once in the constructor: an enum Type for
 * DevicesTemplateEnumType and a section name for DevicesTemplateSection.
 */
using System;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Reports
{
    public class DevicesTemplateEnumTypeAttribute : Attribute
    {
        public DevicesTemplateEnumTypeAttribute(Type enumType)
        {
            EnumType = enumType;
        }

        public Type EnumType { get; }
    }

    public class DevicesTemplateSectionAttribute : Attribute
    {
        public DevicesTemplateSectionAttribute(string sectionName)
        {
            SectionName = sectionName;
        }

        public string SectionName { get; }
    }
}
