/*
 * Turns one inspiration number into web shop JSON. GetInspirationAsJson runs four parameterized
 * queries against the PIM views: the inspiration, its non-deleted fields, its linked items and its
 * non-deleted steps. It passes the rows to MapInspiration, which builds the Inspiration graph that
 * is then serialized. Inside MapInspiration the steps are built before the fields, so that a field
 * can be routed to its step.
 */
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
    /// field values as shop attributes, its picture, its steps and its linked items.
    /// </summary>
    public class InspirationFactory
    {
        public string GetInspirationAsJson(string inspirationNo)
        {
            DBFacade dbFacade = new DBFacade(false);
            // Each query gets its own SqlParameter, because one parameter object cannot sit in two
            // command parameter collections at once.
            DataTable inspiration = dbFacade.GetDataTable("SELECT * FROM [DatahubMaster].[pim].[vInspirations] WHERE Itemnumber = @nr", new List<SqlParameter> { new SqlParameter("@nr", inspirationNo) });
            DataTable fields = dbFacade.GetDataTable("SELECT * FROM [DatahubMaster].[pim].[vInspirationFields] WHERE InspirationItemnumber = @nr AND Datahub_Deleted = 0", new List<SqlParameter> { new SqlParameter("@nr", inspirationNo) });
            // These ORDER BY clauses set the order of Items and Steps in the JSON, since rows are
            // added in the order they are read.
            DataTable items = dbFacade.GetDataTable("SELECT * FROM [DatahubMaster].[pim].[vInspirationItems] WHERE InspirationItemnumber = @nr ORDER BY SortOrder", new List<SqlParameter> { new SqlParameter("@nr", inspirationNo) });
            DataTable steps = dbFacade.GetDataTable("SELECT * FROM [DatahubMaster].[pim].[vInspirationSteps] WHERE InspirationItemnumber = @nr AND StepRelationDeleted = 0 ORDER BY StepIndex", new List<SqlParameter> { new SqlParameter("@nr", inspirationNo) });

            // Only the first inspiration row is used. An inspiration number with no row leaves the
            // table empty, and Rows[0] throws.
            return JsonConvert.SerializeObject(MapInspiration(inspiration.Rows[0], fields, items, steps));
        }

        /// <summary>
        /// A translated field gives its Danish and English values, any other field its value as the
        /// global one. A field whose Itemnumber is a step's goes to that step.
        /// </summary>
        public Inspiration MapInspiration(DataRow row, DataTable fields, DataTable items, DataTable steps)
        {
            var inspiration = new Inspiration
            {
                Itemnumber = Convert.ToString(row["Itemnumber"]),
                EntityName = Convert.ToString(row["EntityName"]),
                EntityDescription = Convert.ToString(row["EntityDescription"]),
                PictureUrl = Convert.ToString(row["PictureUrl"]),
                Datahub_ModifiedDate = Convert.ToDateTime(row["Datahub_ModifiedDate"]),
            };
            // A NULL PictureUrl converts to an empty string, so both NULL and empty give no image.
            inspiration.imageData = Pictures(inspiration.PictureUrl);

            foreach (DataRow step in steps.Rows)
            {
                inspiration.Steps.Add(new Step
                {
                    Itemnumber = Convert.ToString(step["Itemnumber"]),
                    InspirationDescription = Convert.ToString(step["InspirationDescription"]),
                    StepIndex = Convert.ToInt32(step["StepIndex"]),
                    Datahub_ModifiedDate = Convert.ToDateTime(step["Datahub_ModifiedDate"]),
                    ImageData = Pictures(Convert.ToString(step["PictureUrl"])),
                });
            }

            // This loop runs after the steps loop. A field whose Itemnumber matches no step lands
            // on the inspiration's own Masterdata, and if two steps share a number, the first one
            // gets the field.
            foreach (DataRow field in fields.Rows)
            {
                var attribute = new MagentoAttribute { fieldName = Convert.ToString(field["FieldId"]) };
                // Convert.ToBoolean throws on a NULL Translation, as Convert.ToDateTime and
                // Convert.ToInt32 do on NULL date and number columns.
                if (Convert.ToBoolean(field["Translation"]))
                {
                    attribute.value.daDK = Convert.ToString(field["DKvalue"]);
                    attribute.value.enGB = Convert.ToString(field["ENvalue"]);
                }
                else
                {
                    attribute.value.global = Convert.ToString(field["FieldValue"]);
                }

                (inspiration.Steps.FirstOrDefault(x => x.Itemnumber == Convert.ToString(field["Itemnumber"]))?.Masterdata ?? inspiration.Masterdata).Add(attribute);
            }

            foreach (DataRow item in items.Rows)
            {
                // InspirationItemnumber comes from the inspiration, not from the row, while the
                // row's Itemnumber goes to ccitemnumber. If Quantity is a decimal column,
                // Convert.ToInt32 rounds half to even: 2.5 gives 2 and 3.5 gives 4.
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

        /// <summary>
        /// An empty URL gives an empty list; any other URL gives a list with one active ImageData,
        /// for example a.jpg yields a single entry whose url is a.jpg.
        /// </summary>
        private static List<ImageData> Pictures(string url) =>
            url == "" ? new List<ImageData>() : new List<ImageData> { new ImageData { url = url, active = true } };
    }
}
