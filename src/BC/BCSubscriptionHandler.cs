/*
 * Reconciles the webhook subscription rows in [DatahubConfig].[Config].[BCSubscriptions] with the
 * subscriptions the remote API reports, first for the "test" environment and then for "prod". For
 * each environment it fetches the live subscriptions once for each distinct client state and URL
 * pair. It then walks every registered row and matches it against that list on resource,
 * notification URL and client state. Depending on the match count and the row's Active flag, it
 * creates, renews or deletes the remote subscription through a BcConnect built from the row's
 * client state. It then writes the returned id and timestamps back to the row. The single DBFacade
 * field serves every select and update.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ValsaTor.Helpers;
using ValsaTor.Exceptions;
using System.Data;
using ValsaTor.BC.Models.Responses;
using Azure.Data.Tables;
using Newtonsoft.Json;
using System.Net.Http;

namespace ValsaTor.BC
{


    public class BCSubscriptionHandler
    {
        /// <summary>
        /// Created once per handler and shared by the two selects and the two row updates below.
        /// </summary>
        DBFacade facade;

        public BCSubscriptionHandler()
        {
            facade = new DBFacade(false);
        }

        /// <summary>
        /// Test rows are handled before prod rows, and nothing catches exceptions here, so an
        /// exception in the test pass (such as the one BcConnect throws on a repeated 401) means
        /// the prod pass never runs.
        /// </summary>
        public void HandleSubscriptions()
        {
            HandleSubscriptions("test");
            HandleSubscriptions("prod");
        }

        void HandleSubscriptions(string environment)
        {
            // The live list is read once, before the loop, so subscriptions created or deleted
            // while the loop runs are not reflected in it for later rows.
            BCSubscriptions subs = GetSubscriptions(environment);


            DataTable dt = GetRegisteredSubscriptions(environment);
            foreach (DataRow row in dt.Rows)
            {
                int id = Convert.ToInt32(row["ID"]);
                string bcid = row["BCID"].ToString();
                string bcResource = row["BCResource"].ToString();
                string notificationURL = row["NotificationURL"].ToString();
                string bcSubscriptionUrl = row["BCSubscriptionUrl"].ToString();
                string subscriptionName = row["SubscriptionName"].ToString();
                string bcCompanyId = row["BCCompanyID"].ToString();
                string ClientState = row["ClientState"].ToString();

                bool Active = Convert.ToBoolean(row["Active"]);

                // Lets one stored resource template serve any company, e.g.
                // "companies([COMPANY])/customers" with BCCompanyID "X" becomes
                // "companies(X)/customers", which is then compared against the live resource
                // strings.
                if (bcResource.Contains("[COMPANY]")) bcResource = bcResource.Replace("[COMPANY]", bcCompanyId);

                Logging.GetInstance().LogDebug($"Renewing sub: {subscriptionName} ", "");



                // A live subscription belongs to this row only when all three values are exactly
                // equal, including case.
                List<BCSubscription> matchingSubs = subs.value.FindAll(x => x.resource == bcResource
                                            && x.notificationUrl == notificationURL
                                            && x.clientState == ClientState);

                // Two or more matches count as duplicates: every one of them is deleted remotely
                // before the row is handled as if nothing matched.
                if (matchingSubs.Count > 1)
                {
                    foreach (BCSubscription sub in matchingSubs)
                    {
                        DeleteSubscription(ClientState, bcSubscriptionUrl, sub.subscriptionId);
                    }
                    // Nulling the list sends the row into the create branch below, so an active
                    // row ends up with exactly one fresh subscription after its duplicates are
                    // removed.
                    matchingSubs = null;
                }


                if (matchingSubs == null || matchingSubs.Count == 0)
                {
                    // An inactive row with no live match needs no remote call and its database row
                    // is left unchanged.
                    if (Active)
                    {
                        RestfulResponse respCreate = CreateSubscription(notificationURL, bcResource, ClientState, bcSubscriptionUrl);
                        BCSubscription bcSub = JsonConvert.DeserializeObject<BCSubscription>(respCreate.Content);
                        UpdateDBSubscription(id, bcSub);
                        Logging.GetInstance().LogDebug($"Sub: {subscriptionName} created", "");
                    }
                    continue;
                }
                else
                {

                    if (Active)
                    {
                        // The id of the live match replaces the BCID read from the row, so the
                        // stored id is never used to address the remote subscription.
                        bcid = matchingSubs[0].subscriptionId.ToString();
                        // The renewal response body is parsed as the subscription, so its new
                        // expiration time is what gets written back to the row.
                        RestfulResponse respRenew = RenewSubscription(ClientState, bcSubscriptionUrl, bcid);
                        BCSubscription bcSub = JsonConvert.DeserializeObject<BCSubscription>(respRenew.Content);
                        UpdateDBSubscription(id, bcSub);
                        Logging.GetInstance().LogDebug($"Sub: {subscriptionName} renewed", "");
                    }
                    else
                    {
                        bcid = matchingSubs[0].subscriptionId.ToString();
                        // Deleting stamps UnsubscribedTimestamp but leaves BCID and the other
                        // stored values as they were.
                        RestfulResponse respDelete = DeleteSubscription(ClientState, bcSubscriptionUrl, bcid);
                        JsonConvert.DeserializeObject<BCSubscription>(respDelete.Content);
                        UpdateDBUnsubscription(id);
                        Logging.GetInstance().LogDebug($"Sub: {subscriptionName} deleted", "");
                    }
                    continue;
                }

            }
        }


        /// <summary>
        /// Posts the three matching fields as JSON to the subscription URL, with includeCompany
        /// false so BcConnect uses its environment-level base address rather than the company one.
        /// </summary>
        private RestfulResponse CreateSubscription(string notificationURL, string bcResource, string ClientState, string BCApiUrl)
        {
            dynamic body = new
            {
                notificationUrl = notificationURL,
                resource = bcResource,
                clientState = ClientState,
            };

            StringContent theContent = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json");
            BcConnect connection = new BcConnect(ClientState);

            RestfulResponse response = connection.Post(BCApiUrl, null, "json", theContent, null, false);

            return response;
        }

        private RestfulResponse RenewSubscription(string ClientState, string BCApiUrl, string bcid)
        {
            // Addresses one subscription by key, e.g. ".../subscriptions" with id "abc" becomes
            // ".../subscriptions('abc')".
            string remoteUrl = BCApiUrl + "('" + bcid + "')";

            List<string[]> headers;

            headers = new List<string[]>
            {
                new string[]{ "If-Match", "*" }
            };

            // The body is the empty JSON object {}, so no property is changed; the If-Match value
            // "*" matches any current version of the entity.
            StringContent content = new StringContent(System.Text.Json.JsonSerializer.Serialize(new { }), System.Text.Encoding.UTF8, "application/json");
            BcConnect cons = new BcConnect(ClientState);
            // includeIfMatch is passed as false because the If-Match header is already supplied in
            // headers; retry 1 allows one re-authentication after a 401.
            RestfulResponse result = cons.Patch(remoteUrl, headers, "json", content, null, false, false, 1);


            return result;
        }

        private RestfulResponse DeleteSubscription(string ClientState, string BCApiUrl, string bcid)
        {
            string remoteUrl = BCApiUrl + "('" + bcid + "')";

            List<string[]> headers;

            headers = new List<string[]>();

            BcConnect cons = new BcConnect(ClientState);
            // Sends no body; the key-addressed URL alone identifies what is removed.
            RestfulResponse result = cons.Delete(remoteUrl, headers, "json", null, false, 1);


            return result;
        }



        /// <summary>
        /// Builds one combined list of live subscriptions from every distinct client state and
        /// subscription URL registered for the environment.
        /// </summary>
        private BCSubscriptions GetSubscriptions(string environment)
        {

            BCSubscriptions subs = new BCSubscriptions();

            // DISTINCT ensures each endpoint is queried only once, even when several rows share
            // it.
            var cmdText =
                @"SELECT distinct [ClientState], BCSubscriptionUrl
                  FROM [DatahubConfig].[Config].[BCSubscriptions]
                  where BcEnvironment='" + environment + @"' ";

            DataTable dt = facade.GetDataTable(cmdText);

            foreach (DataRow row in dt.Rows)
            {
                string ClientState = row["ClientState"].ToString();
                string bcSubscriptionUrl = row["BCSubscriptionUrl"].ToString();

                BcConnect con = new BcConnect(ClientState);
                // includeCompany false makes BcConnect use the environment-level base URL for the
                // request.
                var resultString = con.Get(bcSubscriptionUrl, null, "json", null, false, 1);

                BCSubscriptions subResult = JsonConvert.DeserializeObject<BCSubscriptions>(resultString.Content);

                // Lists from different client states are merged, which is why the row matching
                // above also compares clientState.
                subs.value.AddRange(subResult.value);
            }

            return subs;
        }



        private DataTable GetRegisteredSubscriptions(string environment)
        {
            string cmdText = "SELECT * FROM [DatahubConfig].[Config].[BCSubscriptions] " +
                                 $" where BcEnvironment = '{environment}' ";

            return facade.GetDataTable(cmdText);
        }

        /// <summary>
        /// Stores the remote id, creation time and expiration time of a created or renewed
        /// subscription, and stamps CCRenewedDatetime with the server clock.
        /// </summary>
        private void UpdateDBSubscription(int dbid, BCSubscription sub)
        {
            string bcDT = string.Empty;
            // An unset DateTime.MinValue is written as the fixed value "01-01-1900" rather than
            // year 1.
            if (sub.systemCreatedAt == DateTime.MinValue)
            {
                bcDT = "01-01-1900";
            }
            else
            {
                // In a custom format string ":" is the culture's time separator, so a culture
                // using "." would give "14.30.05"; the Replace turns that back into "14:30:05".
                bcDT = sub.systemCreatedAt.ToString("yyyy-MM-dd HH:mm:ss").Replace(".", ":");
            }


            string bcExp = string.Empty;
            if (sub.expirationDateTime == DateTime.MinValue)
            {
                bcExp = "01-01-1900";
            }
            else
            {
                bcExp = sub.expirationDateTime.ToString("yyyy-MM-dd HH:mm:ss").Replace(".", ":");
            }


            string sql = $@"UPDATE [DatahubConfig].[Config].[BCSubscriptions]
                        SET BCID = '{sub.subscriptionId}'
                           ,[BCCreated] = '{bcDT}' 
                           ,[BCExpirationDatetime] = '{bcExp}'
                           ,[CCRenewedDatetime] = GETDATE()
                            
                        WHERE id = {dbid}";

            facade.ExecuteNonQuery(sql, null, true);
        }

        /// <summary>
        /// Only the timestamp is set, so the row keeps its last BCID and expiration values.
        /// </summary>
        private void UpdateDBUnsubscription(int dbid)
        {
            string sql = $@"UPDATE [DatahubConfig].[Config].[BCSubscriptions]
                        SET UnsubscribedTimestamp = Getdate()
                            
                        WHERE id = {dbid}";

            facade.ExecuteNonQuery(sql, null, true);
        }
    }
}
