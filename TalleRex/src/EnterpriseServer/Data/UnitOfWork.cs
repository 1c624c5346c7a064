/*
 * Opens one SQL Server connection with DataProviderBase.ConnectionString and starts a transaction
 * on it at construction. Callers run commands through Transaction, then call Commit or Rollback.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace TalleRex.EnterpriseServer.Data
{
    public class UnitOfWork : IDisposable
    {
        private readonly SqlConnection _connection;
        private readonly SqlTransaction _transaction;
        public SqlTransaction Transaction
        {
            get { return _transaction; }
        }

        public UnitOfWork(IsolationLevel isolationLevel)
        {
            _connection = new SqlConnection(DataProviderBase.ConnectionString);
            _connection.Open();
            // The connection stays open from here until Dispose, whether or not Commit or Rollback
            // is called.
            _transaction = _connection.BeginTransaction(isolationLevel);
        }

        public void Commit()
        {
            _transaction.Commit();
        }

        public void Rollback()
        {
            _transaction.Rollback();
        }

        public void Dispose()
        {
            _connection?.Dispose();
            _transaction?.Dispose();
        }
    }
}
