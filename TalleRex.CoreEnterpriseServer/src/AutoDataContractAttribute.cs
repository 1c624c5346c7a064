/*
 * Re-exposes the common AutoDataContract attribute in the server namespace, adding no members.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.CoreEnterpriseServer;

public class AutoDataContractAttribute : TalleRex.Core.Common.Attributes.AutoDataContractAttribute
{
}
