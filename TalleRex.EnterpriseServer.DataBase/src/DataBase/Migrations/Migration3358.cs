/*
 * Reruns Migration3353's template upsert unchanged under version 3358; Down still throws.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3358, "Update the RequestForItemViewLetter mail template")]
	public class Migration3358 : Migration3353
	{
	}
}
