/*
 * Hands out SqlConnection and NpgsqlConnection objects for several databases, with each connection
 * string read from SecretsConnector when a ConnectionManager is constructed. GetDatahubConnection
 * creates and opens a new connection on every call, and the caller owns and closes it. The other
 * getters each cache one connection in a field of this manager: they create it on the first call
 * and reopen it when it is not open, so repeated calls on the same manager return the same object.
 * The caching is per manager object, not process-wide, and nothing in this class closes the cached
 * connections.
 */
using Npgsql;
using System.Data.SqlClient;
using VaultConnector;

namespace ValsaTor.Connections
{
    public class ConnectionManager
    {
        /// <summary>
        /// These are public fields, so outside code can read or replace a cached connection; a
        /// getter builds a new one only when its field is null.
        /// </summary>
        public SqlConnection ConsignorConnection;
        public SqlConnection ApportConnection;
        public SqlConnection ApportTestConnection;
        public SqlConnection C5Connection;
        public SqlConnection AsEmanagerConnection;
        public SqlConnection AsConnection;
        public SqlConnection AgrDwhConnection;
        NpgsqlConnection WebApiInstance;

        /// <summary>
        /// Every secret below is looked up on each construction, whichever getters are used later.
        /// </summary>
        string webApiDoDbConnString = SecretsConnector.GetSecretValue("WebAPI-DB-ConnectionString");
        string DatahubConnectionConString = SecretsConnector.GetSecretValue("Datahub-Master-ConnectionString");
        string ApportConnectionConString = SecretsConnector.GetSecretValue("Apport-ConnectionString");
        string ApportTestConnectionConString = SecretsConnector.GetSecretValue("Apport-Test-ConnectionString");
        string C5ConnectionConString = SecretsConnector.GetSecretValue("C5-ConnectionString");
        string AutostoreEmanagerConnString = SecretsConnector.GetSecretValue("Autostore-EWCS-ConnectionString");
        string AutostoreConnString = SecretsConnector.GetSecretValue("Autostore-ConnectionString");
        string AgrDwhConnString = SecretsConnector.GetSecretValue("Azure-DataWarehouse-AGR-ConnectionString");

        public ConnectionManager()
        {
        }

        public SqlConnection GetDatahubConnection()
        {
            SqlConnection conn = new SqlConnection(DatahubConnectionConString);
            conn.Open();
            return conn;
        }

        public SqlConnection GetAutostoreEmanagerConnection()
        {
            if (AsEmanagerConnection == null)
            {
                AsEmanagerConnection = new SqlConnection(AutostoreEmanagerConnString);
            }
            // Any state other than Open triggers Open. For example, after a caller closes the
            // returned connection, the next call reopens the same object rather than creating a
            // new one.
            if (AsEmanagerConnection.State != System.Data.ConnectionState.Open)
            {
                AsEmanagerConnection.Open();
            }
            return AsEmanagerConnection;
        }
        public SqlConnection GetAgrDwhConnection()
        {
            if (AgrDwhConnection == null)
            {
                AgrDwhConnection = new SqlConnection(AgrDwhConnString);
            }
            if (AgrDwhConnection.State != System.Data.ConnectionState.Open)
            {
                AgrDwhConnection.Open();
            }
            return AgrDwhConnection;
        }
        public SqlConnection GetAutostoreConnection()
        {
            if (AsConnection == null)
            {
                AsConnection = new SqlConnection(AutostoreConnString);
            }
            if (AsConnection.State != System.Data.ConnectionState.Open)
            {
                AsConnection.Open();
            }
            return AsConnection;
        }

        public SqlConnection GetApportConnection()
        {
            if (ApportConnection == null)
            {
                ApportConnection = new SqlConnection(ApportConnectionConString);
            }
            if (ApportConnection.State != System.Data.ConnectionState.Open)
            {
                ApportConnection.Open();
            }
            return ApportConnection;
        }
        public SqlConnection GetApportTestConnection()
        {
            if (ApportTestConnection == null)
            {
                ApportTestConnection = new SqlConnection(ApportTestConnectionConString);
            }
            if (ApportTestConnection.State != System.Data.ConnectionState.Open)
            {
                ApportTestConnection.Open();
            }
            return ApportTestConnection;
        }

        public SqlConnection GetC5Connection()
        {
            if (C5Connection == null)
            {
                C5Connection = new SqlConnection(C5ConnectionConString);
            }
            if (C5Connection.State != System.Data.ConnectionState.Open)
            {
                C5Connection.Open();
            }
            return C5Connection;
        }
        public NpgsqlConnection GetWebapiConnection()
        {
            string connString = webApiDoDbConnString;

            if (WebApiInstance == null)
            {
                WebApiInstance = new NpgsqlConnection(connString);
            }
            // Unlike the SQL Server getters, this one opens only on Closed, so a connection in any
            // other non-open state is returned as is.
            if (WebApiInstance.State == System.Data.ConnectionState.Closed)
            {
                WebApiInstance.Open();
            }
            return WebApiInstance;
        }
    }
}
