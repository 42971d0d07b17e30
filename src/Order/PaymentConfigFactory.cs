/*
 * Reads every row of shared.PaymentConfiguration into PaymentConfig objects, with no filtering or
 * caching, so each call sees the current table contents.
 */
using ValsaTor.Helpers;
using ValsaTor.Order.Models;
using System;
using System.Collections.Generic;
using System.Data;

namespace ValsaTor.Order
{
    public class PaymentConfigFactory
    {
        DBFacade dBFacade;
        /// <summary>
        /// The facade is created once per factory and reused by each GetPaymentConfigurations call.
        /// </summary>
        public PaymentConfigFactory()
        {
            dBFacade = new DBFacade(false);
        }

        public List<PaymentConfig> GetPaymentConfigurations() 
        {
            List<PaymentConfig> paymentConfigs = new List<PaymentConfig>();
            string sql = "SELECT * FROM [ValsaTor].[shared].[PaymentConfiguration]";
            DataTable dataTable = dBFacade.GetDataTable(sql, null);
            foreach (DataRow dr in dataTable.Rows)
            {
                // SELECT * means columns are read by name, so a renamed column throws. A DBNull
                // text column becomes "", while a DBNull Capture or PostToWebpay makes
                // Convert.ToBoolean throw InvalidCastException.
                PaymentConfig pc = new PaymentConfig
                {

                    MagentoPaymenttype = dr["MagentoPaymenttype"].ToString(),
                    AltapayTerminal = dr["AltapayTerminal"].ToString(),
                    WebsiteCode = dr["WebsiteCode"].ToString(),
                    PaymentProvider = dr["PaymentProvider"].ToString(),
                    PaymentMethod = dr["PaymentMethod"].ToString(),
                    PaymentTermsCode = dr["PaymentTermsCode"].ToString(),
                    Capture = Convert.ToBoolean(dr["Capture"]),
                    PostToWebpay = Convert.ToBoolean(dr["PostToWebpay"]),
                    InvoiceCode = dr["InvoiceCode"].ToString(),
                    EcomCode = dr["EcomCode"].ToString()
                };
                paymentConfigs.Add(pc);
            }

            return paymentConfigs;
        }
    }
}
