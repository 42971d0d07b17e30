/*
 * Loads customer-to-company mappings once and serves them through a lazily created single
 * instance. The first GetInstance call runs the query joining CustomerGlnMapping with
 * BcMigrationConfig and registers the result as one mapping list. MappedCustomer is a plain
 * property holder.
 */
using ValsaTor.Helpers;
using System.Data;

namespace ValsaTor.Order
{
    public class CustomerMappingFactory
    {
        private DBFacade dbFacade;
        private MappingLists mappinglists;
        /// <summary>
        /// Holds the single instance. The query runs only in the private constructor, so later
        /// changes to the mapping tables are not seen for the life of the process.
        /// </summary>
        private static CustomerMappingFactory mappingFactory = null;
        private CustomerMappingFactory()
        {
            mappinglists = new MappingLists();
            dbFacade = new DBFacade(false);
            var sql = @"SELECT * FROM [ValsaTor].[orderbroker].[CustomerGlnMapping] cust join [ValsaTor].[shared].[BcMigrationConfig]  comp on cust.BcCompany=comp.BcCompany";
            DataTable dt = dbFacade.GetDataTable(sql, null);
            var listname = "CustomerGlnMapping";
            // The column names "GLN" and "CompanyName" must exist in the joined result.
            var ml = new MappingList(dt, "GLN", "CompanyName");
            ml.MappingListName= listname;
            mappinglists.Add(ml, listname);
        }
        public static CustomerMappingFactory GetInstance()
        {
            if (mappingFactory == null)
            {
                mappingFactory = new CustomerMappingFactory();
            }
            return mappingFactory;
        }

        public MappingLists GetCustomerMappingLists()
        {
            return mappinglists;
        }
        /// <summary>
        /// The only name registered is "CustomerGlnMapping".
        /// </summary>
        public MappingList GetSpecificCustmerMappingList(string name)
        {
            return mappinglists.GetMappingList(name);
        }

    }

    public class MappedCustomer
    {
        public string AccountNumber { get; set; }
        public string GLN { get; set; }
        public string Name { get; set; }
        public string C5Dataset { get; set; }
        public string CompanyName { get; set; }
        public string StandardMessage {get;set;}
    }

}
