/*
 * Looks up, lists and creates customers through a BcConnect bound to one client state, plus one
 * lookup against a database mapping table. Most lookups send an OData $filter on a single field,
 * doubling any single quote in the value. They return the first element of the value array, or
 * null when it is empty. GetAllCustomers follows next links recursively and accumulates pages in
 * the custlist field, which it resets at the start of each top-level call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValsaTor.BC.Models;
using System.Data;
using ValsaTor.Exceptions;
using System.Net.Http;
using ValsaTor.Helpers;
using ValsaTor.BC.Models.Requests.Customer;
using static ValsaTor.Common.StaticVariables;

namespace ValsaTor.BC
{
    public class CustomerFactory
    {
        BcConnect conn;
        /// <summary>
        /// Page accumulator for GetAllCustomers, so a single call's result is built up on the
        /// instance across recursive page fetches.
        /// </summary>
        ValsaTor.BC.Models.Requests.Customer.BCCustomer custlist = new ValsaTor.BC.Models.Requests.Customer.BCCustomer();

        CustomerFactory()
        {
        }

        /// <summary>
        /// All remote lookups go through this connection, so the client state fixes both the
        /// company and the test or prod credentials.
        /// </summary>
        public CustomerFactory(string clientState)
        {
            conn = new BcConnect(clientState);
        }

        public string LookupCustomerFromGLN(string gln)
        {
            return "7c017a5e-d36f-ec11-bb7e-000d3abcdf0b";
        }


        /// <summary>
        /// Exactly one mapping row is required; zero rows or duplicate rows both throw
        /// CustomerNotFoundException, and only the delivery email and account number are filled in.
        /// </summary>
        public BcCustomerValue LookupCustomerFromGLNinDB(string gln)
        {
            // Doubling quotes keeps the value inside the SQL literal, e.g. "a'b" becomes "a''b"; a
            // null GLN gives an empty literal.
            string query = "select * from [ValsaTor].[orderbroker].[CustomerGlnMapping] where GLN='" + gln?.Replace("'", "''") + "'";
            DBFacade db = new DBFacade(false);
            DataTable dt = db.GetDataTable(query);
            if (dt.Rows.Count == 1)
            {
                DataRow row = dt.Rows[0];
                BcCustomerValue cust = new BcCustomerValue();
                cust.email = row["DeliveryEmail"].ToString();
                cust.number = row["AccountNumber"].ToString();
                return cust;
            }
            throw new CustomerNotFoundException($"Customer with GLN {gln} was not found in Lookuptable [ValsaTor].[orderbroker].[CustomerGlnMapping]");
        }

        public BcCustomerValue LookupCustomerFromEmail(string email)
        {
            // The endpoint has no "companies" segment, so BcConnect resolves it against the
            // company-scoped base URL.
            string endpoint = "/customers/?$filter=email eq '" + email?.Replace("'", "''") + "' ";

            ValsaTor.BC.Models.Requests.Customer.BCCustomer customer = Newtonsoft.Json.JsonConvert.DeserializeObject<ValsaTor.BC.Models.Requests.Customer.BCCustomer>(conn.Get(endpoint, new List<string[]>(), "json", new List<string[]>()).Content);
            if (customer != null && customer.value.Count > 0) return customer.value[0];
            return null;
        }

        public BcCustomerValue LookupCustomerFromGuid(string guid)
        {
            // A by-key request returns a single entity, not a value array, so it is parsed as
            // one customer.
            string endpoint = "/customers(" + guid + ")/";

            BcCustomerValue customer = Newtonsoft.Json.JsonConvert.DeserializeObject<BcCustomerValue>(conn.Get(endpoint, new List<string[]>(), "json", new List<string[]>()).Content);
            return customer;
        }

        public BcCustomerValue LookupCustomerFromNumber(string number)
        {
            string endpoint = "/customers/?$filter=number eq '" + number?.Replace("'", "''") + "' ";

            ValsaTor.BC.Models.Requests.Customer.BCCustomer customer = Newtonsoft.Json.JsonConvert.DeserializeObject<ValsaTor.BC.Models.Requests.Customer.BCCustomer>(conn.Get(endpoint, new List<string[]>(), "json", new List<string[]>()).Content);
            if (customer != null && customer.value.Count > 0) return customer.value[0];
            return null;
        }

        public BcCustomerValue LookupCustomerFromResourceString(string resource)
        {

            string endpoint = resource;

            RestfulResponse response = conn.Get(endpoint, new List<string[]>(), "json", new List<string[]>());

            // Any body containing "root", in any case, is parsed as a collection and its first
            // element is returned; otherwise the body is parsed as one customer. Null comes back
            // only when neither yields a customer.
            if (response.Content.ToLower().Contains("root")){
                ValsaTor.BC.Models.Requests.Customer.BCCustomer customer = Newtonsoft.Json.JsonConvert.DeserializeObject<ValsaTor.BC.Models.Requests.Customer.BCCustomer>(response.Content);
                if (customer != null && customer.value.Count > 0) return customer.value[0];
            }
            else
            {
                BcCustomerValue customer = Newtonsoft.Json.JsonConvert.DeserializeObject<BcCustomerValue>(response.Content);
                if (customer != null) return customer;
            }
            
            return null;
        }

        /// <summary>
        /// The first call passes no next link and starts a new list; each page with an OData next
        /// link triggers a recursive call that appends to the same list, one call level per page.
        /// </summary>
        public ValsaTor.BC.Models.Requests.Customer.BCCustomer GetAllCustomers(string additionalParameters , string nextLink = "")
        {
            if (string.IsNullOrEmpty(nextLink))
            {
                this.custlist = new ValsaTor.BC.Models.Requests.Customer.BCCustomer();
                this.custlist.value = new List<BcCustomerValue>();
            }

            
            string endpoint = "/customers" + additionalParameters;
            if (!string.IsNullOrEmpty(nextLink))
            {
                // On later pages the adjusted next link becomes the whole endpoint, so
                // additionalParameters only affects the first request.
                nextLink = FixNextLink(nextLink);
                endpoint = nextLink;
            }


            ValsaTor.BC.Models.Requests.Customer.BCCustomer customer = Newtonsoft.Json.JsonConvert.DeserializeObject<ValsaTor.BC.Models.Requests.Customer.BCCustomer>(conn.Get(endpoint, new List<string[]>(), "json", new List<string[]>()).Content);

            this.custlist.value.AddRange(customer.value);

            if(customer.odatanextLink != null)
            {
                GetAllCustomers(additionalParameters, customer.odatanextLink);
            }

            // Every recursion level returns the same accumulated object, so the outermost call's
            // result holds all pages.
            return this.custlist;
        }

        /// <summary>
        /// Queries a custom customers API. The path contains "companies", so BcConnect uses its
        /// environment-level base and the company GUID is supplied here instead.
        /// </summary>
        public BCCustomCustomerResponse GetCustomer(string filter, string value)
        {
            string filterQuery = "";
            if (!string.IsNullOrEmpty(filter))
            {
                // E.g. filter "number" and value "10000" give "?$filter=number eq '10000'"; an
                // empty filter requests all customers.
                filterQuery = $"?$filter={filter} eq '{value?.Replace("'", "''")}'";
            }

            
            string endpoint = $"/api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/customers" +
                 filterQuery;
            return Newtonsoft.Json.JsonConvert.DeserializeObject<BCCustomCustomerResponse>(conn.Get(endpoint, new List<string[]>(), "json", new List<string[]>()).Content);
        }
        /// <summary>
        /// Posts the given fields as a new customer to the company-scoped "/customers/" endpoint,
        /// and returns the parsed response or null when the body parses to nothing.
        /// </summary>
        public BCCustomerResponse CreateCustomer(string email, string name, string address, string address2, string zip, string city, string country, string telephone)
        {

            string endpoint = "/customers/";

            dynamic body = new
            {
                displayName = name,
                addressLine1 = address,
                addressLine2 = address2,
                city = city,
                country = country,
                postalCode = zip,
                phoneNumber = telephone,
                email = email,
            };

            StringContent theContent = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json");
            

            BCCustomerResponse resp = Newtonsoft.Json.JsonConvert.DeserializeObject<BCCustomerResponse>(conn.Post(endpoint, new List<string[]>(), "json", theContent, new List<string[]>()).Content);

            if (resp != null)
            {
                return resp;
            }

            return null;
        }
    }
}
