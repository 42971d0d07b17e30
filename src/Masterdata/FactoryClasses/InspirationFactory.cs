using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using ValsaTor.Helpers;
using ValsaTor.Masterdata.Models.Inspiration;
using Newtonsoft.Json;

namespace ValsaTor.Masterdata.FactoryClasses
{
    /// <summary>
    /// Builds the web shop JSON of one inspiration from the PIM views: the inspiration itself, its
    /// field values as shop attributes and its linked items.
    /// </summary>
    public class InspirationFactory
    {
        public string GetInspirationAsJson(string inspirationNo)
        {
            DBFacade dbFacade = new DBFacade(false);
            DataTable inspiration = dbFacade.GetDataTable("SELECT * FROM [DatahubMaster].[pim].[vInspirations] WHERE Itemnumber = @nr", new List<SqlParameter> { new SqlParameter("@nr", inspirationNo) });
            DataTable fields = dbFacade.GetDataTable("SELECT * FROM [DatahubMaster].[pim].[vInspirationFields] WHERE InspirationItemnumber = @nr AND Datahub_Deleted = 0", new List<SqlParameter> { new SqlParameter("@nr", inspirationNo) });
            DataTable items = dbFacade.GetDataTable("SELECT * FROM [DatahubMaster].[pim].[vInspirationItems] WHERE InspirationItemnumber = @nr ORDER BY SortOrder", new List<SqlParameter> { new SqlParameter("@nr", inspirationNo) });

            return JsonConvert.SerializeObject(MapInspiration(inspiration.Rows[0], fields, items));
        }

        /// <summary>
        /// A translated field gives its Danish and English values, any other field its value as the
        /// global one.
        /// </summary>
        public Inspiration MapInspiration(DataRow row, DataTable fields, DataTable items)
        {
            var inspiration = new Inspiration
            {
                Itemnumber = Convert.ToString(row["Itemnumber"]),
                EntityName = Convert.ToString(row["EntityName"]),
                EntityDescription = Convert.ToString(row["EntityDescription"]),
                PictureUrl = Convert.ToString(row["PictureUrl"]),
            };

            foreach (DataRow field in fields.Rows)
            {
                var attribute = new MagentoAttribute { fieldName = Convert.ToString(field["FieldId"]) };
                if (Convert.ToBoolean(field["Translation"]))
                {
                    attribute.value.daDK = Convert.ToString(field["DKvalue"]);
                    attribute.value.enGB = Convert.ToString(field["ENvalue"]);
                }
                else
                {
                    attribute.value.global = Convert.ToString(field["FieldValue"]);
                }

                inspiration.Masterdata.Add(attribute);
            }

            foreach (DataRow item in items.Rows)
            {
                inspiration.Items.Add(new Item
                {
                    LinkType = Convert.ToString(item["LinkType"]),
                    InspirationItemnumber = inspiration.Itemnumber,
                    ccitemnumber = Convert.ToString(item["Itemnumber"]),
                    SortOrder = Convert.ToInt32(item["SortOrder"]),
                    Quantity = Convert.ToInt32(item["Quantity"]),
                });
            }

            return inspiration;
        }
    }
}
