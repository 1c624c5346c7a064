/*
 * Skill tiers of 25, 50, 75 and 100, so comparing values orders them; 0 is unnamed.
 */
namespace TalleRex.EnterpriseServer.Base.Bot
{
    public enum SkillTier
    {
        Beginner = 25,
        Intermediate = 50,
        Advanced = 75,
        Expert = 100
    }
}
