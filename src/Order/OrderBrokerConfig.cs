/*
 * Carries one channel's settings from an OrderBroker cycle to its handler, together with the
 * company configs loaded for that channel. The three lookup methods search migrationConfigs by
 * company name, store ID or legacy dataset. Each returns the first match in list order, and logs
 * and then throws when none matches.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Net.Mail;
using ValsaTor.Helpers;
using System.Data.SqlClient;
using System.ComponentModel.DataAnnotations;
using ValsaTor.Order.Models;

namespace ValsaTor.Order
{
    public class OrderBrokerConfig
    {

        public string ConfigName { get; set; }
        public bool CreateCustomersAdhoc { get; set; }
        public bool SaveCustomerItemnumbersInDB { get; set; }
        public string Environment { get; set; }
        public string OrderDestination { get; set; }
        public List<MigrationConfig> migrationConfigs { get; set; }

        /// <summary>
        /// Matching is exact and case-sensitive; when two entries share a CompanyName, the one
        /// whose row came first wins. A null migrationConfigs makes Any throw
        /// ArgumentNullException.
        /// </summary>
        public MigrationConfig GetCompanySpecificMigrationConfig(string companyCode) {

            if (migrationConfigs.Any(x => x.CompanyName == companyCode)) {
                return migrationConfigs.Where(x => x.CompanyName == companyCode).FirstOrDefault();
            }
      

             Logging.GetInstance().LogError("Migration config not found for " + companyCode + " in " + ConfigName,"");
            throw new Exception("Migration config not found for " + companyCode + " in " + ConfigName);
        }

        /// <summary>
        /// Compares against the store ID text read from the table, where a DBNull column became an
        /// empty string.
        /// </summary>
        public MigrationConfig GetCompanySpecificMigrationConfigFromMagentoID(string MagentoStoreID)
        {

            if (migrationConfigs.Any(x => x.MagentoStoreID == MagentoStoreID))
            {
                return migrationConfigs.Where(x => x.MagentoStoreID == MagentoStoreID).FirstOrDefault();
            }


            Logging.GetInstance().LogError("Migration config not found for magentostoreid: " + MagentoStoreID + " in " + ConfigName, "");
            throw new Exception("Migration config not found for magentostoreid: " + MagentoStoreID + " in " + ConfigName);
        }
        /// <summary>
        /// Same first-match search, keyed on C5Dataset.
        /// </summary>
        public MigrationConfig GetCompanySpecificMigrationConfigFromLegacyDataset(string dataset)
        {

            if (migrationConfigs.Any(x => x.C5Dataset == dataset))
            {
                return migrationConfigs.Where(x => x.C5Dataset == dataset).FirstOrDefault();
            }


            Logging.GetInstance().LogError("Migration config not found for magentostoreid: " + dataset + " in " + ConfigName, "");
            throw new Exception("Migration config not found for magentostoreid: " + dataset + " in " + ConfigName);
        }

    }
}
