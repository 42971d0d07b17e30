// Stand-in for CCUtilities.RulesEngine (company rules library): rule sets are rows of a SQL table
// (reached through the store resolver), loaded per input and output type and grouped into named
// collections. A rule set matches a document when each of its conditions (a property of the
// document and the values it may have) holds; a collection gives the result of its first match.
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using CCUtilities.Helpers;
using Newtonsoft.Json;

namespace CCUtilities.RulesEngine
{
    /// <summary>
    /// Where the rule set rows are kept: the connection to open and the table to read.
    /// </summary>
    public class RuleSetCollectionStoreResolver
    {
        private readonly Func<SqlConnection> connection;

        public RuleSetCollectionStoreResolver(Func<SqlConnection> connection, string table)
        {
            this.connection = connection;
            Table = table;
        }

        public string Table { get; }

        public SqlConnection GetConnection()
        {
            return connection();
        }
    }

    public class RulesEngine
    {
        private readonly RuleSetCollectionStoreResolver resolver;

        public RulesEngine(RuleSetCollectionStoreResolver resolver)
        {
            this.resolver = resolver;
        }

        /// <summary>
        /// One collection per collection name among the active rows for these types, its rule sets
        /// in sequence order. Conditions are a JSON object of property name to allowed values,
        /// the result is the JSON of the output type.
        /// </summary>
        public List<RuleSetCollection<TIn, TOut>> LoadCollections<TIn, TOut>()
        {
            string sql = $"SELECT [CollectionName], [RuleSetName], [Conditions], [Result] FROM {resolver.Table} " +
                "WHERE [InputType] = @inputType AND [OutputType] = @outputType AND [Active] = 1 ORDER BY [CollectionName], [Sequence]";
            DataTable rows = SqlHelper.GetDataTableMsSql(sql, resolver.GetConnection(), new List<SqlParameter>
            {
                new SqlParameter("@inputType", typeof(TIn).Name),
                new SqlParameter("@outputType", typeof(TOut).Name),
            });

            return rows.Rows.Cast<DataRow>()
                .GroupBy(row => row["CollectionName"].ToString())
                .Select(group => new RuleSetCollection<TIn, TOut>(group.Key, group.Select(row => new RuleSet<TIn, TOut>(
                    row["RuleSetName"].ToString(),
                    JsonConvert.DeserializeObject<Dictionary<string, string[]>>(row["Conditions"].ToString()),
                    JsonConvert.DeserializeObject<TOut>(row["Result"].ToString()))).ToList()))
                .ToList();
        }
    }

    public class RuleSetCollection<TIn, TOut>
    {
        public RuleSetCollection(string name, List<RuleSet<TIn, TOut>> ruleSets)
        {
            Name = name;
            RuleSets = ruleSets;
        }

        public string Name { get; }

        public List<RuleSet<TIn, TOut>> RuleSets { get; }

        /// <summary>
        /// The result of the first rule set that matches, or the default (null) when none does.
        /// </summary>
        public TOut EvaluateFirst(TIn document)
        {
            RuleSet<TIn, TOut> match = RuleSets.FirstOrDefault(ruleSet => ruleSet.Matches(document));
            return match == null ? default : match.Result;
        }
    }

    public class RuleSet<TIn, TOut>
    {
        public RuleSet(string name, Dictionary<string, string[]> conditions, TOut result)
        {
            Name = name;
            Conditions = conditions ?? new Dictionary<string, string[]>();
            Result = result;
        }

        public string Name { get; }

        public Dictionary<string, string[]> Conditions { get; }

        public TOut Result { get; }

        /// <summary>
        /// Every condition must hold: the property's text (empty for null) equals one of the
        /// allowed values, ignoring case. A rule set without conditions matches every document.
        /// </summary>
        public bool Matches(TIn document)
        {
            return Conditions.All(condition =>
            {
                PropertyInfo property = typeof(TIn).GetProperty(condition.Key);
                string value = property.GetValue(document)?.ToString() ?? "";
                return condition.Value.Any(allowed => string.Equals(allowed, value, StringComparison.OrdinalIgnoreCase));
            });
        }
    }
}
