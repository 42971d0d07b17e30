/*
 * Copies translation data into the staging database. It asks a LasernetFactory built from the
 * given client state for all translation sources. It writes each source row and then each of that
 * source's target rows through SqlHelper, and finally polls a shared counter of unfinished inserts
 * until it drops to zero. Each insert method raises the counter before its database call and
 * lowers it after. Both run their work synchronously and then return an already completed task.
 */
using ValsaTor.BC.FactoryClasses;
using ValsaTor.Helpers;
using ValsaTor.Wms.Models.BC;
using ValsaTor.Wms.ToApport.T1;
using ValsaTor.Wms;
using LanriNia.Helpers;
using ClosedXML.Excel;
using CsvHelper;
using MongoDB.Bson;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using RabbitMQ.Client;
using Serilog;
using System.Data.SqlClient;
using System.Xml.Serialization;
using VaultConnector;
using LanriNia;
using ValsaTor.Lasernet.Models;
using System.Resources;
using System;
using System.Collections.Generic;
using ValsaTor.BC;
using System.Threading.Tasks;
namespace ValsaTor.Lasernet
{
    public class LasernetBroker
    {
        /// <summary>
        /// Count of insert calls that have started but not finished; both insert methods change it
        /// and the wait loop in RetrieveTranslations reads it.
        /// </summary>
        private int _ongoingInserts = 0;
        public LasernetBroker()
        {

        }
        /// <summary>
        /// clientstate is handed to the factory unchanged; entries.value holds the sources, and
        /// each source carries its own translationTargets list.
        /// </summary>
        public async Task RetrieveTranslations(string clientstate)
        {
            var factory = new LasernetFactory(clientstate);
            var entries = factory.RetrieveTranslations();
            foreach (var entry in entries.value)
            {
                // In each pass the source row is written before the rows of its targets.
                InsertTranslationSourceEntry(entry);
                foreach (var target in entry.translationTargets)
                {
                    InsertTranslationSourceTargetEntry(target);
                }
            }
            // The inserts above finish before they return, so the counter is usually zero here and
            // the loop ends at once; otherwise it re-checks every second.
            while (_ongoingInserts>0)
            {
                await Task.Delay(1000);
            }
        }

        /// <summary>
        /// Writes one source row, passing the id, description and text as SQL parameters so the
        /// values need no quoting.
        /// </summary>
        private Task InsertTranslationSourceEntry(BC.Models.Responses.PrilaLinTranslationSource translationSource)
        {
            _ongoingInserts++;
            Console.WriteLine("Inserting source entry for "+translationSource.sourceText);
            string sql = @"INSERT INTO [DatahubStaging].[bc_stg].[PrilaLinTranslationSources]
                                            ([BCID]
                                            ,[Description]
                                            ,[SourceText])
                                            VALUES
                                            (@bcId
                                            ,@description
                                            ,@sourceText )";
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@bcId", translationSource.id));
            parameters.Add(new SqlParameter("@description", translationSource.description));
            parameters.Add(new SqlParameter("@sourceText", translationSource.sourceText));
            SqlHelper.ExecuteNonQueryMsSql(sql, ConnectionManager.GetDatahubConnection(), parameters);
            _ongoingInserts--;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Writes one target row; the parent key comes from the target's own sourceSystemId field,
        /// not from the source being iterated in RetrieveTranslations.
        /// </summary>
        private Task InsertTranslationSourceTargetEntry(BC.Models.Responses.PrilaLinTranslationTarget translationTarget)
        {
            _ongoingInserts++;
            Console.WriteLine("Inserting target entry for " + translationTarget.targetText + ", languagecode "+translationTarget.languageCode);
            string sql = @"INSERT INTO [DatahubStaging].[bc_stg].[PrilaLinTranslationSourceTargets]
                                            ([PrilaLinTranslationSources_BCID]
                                            ,[BCID]
                                            ,[LanguageCode]
                                            ,[TargetText])
                                            VALUES
                                            (@sourceBcId
                                            ,@bcId
                                            ,@languageCode
                                            ,@targetText )";
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@sourceBcId", translationTarget.sourceSystemId));
            parameters.Add(new SqlParameter("@bcId", translationTarget.id));
            parameters.Add(new SqlParameter("@languageCode", translationTarget.languageCode));
            parameters.Add(new SqlParameter("@targetText", translationTarget.targetText));
            SqlHelper.ExecuteNonQueryMsSql(sql, ConnectionManager.GetDatahubConnection(), parameters);
            _ongoingInserts--;
            return Task.CompletedTask;
        }
    }
}
