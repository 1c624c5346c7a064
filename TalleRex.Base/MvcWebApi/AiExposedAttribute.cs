using System;

namespace TalleRex.Base.MvcWebApi.Attributes
{
    /// <summary>
    /// Marks an action, or every action of a controller, as open to AI clients (API-key callers and
    /// the MCP tools); the description tells the model what the endpoint does.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, Inherited = true)]
    public class AiExposedAttribute : Attribute
    {
        public AiExposedAttribute()
        {
        }

        public AiExposedAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }
}
