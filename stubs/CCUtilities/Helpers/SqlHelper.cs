// Stand-in for CCUtilities.Helpers.SqlHelper (company helper library): runs the given SQL on the
// connection it is handed, opening it when closed and closing it again when it opened it.
using System.Data;
using System.Data.SqlClient;
using Npgsql;

namespace CCUtilities.Helpers
{
    public static class SqlHelper
    {
        public static DataTable GetDataTableMsSql(string sql, SqlConnection connection, List<SqlParameter> parameters = null)
        {
            return Run(connection, () =>
            {
                using var command = MsSqlCommand(sql, connection, parameters);
                var table = new DataTable();
                new SqlDataAdapter(command).Fill(table);
                return table;
            });
        }

        public static int ExecuteNonQueryMsSql(string sql, SqlConnection connection, List<SqlParameter> parameters = null)
        {
            return Run(connection, () =>
            {
                using var command = MsSqlCommand(sql, connection, parameters);
                return command.ExecuteNonQuery();
            });
        }

        public static object ExecuteScalarMsSql(string sql, SqlConnection connection, List<SqlParameter> parameters = null)
        {
            return Run(connection, () =>
            {
                using var command = MsSqlCommand(sql, connection, parameters);
                return command.ExecuteScalar();
            });
        }

        public static DataTable GetDataTableNpgSql(string sql, NpgsqlConnection connection, List<NpgsqlParameter> parameters = null)
        {
            return Run(connection, () =>
            {
                using var command = NpgSqlCommand(sql, connection, parameters);
                var table = new DataTable();
                new NpgsqlDataAdapter(command).Fill(table);
                return table;
            });
        }

        public static int ExecuteNonQueryNpgSql(string sql, NpgsqlConnection connection, List<NpgsqlParameter> parameters = null)
        {
            return Run(connection, () =>
            {
                using var command = NpgSqlCommand(sql, connection, parameters);
                return command.ExecuteNonQuery();
            });
        }

        private static SqlCommand MsSqlCommand(string sql, SqlConnection connection, List<SqlParameter> parameters)
        {
            var command = new SqlCommand(sql, connection);
            // A parameter object belongs to one command, so each run gets its own copy.
            parameters?.ForEach(p => command.Parameters.Add(((ICloneable)p).Clone()));
            return command;
        }

        private static NpgsqlCommand NpgSqlCommand(string sql, NpgsqlConnection connection, List<NpgsqlParameter> parameters)
        {
            var command = new NpgsqlCommand(sql, connection);
            parameters?.ForEach(p => command.Parameters.Add(p.Clone()));
            return command;
        }

        private static T Run<T>(IDbConnection connection, Func<T> work)
        {
            bool opened = connection.State != ConnectionState.Open;
            if (opened)
            {
                connection.Open();
            }

            try
            {
                return work();
            }
            finally
            {
                if (opened)
                {
                    connection.Close();
                }
            }
        }
    }
}
