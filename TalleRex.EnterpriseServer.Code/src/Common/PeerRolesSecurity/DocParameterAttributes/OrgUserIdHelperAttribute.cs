/*
 * Marks the parameter CheckAccessToOrgUser reads as the Exchange account ID.
 */
using System;
using Microsoft.AspNetCore.Mvc.Filters;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;

[AttributeUsage(AttributeTargets.Parameter)]
public sealed class OrgUserIdHelperAttribute : AttributeValueHelperBase;
