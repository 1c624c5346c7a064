namespace TalleRex.EnterpriseServer.Base.SkillsetDefinitions
{
    /// <summary>
    /// Light representation of Skillset Definitions
    /// </summary>
    public class SkillsetDefinitionLite
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        public int SkillsetDefinitionId { get; set; }

        /// <summary>
        /// Name and Description start as empty strings, so they are null only if assigned null.
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get; set; } = string.Empty;
    }
}
