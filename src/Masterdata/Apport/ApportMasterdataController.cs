/*
 * Pushes item master data from the datahub databases toward Apport by two routes. The queue route
 * adds recently modified, unblocked product-data rows to a transaction table and reads the queued
 * rows joined with item ids and Danish names. It looks each item up through ItemFactory, maps and
 * cleans it, writes it as an XML file into a configured listener folder, and deletes its queue
 * rows once the file is written. The full route sends mapped items directly through ApportService
 * for Production or Development, and after each successful send it clears the matching rows in
 * that environment's transaction table. Both routes try to drop unit-of-measure details that
 * repeat the EANs of the STK unit before sending.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ValsaTor.Common;
using ValsaTor.Helpers;
using ValsaTor.Wms_v2;
using ValsaTor.Wms.Models.ApportMasterdata;
using ValsaTor.BC;
using ValsaTor.BC.Models;
using ValsaTor.Wms;
using ValsaTor.Wms.Models.BC;
using ValsaTor.Wms.Mappers;
using ValsaTor.Wms.ToApport.T1;
using Serilog;
using VaultConnector;
using System.Xml.Serialization;
using System.IO;
using System.Data.SqlClient;
using System.Text;
using LanriNia.Helpers;
using MySql.Data.MySqlClient;
using System.Collections.Concurrent;

namespace ValsaTor.Masterdata.Apport
{
    public class ApportMasterdataController
    {
        public ApportMasterdataController()
        {

        }
        /// <summary>
        /// Processes only what is already queued in the transaction table; nothing new is queued
        /// first.
        /// </summary>
        public void UpdateApportFromDatahub()
        {
            NotifyApport(false);
        }
        /// <summary>
        /// Queues the items modified in the last deltaDays days, then processes the whole queue,
        /// including rows left over from earlier runs.
        /// </summary>
        public void UpdateApportFromDatahub(int deltaDays)
        {
            InsertTrasactionDataForItems(deltaDays);
            NotifyApport(false);
        }
        /// <summary>
        /// fullload is handed unchanged to AllItemsToApportFromDb; test switches both the service
        /// environment and the schema of the transaction table that is cleaned afterwards.
        /// </summary>
        public void UpdateAllItemFromDatahub(bool fullload, bool test)
        {
            DBFacade DB = new DBFacade(false);
            // One word names both the ApportService environment and the DatahubSubscriber schema,
            // e.g. test=true gives DatahubSubscriber.Development.TransactionTable.
            string qamodifier = "Production";
            if (test)
            {
                qamodifier = "Development";
            }
            var apportService = ApportService.CreateForEnvironment(qamodifier);

            foreach (var item in Wms_v2.Mappers.ApportMasterdataMapper.AllItemsToApportFromDb(fullload))
            {
                var res = false;
                try
                {
                    var cleanOutdoc = DoCleanupOfDuplicateEANcodesFromBC(item);
                    res = apportService.TrySendApportMessage(cleanOutdoc, out List<string> returndocs);
                }
                catch (Exception)
                {
                    // If the cleanup or the first send throws, the uncleaned item is sent once
                    // more; an exception from this second send is not caught and ends the whole
                    // loop.
                    res = apportService.TrySendApportMessage(item, out List<string> returndocs);
                }

                // Queue rows are removed only after a successful send, so items that fail stay
                // queued; the material is quote-escaped before it goes into the N'...' literal.
                if (res)
                {
                    DB.ExecuteNonQuery($"DELETE FROM DatahubSubscriber.{qamodifier}.TransactionTable where EntityKey=N'{EscapeSqlString(item.Material)}' and EntityType='Item' and RoutingKey='telegram.masterdata.inbound'", null, true);
                }
            }


        }

        /// <summary>
        /// allitems chooses between the queued candidates and every live item that has both Danish
        /// names.
        /// </summary>
        private void NotifyApport(bool allitems = false)
        {
            DBFacade DB = new DBFacade(false);
            ItemFactory itemFactory = new ItemFactory(StaticVariables.CurrentHqClientState);


            DataTable dt;
            if (allitems)
            {
                dt = GetListOfAllApportCandidates();
            }
            else
            {
                dt = GetListOfApportCandidates();
            }

            foreach (DataRow row in dt.Rows)
            {

                // DataRow column lookup ignores case, so these names match ITEMNUMBER and
                // Attributevalue from the queries; a NULL name from the left joins becomes an
                // empty string through DBNull.ToString.
                string Itemnumber = row["itemnumber"].ToString();
                string lookupid = row["AttributeValue"].ToString();
                string SourceTable = row["SourceTable"].ToString();
                string NewErpName3 = row["NewErpName3"].ToString();
                string NewApportName = row["ApportName"].ToString();

                //Get Item Master From BC
                BCApportItem bc_item = itemFactory.LookupApportItemFromBCID(lookupid);

                // lookupid is the item's 'id' attribute taken from product data; an item returned
                // without details is skipped and keeps its queue rows.
                if (bc_item.details != null)
                {
                    // Any exception from mapping, cleanup, writing or the delete is swallowed and
                    // the loop goes on to the next row, leaving that item queued unless the delete
                    // had already run.
                    try
                    {
                        ApportMasterdataMapper2 ItemMapper = new ApportMasterdataMapper2(bc_item);

                        var outdoc = ItemMapper.DoMapping(NewErpName3, NewApportName);

                        outdoc = DoCleanupOfDuplicateEANcodesFromBC(outdoc);

                        // The name passed in is replaced by the time-based name that SerializeFile
                        // creates; if writing fails the queue rows stay, so the item is tried
                        // again on the next run.
                        string serializeFilename = "T1-" + Itemnumber;
                        if (!SerializeFile(outdoc, StaticVariables.CurrentHqClientState, serializeFilename, out serializeFilename, Itemnumber, "T1"))
                            continue;

                        // Deletes every queued row for this material and source table, so several
                        // queued changes to one item are cleared by a single file.
                        DB.ExecuteNonQuery($"DELETE FROM [DatahubSubscriber_Apport].[dbo].[TransactionTable] WHERE Itemnumber = N'{EscapeSqlString(outdoc.Material)}' AND SourceTable = N'{EscapeSqlString(SourceTable)}'", null, true);

                    }
                    catch (Exception)
                    {
                    }

                }
            }
        }

        /// <summary>
        /// Expects a detail whose Uom is exactly "STK"; the inner and master units are matched
        /// case-insensitively. The document is changed in place and also returned.
        /// </summary>
        private Wms.Models.ApportMasterdata.Header DoCleanupOfDuplicateEANcodesFromBC(Wms.Models.ApportMasterdata.Header outdoc)
        {
            if (outdoc == null || outdoc.Detail == null)
                return outdoc;

            // The STK EANs are copied with ToList and the loop walks that copy, not Detail, so
            // units can be removed from Detail inside it. Example: STK EANs [A, B], inner holds B
            // and master holds C, so inner is removed and master stays.
            foreach (var stkEan in outdoc.Detail.Where(x => x.Uom == "STK").FirstOrDefault().Detailinformation.Select(x => x.Ean).ToList())
            {
                //Check if other UOM contains same EAN for STK, then remove the EAN from result
                var inner = outdoc.Detail.Where(x => x.Uom.ToLower() == "inner").FirstOrDefault();
                if (inner != null && inner.Detailinformation.Where(x => x.Ean == stkEan).Any())
                {
                    outdoc.Detail.Remove(inner);
                }
                var master = outdoc.Detail.Where(x => x.Uom.ToLower() == "master").FirstOrDefault();
                if (master != null && master.Detailinformation.Where(x => x.Ean == stkEan).Any())
                {
                    outdoc.Detail.Remove(master);
                }
            }
            var innerHasSame = false;
            var masterHasSame = false;

            var tempinner = outdoc.Detail.Where(x => x.Uom.ToLower() == "inner" && x.Baseqty == "2").FirstOrDefault();
            if (tempinner != null)
            {
                innerHasSame = true;
            }
            var tempmaster = outdoc.Detail.Where(x => x.Uom.ToLower() == "master" && x.Baseqty == "3").FirstOrDefault();
            if (tempmaster != null)
            {
                masterHasSame = true;
            }

            // This second rule ignores EANs: inner with base quantity "2" and master with "3" are
            // removed together only when both are present, and either one alone stays.
            if (innerHasSame && masterHasSame)
            {
                outdoc.Detail.Remove(tempinner);
                outdoc.Detail.Remove(tempmaster);
            }

            return outdoc;
        }

        /// <summary>
        /// Applies the same two rules to the T1 telegram type, where Baseqty is numeric. The
        /// document comes back unchanged when Detail is null or empty, or when no unit matches
        /// "stk" in any letter case.
        /// </summary>
        private global::ValsaTor.Wms.ToApport.T1.MasterDataHeader DoCleanupOfDuplicateEANcodesFromBC(global::ValsaTor.Wms.ToApport.T1.MasterDataHeader outdoc)
        {
            if (outdoc == null || outdoc.Detail == null || outdoc.Detail.Count == 0)
                return outdoc;

            var stkDetail = outdoc.Detail.Where(x => x.Uom.ToLower() == "stk").FirstOrDefault();
            if (stkDetail == null)
                return outdoc;

            foreach (var stkEan in stkDetail.Detailinformation.Select(x => x.Ean).ToList())
            {
                //Check if other UOM contains same EAN for STK, then remove the EAN from result
                var inner = outdoc.Detail.Where(x => x.Uom.ToLower() == "inner").FirstOrDefault();
                if (inner != null && inner.Detailinformation.Where(x => x.Ean == stkEan).Any())
                {
                    outdoc.Detail.Remove(inner);
                }
                var master = outdoc.Detail.Where(x => x.Uom.ToLower() == "master").FirstOrDefault();
                if (master != null && master.Detailinformation.Where(x => x.Ean == stkEan).Any())
                {
                    outdoc.Detail.Remove(master);
                }
            }
            var innerHasSame = false;
            var masterHasSame = false;

            var tempinner = outdoc.Detail.Where(x => x.Uom.ToLower() == "inner" && x.Baseqty == 2).FirstOrDefault();
            if (tempinner != null)
            {
                innerHasSame = true;
            }
            var tempmaster = outdoc.Detail.Where(x => x.Uom.ToLower() == "master" && x.Baseqty == 3).FirstOrDefault();
            if (tempmaster != null)
            {
                masterHasSame = true;
            }

            if (innerHasSame && masterHasSame)
            {
                outdoc.Detail.Remove(tempinner);
                outdoc.Detail.Remove(tempmaster);
            }

            return outdoc;
        }

        /// <summary>
        /// Returns one row per distinct queued source table and item, carrying the item's 'id'
        /// attribute and its Danish NewErpName3 and NewApportName values. The left joins keep items
        /// that lack either translation, with NULL names.
        /// </summary>
        private DataTable GetListOfApportCandidates()
        {
            DBFacade DB = new DBFacade(false);
            string sql = $@"
                        SELECT DISTINCT t.SourceTable
			                          , bc.ITEMNUMBER
			                          , bc2.Attributevalue
			                          , imdt.Attributevalue AS NewErpName3
			                          , imdt2.Attributevalue AS ApportName
                        FROM [DatahubSubscriber_Apport].[dbo].[TransactionTable] t
	                        JOIN DatahubMaster.masterdb.BcProductData bc ON t.SourceRowID = bc.Datahub_RowId
	                        JOIN DatahubMaster.masterdb.BcProductData bc2 ON bc.ITEMNUMBER = bc2.ITEMNUMBER
		                        AND bc2.Attribute = 'id'
	                        LEFT JOIN masterdb.ItemMasterDataTranslation imdt ON bc.ITEMNUMBER = imdt.ITEMNUMBER
		                        AND imdt.LanguageCode = 'da-DK'
		                        AND imdt.Attribute = 'NewErpName3'
	                        LEFT JOIN masterdb.ItemMasterDataTranslation imdt2 ON bc.ITEMNUMBER = imdt2.ITEMNUMBER
		                        AND imdt2.LanguageCode = 'da-DK'
		                        AND imdt2.Attribute = 'NewApportName'";
            return DB.GetDataTable(sql, null);
        }

        /// <summary>
        /// Selects every product-data 'id' row whose MdmsPLC is not 'DEAD'; the inner joins keep
        /// only items that have both Danish translations. The leading use statement makes the
        /// unqualified masterdb names resolve in DatahubMaster.
        /// </summary>
        private DataTable GetListOfAllApportCandidates()
        {
            DBFacade DB = new DBFacade(false);
            string sql = @"use DatahubMaster
                  SELECT 'BcProductdata' AS SourceTable
	                     , bc.Datahub_RowId AS SourceRowID
	                     , bc.ITEMNUMBER
	                     , bc.Attributevalue
	                     , bc.ITEMNUMBER AS Material
	                     , bpi.MdmsPLC
	                     , bpi.MdmsBlocked
	                     , imdt.Attributevalue AS NewErpName3
	                     , imdt2.Attributevalue AS ApportName
                    FROM DatahubMaster.masterdb.BcProductData bc
	                    JOIN masterdb.BcPimItems bpi ON bc.ITEMNUMBER = bpi.ITEMNUMBER
	                    JOIN masterdb.ItemMasterDataTranslation imdt ON bc.ITEMNUMBER = imdt.ITEMNUMBER
		                    AND imdt.LanguageCode = 'da-DK'
		                    AND imdt.Attribute = 'NewErpName3'
	                    JOIN masterdb.ItemMasterDataTranslation imdt2 ON bc.ITEMNUMBER = imdt2.ITEMNUMBER
		                    AND imdt2.LanguageCode = 'da-DK'
		                    AND imdt2.Attribute = 'NewApportName'
                    LEFT JOIN [DatahubMaster].[masterdb].ApportMaterials am ON bc.Itemnumber = am.Material
                    WHERE bc.Attribute = 'id' 
				--	AND am.Material ='14523146'
					AND bpi.MdmsPLC<>'DEAD' ";
            return DB.GetDataTable(sql, null);
        }

        /// <summary>
        /// Queues one row for each product-data lastModifiedDateTime row that changed within
        /// deltaDays days, is not deleted, and belongs to an item with blocked=false. For example,
        /// 3 takes changes since GETDATE() minus three days. NOT EXISTS skips rows already queued,
        /// so running it again adds no duplicates, and an int can only put digits and a minus sign
        /// into the SQL text.
        /// </summary>
        private void InsertTrasactionDataForItems(int deltaDays)
        {
            string sql = $@"INSERT INTO [DatahubSubscriber_Apport].[dbo].[TransactionTable]
                        (SourceTable, 
                         SourceRowID,
		                 Itemnumber
                        )
                               SELECT DISTINCT 
                                      'BcProductdata' AS SourceTable, 
                                      pd.[Datahub_RowId]
					                  ,pd.Itemnumber
                               FROM [DatahubMaster].[masterdb].[BcProductData] pd
			                   join [DatahubMaster].[masterdb].[BcProductData] pd2 on pd.Itemnumber=pd2.Itemnumber and pd2.Attribute='blocked' and pd2.AttributeValue='false'
                               WHERE pd.Datahub_ModifiedDate>GETDATE()-{deltaDays}
					                 And pd.Attribute='lastModifiedDateTime'
                                    AND pd.Datahub_Deleted = 0
					
                                    AND NOT EXISTS
                               (
                                   SELECT *
                                   FROM [DatahubSubscriber_Apport].[dbo].[TransactionTable] tr
                                   WHERE tr.SourceRowID = pd.Datahub_RowId
                                         AND tr.SourceTable = 'BcProductData'
                               );";
            DBFacade DB = new DBFacade(false);
            DB.ExecuteNonQuery(sql, null, true);
        }
        /// <summary>
        /// Doubles single quotes for N'...' literals, e.g. O'Neil becomes O''Neil; null stays null
        /// and is interpolated as nothing, which gives N''.
        /// </summary>
        private static string EscapeSqlString(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Writes the telegram as UTF-8 XML into the folder named by the ApportListenerFolder app
        /// setting and reports success. The file is named from the current time as a UTC file time
        /// in 100-nanosecond ticks, and outfilename receives only the file name.
        /// </summary>
        private bool SerializeFile(object apporttelegram, string BcEnvironment, string inFilename, out string outfilename, string keyValue1 = "", string keyValue2 = "")
        {
            string apportListenerFolder = System.Configuration.ConfigurationManager.AppSettings["ApportListenerFolder"];
            string targetfile = "";
            targetfile = Path.Combine(apportListenerFolder, DateTime.Now.ToFileTimeUtc().ToString()) + ".xml";
            outfilename = Path.GetFileName(targetfile);

            bool res = false;
            try
            {
                // CreateNew fails if the file already exists, so any file with the same name is
                // deleted first.
                if (File.Exists(targetfile))
                {
                    File.Delete(targetfile);
                }

                using (FileStream fileout = new FileStream(targetfile, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None))
                {
                    using (StreamWriter writer = new StreamWriter(fileout, Encoding.UTF8))
                    {
                        // Serializes by the runtime type so that one method serves any telegram
                        // class; a null telegram throws at GetType, and the catch turns that into
                        // false.
                        Type type = apporttelegram.GetType();
                        if (type != null)
                        {
                            XmlSerializer xmlSerializer = new XmlSerializer(type);
                            xmlSerializer.Serialize(writer, apporttelegram);
                            writer.Flush();
                        }
                        res = true;
                    }
                }
            }
            catch (Exception)
            {
                // Any IO or serialization exception is reported to the caller only as false.
                res = false;
            }
            return res;
        }
    }

}
