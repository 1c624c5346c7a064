using System;

namespace TalleRex.EnterpriseServer.Code.Data;

/// <summary>
/// Raised when no row of the named entity has the requested id.
/// </summary>
public class EntityNotFoundException : Exception
{
    public EntityNotFoundException(string entityName, object id) : base($"{entityName} with id {id} was not found.") { }
}
