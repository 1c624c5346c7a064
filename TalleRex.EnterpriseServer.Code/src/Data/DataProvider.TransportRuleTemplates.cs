using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.Data
{
    // The global transport-rule templates' table of Migration 4852; no TalleRex.EnterpriseServer.DataBase procedure reads or writes it, so these are
    // parameterized SQL over its columns.
    public partial class DataProvider
    {
        private const string GlobalTransportRuleTemplateColumns = "Id, Name, Comments, Priority, Enabled, UseAsDefaultForCustomers, RuleJson";

        public List<GlobalExchangeOnlineTransportRuleTemplateDbModel> GetGlobalExchangeOnlineTransportRuleTemplates()
        {
            var reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text,
                "SELECT " + GlobalTransportRuleTemplateColumns + " FROM dbo.GlobalExchangeOnlineTransportRuleTemplates ORDER BY Priority, Id");
            return ObjectUtils.CreateListFromDataReader<GlobalExchangeOnlineTransportRuleTemplateDbModel>(reader);
        }

        public GlobalExchangeOnlineTransportRuleTemplateDbModel GetGlobalExchangeOnlineTransportRuleTemplate(int id)
        {
            var reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text,
                "SELECT " + GlobalTransportRuleTemplateColumns + " FROM dbo.GlobalExchangeOnlineTransportRuleTemplates WHERE Id = @Id",
                new SqlParameter("@Id", id));
            return ObjectUtils.FillObjectFromDataReader<GlobalExchangeOnlineTransportRuleTemplateDbModel>(reader);
        }

        public int AddGlobalExchangeOnlineTransportRuleTemplate(GlobalExchangeOnlineTransportRuleTemplateDbModel template)
        {
            var id = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text,
                "INSERT INTO dbo.GlobalExchangeOnlineTransportRuleTemplates (Name, Comments, Priority, Enabled, UseAsDefaultForCustomers, RuleJson) " +
                "VALUES (@Name, @Comments, @Priority, @Enabled, @UseAsDefaultForCustomers, @RuleJson); SELECT CAST(SCOPE_IDENTITY() AS int)",
                GlobalTransportRuleTemplateParameters(template));
            return ToValue<int>(id);
        }

        public void UpdateGlobalExchangeOnlineTransportRuleTemplate(GlobalExchangeOnlineTransportRuleTemplateDbModel template)
        {
            var parameters = new List<SqlParameter>(GlobalTransportRuleTemplateParameters(template)) { new SqlParameter("@Id", template.Id) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text,
                "UPDATE dbo.GlobalExchangeOnlineTransportRuleTemplates SET Name = @Name, Comments = @Comments, Priority = @Priority, Enabled = @Enabled, " +
                "UseAsDefaultForCustomers = @UseAsDefaultForCustomers, RuleJson = @RuleJson WHERE Id = @Id", parameters.ToArray());
        }

        public void DeleteGlobalExchangeOnlineTransportRuleTemplate(int id)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text,
                "DELETE FROM dbo.GlobalExchangeOnlineTransportRuleTemplates WHERE Id = @Id", new SqlParameter("@Id", id));
        }

        public ExchangeMailboxRule GetExchangeOnlineMailboxRuleAutomatic(int itemId, int mailboxRuleId)
        {
            var rule = GetExchangeMailboxRule(mailboxRuleId);
            return rule != null && rule.ItemId == itemId ? rule : null;
        }

        public void UpdateExchangeAccountType(int accountId, int accountType, bool isO365Account)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text,
                "UPDATE dbo.ExchangeAccounts SET AccountType = @AccountType, IsO365Account = @IsO365Account WHERE AccountID = @AccountID",
                new SqlParameter("@AccountType", accountType), new SqlParameter("@IsO365Account", isO365Account), new SqlParameter("@AccountID", accountId));
        }

        private static SqlParameter[] GlobalTransportRuleTemplateParameters(GlobalExchangeOnlineTransportRuleTemplateDbModel template)
        {
            return new[]
            {
                new SqlParameter("@Name", (object)template.Name ?? global::System.DBNull.Value),
                new SqlParameter("@Comments", (object)template.Comments ?? global::System.DBNull.Value),
                new SqlParameter("@Priority", template.Priority),
                new SqlParameter("@Enabled", template.Enabled),
                new SqlParameter("@UseAsDefaultForCustomers", template.UseAsDefaultForCustomers),
                new SqlParameter("@RuleJson", (object)template.RuleJson ?? global::System.DBNull.Value),
            };
        }
    }
}
