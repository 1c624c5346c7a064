/*
 * Adds to the lite skillset definition one description text for each of four levels, beginner
 * through expert, each defaulting to an empty string.
 */
namespace TalleRex.EnterpriseServer.Base.SkillsetDefinitions
{
    /// <summary>
    /// Extended representation of Skillset Definitions
    /// </summary>
    public class SkillsetDefinitionExt : SkillsetDefinitionLite
    {
        public string BeginnerDescription { get; set; } = string.Empty;

        public string IntermediateDescription { get; set; } = string.Empty;

        public string AdvancedDescription { get; set; } = string.Empty;

        public string ExpertDescription { get; set; } = string.Empty;
    }
}
