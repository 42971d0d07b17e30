/*
 * Wraps one SqlConnection held in a static field, so every C5Connection object in the process
 * shares one connection and its open state. The constructor creates that connection on first use,
 * choosing the test or production connection string, and opens it if it is closed. DoSelect,
 * DoExecuteNonQuery and GetC5Rownumber then run their commands on it. Dispose closes the shared
 * connection and clears the field, which affects every other C5Connection object, and the next
 * constructor call builds a fresh connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using VaultConnector;

namespace ValsaTor.Connections
{
    public class C5Connection : IDisposable
    {
        /// <summary>
        /// Static, so one value is shared by all instances; the constructor reads and replaces it
        /// under instanceLock, while the query methods and Dispose use it without taking the lock.
        /// </summary>
        static SqlConnection instance;
        /// <summary>
        /// Both secrets are looked up on every construction, although only one of them is used, and
        /// only when no shared connection exists yet.
        /// </summary>
        string connString = SecretsConnector.GetSecretValue("C5-ConnectionString");
        string connStringtest = SecretsConnector.GetSecretValue("C5-Test-ConnectionString");
        static readonly object instanceLock = new object();

        /// <summary>
        /// The test flag matters only when the shared connection is null. If a connection was
        /// already made with the other setting, it is reused as is: new C5Connection(true) after a
        /// production connection keeps using production until Dispose clears the field.
        /// </summary>
        public C5Connection(bool test = false)
        {
            lock (instanceLock)
            {
                if (test)
                {
                    if (instance == null)
                    {
                        instance = new SqlConnection(connStringtest);
                    }
                }
                else
                {

                    if (instance == null)
                    {
                        instance = new SqlConnection(connString);
                    }
                }
                // The shared connection is opened only when it is not open yet.
                if (instance.State == ConnectionState.Closed)
                {
                    instance.Open();
                }
            }
        }

        public string DbName
        {
            get
            {
                return "C5";
            }
        }
        /// <summary>
        /// Any exception, including one from a closed or cleared shared connection, turns into a
        /// null return. A query that matches no rows gives an empty DataTable instead.
        /// </summary>
        public DataTable DoSelect(string query, List<SqlParameter> parameters = null)
        {
            try
            {
                #region Prepare command
                SqlCommand cmd = new SqlCommand(query, instance);
                if (parameters != null)
                {
                    foreach (SqlParameter param in parameters)
                    {
                        cmd.Parameters.Add(param);
                    }
                }
                #endregion Prepare command

                #region "Execute Select and return DataTable"
                DataTable resultTable = new DataTable();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    resultTable.Load(reader);
                }
                #endregion "Execute Select and return DataTable"

                return resultTable;
            }
            catch (Exception)
            {
                return null;
            }

        }
        /// <summary>
        /// status is the row count from ExecuteNonQuery and message is "Ok" on success. On failure
        /// status stays 0 and message holds the exception text. Exceptions thrown while adding
        /// parameters happen outside the try, so they reach the caller.
        /// </summary>
        public int DoExecuteNonQuery(string query, out string message, List<SqlParameter> parameters = null)
        {
            int status = 0;
            message = "Ok";
            #region Prepare command
            SqlCommand cmd = new SqlCommand(query, instance);
            if (parameters != null)
            {
                foreach (SqlParameter param in parameters)
                {
                    cmd.Parameters.Add(param);
                }

            }
            #endregion
            #region "Execute NonQuery and return status"
            try
            {
                status = cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            #endregion "Execute NonQuery and return status"

            return status;
        }
        /// <summary>
        /// Acts on the static field, so disposing any one instance closes the connection for all
        /// the others.
        /// </summary>
        public void Dispose()
        {
            instance.Close();
            instance = null;
        }

        /// <summary>
        /// Gets the next C5 number from the ObjectCounter.
        /// </summary>
        /// <param name="dataset">The dataset to retrieve the number for, fx COOD for customer orders.</param>
        /// <returns>The number retrieved from the system.</returns>
        public int GetC5Rownumber(string dataset)
        {
            try
            {
                // Calls the stored procedure with an increment of 1 and the requested dataset as
                // parameters.
                string query = "EXEC [dbo].[sp_xal_seqno] @increment = 1,@dataset = @dataset";
                SqlCommand cmd = new SqlCommand(query, instance);
                // A null dataset is sent as an empty string rather than as a database NULL.
                cmd.Parameters.Add("@dataset", SqlDbType.NVarChar).Value = dataset ?? string.Empty;
                // The scalar is cast straight to int, so a null or non-int result throws. The
                // catch passes every exception on to the caller.
                return (int)cmd.ExecuteScalar();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
