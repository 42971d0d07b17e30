/*
 * Moves point-of-sale data between a REST API and SQL Server: the Get… loaders download
 * transactions, gift certificates, articles and item groups and stage them row by row, and the
 * Post/Put/Create methods send article data back. Every call builds a new RestSharp client from a
 * base URL held in the secret store. It picks a token through DdDAuthenticator, which uses the two
 * shop-id arrays or the codes "dk"/"fi". The loaders deserialize with Newtonsoft.Json and insert
 * through parameterized commands on one connection per call. Most loaders then run stored
 * procedures through DBFacade. The only shared state is the prefix and the two arrays, so the
 * methods need no call order.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net;
using ValsaTor.Helpers;
using ValsaTor.POS.Models;
using Newtonsoft.Json;
using RestSharp;
using VaultConnector;

namespace ValsaTor.POS
{
    /// <summary>
    /// Stateless apart from the three public fields. Each method opens its own REST client and,
    /// where it writes to SQL Server, its own connection, so instances can be reused or recreated
    /// freely.
    /// </summary>
    public class DdDConnection
    {
        /// <summary>
        /// Prepended to the token in the Authorization header by every header-based call. The
        /// trailing space separates the scheme word from the token, so removing it merges the two.
        /// GetShops and GetEan send the bare token instead.
        /// </summary>
        public string authPrifix = "ddd_token ";
        /// <summary>
        /// Shop ids that resolve to the "dk" token and get the "dk" country label.
        /// GetStoreTransactions also walks this list for "dk" and "all", so adding an id here adds
        /// a transaction download for it.
        /// </summary>
        public string[] dkStores = { "639001", "639099" };
        /// <summary>
        /// Shop ids that resolve to the "fi" token and get the "fi" country label. It is walked the
        /// same way for "fi" and "all", after the dk list when the argument is "all".
        /// </summary>
        public string[] fiStores = { "640001", "640002", "640003", "640004", "640005", "640006", "640007", "640008", "640009", "640010", "640099" };


        /// <summary>
        /// Returns Authentication Token based on string param shopid
        /// </summary>
        /// <param name="shopid"></param>
        /// <returns></returns>
        private string DdDAuthenticator(string shopid)
        {
            // Both secrets are fetched on every call, even though only one is returned. Each
            // request therefore costs two GetSecretValue calls just to pick its token.
            var dkAuthKey = SecretsConnector.GetSecretValue("DdDRetailAPI-DK-AuthorizationToken");
            var fiAuthKey = SecretsConnector.GetSecretValue("DdDRetailAPI-FI-AuthorizationToken");

            // Exact shop ids are checked before the country codes. For example, "639099" returns
            // the dk key, "640005" the fi key, "FI" the fi key through the lowercase check below,
            // and "all" falls through to null. A null shopid passes both Contains checks and then
            // throws NullReferenceException at ToLower.
            if (dkStores.Contains(shopid))
            {
                return dkAuthKey;
            }
            else if (fiStores.Contains(shopid))
            {
                return fiAuthKey;
            }
            else if (shopid.ToLower() == "dk")
            {
                return dkAuthKey;
            }
            else if (shopid.ToLower() == "fi")
            {
                return fiAuthKey;
            }
            else
            {
                // Callers concatenate this result with authPrifix, and C# turns null into an empty
                // string there. An unknown shop therefore sends the header as just the prefix, and
                // the request goes out anyway.
                return null;
            }
        }

        private RestClient GetClient()
        {
            // A new client is created per call and the base URL secret is read each time, so a
            // changed URL takes effect on the next request without a restart.
            var client = new RestClient(SecretsConnector.GetSecretValue("DdDRetailAPI-BaseUrl"));
            return client;
        }

        public void GetShops(string store)
        {
            var client = GetClient();
            // Here the token is appended as a path segment after "information/shops/", with no
            // prefix and no Authorization header. An unknown store makes the path end in a bare
            // slash.
            var request = new RestRequest("information/shops" +"/" + DdDAuthenticator(store));
            var response = client.Get(request);
            // The raw response body is only written to the console; nothing is returned or stored.
            Console.WriteLine(response.Content.ToString());
        }

        public void GetEan(string shopid, string ean)
        {
            var client = GetClient();

            var request = new RestRequest($"article/ean/{ean}");
            // The bare token is passed as a parameter named Authorization, without authPrifix,
            // which differs from the header form used by the other article calls.
            request.AddParameter("Authorization", DdDAuthenticator(shopid), true);
            var response = client.Get(request);

            var article = JsonConvert.DeserializeObject<DdDArticle>(response.Content);
        }

        /// <summary>
        /// Expands a selector into per-shop downloads. For example, "all" makes 2 + 11 = 13
        /// GetTransactions calls, dk shops first. Each call stages its own rows and runs both
        /// stored procedures. An exception in one shop stops the remaining shops.
        /// </summary>
        public void GetStoreTransactions(string shopid, string fromDate, string toDate)
        {
            // These comparisons are case-sensitive, unlike DdDAuthenticator. "DK" reaches the last
            // branch and is requested as a single shop called "DK". It still gets the dk token,
            // but its country label stays empty.
            if (shopid == "all")
            {
                foreach (var store in dkStores)
                {
                    GetTransactions(store, fromDate, toDate);
                }
                foreach (var store in fiStores)
                {
                    GetTransactions(store, fromDate, toDate);
                }
            }
            else if (shopid == "dk")
            {
                foreach (var store in dkStores)
                {
                    GetTransactions(store, fromDate, toDate);
                }
            }
            else if (shopid == "fi")
            {
                foreach (var store in fiStores)
                {
                    GetTransactions(store, fromDate, toDate);
                }
            }
            else
            {
                // Any other value, including unknown ids, is treated as one shop id and sent
                // straight into the request path.
                GetTransactions(shopid, fromDate, toDate);
            }

        }

        /// <summary>
        /// Downloads one shop's transactions for a date range and stages their payment and item
        /// rows. It then runs the clean-up and subscriber procedures. Everything happens in one
        /// pass, with no return value; failures surface as exceptions.
        /// </summary>
        private void GetTransactions(string shopid, string fromDate, string toDate)
        {
            Console.WriteLine("Building Request!");
            var client = GetClient();
            // The dates are placed into the path exactly as given, so their format is whatever the
            // caller passes and the API accepts.
            var request = new RestRequest($"transactions/{shopid}/{fromDate}/{toDate}");
            // Stays empty when shopid is in neither array. That empty string is then written to
            // the companyCode column of every staged row.
            var country = "";
            if(dkStores.Contains(shopid)){
                country = "dk";
            }else if(fiStores.Contains(shopid))
            {
                country = "fi";
            }
            Logging.GetInstance().LogInformation($"POS - Getting transactions for {country} between {fromDate} - {toDate}.");
            // The token is chosen from the same shopid, so a shop missing from both arrays gets a
            // header with no token.
            request.AddHeader("Authorization", authPrifix + DdDAuthenticator(shopid));
            Console.WriteLine("Getting transactions...");
            var response = client.Get(request);
            // No status or empty-body check comes before this. The loops below assume
            // transactions, its sales and both lists are non-null, so an error body that doesn't
            // map to these types fails there.
            var transactions = JsonConvert.DeserializeObject<Transactions>(response.Content);

            // One connection serves all inserts for this shop. It is opened before the first loop
            // and disposed by the using block even when an insert throws.
            using (var sqlConn = new SqlConnection(SecretsConnector.GetSecretValue("Datahub-Master-ConnectionString")))
            {
                sqlConn.Open();

                Console.WriteLine("Inserting 'SalesPayment' data into database...");
                // One INSERT runs per payment, with no enclosing transaction. If a row fails, the
                // rows already inserted stay in staging and the stored procedures don't run.
                foreach (var salepayment in transactions.sales.salePayment)
                {
                    using (var command = sqlConn.CreateCommand())
                    {
                        // @val1 to @val18 match the column list by position, so adding or
                        // reordering a column means renumbering the parameters below. companyCode
                        // receives the country label, not the shop id.
                        command.CommandText = @"INSERT INTO [DatahubStaging].[ddd_stg].[SalesPayment] 
                                                    (debtorNumber, 
                                                    posNumber, 
                                                    receiptNumber, 
                                                    clerkId, 
                                                    vat, 
                                                    customerClubNumber, 
                                                    amount, 
                                                    giftVoucherAutoNumber, 
                                                    giftVoucherAlternativeNumber, 
                                                    posTransactionType, 
                                                    connectorId, 
                                                    shopId, 
                                                    transactionNumber, 
                                                    transactionDateTime, 
                                                    transactionType, 
                                                    quantity, 
                                                    itemGroupNumber, 
                                                    companyCode) 
                                                    VALUES 
                                                        (@val1, 
                                                        @val2, 
                                                        @val3, 
                                                        @val4, 
                                                        @val5, 
                                                        @val6, 
                                                        @val7, 
                                                        @val8, 
                                                        @val9, 
                                                        @val10, 
                                                        @val11, 
                                                        @val12, 
                                                        @val13, 
                                                        @val14, 
                                                        @val15, 
                                                        @val16, 
                                                        @val17, 
                                                        @val18)";
                        command.Parameters.AddWithValue("@val1", salepayment.debtorNumber);
                        command.Parameters.AddWithValue("@val2", salepayment.posNumber);
                        command.Parameters.AddWithValue("@val3", salepayment.receiptNumber);
                        command.Parameters.AddWithValue("@val4", salepayment.clerkId);
                        command.Parameters.AddWithValue("@val5", salepayment.vat);
                        command.Parameters.AddWithValue("@val6", salepayment.customerClubNumber);
                        command.Parameters.AddWithValue("@val7", salepayment.amount);
                        // SqlClient treats a parameter whose value is null as not supplied, and
                        // the command then fails. These two gift voucher fields are sent as an
                        // empty string instead when they are absent.
                        if (salepayment.giftVoucherAutoNumber != null)
                        {
                            command.Parameters.AddWithValue("@val8", salepayment.giftVoucherAutoNumber);
                        }else {
                            command.Parameters.AddWithValue("@val8", "");
                        }
                        if (salepayment.giftVoucherAlternativeNumber != null)
                        {
                            command.Parameters.AddWithValue("@val9", salepayment.giftVoucherAlternativeNumber);
                        }
                        else
                        {
                            command.Parameters.AddWithValue("@val9", "");
                        }
                        command.Parameters.AddWithValue("@val10", salepayment.posTransactionType);
                        command.Parameters.AddWithValue("@val11", salepayment.connectorId);
                        command.Parameters.AddWithValue("@val12", salepayment.shopId);
                        command.Parameters.AddWithValue("@val13", salepayment.transactionNumber);
                        command.Parameters.AddWithValue("@val14", salepayment.transactionDateTime);
                        command.Parameters.AddWithValue("@val15", salepayment.transactionType);
                        command.Parameters.AddWithValue("@val16", salepayment.quantity);
                        command.Parameters.AddWithValue("@val17", salepayment.itemGroupNumber);
                        command.Parameters.AddWithValue("@val18", country);
                        command.ExecuteNonQuery();
                    }
                }

                Console.WriteLine("Inserting 'SalesItems' data into database...");
                // Runs only after every payment row has been inserted, on the same open
                // connection.
                foreach (var saleitem in transactions.sales.saleItems)
                {
                    using (var command = sqlConn.CreateCommand())
                    {
                        // The 28 columns repeat the payment columns plus item-level pricing and
                        // reference fields. @val1 to @val28 follow this order exactly, and
                        // companyCode again takes the country label.
                        command.CommandText = @"INSERT INTO [DatahubStaging].[ddd_stg].[SalesItems] 
                                                    (costPrice, 
                                                    uniqueItemNumber, 
                                                    supplierId, 
                                                    ean, 
                                                    wholeSaleCostPrice, 
                                                    effectiveSalesPrice, 
                                                    discount, 
                                                    discountCode, 
                                                    returnCode, 
                                                    webOrderReference, 
                                                    customText, 
                                                    posNumber, 
                                                    receiptNumber, 
                                                    clerkId, 
                                                    vat, 
                                                    customerClubNumber, 
                                                    amount, 
                                                    giftVoucherAutoNumber, 
                                                    giftVoucherAlternativeNumber, 
                                                    posTransactionType, 
                                                    connectorId, 
                                                    shopId, 
                                                    transactionNumber, 
                                                    transactionDateTime, 
                                                    transactionType, 
                                                    quantity, 
                                                    itemGroupNumber,
                                                    companyCode) 
                                                    VALUES 
                                                        (@val1, 
                                                        @val2, 
                                                        @val3, 
                                                        @val4, 
                                                        @val5, 
                                                        @val6, 
                                                        @val7, 
                                                        @val8, 
                                                        @val9, 
                                                        @val10, 
                                                        @val11, 
                                                        @val12, 
                                                        @val13, 
                                                        @val14, 
                                                        @val15, 
                                                        @val16, 
                                                        @val17, 
                                                        @val18, 
                                                        @val19, 
                                                        @val20, 
                                                        @val21, 
                                                        @val22, 
                                                        @val23, 
                                                        @val24, 
                                                        @val25, 
                                                        @val26, 
                                                        @val27,
                                                        @val28)";
                        command.Parameters.AddWithValue("@val1", saleitem.costPrice);
                        command.Parameters.AddWithValue("@val2", saleitem.uniqueItemNumber);
                        command.Parameters.AddWithValue("@val3", saleitem.supplierId);
                        command.Parameters.AddWithValue("@val4", saleitem.ean);
                        command.Parameters.AddWithValue("@val5", saleitem.wholeSaleCostPrice);
                        command.Parameters.AddWithValue("@val6", saleitem.effectiveSalesPrice);
                        command.Parameters.AddWithValue("@val7", saleitem.discount);
                        command.Parameters.AddWithValue("@val8", saleitem.discountCode);
                        command.Parameters.AddWithValue("@val9", saleitem.returnCode);
                        // A missing web order reference is stored as an empty string for the same
                        // null-parameter reason as the gift voucher fields.
                        if (saleitem.webOrderReference != null)
                        {
                            command.Parameters.AddWithValue("@val10", saleitem.webOrderReference);
                        }else {
                            command.Parameters.AddWithValue("@val10", "");
                        }
                        // customText is the only value passed through HelperFunctions.CutToLength,
                        // with 100 as the length argument.
                        command.Parameters.AddWithValue("@val11", HelperFunctions.CutToLength(saleitem.customText,100));
                        command.Parameters.AddWithValue("@val12", saleitem.posNumber);
                        command.Parameters.AddWithValue("@val13", saleitem.receiptNumber);
                        command.Parameters.AddWithValue("@val14", saleitem.clerkId);
                        command.Parameters.AddWithValue("@val15", saleitem.vat);
                        command.Parameters.AddWithValue("@val16", saleitem.customerClubNumber);
                        command.Parameters.AddWithValue("@val17", saleitem.amount);
                        if (saleitem.giftVoucherAutoNumber != null)
                        {
                            command.Parameters.AddWithValue("@val18", saleitem.giftVoucherAutoNumber);
                        }
                        else
                        {
                            command.Parameters.AddWithValue("@val18", "");
                        }
                        if (saleitem.giftVoucherAlternativeNumber != null)
                        {
                            command.Parameters.AddWithValue("@val19", saleitem.giftVoucherAlternativeNumber);
                        }
                        else
                        {
                            command.Parameters.AddWithValue("@val19", "");
                        }
                        command.Parameters.AddWithValue("@val20", saleitem.posTransactionType);
                        command.Parameters.AddWithValue("@val21", saleitem.connectorId);
                        command.Parameters.AddWithValue("@val22", saleitem.shopId);
                        command.Parameters.AddWithValue("@val23", saleitem.transactionNumber);
                        command.Parameters.AddWithValue("@val24", saleitem.transactionDateTime);
                        command.Parameters.AddWithValue("@val25", saleitem.transactionType);
                        command.Parameters.AddWithValue("@val26", saleitem.quantity);
                        command.Parameters.AddWithValue("@val27", saleitem.itemGroupNumber);
                        command.Parameters.AddWithValue("@val28", country);
                        // The catch rethrows, so any insert error still ends both loops, skips the
                        // procedures and leaves the connection to the using block.
                        try
                        {
                            command.ExecuteNonQuery();
                        }
                        catch(Exception exe)
                        {
                            throw exe;
                        }
                    }
                }

                // These procedures run only when both loops finished without an exception. They go
                // through DBFacade rather than sqlConn, and the clean-up call comes before the
                // subscriber update. With "all", this pair runs once per shop.
                var facade = new DBFacade();
                Console.WriteLine("Running pCleanDDddtaging.");
                facade.ExecuteNonQuery("EXEC [DatahubMaster].[dbo].[pCleanDdDStaging_Transactions]");

                Console.WriteLine("Running pUpdateSubscriber_BusinessCentralPosTransaction.");
                facade.ExecuteNonQuery("EXEC [DatahubMaster].[dbo].[pUpdateSubscriber_BusinessCentralPosTransaction]");

                // Closing is redundant with the using block's dispose but harmless; the connection
                // is already released either way.
                sqlConn.Close();
            }
        }

        /// <summary>
        /// Stages certificates issued in a date span. shopid only selects the token and the country
        /// label; the request itself carries no shop. For example, "639001" and "dk" both send the
        /// dk token and label rows "dk".
        /// </summary>
        public void GetIssuedGiftCertificateTransactions(string shopid, string fromDate, string toDate)
        {
            Console.WriteLine("Building Request!");
            var client = GetClient();
            // Dates go into the query string unescaped, so a value containing "&" or spaces
            // changes the request.
            var request = new RestRequest($"giftcertificate/issued/timespan?dateFrom={fromDate}&dateTo={toDate}");
            var country = "";
            // Unlike GetTransactions, this also accepts the bare codes "dk" and "fi" for the
            // label. Here they are case-sensitive, so "DK" gets the dk token but an empty label.
            if(dkStores.Contains(shopid) || shopid == "dk"){
                country = "dk";

            }else if(fiStores.Contains(shopid) || shopid == "fi")
            {
                country = "fi";
            }
            Logging.GetInstance().LogInformation($"POS - Getting gift certificate information for {country} between {fromDate} - {toDate}.");
            request.AddHeader("Authorization", authPrifix + DdDAuthenticator(shopid));
            Console.WriteLine("Getting gift certificates...");
            var response = client.Get(request);

            // Only a 200 response with a non-empty body is processed. Any other outcome returns
            // silently, with nothing staged and neither procedure run.
            if (response.StatusCode == HttpStatusCode.OK && response.Content.Length>0)
            {
                // With NullValueHandling.Ignore, a JSON null is skipped and the property keeps its
                // default value. The redeemedDate check below relies on that default.
                List<GiftCertificate> certificates = JsonConvert.DeserializeObject<List<GiftCertificate>>(response.Content, new JsonSerializerSettings {NullValueHandling = NullValueHandling.Ignore});

                using (var sqlConn = new SqlConnection(SecretsConnector.GetSecretValue("Datahub-Master-ConnectionString")))
                {
                    sqlConn.Open();

                    Console.WriteLine("Inserting 'Gift certificates' data into database...");

                    foreach (var certificate in certificates)
                    {
                        using (var command = sqlConn.CreateCommand())
                        {
                            command.CommandText = @"INSERT INTO [DatahubStaging].[ddd_stg].[DddGiftCertificate] 
                                                        (voucherNumber, 
                                                        alternativeVoucherNumber, 
                                                        amount, 
                                                        state, 
                                                        issuedAtShopId, 
                                                        redeemedAtShopId, 
                                                        issuedTransactionNumber, 
                                                        redeemedTransactionNumber, 
                                                        issuedDate, 
                                                        redeemedDate, 
                                                        StagingTimestamp, 
                                                        CompanyCode) 
                                                        VALUES 
                                                            (@val1, 
                                                            @val2, 
                                                            @val3, 
                                                            @val4, 
                                                            @val5, 
                                                            @val6, 
                                                            @val7, 
                                                            @val8, 
                                                            @val9, 
                                                            @val10, 
                                                            @val11,
                                                            @val12)";
                            command.Parameters.AddWithValue("@val1", certificate.voucherNumber);
                            command.Parameters.AddWithValue("@val2", certificate.alternativeVoucherNumber);
                            command.Parameters.AddWithValue("@val3", certificate.amount);
                            command.Parameters.AddWithValue("@val4", certificate.state);
                            command.Parameters.AddWithValue("@val5", certificate.issuedAtShopId);
                            command.Parameters.AddWithValue("@val6", certificate.redeemedAtShopId);
                            command.Parameters.AddWithValue("@val7", certificate.issuedTransactionNumber);
                            command.Parameters.AddWithValue("@val8", certificate.redeemedTransactionNumber);
                            command.Parameters.AddWithValue("@val9", certificate.issuedDate);

                            // A redeemedDate still at DateTime.MinValue marks a certificate with
                            // no redemption, and it is stored as NULL rather than a year-one date.
                            if (certificate.redeemedDate == DateTime.MinValue)
                            {
                                command.Parameters.AddWithValue("@val10", DBNull.Value);    
                            }
                            else
                            {
                                command.Parameters.AddWithValue("@val10", certificate.redeemedDate);
                            }

                            // The timestamp is local time taken per row, so rows from one run can
                            // differ by a little.
                            command.Parameters.AddWithValue("@val11", DateTime.Now);
                            command.Parameters.AddWithValue("@val12", country);

                            command.ExecuteNonQuery();
                        }
                    }

                    // The same two procedures as the transaction load, in the same order, and they
                    // run only when the insert loop completed.
                    var facade = new DBFacade();
                    Console.WriteLine("Running pCleanDddStaging");
                    facade.ExecuteNonQuery("EXEC [DatahubMaster].[dbo].[pCleanDdDStaging_Transactions]");
                    Console.WriteLine("Running pUpdateSubscriber_BusinessCentralPosTransaction.");
                    facade.ExecuteNonQuery("EXEC [DatahubMaster].[dbo].[pUpdateSubscriber_BusinessCentralPosTransaction]");

                    sqlConn.Close();
                }
            }
        }

        /// <summary>
        /// Same flow as the issued-certificate loader but for redeemed ones. This one has no status
        /// or empty-body check and uses default deserializer settings before inserting.
        /// </summary>
        public void GetRedeemedGiftCertificateTransactions(string shopid, string fromDate, string toDate)
        {
            Console.WriteLine("Building Request!");
            var client = GetClient();
            var request = new RestRequest($"giftcertificate/redeemed/timespan?dateFrom={fromDate}&dateTo={toDate}");
            var country = "";
            if(dkStores.Contains(shopid) || shopid == "dk"){
                country = "dk";

            }else if(fiStores.Contains(shopid) || shopid == "fi")
            {
                country = "fi";
            }
            Logging.GetInstance().LogInformation($"POS - Getting redeemed gift certificate information for {country} between {fromDate} - {toDate}.");
            request.AddHeader("Authorization", authPrifix + DdDAuthenticator(shopid));
            Console.WriteLine("Getting gift certificates...");
            var response = client.Get(request);
            // Any response body is deserialized. An error body or null content fails here or in
            // the loop, before any row is written.
            var certificates = JsonConvert.DeserializeObject<List<GiftCertificate>>(response.Content);

            using (var sqlConn = new SqlConnection(SecretsConnector.GetSecretValue("Datahub-Master-ConnectionString")))
            {
                sqlConn.Open();

                Console.WriteLine("Inserting 'Gift certificates' data into database...");

                foreach (var certificate in certificates)
                {
                    using (var command = sqlConn.CreateCommand())
                    {
                        command.CommandText = @"INSERT INTO [DatahubStaging].[ddd_stg].[DddGiftCertificate] 
                                                    (voucherNumber, 
                                                    alternativeVoucherNumber, 
                                                    amount, 
                                                    state, 
                                                    issuedAtShopId, 
                                                    redeemedAtShopId, 
                                                    issuedTransactionNumber, 
                                                    redeemedTransactionNumber,
                                                    issuedDate,
                                                    redeemedDate, 
                                                    StagingTimestamp, 
                                                    CompanyCode) 
                                                    VALUES 
                                                        (@val1, 
                                                        @val2, 
                                                        @val3, 
                                                        @val4, 
                                                        @val5, 
                                                        @val6, 
                                                        @val7, 
                                                        @val8, 
                                                        @val9, 
                                                        @val10, 
                                                        @val11,
                                                        @val12)";
                        command.Parameters.AddWithValue("@val1", certificate.voucherNumber);
                        command.Parameters.AddWithValue("@val2", certificate.alternativeVoucherNumber);
                        command.Parameters.AddWithValue("@val3", certificate.amount);
                        command.Parameters.AddWithValue("@val4", certificate.state);
                        command.Parameters.AddWithValue("@val5", certificate.issuedAtShopId);
                        command.Parameters.AddWithValue("@val6", certificate.redeemedAtShopId);
                        command.Parameters.AddWithValue("@val7", certificate.issuedTransactionNumber);
                        command.Parameters.AddWithValue("@val8", certificate.redeemedTransactionNumber);
                        command.Parameters.AddWithValue("@val9", certificate.issuedDate);
                        // redeemedDate is passed through as deserialized, without the
                        // MinValue-to-NULL mapping the issued loader applies.
                        command.Parameters.AddWithValue("@val10", certificate.redeemedDate);
                        command.Parameters.AddWithValue("@val11", DateTime.Now);
                        command.Parameters.AddWithValue("@val12", country);

                        command.ExecuteNonQuery();
                    }
                }

                var facade = new DBFacade();
                Console.WriteLine("Running pCleanDddStaging");
                facade.ExecuteNonQuery("EXEC [DatahubMaster].[dbo].[pCleanDdDStaging_Transactions]");
                Console.WriteLine("Running pUpdateSubscriber_BusinessCentralPosTransaction.");
                facade.ExecuteNonQuery("EXEC [DatahubMaster].[dbo].[pUpdateSubscriber_BusinessCentralPosTransaction]");

                sqlConn.Close();
            }
        }

        /// <summary>
        /// Pulls the whole article catalog in pages of 1000, buffers it in memory, then stages it
        /// with the raw store argument as CompanyCode. After that it runs the items clean-up
        /// procedure.
        /// </summary>
        public void GetArticlesByStore(string store)
        {
            Logging.GetInstance().LogInformation($"POS - Getting articles from DdD for {store}.");
            var client = GetClient();

            // This first call reads totalNumberOfPages; the loop below starts again at page 1.
            // With 3 pages there are 4 requests, page 1 twice, and at most 3000 articles are
            // collected.
            var request = new RestRequest($"article/page/{"1"}/pagesize/1000/");
            request.AddHeader("Authorization", authPrifix + DdDAuthenticator(store));
            var response = client.Get(request);

            var articles = JsonConvert.DeserializeObject<DdDArticles>(response.Content);
            var retArticles = new List<DdDArticle>();
            // With totalNumberOfPages at 0 nothing is fetched or inserted, but the clean-up
            // procedure below still runs.
            for(int i=1; i<=articles.totalNumberOfPages;i++)
            {
                Logging.GetInstance().LogInformation($"POS - Getting articles from DdD page {i}. of {articles.totalNumberOfPages}");
                var requestNew = new RestRequest($"article/page/{i.ToString()}/pagesize/1000/");
                requestNew.AddHeader("Authorization", authPrifix + DdDAuthenticator(store));
                var responseNew = client.Get(requestNew);
                
                var articleNew = JsonConvert.DeserializeObject<DdDArticles>(responseNew.Content);
                // Every page's results are appended before any insert, so memory grows with the
                // full catalog size.
                foreach(var article in articleNew.results)
                {
                    retArticles.Add(article);
                }
            }

            using (var sqlConn = new SqlConnection(SecretsConnector.GetSecretValue("Datahub-Master-ConnectionString")))
            {
                sqlConn.Open();
                foreach (var article in retArticles)
                {
                    // Each insert has its own try, so a failing article is logged by message and
                    // skipped while the rest continue, unlike the transaction loader.
                    try
                    {
                        using (var command = new SqlCommand(@"INSERT INTO [DatahubStaging].[ddd_stg].[Items] 
                                                                        (groupId, 
                                                                        styleId, 
                                                                        supplierId, 
                                                                        itemGroupId, 
                                                                        variantId, 
                                                                        barcode, 
                                                                        styleSalesPrice, 
                                                                        styleCostPrice, 
                                                                        variantSalesPrice, 
                                                                        variantCostPrice, 
                                                                        styleParameter1, 
                                                                        styleParameter2, 
                                                                        styleParameter3, 
                                                                        styleParameter4, 
                                                                        styleParameter5, 
                                                                        variantParameter1, 
                                                                        variantParameter2, 
                                                                        variantParameter3, 
                                                                        variantParameter4, 
                                                                        variantParameter5, 
                                                                        CompanyCode, 
                                                                        StagingTimestamp) 
                                                                        VALUES 
                                                                            (@groupId, 
                                                                            @styleId, 
                                                                            @supplierId, 
                                                                            @itemGroupId, 
                                                                            @variantId, 
                                                                            @barcode, 
                                                                            @styleSalesPrice, 
                                                                            @styleCostPrice, 
                                                                            @variantSalesPrice, 
                                                                            @variantCostPrice, 
                                                                            @styleParameter1, 
                                                                            @styleParameter2, 
                                                                            @styleParameter3, 
                                                                            @styleParameter4, 
                                                                            @styleParameter5, 
                                                                            @variantParameter1, 
                                                                            @variantParameter2, 
                                                                            @variantParameter3, 
                                                                            @variantParameter4, 
                                                                            @variantParameter5, 
                                                                            @CompanyCode, 
                                                                            @StagingTimestamp)", sqlConn))
                        {
                            command.Parameters.AddWithValue("@groupId", article.groupId);
                            command.Parameters.AddWithValue("@styleId", article.styleId);
                            command.Parameters.AddWithValue("@supplierId", article.supplierId);
                            command.Parameters.AddWithValue("@itemGroupId", article.itemGroupId);
                            command.Parameters.AddWithValue("@variantId", article.variantId);
                            command.Parameters.AddWithValue("@barcode", article.barcode);
                            command.Parameters.AddWithValue("@styleSalesPrice", article.styleSalesPrice);
                            command.Parameters.AddWithValue("@styleCostPrice", article.styleCostPrice);
                            command.Parameters.AddWithValue("@variantSalesPrice", article.variantSalesPrice);
                            command.Parameters.AddWithValue("@variantCostPrice", article.variantCostPrice);
                            command.Parameters.AddWithValue("@styleParameter1", article.styleParameter1);
                            command.Parameters.AddWithValue("@styleParameter2", article.styleParameter2);
                            command.Parameters.AddWithValue("@styleParameter3", article.styleParameter3);
                            command.Parameters.AddWithValue("@styleParameter4", article.styleParameter4);
                            command.Parameters.AddWithValue("@styleParameter5", article.styleParameter5);
                            command.Parameters.AddWithValue("@variantParameter1", article.variantParameter1);
                            command.Parameters.AddWithValue("@variantParameter2", article.variantParameter2);
                            command.Parameters.AddWithValue("@variantParameter3", article.variantParameter3);
                            command.Parameters.AddWithValue("@variantParameter4", article.variantParameter4);
                            command.Parameters.AddWithValue("@variantParameter5", article.variantParameter5);
                            // CompanyCode gets the store argument as passed, such as "dk" or
                            // "639001", not a country label derived from the arrays.
                            command.Parameters.AddWithValue("@CompanyCode", store);
                            command.Parameters.AddWithValue("@StagingTimestamp", DateTime.Now);
                            command.ExecuteNonQuery();
                        }
                    }catch(Exception e)
                    {
                        Logging.GetInstance().LogError(e.Message);
                    }
                }

                // Runs after the insert loop regardless of how many rows failed, through DBFacade
                // rather than sqlConn.
                var facade = new DBFacade();
                facade.ExecuteNonQuery("EXEC [DatahubMaster].[dbo].[pCleanDdDStaging_Items]");

                sqlConn.Close();
            }
        }

        /// <summary>
        /// Posts one article for a shop, with the shop id in both the path and the token lookup.
        /// The response body is logged as information whatever the status, and transport exceptions
        /// are logged and swallowed, so the caller learns nothing of the outcome.
        /// </summary>
        public void PostArticle(string shopid, DdDArticle article)
        {
            var client = GetClient();

            var request = new RestRequest($"article/add/sourceVariant/{shopid}");
            request.AddHeader("Authorization", authPrifix + DdDAuthenticator(shopid));
            // The explicit content type and DataFormat.Json both declare the body AddJsonBody
            // produces as JSON.
            request.AddHeader("Content-Type", "application/json");
            request.RequestFormat = DataFormat.Json;
            request.AddJsonBody(article);
            
            try
            {
                var response = client.Post(request);
                Logging.GetInstance().LogInformation(response.Content);
            }catch(Exception e)
            {
                Logging.GetInstance().LogError(e.Message);
            }
        }

        /// <summary>
        /// Updates one variant, addressed by article.variantId in the path. Only the HTTP status
        /// code is logged, and exceptions are logged by message, never rethrown.
        /// </summary>
        public void UpdateVariant(string shopid, DdDUpdateVariant article)
        {
            Logging.GetInstance().LogInformation($"POS - updating DdD variant {article.variantParameter3} in {shopid}.");
            var client = GetClient();

            // The leading slash differs from the other article paths; how it joins the base URL is
            // left to RestSharp.
            var request = new RestRequest($"/article/update/sourceVariant/{article.variantId}");
            request.AddHeader("Authorization", authPrifix + DdDAuthenticator(shopid));
            request.AddHeader("Content-Type", "application/json");
            request.RequestFormat = DataFormat.Json;
            request.AddJsonBody(article);
            var postContent = JsonConvert.SerializeObject(article);
            try
            {
                var response = client.Put(request);
                Logging.GetInstance().LogInformation(response.StatusCode.ToString());
            }catch(Exception e)
            {
                Logging.GetInstance().LogError(e.Message);
            }
        }

        /// <summary>
        /// Sends a style update to a fixed path, so the style is identified only by the body.
        /// styleId appears only in the log line. Status codes are logged, and exceptions are
        /// swallowed.
        /// </summary>
        public void UpdateStyle(string shopid, DdDUpdateArticle article)
        {
            Logging.GetInstance().LogInformation($"POS - updating DdD style {article.styleId} in {shopid}.");
            var client = GetClient();

            var request = new RestRequest($"/article/update/styleintersection");
            request.AddHeader("Authorization", authPrifix + DdDAuthenticator(shopid));
            request.AddHeader("Content-Type", "application/json");
            request.RequestFormat = DataFormat.Json;
            request.AddJsonBody(article);
            var postContent = JsonConvert.SerializeObject(article);
            try
            {
                var response = client.Put(request);
                Logging.GetInstance().LogInformation(response.StatusCode.ToString());
            }catch(Exception e)
            {
                Logging.GetInstance().LogError(e.Message);
            }
        }
        /// <summary>
        /// Wraps the list in DdDCreateArticles.articleArray and sends it as one POST. An empty list
        /// still sends an empty array. The response body is logged as information whether or not it
        /// reports success.
        /// </summary>
        public void CreateArticleBulk(string store, List<DdDCreateArticle> articles)
        {
            var client = GetClient();

            var request = new RestRequest($"article/create/bulk");
            request.AddHeader("Authorization", authPrifix + DdDAuthenticator(store));
            request.AddHeader("Content-Type", "application/json");
            request.RequestFormat = DataFormat.Json;
            DdDCreateArticles bulk = new DdDCreateArticles();
            bulk.articleArray = articles.ToArray();
            request.AddJsonBody(bulk);
            
            try
            {
                var response = client.Post(request);
                Logging.GetInstance().LogInformation(response.Content);
            }catch(Exception e)
            {
                Logging.GetInstance().LogError(e.Message);
            }
        }
        /// <summary>
        /// Creates one article and logs success or failure by status code. The log line reads
        /// variantInformation[0] before anything else, outside the try, so a null or empty variant
        /// list throws to the caller before any request is made.
        /// </summary>
        public void CreateUpdateArticle(string store, DdDCreateArticle article)
        {
            Logging.GetInstance().LogInformation($"POS - Creating DdD article for itemnumber: " +
                $"{article.variantInformation[0].variantParameter5} in {store}.");
            var client = GetClient();

            var request = new RestRequest($"article/create/style");
            request.AddHeader("Authorization", authPrifix + DdDAuthenticator(store));
            request.AddHeader("Content-Type", "application/json");
            request.RequestFormat = DataFormat.Json;
            // Serialized here with nulls omitted, so unset properties are left out of the body.
            // The resulting string, not the object, is handed to AddJsonBody.
            var serialized = JsonConvert.SerializeObject(article, Formatting.None, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
            request.AddJsonBody(serialized);
            
            
            try
            {
                var response = client.Post(request);
                // A non-success status logs the body as an error and writes a failure line.
                // Transport exceptions are printed in full to the console and logged by message,
                // never rethrown.
                if (response.IsSuccessStatusCode)
                {
                    Logging.GetInstance().LogInformation(response.Content);
                    Console.WriteLine("Product added as article to DdD");
                }
                else
                {
                    Logging.GetInstance().LogError(response.Content);
                    Console.WriteLine("Failed to create article in DdD!");
                }
                
            }
            catch(Exception e)
            {
                Console.WriteLine("Shit hit the fan!\n");
                Console.WriteLine(e);
                Logging.GetInstance().LogError(e.Message);
            }
        }

        /// <summary>
        /// Returns the deserialized list directly, with no status check or exception handling, so a
        /// failed call either throws or yields whatever the error body maps to.
        /// </summary>
        public List<DdDTransType> GetTransactionTypes(string store)
        {
            var client = GetClient();

            var request = new RestRequest($"sale/transactiontypes");
            request.AddHeader("Authorization", authPrifix + DdDAuthenticator(store));

            var response = client.Get(request);
            List<DdDTransType> types = JsonConvert.DeserializeObject<List<DdDTransType>>(response.Content);
            return types;
        }
        /// <summary>
        /// Stages all item groups for the store's token. Unlike the other loaders, it runs no
        /// stored procedure afterwards, and an insert failure is not caught, so it stops the loop.
        /// </summary>
        public void GetItemGroupsByStore(string store)
        {
            var client = GetClient();

            var request = new RestRequest($"itemgroups");
            request.AddHeader("Authorization", authPrifix + DdDAuthenticator(store));

            var response = client.Get(request);

            // No status check; groups must deserialize to a non-null list or the loop throws.
            var groups = JsonConvert.DeserializeObject<List<DdDItemGroups>>(response.Content);

            using (var sqlConn = new SqlConnection(SecretsConnector.GetSecretValue("Datahub-Master-ConnectionString")))
            {
                sqlConn.Open();
                foreach (var group in groups)
                {
                    Console.WriteLine("Adding Group ID: "+group.id.ToString()+"\nDescription: "+group.description);
                    // The bracketed column names are quoted identifiers. eanOn is cast to BIT in
                    // SQL, so the value is converted by the server, not by the client.
                    using (var command = new SqlCommand(@"INSERT INTO [DatahubStaging].[ddd_stg].[ItemGroups] 
                                                                    ([groupId], 
                                                                    [id], 
                                                                    [description], 
                                                                    [posText], 
                                                                    [vatType], 
                                                                    [barcodeType], 
                                                                    [controlType], 
                                                                    [eanOn]) 
                                                                    VALUES 
                                                                        (@groupId, 
                                                                        @id, 
                                                                        @description, 
                                                                        @posText, 
                                                                        @vatType, 
                                                                        @barcodeType, 
                                                                        @controlType, 
                                                                        CAST(@eanOn as BIT))", sqlConn))
                    {
                        command.Parameters.AddWithValue("@groupId", group.groupId);
                        command.Parameters.AddWithValue("@id", group.id);
                        command.Parameters.AddWithValue("@description", group.description);
                        command.Parameters.AddWithValue("@posText", group.posText);
                        command.Parameters.AddWithValue("@vatType", group.vatType);
                        command.Parameters.AddWithValue("@barcodeType", group.barcodeType);
                        command.Parameters.AddWithValue("@controlType", group.controlType);
                        command.Parameters.AddWithValue("@eanOn", group.eanOn);
                        command.ExecuteNonQuery();
                    }
                }
                sqlConn.Close();
            }
        }
        /// <summary>
        /// Returns one of three strings: the raw body on success; "Error:" plus the status code
        /// name and description on a non-success reply, e.g. "Error:NotFound " followed by the
        /// server's description; or "Error" on an exception. Callers must test for the "Error"
        /// prefix to tell failure from data.
        /// </summary>
        public string GetDddEntity(string company, string dddkey)
        {
            var client = GetClient();

            // dddkey is appended unescaped as the EAN path segment, so characters such as "/"
            // change the route.
            var request = new RestRequest($"article/ean/" + dddkey);
            request.AddHeader("Authorization", authPrifix + DdDAuthenticator(company));

            try
            {
                var response = client.Get(request);
                if(response.IsSuccessStatusCode)
                {
                    return response.Content;
                }
                else
                {
                    return "Error:" + response.StatusCode + " " + response.StatusDescription;                    
                }
            }catch(Exception e)
            {
                return "Error";
            }

        }
        /// <summary>
        /// Sends a caller-built JSON string to the variant update path without a variant id, so the
        /// body alone identifies the target. Only the status code is logged, and exceptions are
        /// swallowed.
        /// </summary>
        public void PutVariantData(string company, string json)
        {
            var client = GetClient();

            var request = new RestRequest($"/article/update/sourceVariant");
            request.AddHeader("Authorization", authPrifix + DdDAuthenticator(company));
            request.AddHeader("Content-Type", "application/json");
            request.RequestFormat = DataFormat.Json;
            // The string is passed as is; any shaping of the JSON must already be done by the
            // caller.
            request.AddJsonBody(json);
            
            try
            {
                var response = client.Put(request);
                Logging.GetInstance().LogInformation(response.StatusCode.ToString());
            }catch(Exception e)
            {
                Logging.GetInstance().LogError(e.Message);
            }
        }
        /// <summary>
        /// Same endpoint as UpdateStyle but takes pre-built JSON text instead of a typed object. It
        /// logs the status code and swallows exceptions.
        /// </summary>
        public void PutStyleData(string company, string json)
        {
            var client = GetClient();

            var request = new RestRequest($"/article/update/styleintersection");
            request.AddHeader("Authorization", authPrifix + DdDAuthenticator(company));
            request.AddHeader("Content-Type", "application/json");
            request.RequestFormat = DataFormat.Json;
            // The string is passed as is; any shaping of the JSON must already be done by the
            // caller.
            request.AddJsonBody(json);
            
            try
            {
                var response = client.Put(request);
                Logging.GetInstance().LogInformation(response.StatusCode.ToString());
            }catch(Exception e)
            {
                Logging.GetInstance().LogError(e.Message);
            }
        }
    }
}
