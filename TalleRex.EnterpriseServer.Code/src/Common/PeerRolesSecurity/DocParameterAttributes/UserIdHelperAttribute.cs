/*
 * Parameter-only attribute that adds no members to AttributeValueHelperBase.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class UserIdHelperAttribute : AttributeValueHelperBase
    {
    }
}
