/*
 * Marks the parameter ParametersHelper.FetchParameter reads as the document ID or asset.
 */
using System;
using Microsoft.AspNetCore.Mvc.Filters;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;

[AttributeUsage(AttributeTargets.Parameter)]
public sealed class DocIdHelperAttribute : AttributeValueHelperBase;
