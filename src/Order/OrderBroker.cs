/*
 * Runs one processing cycle. RunCycle loads the matching company rows from the shared migration
 * config table, then passes them to the channel handler chosen by the subtask string. Each
 * Run...Cycle method builds a new OrderBrokerConfig and calls the handler's GetOrders. That config
 * carries the channel name, the customer-handling flags, this broker's Environment and the loaded
 * rows. The broker keeps no state between cycles beyond Environment. The private constructor
 * instead derives per-provider In, Processed and Error folders from an app setting and loads the
 * shared value mappings.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Threading;
using System.Collections.Concurrent;
using System.Net.Mail;
using ValsaTor.Helpers;
using System.Data.SqlClient;
using System.ComponentModel.DataAnnotations;
using ValsaTor.Order.Models;

namespace ValsaTor.Order
{
    public class OrderBroker
    {
        #region Constants
        /// <summary>
        /// Folder names that the private constructor and PrepareEnvironment join under the provider
        /// folder, giving Provider's In, Processed and Error folders.
        /// </summary>
        const string In = "In";
        const string Processed = "Processed";
        const string Error = "Error";

        #endregion
        #region Local properties
        /// <summary>
        /// Provider, BaseDirectory and the three folder paths are set only by the private
        /// constructor; after the public constructor they stay null and only Environment is set.
        /// </summary>
        private string Provider { get; set; }
        private string Environment { get; set; }
        private string BaseDirectory { get; set; }

        private string InDirectory { get; set; }
        private string ProcessedDirectory { get; set; }
        private string ErrorDirectory { get; set; }
        public OrderBrokerConfig Config { get; set; }
        /// <summary>
        /// Comes from the ValueMappingFactory singleton, so every broker built by the private
        /// constructor holds the same MappingLists object.
        /// </summary>
        public MappingLists mappingLists { get; set; }

        

        #endregion
        /// <summary>
        /// Enough for RunCycle, which needs only Environment; each Run...Cycle method copies it
        /// into its handler config.
        /// </summary>
        public OrderBroker(string environment)
        {
            this.Environment = environment;
            
        }
        /// <summary>
        /// Provider and Environment come from config, and the app setting read below is keyed by
        /// those two names.
        /// </summary>
        private OrderBroker(OrderBrokerConfig config) 
        {
            this.Provider = config.ConfigName;
            this.Environment = config.Environment;
            this.Config = config;

            // The key is Provider_Environment_BCFileLocationIn, e.g. Provider "X" and Environment
            // "test" read "X_test_BCFileLocationIn"; a missing setting returns null and
            // Path.Combine then throws ArgumentNullException.
            BaseDirectory = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings[Provider + "_" + Environment + "_BCFileLocationIn"], Provider);
            InDirectory = System.IO.Path.Combine(BaseDirectory, In);
            ProcessedDirectory = System.IO.Path.Combine(BaseDirectory, Processed);
            ErrorDirectory = System.IO.Path.Combine(BaseDirectory, Error);

            Logging.GetInstance().LogDebug("Starting order broker, Provider: " + this.Provider, "");
            // The first GetInstance call reads every mapping sheet from the database; brokers
            // built later reuse that load.
            ValueMappingFactory mappingFactory = ValueMappingFactory.GetInstance();
            mappingLists = mappingFactory.GetMappingLists();
        }

        /// <summary>
        /// subtask is compared case-sensitively with fixed names, and since the names differ at
        /// most one branch runs; parameter reaches only handlers whose GetOrders takes an argument.
        /// </summary>
        public void RunCycle(string subtask, string parameter)
        {
            // The config query runs before dispatch for any subtask; an unmatched subtask returns
            // after it without running a handler.
            List<MigrationConfig> migrationConfigs = GetMigrationConfig(subtask);
            if (subtask == "magento")
            {
                RunMagentoCycle(migrationConfigs, parameter);
            } 
            
            if (subtask == "magentocustomer")
            {
                RunMagentoCustomerCycle(migrationConfigs, parameter);
            } 
            if (subtask == "truecommerce")
            {
                RunTrueCommerceCycle(migrationConfigs);
            } 
            if (subtask == "bizbrains")
            {
                RunBizBrainsCycle(migrationConfigs,parameter);
            }
            if (subtask == "hubbroker")
            {
                RunHubbrokerCycle(migrationConfigs);
            } 
            if (subtask == "webapi")
            {
                RunWebapiCycle(migrationConfigs, parameter);
            }
            if (subtask == "shoppingfeed")
            {
                RunShoppingFeedCycle(migrationConfigs);
            }

            // Runs the data storage feed, which is built without a channel config, and blocks
            // until it finishes.
            if (subtask == "feedAIdatastorage") 
            {
                FeedAiStorage();
            }
        }

        
        /// <summary>
        /// Magento builds customers ad hoc; like every channel, its handler gets the broker's
        /// environment.
        /// </summary>
        public void RunMagentoCycle(List<MigrationConfig> migrationConfigs, string parameter)
        {
            SpecificOrderHandlers.MagentoOrderHandler orderHandler = new SpecificOrderHandlers.MagentoOrderHandler(new OrderBrokerConfig
            {
                ConfigName = "Magento",
                CreateCustomersAdhoc = true,
                SaveCustomerItemnumbersInDB = false,
                Environment = this.Environment,
                OrderDestination = "BC",
                migrationConfigs = migrationConfigs
            });
            orderHandler.GetOrders(parameter);
        }
        /// <summary>
        /// Gets the same config as RunMagentoCycle, including the magento rows, because
        /// GetMigrationConfig rewrites magentocustomer to magento before querying.
        /// </summary>
        public void RunMagentoCustomerCycle(List<MigrationConfig> migrationConfigs, string parameter)
        {
            SpecificOrderHandlers.MagentoCustomerHandler orderHandler = new SpecificOrderHandlers.MagentoCustomerHandler(new OrderBrokerConfig
            {
                ConfigName = "Magento",
                CreateCustomersAdhoc = true,
                SaveCustomerItemnumbersInDB = false,
                Environment = this.Environment,
                OrderDestination = "BC",
                migrationConfigs = migrationConfigs
            });
            orderHandler.GetOrders(parameter);
        }
        /// <summary>
        /// The only handler config here with SaveCustomerItemnumbersInDB set to true.
        /// </summary>
        private void RunBizBrainsCycle(List<MigrationConfig> migrationConfigs, string parameter) 
        {

            SpecificOrderHandlers.BizBrainsOrderHandler orderHandler = new SpecificOrderHandlers.BizBrainsOrderHandler(new OrderBrokerConfig
            {
                migrationConfigs = migrationConfigs,
                ConfigName = "BizBrains",
                CreateCustomersAdhoc = false,
                SaveCustomerItemnumbersInDB = true,
                Environment = this.Environment,
                OrderDestination = "BC"
            });
            orderHandler.GetOrders(parameter);
        }

        /// <summary>
        /// This handler's GetOrders takes no argument, so RunCycle's parameter does not reach it;
        /// the same holds for the hubbroker and shoppingfeed cycles.
        /// </summary>
        private void RunTrueCommerceCycle(List<MigrationConfig> migrationConfigs)
        {
            SpecificOrderHandlers.TrueCommerceHandler orderHandler = new SpecificOrderHandlers.TrueCommerceHandler(new OrderBrokerConfig
            {
                migrationConfigs = migrationConfigs,
                ConfigName = "TrueCommerce",
                CreateCustomersAdhoc = false,
                SaveCustomerItemnumbersInDB = false,
                Environment = this.Environment,
                OrderDestination = "BC"
            });
            orderHandler.GetOrders();
        }

        private void RunWebapiCycle(List<MigrationConfig> migrationConfigs, string parameter)
        {
            SpecificOrderHandlers.WebapiHandler orderHandler = new SpecificOrderHandlers.WebapiHandler(new OrderBrokerConfig
            {
                migrationConfigs = migrationConfigs,
                ConfigName = "WebApi",
                CreateCustomersAdhoc = false,
                SaveCustomerItemnumbersInDB = false,
                Environment = this.Environment,
                OrderDestination = "BC"
            });
            orderHandler.GetOrders(parameter);
        }
        public void RunHubbrokerCycle(List<MigrationConfig> migrationConfigs)
        {
            SpecificOrderHandlers.HubBrokerHandler orderHandler = new SpecificOrderHandlers.HubBrokerHandler(new OrderBrokerConfig
            {
                migrationConfigs = migrationConfigs,
                ConfigName = "HubBroker",
                CreateCustomersAdhoc = false,
                SaveCustomerItemnumbersInDB = false,
                Environment = this.Environment,
                OrderDestination = "BC"
            });
            orderHandler.GetOrders();
        }
        private void RunShoppingFeedCycle(List<MigrationConfig> migrationConfigs) 
        {
            SpecificOrderHandlers.ShoppingFeedOrderHandler orderHandler = new SpecificOrderHandlers.ShoppingFeedOrderHandler(new OrderBrokerConfig
            {
                migrationConfigs = migrationConfigs,
                ConfigName = "ShoppingFeed",
                CreateCustomersAdhoc = false,
                SaveCustomerItemnumbersInDB = false,
                Environment = this.Environment,
                OrderDestination = "BC"
            });
            orderHandler.GetOrders();
        }

        /// <summary>
        /// Blocks the calling thread on ConnectAsync; GetAwaiter().GetResult() rethrows the task's
        /// own exception rather than an AggregateException, and the default token can never be
        /// cancelled.
        /// </summary>
        private void FeedAiStorage() 
        {
            AzureAI.datastorage.FeedAzureDatastorage fas = new AzureAI.datastorage.FeedAzureDatastorage();
            fas.ConnectAsync(default(CancellationToken)).GetAwaiter().GetResult();
        }


        /// <summary>
        /// Creates the Provider folder and its In, Processed and Error subfolders under the same
        /// app setting the private constructor uses, leaving existing folders untouched; it needs
        /// Provider and Environment, which only the private constructor sets.
        /// </summary>
        private void PrepareEnvironment()
        {
            string BcFileInLocation = System.Configuration.ConfigurationManager.AppSettings[Provider + "_" + Environment + "_BCFileLocationIn"];
            if (!System.IO.Directory.Exists(System.IO.Path.Combine(BcFileInLocation, Provider)))
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(BcFileInLocation, Provider));
            }

            if (!System.IO.Directory.Exists(System.IO.Path.Combine(BcFileInLocation, Provider, In)))
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(BcFileInLocation, Provider, In));
            }

            if (!System.IO.Directory.Exists(System.IO.Path.Combine(BcFileInLocation, Provider, Processed)))
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(BcFileInLocation, Provider, Processed));
            }

            if (!System.IO.Directory.Exists(System.IO.Path.Combine(BcFileInLocation, Provider, Error)))
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(BcFileInLocation, Provider, Error));
            }

        }

        /// <summary>
        /// Returns one MigrationConfig per matching row of shared.BcMigrationConfig; an empty list
        /// is a normal result, not an error.
        /// </summary>
        private List<MigrationConfig> GetMigrationConfig(string configname)
        {
            // The customer cycle shares the magento rows, so both subtasks load the same
            // companies.
            if (configname == "magentocustomer") {
                configname = "magento";
            }
            DBFacade dBFacade = new DBFacade(false);
            string addition = "";
            // "migration" selects rows flagged in either MigrateToC5 column instead of filtering
            // by broker name.
            if (configname == "migration")
            {
                addition = "WHERE MigrateToC5Prod=1 or MigrateToC5Test=1";
            }
            else 
            {
               // Single quotes are doubled before the name goes into the literal, e.g. O'X becomes
               // 'O''X'; a null name becomes an empty literal.
               addition =  "WHERE InboundBroker = '" + (configname ?? "").Replace("'", "''") + "'";
            }
            // USE switches the connection to ValsaTor before the SELECT; the two client-state
            // aliases give the column names read in the loop below.
            var sql = @"USE ValsaTor
                            SELECT
	                            [InboundBroker]
                               ,c.[BcCompany]
                               ,c.[CompanyName]
                               ,[ToC5Prod]
                               ,[ToC5Test]
                               ,[ToBCPreprod]
                               ,[ToBCProd]
                               ,[CopyToDB]
                               ,MigrateToC5Prod
                               ,MigrateToC5Test
                               ,[MagentoStoreID]
                               ,[Name]
                               ,C5Dataset
                               ,c.PreprodClientstate AS preprodClientstate
                               ,c.ProdClientState AS prodClientState
                            FROM [ValsaTor].[shared].[BcMigrationConfig] c
                            "+ addition+ @"
                        ";

            DataTable dt = dBFacade.GetDataTable(sql, null);

            List<MigrationConfig> result = new List<MigrationConfig>();
            foreach (DataRow dr in dt.Rows)
            {
                // InboundBroker comes from configname, not the row, so for "migration" every entry
                // reads "migration". A DBNull text column becomes an empty string through
                // ToString, while a DBNull flag makes Convert.ToBoolean throw
                // InvalidCastException.
                MigrationConfig backendConfig = new MigrationConfig()
                {
                    BcCompany = dr["BcCompany"].ToString(),
                    CompanyName = dr["CompanyName"].ToString(),
                    InboundBroker = configname,
                    InsertOrderInBcPreProd = Convert.ToBoolean(dr["ToBCPreprod"]),
                    InsertOrderInBcProd = Convert.ToBoolean(dr["ToBCProd"]),
                    PreprodClientState = dr["preprodClientstate"].ToString(),
                    ProdClientState = dr["prodClientState"].ToString(),
                    MagentoStoreID = dr["MagentoStoreID"].ToString(),
                    C5Dataset = dr["C5Dataset"].ToString()
                };
                result.Add(backendConfig);
            }
            return result;

        }
    }
}
