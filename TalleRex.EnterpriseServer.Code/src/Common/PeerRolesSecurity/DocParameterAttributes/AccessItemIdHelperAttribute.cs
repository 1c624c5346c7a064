/*
 * Parameter-only marker attribute with no members, deriving from AttributeValueHelperBase.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AccessItemIdHelperAttribute : AttributeValueHelperBase
    {
    }
}
