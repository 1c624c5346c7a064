/*
 * Entity Framework Core context base that adds nothing to the default model building.
 */
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Data {
	public class DbContext : Microsoft.EntityFrameworkCore.DbContext {
		protected override void OnModelCreating(ModelBuilder modelBuilder) {
			base.OnModelCreating(modelBuilder);
		} 
	}
}
