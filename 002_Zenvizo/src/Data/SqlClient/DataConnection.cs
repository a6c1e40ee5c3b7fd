/*
 * Owns a SqlConnection that is either built from a named configuration connection string or passed
 * in. It hands out commands bound to that connection, and disposes the connection once through
 * Dispose or the finalizer.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;

namespace Zenvizo.Data.SqlClient
{
    public class DataConnection: IDisposable
    {
        private SqlConnection connection;
        private bool disposed = false;

        public DataConnection(string connectionStringName)
        {
            // The connection is only created here, not opened. OpenConnection must run before any
            // command executes.
            string connectionString = ConfigurationManager.ConnectionStrings[connectionStringName].ConnectionString;
            this.connection = new SqlConnection();
            this.connection.ConnectionString = connectionString;
        }

        /// <summary>
        /// A connection passed in here is also disposed when this object is disposed.
        /// </summary>
        public DataConnection(SqlConnection connection)
        {
            this.connection = connection;
        }

        public void OpenConnection()
        {
            this.connection.Open();
        }

        public void CloseConnection()
        {
            this.connection.Close();         
        }

        public SqlCommand CreateCommand(string cmdText)
        {
            // Every command shares this one connection and uses whatever state it is in when it
            // runs.
            return new SqlCommand(cmdText, this.connection);
        }

        public SqlCommand CreateCommand(string cmdText, CommandType type)
        {
            SqlCommand cmd = CreateCommand(cmdText);
            cmd.CommandType = type;
            return cmd;
        }

        #region Cleanup Code

        public void Dispose()
        {
            DisposeUnmanagedResources();
            // Cleanup has already run, so the finalizer is suppressed to avoid a second pass.
            GC.SuppressFinalize(this);
        }

        ~DataConnection()
        {
            DisposeUnmanagedResources();
        }

        private void DisposeUnmanagedResources()
        {
            // The flag turns any second call, from Dispose or the finalizer, into a no-op.
            if (!disposed)
            {
                if (this.connection != null)
                {
                    this.connection.Dispose();
                    this.connection = null;
                }
                disposed = true;
            }
        }
        #endregion
    }
}
