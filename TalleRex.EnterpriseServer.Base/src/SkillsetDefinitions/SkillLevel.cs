namespace TalleRex.EnterpriseServer.Base.SkillsetDefinitions
{
    // Stored as the resource_skill.level numeric value. Enum values are the canonical
    // levels.
    public enum SkillLevel
    {
        /// <summary>
        /// Levels are spaced by 25 on a scale of 0 to 100. A stored number between two levels, such
        /// as 60, matches no named member.
        /// </summary>
        None         = 0,
        Beginner     = 25,
        Intermediate = 50,
        Advanced     = 75,
        Expert       = 100,
        // SkillsetDefinitionsController's names: no experience is the zero level; NotDefined marks
        // a requested level to leave as it is, off the 0-100 scale.
        NoExperience = None,
        NotDefined   = -1
    }
}
