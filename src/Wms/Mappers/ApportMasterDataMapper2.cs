/*
 * Maps a BC item to an Apport master-data header, type 1. The constructor queries three sources: a
 * UoM translation table, the WMS MaterialUoMQty rows for the material, and the BC product
 * attributes linked through a mapping sheet. DoMapping then reads that loaded state. It takes
 * names from a translation query, falling back to BC descriptions. Each BC detail becomes an
 * Apport detail. For "master" and "inner" details, the BC attribute quantities and barcodes
 * override the BC values; "stk" details get the quantity override only. The overrides are applied
 * only when the WMS already has rows for the material.
 */
using ValsaTor.Connections;
using ValsaTor.Helpers;
using ValsaTor.Wms.Models.ApportMasterdata;
using ValsaTor.Wms.Models.BC;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;

namespace ValsaTor.Wms.Mappers
{
    public class ApportMasterdataMapper2
    {
        public List<Models.ApportMasterdata.Header> OutDocuments { get; set; }
        /// <summary>
        /// Maps a BC unit code (SourceValue) to an Apport unit code (DestinationValue). When the
        /// table has duplicate source values, the first one wins.
        /// </summary>
        public Hashtable UomMapping { get; set; }
        /// <summary>
        /// Holds up to 1000 WMS unit-of-measure rows for the material. An empty table switches
        /// DoMapping to the plain branch that adds every detail unchanged.
        /// </summary>
        public DataTable ApportMasterData { get; set; }
        /// <summary>
        /// Holds BC attribute rows for the material, limited to attributes named in the
        /// DatahubToApport mapping sheet. Rows are matched on their Attribute column.
        /// </summary>
        public DataTable BCMasterData { get; set; }
        public BCApportItem InDocument { get; set; }

        /// <summary>
        /// Being private, this constructor ensures every instance is built with a BCApportItem and
        /// its loaded tables.
        /// </summary>
        private ApportMasterdataMapper2()
        {
            
        }
        public ApportMasterdataMapper2(BCApportItem indoc)
        {
            InDocument = indoc;
            UomMapping = new Hashtable();
            DBFacade dbFacade = new DBFacade();
            var uomMapping = dbFacade.GetDataTable("SELECT * FROM [DatahubSubscriber_Apport].[dbo].[UomMapping]");

            ConnectionManager connectionManager = new ConnectionManager();

            // The material is inlined as a quoted literal after EscapeSql doubles its single
            // quotes.
            string _sql_wmsmasterdata = @"SELECT TOP (1000) [ID]
                              ,[Material]
                              ,[UoM]
                              ,[UseWH]
                              ,[BaseUoMQty]
                              ,[Length]
                              ,[Width]
                              ,[Height]
                              ,[Volume]
                              ,[Weight]
                              ,[Barcode]
                              ,[ShipIndicator]
                              ,[Refill]
                              ,[ReMeassure]
                              ,[ReWeigh]
                          FROM [ApportSynoTecSql].[dbo].[MaterialUoMQty]
                          WHERE material = '" + EscapeSql(indoc.material) + "'";

            ApportMasterData = HelperFunctions.GetDataTable(_sql_wmsmasterdata, connectionManager.GetApportConnection());
            // Duplicate SourceValue rows are skipped instead of letting Hashtable.Add throw
            // ArgumentException.
            foreach (DataRow row in uomMapping.Rows)
            {
                string SourceValue = row["SourceValue"].ToString();                
                if (!UomMapping.ContainsKey(SourceValue))
                    UomMapping.Add(SourceValue, row["DestinationValue"].ToString());                
            }

            //hent barcode fra BC for det specifikke materiale indsat i BCProductData
            string _sql_barcode = @"SELECT [Itemnumber]
                      ,[Attribute]
                      ,[AttributeValue]
                      ,[Source]
                      ,[Uom]
                  FROM [DatahubMaster].[masterdb].[BcProductData] pd
                  JOIN DatahubConfig.MappingSheet.DatahubToApport dta ON pd.Attribute=dta.SourceFieldName
                  WHERE pd.Itemnumber='" + EscapeSql(indoc.material) + "'";

            BCMasterData = dbFacade.GetDataTable(_sql_barcode);
            
        }

        /// <summary>
        /// The two arguments are fallbacks only. When GetMWNames finds a translation row, both are
        /// replaced by its values, even if those values are empty.
        /// </summary>
        public Models.ApportMasterdata.Header DoMapping(string newErpname3, string apportName)
        {
            string material = InDocument.material;
            
            var names = GetMWNames();
            if (names != null)
            {
                apportName = names[0];
                newErpname3 = names[1];
            }

            var header = new Models.ApportMasterdata.Header();
            header.Detail = new List<Models.ApportMasterdata.Detail>();
            header.Type = "1";
            header.Typename = "Varestamdata";

            WmsMetricsLogger.LogMapping("1", "ApportMasterdataMapper2", "TO");
            header.Created = HelperFunctions.GetApportTimestamp();
            header.Material = material;
            header.Desc1 = apportName;
            // An empty name, whether passed in or from translation, falls back to the BC desc1;
            // the same holds for Info below.
            if (string.IsNullOrEmpty(apportName))
                header.Desc1 = InDocument.desc1;

            header.Info = newErpname3;
            if (string.IsNullOrEmpty(newErpname3))
                header.Info = InDocument.desc1;

            header.Desc2 = InDocument.desc2;
            header.Materialgroup = InDocument.materialGroup;
            header.Warehousearea = "NK";
            header.Costprice = HelperFunctions.GetApportDoubleStringValue(InDocument.costPrice);
            header.Base_uom = "STK";
            header.State = "1";
            header.Supplier = InDocument.supplier;
            header.Bestbeforedate = HelperFunctions.GetApportBoolValue(InDocument.bestBeforeDate);
            header.Batch = HelperFunctions.GetApportBoolValue(InDocument.batch);
            header.Serial = HelperFunctions.GetApportBoolValue(InDocument.serial);
            header.Buytoorder = HelperFunctions.GetApportBoolValue(InDocument.buyToOrder);
            header.Packaging = HelperFunctions.GetApportBoolValue(InDocument.packaging);
            header.EkatalogLink = "https://public.webapi.catalog.example/shop/ProductMasterData/GetBoxImageBySku/" + material;
            
            foreach (Models.BC.Detail bcdetail in InDocument.details)
            {
                

                var detail = new Models.ApportMasterdata.Detail();
                

                // A base quantity of exactly 1 is always "STK", whatever the BC unit. Any other
                // quantity, e.g. 12, goes through MapUomValue, which returns the BC code unchanged
                // if it has no mapping.
                if (bcdetail.baseQty == 1)
                {
                    detail.Uom = "STK";
                }
                else
	            {
                    detail.Uom = MapUomValue(bcdetail.uom);
                }

                // This formatted BC quantity is the default; the master, inner and stk branches
                // may replace it with a BC attribute value.
                detail.Baseqty = HelperFunctions.GetApportDoubleStringValue(bcdetail.baseQty);
                // When WMS rows exist, a detail is added only if its unit, ignoring case, is
                // master, inner or stk. A detail with any other unit is left out of the header.
                if (ApportMasterData.Rows.Count > 0)
                {
                    if (detail.Uom.ToLower() == "master")
                    {
                        string MASTER = "";
                        string MASTEREAN = "";
                        // If an attribute appears in several rows, the last one read wins, for
                        // both the quantity and the barcode.
                        foreach (DataRow bcmasterdatarow in BCMasterData.Rows)
                        {
                            if (bcmasterdatarow["Attribute"].ToString() == "MASTER_QtyPerUnitOfMeasure")
                                MASTER = bcmasterdatarow["Attributevalue"].ToString();
                            if (bcmasterdatarow["Attribute"].ToString() == "BarCode_MASTER")
                                MASTEREAN = bcmasterdatarow["Attributevalue"].ToString();
                        }
                        // The attribute text is used verbatim as Baseqty, without the formatting
                        // applied by GetApportDoubleStringValue.
                        if (!String.IsNullOrEmpty(MASTER))
                        {
                            detail.Baseqty = MASTER;
                        }

                        foreach (DataRow apportmasterdatarow in ApportMasterData.Rows)
                        {
                            if (apportmasterdatarow["UoM"].ToString().ToLower() == "master")
                            {
                                var height = Convert.ToString(apportmasterdatarow["Height"]);
                                var width = Convert.ToString(apportmasterdatarow["Width"]);
                                var length = Convert.ToString(apportmasterdatarow["Length"]);
                                var weight = Convert.ToString(apportmasterdatarow["Weight"]);

                            }
                        }

                        // When a BC master barcode exists, it replaces every EAN of this detail,
                        // so all entries carry the same code; the number of entries still follows
                        // the BC detail information.
                        detail.Detailinformation = new List<Models.ApportMasterdata.Detailinformation>();
                        foreach (Models.BC.DetailInformation detailInformation in bcdetail.detailInformation)
                        {
                            var ean = detailInformation.ean;
                            if (!String.IsNullOrEmpty(MASTEREAN))
                            {
                                ean = MASTEREAN;                                
                            }
                            detail.Detailinformation.Add(new Models.ApportMasterdata.Detailinformation() { Ean = ean });
                        }
                        header.Detail.Add(detail);
                    }
                    
                    // Works like the master branch but uses the INNER_QtyPerUnitOfMeasure and
                    // BarCode_INNER attributes.
                    if (detail.Uom.ToLower() == "inner") 
                    {
                        string INNER = "";
                        string INNEREAN = "";
                        //amount for inner pack
                        foreach (DataRow bcmasterdatarow in BCMasterData.Rows)
                        {
                            if (bcmasterdatarow["Attribute"].ToString() == "INNER_QtyPerUnitOfMeasure")
                                INNER = bcmasterdatarow["Attributevalue"].ToString();
                            if (bcmasterdatarow["Attribute"].ToString() == "BarCode_INNER")
                                INNEREAN = bcmasterdatarow["Attributevalue"].ToString();
                        }

                        if (!String.IsNullOrEmpty(INNER))
                        {
                            detail.Baseqty = INNER;
                        }


                        foreach (DataRow apportmasterdatarow in ApportMasterData.Rows)
                        {
                            if (apportmasterdatarow["UoM"].ToString().ToLower() == "inner")
                            {
                                var height = Convert.ToString(apportmasterdatarow["Height"]);
                                var width = Convert.ToString(apportmasterdatarow["Width"]);
                                var length = Convert.ToString(apportmasterdatarow["Length"]);
                                var weight = Convert.ToString(apportmasterdatarow["Weight"]);

                            }
                        }

                        detail.Detailinformation = new List<Models.ApportMasterdata.Detailinformation>();
                        foreach (Models.BC.DetailInformation detailInformation in bcdetail.detailInformation)
                        {
                            var ean = detailInformation.ean;
                            if (!String.IsNullOrEmpty(INNEREAN))
                            {
                                ean = INNEREAN;                                
                            }
                            detail.Detailinformation.Add(new Models.ApportMasterdata.Detailinformation() { Ean = ean });
                        }
                        header.Detail.Add(detail);
                    }

                    // Stk details take only the quantity override; their EANs below stay as BC
                    // supplied them.
                    if (detail.Uom.ToLower() == "stk")
                    {
                        string STK = "";
                        foreach (DataRow bcmasterdatarow in BCMasterData.Rows)
                        {
                            if (bcmasterdatarow["Attribute"].ToString() == "STK_QtyPerUnitOfMeasure")
                                STK = bcmasterdatarow["Attributevalue"].ToString();
                            if (bcmasterdatarow["Attribute"].ToString() == "gtin")
                                bcmasterdatarow["Attributevalue"].ToString();
                        }

                        if (!String.IsNullOrEmpty(STK))
                        {
                            detail.Baseqty = STK;
                        }


                        foreach (DataRow apportmasterdatarow in ApportMasterData.Rows)
                        {
                            if (apportmasterdatarow["UoM"].ToString().ToLower() == "stk")
                            {
                                if (!String.IsNullOrEmpty(Convert.ToString(apportmasterdatarow["Height"])))
                                    Convert.ToString(apportmasterdatarow["Height"]);
                                if (!String.IsNullOrEmpty(Convert.ToString(apportmasterdatarow["Width"])))
                                   Convert.ToString(apportmasterdatarow["Width"]);
                                if (!String.IsNullOrEmpty(Convert.ToString(apportmasterdatarow["Length"])))
                                    Convert.ToString(apportmasterdatarow["Length"]);
                                if (!String.IsNullOrEmpty(Convert.ToString(apportmasterdatarow["Weight"])))
                                    Convert.ToString(apportmasterdatarow["Weight"]);

                            }
                        }

                        detail.Detailinformation = new List<Models.ApportMasterdata.Detailinformation>();
                        foreach (Models.BC.DetailInformation detailInformation in bcdetail.detailInformation)
                        {
                            var ean = detailInformation.ean;                            
                            detail.Detailinformation.Add(new Models.ApportMasterdata.Detailinformation() { Ean = ean });
                        }
                        header.Detail.Add(detail);
                    }
                }
                else
                {
                    // Without WMS rows, every detail is added whatever its unit, keeping the BC
                    // base quantity and EANs.
                    detail.Detailinformation = new List<Models.ApportMasterdata.Detailinformation>();
                    foreach (Models.BC.DetailInformation detailInformation in bcdetail.detailInformation)
                    {
                        detail.Detailinformation.Add(new Models.ApportMasterdata.Detailinformation() { Ean = detailInformation.ean });
                    }
                    header.Detail.Add(detail);
                }                                                
            }
            
            return header;
        }
      

        private string GetApportData(string uom, string attribute)
        {
            string attributeToFind = attribute.ToLower() + "_" + uom.ToLower();
            foreach (DataRow row in ApportMasterData.Rows)
            {
                if (row["attribute"].ToString().ToLower() == attributeToFind)
                {
                    return row["attributevalue"].ToString();

                }
            }
            return null;

        }

        /// <summary>
        /// Returns a two-item list in a fixed order, index 0 ApportName and index 1 NewErpName3,
        /// which DoMapping relies on. It returns null when the material has no da-DK NewErpName3
        /// row. Because of the left join, ApportName can come back as an empty string.
        /// </summary>
        private List<string> GetMWNames()
        {
            string sqlMWNames = @"SELECT   imdt.Attributevalue AS NewErpName3
	                 , imdt2.Attributevalue AS ApportName FROM  masterdb.ItemMasterDataTranslation imdt 
	                LEFT JOIN masterdb.ItemMasterDataTranslation imdt2 ON imdt.ITEMNUMBER = imdt2.ITEMNUMBER
		                AND imdt2.LanguageCode = 'da-DK'
		                AND imdt2.Attribute = 'NewApportName'
		                where imdt.LanguageCode = 'da-DK'
		                AND imdt.Attribute = 'NewErpName3'
		                AND imdt.Itemnumber='" + EscapeSql(InDocument.material) + "'";

            var facade = new DBFacade();
            var mapping = facade.GetDataTable(sqlMWNames);
            // Only the first row is used if the query returns several.
            if (mapping.Rows.Count > 0)
            {
                var ApportName = mapping.Rows[0]["ApportName"].ToString();
                var NewErpName3 = mapping.Rows[0]["NewErpName3"].ToString();
                return new List<string>() {ApportName, NewErpName3 };
            }
            return null;
        }

        /// <summary>
        /// An unmapped code is logged as an error and returned as is, so mapping continues with the
        /// BC value.
        /// </summary>
        private string MapUomValue(string BcValue)
        {
            if (UomMapping.ContainsKey(BcValue))
            {                
                return (string)UomMapping[BcValue];
            }
            Logging.GetInstance().LogError("Uom value: " + BcValue + " not found in valuemappingtabel: [DatahubSubscriber_Apport].[dbo].[UomMapping]");
            return BcValue;
        }

        /// <summary>
        /// Doubles each single quote, e.g. O'Neil becomes O''Neil, so the value stays inside its
        /// quoted SQL literal; null is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

    }
}
