/*
 * Lists orphaned AD users. The collection expression starts it as an empty List, so items can be
 * added directly.
 */
using System.Collections.Generic;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class OrphanedAdUsersLetter : StatementModel
{
    [ForeachStatement(Variable = "OrphanedAdUsers")]
    public ICollection<HostedSolution.OrphanedAdUser> OrphanedAdUsers { get; set; } = [];
}
