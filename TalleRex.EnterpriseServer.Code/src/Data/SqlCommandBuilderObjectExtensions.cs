namespace TalleRex.EnterpriseServer.Code.Data
{
	/// <summary>
	/// The short form the data providers write for a statement over one object's values:
	/// <c>new { id }.GetCommand(sql)</c> is <c>new SqlCommandBuilder().AddObject(new { id }).GetCommand(sql)</c>.
	/// </summary>
	public static class SqlCommandBuilderObjectExtensions
	{
		public static SqlCommandBuilder.Command GetCommand<T>(this T obj, string query) where T : class =>
			new SqlCommandBuilder().AddObject(obj).GetCommand(query);

		public static SqlCommandBuilder.Command GetProcedureCommand<T>(this T obj, string name) where T : class =>
			new SqlCommandBuilder().AddObject(obj).GetProcedureCommand(name);

		public static SqlCommandBuilder.Command GetUpdateCommand<T>(this T obj, string table, params string[] keys) where T : class =>
			new SqlCommandBuilder().AddObject(obj).GetUpdateCommand(table, keys);

		public static SqlCommandBuilder.Command GetSelectCommand<T>(this T obj, string table, params string[] keys) where T : class =>
			new SqlCommandBuilder().AddObject(obj).GetSelectCommand(table, keys);

		/// <summary>AzureDataProvider's name for AddObject: one parameter per property of the (anonymous) object.</summary>
		public static SqlCommandBuilder AddParameters<T>(this SqlCommandBuilder builder, T obj) => builder.AddObject(obj);
	}
}
