/*
 * Holds one company's settings for an inbound channel. OrderBroker.GetMigrationConfig builds one
 * per row of the shared BcMigrationConfig table, and OrderBrokerConfig searches them by company
 * name, store ID or dataset.
 */
using System.Collections.Concurrent;
using System.Net.Mail;
using ValsaTor.Helpers;
using System.Data.SqlClient;
using System.ComponentModel.DataAnnotations;
namespace ValsaTor.Order
{
    public class MigrationConfig
    {
       public string InboundBroker { get; set; }
        public string BcCompany { get; set; }
        public string CompanyName { get; set; }
        public bool InsertOrderInBcPreProd { get; set; }
        public bool InsertOrderInBcProd { get; set; }
        public string PreprodClientState { get; set; }
        public string ProdClientState { get; set; }
        public string MagentoStoreID { get; set; }
        public string C5Dataset { get; set; }
    }
}
