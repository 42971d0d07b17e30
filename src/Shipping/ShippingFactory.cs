using System.Collections.Generic;
using System.Data.SqlClient;
using LanriNia.Helpers;
using ValsaTor.Helpers;
using ValsaTor.Models;

namespace ValsaTor.Shipping
{
    /// <summary>
    /// Reads the parcels the carriers have registered for an order from the track-and-trace view.
    /// </summary>
    public class ShippingFactory
    {
        private readonly DBFacade dbFacade;

        public ShippingFactory()
        {
            dbFacade = new DBFacade(false);
        }

        /// <summary>
        /// One entry per parcel row of the order; the view holds every company's orders under their
        /// own numbers, so companyCode does not narrow the query.
        /// </summary>
        public IEnumerable<ShippingInfo> GetShippingInfo(string orderNumber, string companyCode)
        {
            string query = @"SELECT [Orderno] AS OrderNumber, [ParcelNumber], [Sub_name] AS Carrier
                      FROM [DatahubMaster].[dbo].[vTabellaeTrackAndTrace]
                      WHERE Orderno = @orderNumber AND ParcelNumber IS NOT null";
            return dbFacade.GetDataTable(query, new List<SqlParameter> { new SqlParameter("@orderNumber", orderNumber) }).ParseDataTable<ShippingInfo>();
        }
    }
}
