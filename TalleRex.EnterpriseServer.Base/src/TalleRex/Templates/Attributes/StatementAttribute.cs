/*
 * Serializable statement description whose DataMember names map to short member names;
 * PropertyType and PropertyValue carry none.
 */
using System.Runtime.Serialization;

namespace TalleRex.Templates.Attributes;

public class StatementAttribute
	: Attribute
{
	/// <summary>
	/// Starts Items and Logics as empty lists so callers can add to them without null checks.
	/// </summary>
	public StatementAttribute()
	{
		Items = new List<StatementAttribute>();
		Logics = new List<StatementLogicAttribute>();
	}

	[DataMember(Name = "name")]
	public string? PropertyName { get; set; }

	[DataMember(Name = "title")]
	public string? DisplayName { get; set; }

	public Type? PropertyType { get; set; }

	[DataMember(Name = "type")]
	public string Type { get; set; }

	[DataMember(Name = "items")]
	public IList<StatementAttribute> Items { get; set; }

	public object? PropertyValue { get; set; }

	/// <summary>
	/// Gets or sets the related logic attributes of the statement.
	/// </summary>
	[DataMember(Name = "logics")]
	public IList<StatementLogicAttribute>? Logics { get; set; }
}
