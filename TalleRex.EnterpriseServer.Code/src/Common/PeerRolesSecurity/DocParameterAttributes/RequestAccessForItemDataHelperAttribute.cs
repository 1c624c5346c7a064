/*
 * Marker attribute allowed only on parameters, deriving from AttributeValueHelperBase like its
 * siblings.
 */
using System;
using Microsoft.AspNetCore.Mvc.Filters;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;

[AttributeUsage(AttributeTargets.Parameter)]
public sealed class RequestAccessForItemDataHelperAttribute : AttributeValueHelperBase;
