/*
 * Wraps one SQL Server connection and one local transaction: the constructor opens the connection
 * and begins the transaction at once, callers run commands through Connection and Transaction,
 * then call Commit or Rollback, and Dispose releases both. Commands on this connection must be
 * given Transaction, since SqlClient rejects commands without it while a local transaction is
 * pending.
 */
using System.Data;
using Microsoft.Data.SqlClient;
using System;

namespace TalleRex.EnterpriseServer.Data
{
    public class UnitOfWork : IDisposable
    {
        private readonly SqlConnection _connection;
        private readonly SqlTransaction _transaction;

        public SqlTransaction Transaction { get { return _transaction; } }

        public SqlConnection Connection { get { return _connection; } }

        /// <summary>On the given database; the new layer's data providers pass their own connection string.</summary>
        public UnitOfWork(string connectionString, IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
        {
            _connection = new SqlConnection(connectionString);
            _connection.Open();
            _transaction = _connection.BeginTransaction(isolationLevel);
        }

        /// <summary>
        /// Uses the shared connection string from DataProviderBase&lt;DataProviderBase&gt;.
        /// </summary>
        public UnitOfWork(IsolationLevel isolationLevel)
        {
            _connection = new SqlConnection(DataProviderBase<DataProviderBase>.ConnectionString);
            _connection.Open();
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
