/*
 * Marks the parameter FetchLinkedItemParameters reads as the required, non-null linked item ID.
 */
using System;
using Microsoft.AspNetCore.Mvc.Filters;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;

[AttributeUsage(AttributeTargets.Parameter)]
public sealed class LinkedItemIdHelperAttribute : AttributeValueHelperBase;
