/*
 * Three possible results of looking up a ConnectWise ticket: found, missing, or denied to the
 * caller.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services.Models;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api;

public enum ConnectWiseTicketLookupOutcome
{
    Found,
    NotFound,
    Forbidden
}
