/*
 * Marks the parameter FetchLinkedItemParameters reads as linked item type, int or enum.
 */
using System;
using Microsoft.AspNetCore.Mvc.Filters;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;

[AttributeUsage(AttributeTargets.Parameter)]
public sealed class LinkedItemTypeHelperAttribute : AttributeValueHelperBase;
