// Stand-in for the data layer of the CMS 3.0 API (connections, queries, transactions), on SQLite
// through Mono.Data.Sqlite. One open connection is kept per connection string and shared by all
// callers, so a transaction opened on it covers every write made while it is open.
using System;
using System.Collections.Generic;
using System.Data;
using Mono.Data.Sqlite;

using CMS.IDataConnectionLibrary;

namespace CMS.IDataConnectionLibrary
{
    /// <summary>Kind of a query text.</summary>
    public enum QueryTypeEnum
    {
        SQLQuery = 0,
        StoredProcedure = 1
    }


    /// <summary>Connection to one database.</summary>
    public interface IDataConnection
    {
        string ConnectionString { get; }
        void Open();
        void Close();
        void BeginTransaction();
        void CommitTransaction();
        void RollbackTransaction();
        DataSet ExecuteQuery(string queryText, object[,] parameters, QueryTypeEnum queryType);
        int ExecuteNonQuery(string queryText, object[,] parameters);
        object ExecuteScalar(string queryText, object[,] parameters);
    }
}


namespace CMS.SettingsProvider
{
    /// <summary>
    /// Shared SQLite connection for one connection string ("Data Source=&lt;file&gt;").
    /// </summary>
    internal class SqliteDataConnection : IDataConnection
    {
        private static readonly Dictionary<string, SqliteDataConnection> mConnections = new Dictionary<string, SqliteDataConnection>();

        private readonly SqliteConnection mConnection;
        private SqliteTransaction mTransaction;

        private SqliteDataConnection(string connectionString)
        {
            ConnectionString = connectionString;
            mConnection = new SqliteConnection(connectionString);
            mConnection.Open();
            using (SqliteCommand cmd = new SqliteCommand("PRAGMA busy_timeout = 10000", mConnection))
            {
                cmd.ExecuteNonQuery();
            }
        }

        public string ConnectionString { get; private set; }


        /// <summary>Returns the shared connection for the given connection string.</summary>
        public static SqliteDataConnection Get(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new InvalidOperationException("[SqlHelperClass]: No connection string is set.");
            }
            lock (mConnections)
            {
                SqliteDataConnection conn;
                if (!mConnections.TryGetValue(connectionString, out conn))
                {
                    conn = new SqliteDataConnection(connectionString);
                    mConnections[connectionString] = conn;
                }
                return conn;
            }
        }


        /// <summary>The shared connection stays open; Open and Close only mark its use.</summary>
        public void Open()
        {
        }


        public void Close()
        {
            if (mTransaction != null)
            {
                RollbackTransaction();
            }
        }


        public void BeginTransaction()
        {
            if (mTransaction != null)
            {
                throw new InvalidOperationException("[IDataConnection.BeginTransaction]: A transaction is already open.");
            }
            mTransaction = mConnection.BeginTransaction();
        }


        public void CommitTransaction()
        {
            if (mTransaction != null)
            {
                mTransaction.Commit();
                mTransaction.Dispose();
                mTransaction = null;
            }
        }


        public void RollbackTransaction()
        {
            if (mTransaction != null)
            {
                mTransaction.Rollback();
                mTransaction.Dispose();
                mTransaction = null;
            }
        }


        private SqliteCommand CreateCommand(string queryText, object[,] parameters)
        {
            SqliteCommand cmd = new SqliteCommand(queryText, mConnection, mTransaction);
            if (parameters != null)
            {
                for (int i = 0; i < parameters.GetLength(0); i++)
                {
                    object value = parameters[i, 1];
                    if (value is Guid)
                    {
                        value = value.ToString();
                    }
                    cmd.Parameters.AddWithValue((string)parameters[i, 0], value ?? DBNull.Value);
                }
            }
            return cmd;
        }


        public DataSet ExecuteQuery(string queryText, object[,] parameters, QueryTypeEnum queryType)
        {
            if (queryType != QueryTypeEnum.SQLQuery)
            {
                throw new NotSupportedException("[IDataConnection.ExecuteQuery]: SQLite has no stored procedures.");
            }
            DataSet ds = new DataSet();
            using (SqliteCommand cmd = CreateCommand(queryText, parameters))
            using (SqliteDataAdapter adapter = new SqliteDataAdapter(cmd))
            {
                adapter.Fill(ds);
            }
            return ds;
        }


        public int ExecuteNonQuery(string queryText, object[,] parameters)
        {
            using (SqliteCommand cmd = CreateCommand(queryText, parameters))
            {
                return cmd.ExecuteNonQuery();
            }
        }


        public object ExecuteScalar(string queryText, object[,] parameters)
        {
            using (SqliteCommand cmd = CreateCommand(queryText, parameters))
            {
                return cmd.ExecuteScalar();
            }
        }
    }


    /// <summary>Database access of the CMS API.</summary>
    public static class SqlHelperClass
    {
        /// <summary>Connection string of the CMS database (the target).</summary>
        public static string ConnectionString { get; set; }


        /// <summary>Returns the connection for the given connection string.</summary>
        public static IDataConnection GetConnection(string connectionString)
        {
            return SqliteDataConnection.Get(connectionString);
        }


        /// <summary>Returns the connection to the CMS database.</summary>
        public static IDataConnection GetConnection()
        {
            return GetConnection(ConnectionString);
        }


        /// <summary>Runs a query on the given connection.</summary>
        public static DataSet ExecuteQuery(string queryText, object[,] parameters, QueryTypeEnum queryType, IDataConnection connection)
        {
            return connection.ExecuteQuery(queryText, parameters, queryType);
        }
    }
}


namespace CMS.DataEngine
{
    /// <summary>General connection wrapper around the data connection.</summary>
    public class GeneralConnection
    {
        public GeneralConnection(IDataConnection dataConnection)
        {
            DataConnection = dataConnection;
        }

        public IDataConnection DataConnection { get; private set; }
    }


    /// <summary>Gives the connection to the CMS database.</summary>
    public static class ConnectionHelper
    {
        public static GeneralConnection GetConnection()
        {
            return new GeneralConnection(CMS.SettingsProvider.SqlHelperClass.GetConnection());
        }
    }
}
