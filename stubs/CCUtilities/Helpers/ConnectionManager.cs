// Stand-in for CCUtilities.Helpers.ConnectionManager (company helper library): new connections
// built from the same vault secrets that ValsaTor.Connections.ConnectionManager reads, and the
// store of the rule sets.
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

        /// <summary>
        /// The rule sets are rows of [CCTools].[Prio].[RuleSets], beside the Apport prio logs, on
        /// the Datahub server.
        /// </summary>
        public static CCUtilities.RulesEngine.RuleSetCollectionStoreResolver GetRuleSetCollectionStoreResolver()
        {
            return new CCUtilities.RulesEngine.RuleSetCollectionStoreResolver(GetDatahubConnection, "[CCTools].[Prio].[RuleSets]");
        }
    }
}
