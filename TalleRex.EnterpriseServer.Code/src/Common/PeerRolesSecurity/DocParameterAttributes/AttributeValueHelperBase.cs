/*
 * Empty abstract base shared by the parameter marker attributes here.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes
{
    public abstract class AttributeValueHelperBase : Attribute
    {
    }
}
