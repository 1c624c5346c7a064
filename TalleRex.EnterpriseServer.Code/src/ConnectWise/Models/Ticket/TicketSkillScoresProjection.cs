/*
 * Holds a ticket's Id, DateEntered and SkillScores, with TicketIndex's names and types.
 */
namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Ticket;

public class TicketSkillScoresProjection
{
    public string Id { get; set; }
    public string DateEntered { get; set; }
    public SkillScoreIndex[] SkillScores { get; set; }
}
