/*
 * Runs PostgreSQL commands against the web API database. Every call builds a brand-new
 * NpgsqlConnection from the stored connection string, opens it, runs one command and closes it.
 * Nothing is shared between calls; the object holds only the connection string. The three query
 * methods differ on errors: DoSelect logs and returns null, DoExecuteScalar logs and rethrows, and
 * DoExecuteNonQuery rethrows without logging.
 */
using Npgsql;
using NpgsqlTypes;
using System;
using System.Collections.Generic;
using System.Data;
using VaultConnector;

namespace ValsaTor.Connections
{
    public class WebapiConnection : IDisposable
    {
        /// <summary>
        /// Read once per WebapiConnection object; getOnpremConnection reuses this string for every
        /// new connection.
        /// </summary>
        string webApiDoDbConnString = SecretsConnector.GetSecretValue("WebApi-DB-ConnectionString");

        public WebapiConnection()
        {
        }

        public DataTable DoSelect(string query, List<NpgsqlParameter>? parameters = null)
        {
            NpgsqlConnection conn = getOnpremConnection();
            try
            {
                // The connection from getOnpremConnection is always new and therefore closed, so
                // this check always ends in Open.
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                NpgsqlCommand cmd = new NpgsqlCommand(query, conn);
                // Only selects get a 120-second timeout; the scalar and non-query commands keep
                // the provider default.
                cmd.CommandTimeout = 120;
                if (parameters != null)
                {
                    foreach (NpgsqlParameter param in parameters)
                    {
                        cmd.Parameters.Add(param);
                    }
                }
                DataTable resultTable = new DataTable();
                // Load consumes every row before the connection is closed, so the returned table
                // stays usable afterwards.
                resultTable.Load(cmd.ExecuteReader(CommandBehavior.Default));

                conn.Close();

                return resultTable;

            }
            catch (Exception ex)
            {
                Logging.GetInstance().LogError("Postgresql error (DO) :" + ex.Message, "");
                conn.Close();
                return null;
            }
        }

        public object DoExecuteScalar(string query, List<NpgsqlParameter> parameters = null)
        {
            NpgsqlConnection conn = getOnpremConnection();
            try
            {
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                NpgsqlCommand cmd = new NpgsqlCommand(query, conn);
                if (parameters != null)
                {
                    foreach (NpgsqlParameter param in parameters)
                    {
                        cmd.Parameters.Add(param);
                    }
                }
                var result = cmd.ExecuteScalar();
                conn.Close();

                return result;
            }
            catch (Exception ex)
            {
                Logging.GetInstance().LogError("Postgresql error (DO) :" + ex.Message, "");
                conn.Close();
                // Rethrown after logging, so a failure reaches the caller instead of becoming a
                // null result.
                throw ex;
            }
        }
        public int DoExecuteNonQuery(string query, List<NpgsqlParameter> parameters = null)
        {
            NpgsqlConnection conn = getOnpremConnection();
            try
            {
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
                NpgsqlCommand cmd = new NpgsqlCommand(query, conn);
                if (parameters != null)
                {
                    foreach (NpgsqlParameter param in parameters)
                    {
                        cmd.Parameters.Add(param);
                    }
                }
                int result = cmd.ExecuteNonQuery();
                conn.Close();
                return result;
            }
            catch (Exception ex)
            {
                conn.Close();
                throw ex;
            }
        }
        /// <summary>
        /// Empty because each method opens and closes its own connection, so this object holds no
        /// connection to release.
        /// </summary>
        public void Dispose()
        {
        }
        /// <summary>
        /// Gets a new connection for the web API database.
        /// </summary>
        /// <returns>A connection for a database</returns>
        NpgsqlConnection getOnpremConnection()
        {
            // The local starts as null on every call, so the check always passes and each call
            // returns a new, unopened connection.
            NpgsqlConnection instance = null;
            string connString = webApiDoDbConnString;
            if (instance == null)
            {
                instance = new NpgsqlConnection(connString);
            }
            return instance;
        }
    }
}
