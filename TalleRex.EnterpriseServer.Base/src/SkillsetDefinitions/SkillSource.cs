namespace TalleRex.EnterpriseServer.Base.SkillsetDefinitions
{
    // Stored as the resource_skill.source numeric value. Manual rows are exposed through
    // the per-skill editor; Certification rows are managed in the certification editor.
    public enum SkillSource
    {
        /// <summary>
        /// Manual = 0, so a row with no source set counts as manual.
        /// </summary>
        Manual        = 0,
        Certification = 1,
        // The name SkillsetDefinitionsController gives it (as SkillAssignmentSource).
        Certificate   = Certification
    }
}
