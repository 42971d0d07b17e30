/*
 * Reads an item master-data XML file into Items and maps it to a single type 1 "Varestamdata"
 * header. The header has one "Stk" detail. Most values come from FindElement, which looks up the
 * item's attributes by name, and the rest are fixed constants. Create the mapper with the file
 * path before calling DoMapping; the parameterless constructor leaves InDocument null.
 */
using ValsaTor.Helpers;
using ValsaTor.Wms.Models.ApportMasterdata;
using ValsaTor.Wms.Models.BC;
using ValsaTor.Wms.Models.Middleware;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace ValsaTor.Wms.Mappers
{
    public class ApportMasterdataMapper
    {
        public List<Models.ApportMasterdata.Header> OutDocuments { get; set; }
        public Items InDocument { get; set; }

        public ApportMasterdataMapper()
        {
            
        }
        /// <summary>
        /// indoc is a file path, not XML text; StreamReader opens the file and XmlSerializer
        /// deserializes it.
        /// </summary>
        public ApportMasterdataMapper(string indoc)
        {
            using (StreamReader streamReader = new StreamReader(indoc))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(Items));
                InDocument = (Items)xmlSerializer.Deserialize(streamReader);
            }
        }

        public Models.ApportMasterdata.Header DoMapping()
        {
            var header = new Models.ApportMasterdata.Header()
            {
                Detail = new List<Models.ApportMasterdata.Detail>(),
                Type = "1"
            };

            WmsMetricsLogger.LogMapping("1", "ApportMasterdataMapper", "TO");

            header.Typename = "Varestamdata";
            header.Created = HelperFunctions.GetApportTimestamp();
            header.Material = FindItemnumber();
            header.Desc1 = FindElement("Erpname");
            header.Desc2 = String.Empty;
            // Truncated to ten characters, so a group of "ABCDEFGHIJKL" becomes "ABCDEFGHIJ".
            header.Materialgroup = FindElement("MainGroup", 10);
            header.Warehousearea = "NK";
            header.Costprice = FindElement("COSTPRICE1");
            header.Base_uom = "Stk";
            header.State = "1";
            header.Supplier = FindElement("SUPPLIER");
            header.Bestbeforedate = "0";
            header.Batch = "0";
            header.Serial = "0";
            // Only an ITEMTYPE of exactly "4" gives "1"; any other value, or a missing attribute,
            // gives "0".
            header.Buytoorder = FindElement("ITEMTYPE") == "4" ? "1" : "0";
            header.Packaging = FindElement("EgenEmb");
            header.EkatalogLink = "https://public.webapi.catalog.example/shop/ProductMasterData/GetBoxImageBySku/" + FindItemnumber();
           
            var detail = new Models.ApportMasterdata.Detail();
            detail.Uom = "Stk";
            detail.Baseqty = "1";
            detail.Detailinformation = new List<Models.ApportMasterdata.Detailinformation>();
            // Returns an empty string when the item has no ApportBarcode_Stk attribute, so the
            // single detail then carries an empty EAN.
            var ean = FindElement("ApportBarcode_Stk");
            detail.Detailinformation.Add(new Models.ApportMasterdata.Detailinformation() { Ean = ean  });
            header.Detail.Add(detail);

            return header;
        }
       
        /// <summary>
        /// Takes the first attribute whose name matches exactly, case-sensitive. A missing
        /// attribute, or a null or empty value, gives String.Empty. A maxLength of 0 means no
        /// limit.
        /// </summary>
        private string FindElement(string AttributeName, int maxLength = 0)
        {
            string value = String.Empty;
            if (InDocument.Item.Attributes.Attribute != null)
            {
                var element = InDocument.Item.Attributes.Attribute.Where(x => x.AttributeName == AttributeName).FirstOrDefault();
                if (element != null)
                {
                    value = String.IsNullOrEmpty(element.Attributevalue) ? String.Empty : element.Attributevalue;

                    if (maxLength > 0 && value.Length > maxLength)
                    {
                        value = value.Substring(0, maxLength);
                    }
                }
            }
            
            
            return value;           
        }

        private double ConvertToDouble(string value)
        {
            try
            {
                var dvalue = Convert.ToDouble(value);
                var roundedvalue = Math.Round(dvalue, 2);

            }
            catch (Exception)
            {

            }
            return 0;
        }
        /// <summary>
        /// Returns "" when Item is null, so the Material field and the catalog link then carry no
        /// item number.
        /// </summary>
        private string FindItemnumber()
        {
            if (InDocument.Item != null)
            {
                return InDocument.Item.Itemnumber;
            }
            return "";
        }
    }

}
