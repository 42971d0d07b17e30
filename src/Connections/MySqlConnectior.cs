/*
 * Runs MySQL commands on a connection passed in by the caller. Each call opens the connection if
 * needed and closes it again when the call finishes, whether or not it was open beforehand. Errors
 * are logged through Logging and swallowed, so failures come back as null or 0.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ValsaTor.Connections
{
    public class MySqlConnectior
    {
        MySqlConnection conn;
        /// <summary>
        /// Keeps the caller's connection object; the caller still owns it, but every query method
        /// leaves it closed when it returns.
        /// </summary>
        public MySqlConnectior(MySqlConnection connection)
        {
            conn = connection;
        }
        public DataTable DoSelect(string query, List<MySqlParameter> parameters = null)
        {
            try
            {
                MySqlCommand cmd = new MySqlCommand()
                {
                    Connection = conn,
                    CommandText = query
                };
                if (parameters != null)
                {
                    cmd.Parameters.AddRange(parameters.ToArray());
                }
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                var dt = new DataTable();
                // DataTable.Load reads all rows before the connection is closed on the next line,
                // so the returned table does not need the connection.
                dt.Load(cmd.ExecuteReader());
                conn.Close();
                return dt;
            }
            catch (Exception ex)
            {
                Logging.GetInstance().LogError("MySql error: " + ex.Message, "");
                // Leaves the connection closed after a failure, the same as after a successful
                // call.
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            // Null means failure; a successful query with no rows returns an empty table instead.
            return null;
        }
        public object DoExecuteScalar(string query, List<MySqlParameter> parameters = null)
        {
            try
            {
                MySqlCommand cmd = new MySqlCommand()
                {
                    Connection = conn,
                    CommandText = query
                };
                if (parameters != null)
                {
                    cmd.Parameters.AddRange(parameters.ToArray());
                }
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                var result = cmd.ExecuteScalar();
                conn.Close();
                return result;
            }
            catch (Exception ex)
            {
                Logging.GetInstance().LogError("MySql error: " + ex.Message, "");
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            // Null is returned both on failure and when ExecuteScalar finds no row to read a value
            // from.
            return null;
        }
        public int DoExecuteNonQuery(string query, List<MySqlParameter> parameters = null)
        {
            try
            {
                MySqlCommand cmd = new MySqlCommand()
                {
                    Connection = conn,
                    CommandText = query
                };
                if (parameters != null)
                {
                    cmd.Parameters.AddRange(parameters.ToArray());
                }
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                int rowsAffected = cmd.ExecuteNonQuery();
                conn.Close();

                return rowsAffected;

            }
            catch (Exception ex)
            {
                Logging.GetInstance().LogError("MySql error: " + ex.Message, "");
                if (conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            // A failure returns 0, the same value as a statement that changed no rows, so the log
            // entry is the only sign of the error.
            return 0;
        }
    }
}
