/*
 * Lists the MCP tools defined in the assembly that holds esBotServiceController, for any
 * authenticated caller. Reflection finds types marked McpServerToolType and their methods marked
 * McpServerTool, builds one McpToolDetail per method and caches the list on first use. The three
 * endpoints only read that cache: as summaries, as a single lookup by name, or as a count.
 */
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ModelContextProtocol.Server;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Controllers
{
	[Authorize]
	[Route("[controller]/[action]")]
	public class esMCPController : ControllerBase
	{
		/// <summary>
		/// Only these assemblies are scanned, so a tool type in any other assembly is never listed.
		/// </summary>
		private static readonly Assembly[] ToolAssemblies = new[]
		{
			typeof(esBotServiceController).Assembly
		};

		/// <summary>
		/// Lazy defaults to thread-safe single execution, so the scan runs once per process on the
		/// first request and later changes to tool types are not picked up. If the scan throws, the
		/// exception is cached and rethrown on every later access.
		/// </summary>
		private static readonly Lazy<List<McpToolDetail>> CachedTools =
			new Lazy<List<McpToolDetail>>(ScanToolsFromAssemblies);

		[AiExposed]
		[HttpPost]
		[UnrestrictedAccess("Read-only MCP tool metadata discovery for authenticated users")]
		public List<McpToolInfo> GetAvailableTools()
		{
			// Drops the parameter lists and keeps the scan order.
			return CachedTools.Value
				.Select(t => new McpToolInfo
				{
					Name = t.Name,
					Description = t.Description,
					Category = t.Category
				})
				.ToList();
		}

		[HttpPost]
		[UnrestrictedAccess("Read-only MCP tool detail discovery for authenticated users")]
		[AiExposed]
		public McpToolDetail GetToolDetails(string toolName)
		{
			// The match ignores case and takes the first hit, so when two tools share a name only
			// the first can be reached here. An unknown name returns null.
			return CachedTools.Value.FirstOrDefault(t =>
				string.Equals(t.Name, toolName, StringComparison.OrdinalIgnoreCase));
		}

		[HttpPost]
		[UnrestrictedAccess("Read-only MCP tool count for authenticated users")]
		[AiExposed]
		public int GetToolCount()
		{
			return CachedTools.Value.Count;
		}

		private static List<McpToolDetail> ScanToolsFromAssemblies()
		{
			var tools = new List<McpToolDetail>();
			var toolTypes = ToolAssemblies
				.SelectMany(a => a.GetTypes())
				.Where(t => t.GetCustomAttribute<McpServerToolTypeAttribute>() != null);

			foreach (var type in toolTypes)
			{
				// Public instance methods inherited from base types also qualify if they carry the
				// tool attribute.
				var methods = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
					.Where(m => m.GetCustomAttribute<McpServerToolAttribute>() != null);

				foreach (var method in methods)
				{
					var mcpAttr = method.GetCustomAttribute<McpServerToolAttribute>();
					var descAttr = method.GetCustomAttribute<DescriptionAttribute>();
					// A parameter whose default is null is reported with IsOptional true and a
					// null DefaultValue.
					var parameters = method.GetParameters()
						.Where(IsUserParameter)
						.Select(p => new McpToolParameterInfo
						{
							Name = p.Name,
							Type = GetFriendlyTypeName(p.ParameterType),
							Description = p.GetCustomAttribute<DescriptionAttribute>()?.Description,
							IsOptional = p.HasDefaultValue,
							DefaultValue = p.HasDefaultValue ? p.DefaultValue?.ToString() : null
						})
						.ToList();

					// Name falls back to the method name when the attribute gives none. Category
					// removes every occurrence of "Tools" from the type name, so UserTools becomes
					// User.
					tools.Add(new McpToolDetail
					{
						Name = mcpAttr.Name ?? method.Name,
						Description = descAttr?.Description,
						Category = type.Name.Replace("Tools", ""),
						Parameters = parameters
					});
				}
			}

			return tools;
		}

		private static bool IsUserParameter(ParameterInfo parameter)
		{
			var parameterType = parameter.ParameterType;
			// Interface-typed parameters and SecurityContext parameters are left out of the
			// listing. Every other parameter is kept.
			return !parameterType.IsInterface && parameterType != typeof(SecurityContext);
		}

		private static string GetFriendlyTypeName(Type type)
		{
			if (type == typeof(string)) return "string";
			if (type == typeof(int)) return "int";
			if (type == typeof(long)) return "long";
			if (type == typeof(bool)) return "bool";
			if (type == typeof(double)) return "double";
			if (type == typeof(decimal)) return "decimal";
			if (type == typeof(DateTime)) return "DateTime";
			if (type == typeof(byte[])) return "byte[]";
			// Arrays recurse on the element type: int?[] resolves its element to "int?" and then
			// appends "[]".
			if (type.IsArray) return GetFriendlyTypeName(type.GetElementType()) + "[]";
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
				return GetFriendlyTypeName(Nullable.GetUnderlyingType(type)) + "?";
			// Any other type falls back to its bare CLR name, so List<string> appears as "List`1".
			return type.Name;
		}
	}
}
