using System;

namespace TalleRex.Base.MvcWebApi.Attributes
{
    /// <summary>
    /// Who sees a field in the form an automation tool (Power Automate) builds from a request model.
    /// </summary>
    public enum PowerAutomateVisibility
    {
        Public,
        Internal
    }

    /// <summary>
    /// Names a request field and its visibility for the automation connector's generated form.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public class PowerAutomateFieldAttribute : Attribute
    {
        public PowerAutomateFieldAttribute(string title, PowerAutomateVisibility visibility)
        {
            Title = title;
            Visibility = visibility;
        }

        public string Title { get; }

        public PowerAutomateVisibility Visibility { get; }
    }

    /// <summary>
    /// The field's choices come from another operation: <see cref="Operation"/> returns a list whose
    /// <see cref="ValuePath"/> is the value and <see cref="TitlePath"/> the shown text. When the lookup
    /// depends on another field, <see cref="SourceParam"/> names that field and <see cref="LookupParam"/>
    /// the operation's parameter it is passed as.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public class PowerAutomateDynamicValueAttribute : Attribute
    {
        public PowerAutomateDynamicValueAttribute(string operation, string valuePath, string titlePath)
        {
            Operation = operation;
            ValuePath = valuePath;
            TitlePath = titlePath;
        }

        public string Operation { get; }

        public string ValuePath { get; }

        public string TitlePath { get; }

        public string SourceParam { get; set; }

        public string LookupParam { get; set; }
    }
}
