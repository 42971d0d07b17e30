/*
 * Builds the Apport item-requirement telegram (type 47) from forecast rows in the database.
 * ToApportFromDb puts every row not marked deleted into one header as details, so the returned
 * list always holds exactly one telegram. The private helpers read or add named attributes on
 * middleware item models.
 */
using ValsaTor.Helpers;
using ValsaTor.Wms;
using ValsaTor.Wms.Models.Middleware;
using CCUtilities.Helpers;
using Microsoft.Graph.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using static ValsaTor.Wms.ToApport.T47.ItemRequirementsHeader;
using static System.Net.Mime.MediaTypeNames;
using Attribute = ValsaTor.Wms.Models.Middleware.Attribute;


namespace ValsaTor.Wms_v2.Mappers
{
    public static class ApportItemRequirementsMapper
    {
        private const string DefaultUom = "Stk";
        private const string DefaultWarehouseArea = "NK";
        private const string EcatalogLinkBaseUrl = "https://public.webapi.example/cc/ProductMasterData/GetBoxImageBySku/";
        private const int DocumentType = 1;
        private const string DocumentTypename = "Varestamdata";


        public static List<ValsaTor.Wms.ToApport.T47.ItemRequirementsHeader> ToApportFromDb()
        {
            var _dbFacade = new DBFacade(false);
            string _query = @"SELECT
	                 [Itemnumber]
                    ,[ItemRequirement]
                    ,ItemRequirementLines
                    ,ItemRequirementOrders
                FROM [DatahubMaster].[masterdb].[AgrApportForecast]
                WHERE Datahub_Deleted = 0
                ";

            // An empty result still yields one header with no details.
            var dt = _dbFacade.GetDataTable(_query);

            var apportItemRequirementsList = new List <ValsaTor.Wms.ToApport.T47.ItemRequirementsHeader>();

            var apportItemRequirementsHeader = new ValsaTor.Wms.ToApport.T47.ItemRequirementsHeader();
            apportItemRequirementsHeader.Type = "47";
            // Created uses local time, unlike the UTC stamps in the other mappers.
            apportItemRequirementsHeader.Created = DateTime.Now;
            apportItemRequirementsHeader.Qtyxml = "1";
            apportItemRequirementsHeader.XmlSequence = "1";
            apportItemRequirementsHeader.Typename = "Item Requirements";
            

            foreach (DataRow dr in dt.Rows)
            {
                var _itemnumber = dr["Itemnumber"].ToString();
                // Convert.ToDecimal throws InvalidCastException on a DBNull value, so each row
                // needs all three numeric columns filled.
                var _itemRequirements = Convert.ToDecimal(dr["ItemRequirement"]);
                var _itemRequirementLines = Convert.ToDecimal(dr["ItemRequirementLines"]);
                var _itemRequirementOrders = Convert.ToDecimal(dr["ItemRequirementOrders"]);

                var detailline = new ValsaTor.Wms.ToApport.T47.ItemRequirementsDetail();
                detailline.Material = _itemnumber;
                // Every detail gets the fixed warehouse "CWH" and an empty batch.
                detailline.Warehouse = "CWH";
                detailline.Batch = "";

                //need
                var detailNeed = new Wms.ToApport.T47.ItemRequirementNeed();
                {
                    detailNeed.LinesNeeded = _itemRequirementLines;
                    detailNeed.OrderNeeded = _itemRequirementOrders;
                    detailNeed.Ordertype = "40";
                    detailNeed.QtyNeeded = _itemRequirements;

                }
            
                // Each detail carries a list with exactly one need entry, built from its own row.
                detailline.Need = new List<Wms.ToApport.T47.ItemRequirementNeed> {detailNeed} ;

                apportItemRequirementsHeader.Detail.Add(detailline);
            }

            apportItemRequirementsList.Add(apportItemRequirementsHeader);

            return apportItemRequirementsList;
        }




        /// <summary>
        /// Returns an empty string when the item or its number is missing.
        /// </summary>
        private static string GetItemnumber(ValsaTor.Wms.Models.Middleware.Items items)
        {
            return items.Item?.Itemnumber ?? "";
        }

        /// <summary>
        /// Returns the value of the first attribute with that exact name, or an empty string. A
        /// positive maxLength truncates, so maxLength 3 turns "ABCDE" into "ABC", while 0 keeps the
        /// full value.
        /// </summary>
        private static string GetAttribute(ValsaTor.Wms.Models.Middleware.Items items, string attributeName, int maxLength = 0)
        {
            List<ValsaTor.Wms.Models.Middleware.Attribute>? attributes = items.Item?.Attributes?.Attribute;

            if (attributes == null)
            {
                return "";
            }

            var value = attributes.FirstOrDefault(x => x.AttributeName == attributeName)?.Attributevalue ?? "";
            if (maxLength > 0 && value.Length > maxLength)
            {
                value = value.Substring(0, maxLength);
            }
            return value;
        }

        /// <summary>
        /// Blank or whitespace-only values are skipped, so no empty attribute is added.
        /// </summary>
        private static void AddAttribute(List<Wms.Models.Middleware.Attribute> attributes, string name, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                attributes.Add(new Wms.Models.Middleware.Attribute
                {
                    AttributeName = name,
                    Attributevalue = value
                });
            }
        }
    }
}
