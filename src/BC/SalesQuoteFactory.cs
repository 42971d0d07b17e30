/*
 * Looks up Business Central sales quotes by number through a BcConnect built from a client-state
 * value. When a request fails, the whole response, with a BrokerMessage added, is serialized into
 * the text of the exception that is thrown.
 */
using System;
using System.Net;
using ValsaTor.BC;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Common.Models;
using ValsaTor.Exceptions;
using ValsaTor.Helpers;
using Newtonsoft.Json;

namespace ValsaTor.BC
{
    public class SalesQuoteFactory
    {
        private BcConnect _conn;

        public SalesQuoteFactory(string clientstate)
        { 
            _conn = new BcConnect(clientstate);
        }
        
        /// <summary>
        /// Takes the client-state string from the wrapper object and chains to the string
        /// constructor, so both constructors produce the same connection.
        /// </summary>
        public SalesQuoteFactory(BCClientstate clientstate) : this(clientstate.Clientstate)
        {
        }

        private static string EscapeODataValue(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Runs synchronously: it blocks on _conn.Get and returns the parsed quotes, with their
        /// lines included through $expand.
        /// </summary>
        public BCSalesQuotes GetSalesQuoteByNumberAsync(string salesQuoteNumber)
        {
            var resourceString = $"/api/v2.0/companies({_conn.GetCompanyGuid()})/salesQuotes?$filter=number eq '{EscapeODataValue(salesQuoteNumber)}'&$expand=salesQuoteLines";
            var response = _conn.Get(resourceString, new System.Collections.Generic.List<string[]>(), "json",
                new System.Collections.Generic.List<string[]>());

            if (!response.IsSuccessStatusCode)
            {
                var message = "Unknown error";
                // A 404 gets a message naming the quote and the company, and every other failure
                // gets a generic message. In both cases the serialized response becomes the
                // exception text, so callers can parse it back.
                if (response.HttpStatusCode == HttpStatusCode.NotFound)
                {
                    message =
                        $"Sales quote with ID {salesQuoteNumber} was not found in companyid {_conn.GetCompanyGuid()}";
                    response.BrokerMessage = message;
                    throw new Exception(JsonConvert.SerializeObject(response));
                }

                message =
                    $"Unknown error in SalesQuoteFactory.GetSalesQuoteByNumberAsync, ID={salesQuoteNumber}, CompanyID={_conn.GetCompanyGuid()}";
                response.BrokerMessage = message;
                throw new Exception(JsonConvert.SerializeObject(response));
            }
            return (BCSalesQuotes)JsonConvert.DeserializeObject(response.Content, typeof(BCSalesQuotes));
        }
    }
}
