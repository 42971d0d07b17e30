/*
 * Loads value mappings from the database once and serves them by name. The private constructor
 * reads each distinct MappingSheet and builds a MappingList of its active rows keyed by
 * SourceValue. It then adds a GLN-to-Dataset list for one partner. GetInstance keeps the result in
 * a static field, so later callers share one MappingLists object, including every OrderBroker
 * built through its private constructor. MappingList.GetMapping resolves a source value
 * case-insensitively, falling back to a secondary key, a default or an empty string before
 * throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel.DataAnnotations;
using ValsaTor.Helpers;
using ValsaTor.Order;
using System.Collections.Concurrent;

namespace ValsaTor.Order
{
    public class ValueMappingFactory
    {
        DBFacade dbFacade;
        MappingLists mappinglists;
        /// <summary>
        /// Set on the first GetInstance call and never replaced, so database edits made later are
        /// not picked up.
        /// </summary>
        private static ValueMappingFactory mappingFactory;

        private ValueMappingFactory()
        {
            mappinglists = new MappingLists();
            dbFacade = new DBFacade(false);

            string sql = "SELECT distinct [MappingSheet] FROM [ValsaTor].[orderbroker].[MappingSheets]";
            DataTable dataTable = dbFacade.GetDataTable(sql, null);

            foreach (DataRow dr in dataTable.Rows)
            {
                string mappingName = dr["MappingSheet"].ToString();
                // The sheet name is quoted with doubled single quotes, and only active=1 rows of
                // that sheet enter the list.
                string mappingSQL = "SELECT * FROM [ValsaTor].[orderbroker].[MappingSheets] where MappingSheet = '" + mappingName.Replace("'", "''") + "' and active=1";
                MappingList mappingList = new MappingList(dbFacade.GetDataTable(mappingSQL, null),"SourceValue","DestinationValue");
                mappingList.MappingListName = mappingName;
                mappinglists.Add(mappingList, mappingName);

            }

            #region special GLN customer mapping
            // Added after the sheets, so if a sheet is itself named hubbroker-customer,
            // MappingLists.Add keeps that sheet and drops this list.
            string glnName = "hubbroker-customer";
            string glnSql = "SELECT * FROM [ValsaTor].[orderbroker].[CustomerGlnMapping] where partner= 'Hubbroker'";
            MappingList HubbrokerGlnCustomerMapping = new MappingList(dbFacade.GetDataTable(glnSql, null), "GLN", "Dataset");
            HubbrokerGlnCustomerMapping.MappingListName = glnName;
            mappinglists.Add(HubbrokerGlnCustomerMapping, glnName);
            #endregion


        }

        /// <summary>
        /// Creates the instance on first use, so the constructor's database reads happen during
        /// that call.
        /// </summary>
        public static ValueMappingFactory GetInstance()
        {
            
                if (mappingFactory == null)
                {
                    mappingFactory = new ValueMappingFactory();
                }
                return mappingFactory;
            
        }


        public MappingLists GetMappingLists()
        {
            return mappinglists;
        }

        public MappingList GetSpecificMapingList(string name)
        {
            return mappinglists.GetMappingList(name);
        }
    }
}




namespace ValsaTor.Order
{
    public class MappingLists
    {
        public MappingLists() 
        {
            mappingLists = new List<MappingList>();
        }
        public List<MappingList> mappingLists { get; set; }

        /// <summary>
        /// Names are unique: a second Add under an existing name is ignored and the first list is
        /// kept. The check uses name while lookup uses MappingListName, so callers set both to the
        /// same text.
        /// </summary>
        public void Add(MappingList mappingList, string name)
        {
            if (mappingLists.Find(a => a.MappingListName == name) == null)
            {
                mappingLists.Add(mappingList);
            }
            
        }
        public MappingList GetMappingList(string name)
        {
            return mappingLists.Find(a => a.MappingListName == name);
        }
    }

    public class MappingList
    {
        public MappingList() { }
        /// <summary>
        /// Keys are lower-cased source values and the first row per key wins, e.g. rows (DK,1) and
        /// (dk,2) map dk to 1. ReverseMappings is keyed by the exact destination text and returns
        /// the lower-cased source of its first row.
        /// </summary>
        public MappingList(DataTable dt, string sourceElement, string destinationElement) 
        {
            this.Mappings = new Hashtable();
            this.ReverseMappings = new Hashtable();

            this.MappingDetails = new Hashtable();

            foreach (DataRow dataRow in dt.Rows)
            {
                if (!this.Mappings.ContainsKey(dataRow[sourceElement].ToString().ToLower())) {
                    this.Mappings.Add(dataRow[sourceElement].ToString().ToLower(), dataRow[destinationElement].ToString());
                }
                
                if (!this.MappingDetails.ContainsKey(dataRow[sourceElement].ToString().ToLower()))
                {
                    this.MappingDetails.Add(dataRow[sourceElement].ToString().ToLower(), dataRow);
                }
                if (!this.ReverseMappings.ContainsKey(dataRow[destinationElement].ToString()))
                {
                    this.ReverseMappings.Add(dataRow[destinationElement].ToString(), dataRow[sourceElement].ToString().ToLower());
                }
            }
        }

        public string MappingListName { get; set; }

        public System.Collections.Hashtable Mappings { get; set; }
        public System.Collections.Hashtable MappingDetails { get; set; }
        public System.Collections.Hashtable ReverseMappings { get; set; }

        public string GetMapping(string sourceValue, string defaultValue = "", bool ignoreNoValue = false)
        {
            return GetMapping(sourceValue, string.Empty, defaultValue, ignoreNoValue);
        }
        /// <summary>
        /// Lookup order is the trimmed, lower-cased sourceValue, then secondayValue as given, then
        /// a non-empty defaultValue, then "" if ignoreNoValue, else an exception; e.g. " DE " is
        /// looked up as "de".
        /// </summary>
        public string GetMapping(string sourceValue, string secondayValue, string defaultValue, bool ignoreNoValue = false)
        {
            if (sourceValue == null)
            {
                sourceValue = "";
            }

            if (!string.IsNullOrEmpty(sourceValue)) 
            {
                sourceValue = sourceValue.Trim().ToLower();
            }

            if (this.Mappings.ContainsKey(sourceValue))
            {
                return this.Mappings[sourceValue].ToString();
            }

            // secondayValue is neither trimmed nor lower-cased, so it must match the stored
            // lower-case key exactly.
            if (this.Mappings.ContainsKey(secondayValue))
            {
                return this.Mappings[secondayValue].ToString();
            }

            if (!string.IsNullOrEmpty(defaultValue))
            {
                return defaultValue;
            }
            if (ignoreNoValue)
            {
                return "";
            }

            throw new Exception("Mapped value " + sourceValue + " not found in " + this.MappingListName);

        }

        /// <summary>
        /// Unlike GetMapping, this uses the key as given, so callers must pass the lower-cased
        /// source value.
        /// </summary>
        public DataRow GetMappingDetails(string sourceValue)
        {
            if (this.MappingDetails.ContainsKey(sourceValue))
            {
                return (DataRow)this.MappingDetails[sourceValue];
            }
            throw new Exception("Detailed mapping value " + sourceValue + " not found in " + this.MappingListName);
        }

    }


}
