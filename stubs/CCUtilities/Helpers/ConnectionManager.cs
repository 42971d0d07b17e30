// Stand-in for CCUtilities.Helpers.ConnectionManager (company helper library): new connections
// built from the same vault secrets that ValsaTor.Connections.ConnectionManager reads.
using System.Data.SqlClient;
using Npgsql;
using VaultConnector;

namespace CCUtilities.Helpers
{
    public static partial class ConnectionManager
    {
        public static SqlConnection GetDatahubConnection()
        {
            return new SqlConnection(SecretsConnector.GetSecretValue("Datahub-Master-ConnectionString"));
        }

        public static SqlConnection GetApportConnection()
        {
            return new SqlConnection(SecretsConnector.GetSecretValue("Apport-ConnectionString"));
        }

        public static NpgsqlConnection GetWebapiConnection()
        {
            return new NpgsqlConnection(SecretsConnector.GetSecretValue("WebAPI-DB-ConnectionString"));
        }
    }
}
