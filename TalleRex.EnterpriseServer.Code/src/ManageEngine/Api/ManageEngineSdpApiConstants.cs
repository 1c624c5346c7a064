/*
 * Operator phrases for building ManageEngine SDP API conditions, grouped into condition operators
 * and logical operators.
 */
namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api
{
	public static class ManageEngineSdpApiConstants
	{
		/// <summary>
		/// The fields are static readonly rather than const, so they cannot appear in switch case
		/// labels or attribute arguments.
		/// </summary>
		public static class ConditionOperator
		{
			public static readonly string Equals = "is";
			public static readonly string NotEqual = "is not";
			public static readonly string GreaterThan = "greater than";
			public static readonly string GreaterThanOrEqual = "greater or equal";
			public static readonly string LessThan = "lesser than";
			public static readonly string LessThanOrEqual = "lesser or equal";
			/// <summary>
			/// Range and NotInRange are the between pair.
			/// </summary>
			public static readonly string Range = "between";
			public static readonly string NotInRange = "not between";
			public static readonly string StartsWith = "starts with";
			public static readonly string EndsWith = "ends with";
			public static readonly string Contains = "contains";
			public static readonly string NotContains = "not contains";
		}

		/// <summary>
		/// Both values are lowercase words.
		/// </summary>
		public static class LogicalOperator
		{
			public static readonly string Or = "or";
			public static readonly string And = "and";
		}
	}
}
