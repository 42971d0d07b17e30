/*
 * Loads customer records for each user type and client state from a customer source into the
 * staging table DatahubStaging.bc_stg.BcCustomers. It then sends changed customers to a shop
 * integration endpoint, reads shop-side settings back into DatahubMaster.masterdb.BcCustomers, and
 * can copy one website's logins into staging. The parameterless SyncAllCustomers drives the full
 * run: staging inserts per client state, a cleanup procedure after each group, a list procedure,
 * then the push and the read-back. All database work goes through the one DBFacade held by the
 * instance. Every shop call is an HTTP GET built by appending query parameters to a base URL read
 * through VaultConnector.SecretsConnector.
 */
namespace ValsaTor.Masterdata.PriceLists
{
	using ValsaTor.BC;
	using ValsaTor.BC.Models;
	using ValsaTor.BC.Models.Requests.Customer;
	using ValsaTor.Common;
	using ValsaTor.Helpers;
	using ValsaTor.Masterdata.Models.Magento;
	using Newtonsoft.Json;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.SqlClient;
	using System.Linq;
	using System.Net;

	/// <summary>
	/// Public entry points are the parameterless SyncAllCustomers for the full run,
	/// RunCustomerCleanup for a resend driven by a view, SyncAllCustomers(usertype, clientState)
	/// for one staging batch, and GetMagentoLoginsPerCustomer for one website's logins.
	/// </summary>
	public class CustomersFromBC
	{
		/// <summary>
		/// Shared by every method, so all queries, inserts and procedure calls of one instance run
		/// through the same facade object created in the constructor.
		/// </summary>
		private DBFacade dbFacade;


		public CustomersFromBC(
			string apiUrl,
			string bearerToken
			)
		{
			this.dbFacade = new DBFacade(false);
		}

		/// <summary>
		/// Order matters here. Each client state's inserts are followed by pCleanBcCustomerStaging
		/// before the next client state is loaded, so each run of that procedure follows exactly
		/// one client state's batch of inserts. The push to the shop and the read-back start only
		/// after every state has been staged.
		/// </summary>
		public void SyncAllCustomers()
		{

			/*B2B and B2G customers synced from DEsales */
			SyncAllCustomers("B2B", StaticVariables.CurrentDESalesClientState);
			SyncAllCustomers("B2G", StaticVariables.CurrentDESalesClientState);

			dbFacade.ExecuteNonQuery(@"EXEC [DatahubMaster].[dbo].[pCleanBcCustomerStaging]");

			/*B2B and B2G customers synced from SE */
			SyncAllCustomers("B2B", StaticVariables.CurrentSESalesClientState);
			SyncAllCustomers("B2G", StaticVariables.CurrentSESalesClientState);
			dbFacade.ExecuteNonQuery(@"EXEC [DatahubMaster].[dbo].[pCleanBcCustomerStaging]");

			SyncAllCustomers("B2B", StaticVariables.CurrentFISalesClientState);
			SyncAllCustomers("B2G", StaticVariables.CurrentFISalesClientState);
			dbFacade.ExecuteNonQuery(@"EXEC [DatahubMaster].[dbo].[pCleanBcCustomerStaging]");

			/* B2B and B2G customers synced from FI retail*/
			SyncAllCustomers("B2B", StaticVariables.CurrentFIRetailClientState);
			SyncAllCustomers("B2G", StaticVariables.CurrentFIRetailClientState);
			// The FI retail client state is the only one that also loads the Retail user type;
			// every other state loads just B2B and B2G.
			SyncAllCustomers("Retail", StaticVariables.CurrentFIRetailClientState);
			dbFacade.ExecuteNonQuery(@"EXEC [DatahubMaster].[dbo].[pCleanBcCustomerStaging]");

			/* Synced from NO */
			SyncAllCustomers("B2B", StaticVariables.CurrentNoSalesClientState);
			SyncAllCustomers("B2G", StaticVariables.CurrentNoSalesClientState);
			dbFacade.ExecuteNonQuery(@"EXEC [DatahubMaster].[dbo].[pCleanBcCustomerStaging]");

			SyncAllCustomers("B2B", StaticVariables.CurrentNLSalesClientState);
			SyncAllCustomers("B2G", StaticVariables.CurrentNLSalesClientState);
			dbFacade.ExecuteNonQuery(@"EXEC [DatahubMaster].[dbo].[pCleanBcCustomerStaging]");

			SyncAllCustomers("B2B", StaticVariables.CurrentGBSalesClientState);
			SyncAllCustomers("B2G", StaticVariables.CurrentGBSalesClientState);
			dbFacade.ExecuteNonQuery(@"EXEC [DatahubMaster].[dbo].[pCleanBcCustomerStaging]");

			SyncAllCustomers("B2B", StaticVariables.CurrentFRSalesClientState);
			SyncAllCustomers("B2G", StaticVariables.CurrentFRSalesClientState);
			dbFacade.ExecuteNonQuery(@"EXEC [DatahubMaster].[dbo].[pCleanBcCustomerStaging]");
			 
			SyncAllCustomers("B2B", StaticVariables.CurrentDKSalesClientState);
			SyncAllCustomers("B2G", StaticVariables.CurrentDKSalesClientState);
			dbFacade.ExecuteNonQuery(@"EXEC [DatahubMaster].[dbo].[pCleanBcCustomerStaging]");

			dbFacade.ExecuteNonQuery("EXEC AlleVik.[boxmarketing].[pCreateBoxmarketingCustomerList]");
			 

			// UpdateMagento(false) sends the rows flagged Datahub_HasChanged=1 in vCustomer.
			// GetMagentoCustomerParams then reads back shop settings for rows flagged in
			// BcCustomers, so the read-back always follows the update within the same run.
			UpdateMagento(false);
			GetMagentoCustomerParams();
		} 
		public void RunCustomerCleanup()
		{
			// Passing true swaps the changed-rows query for the view vBcCustomersToMagento, so
			// this resend covers whatever rows that view returns, without the Datahub_HasChanged
			// filter in the method's own SQL.
			UpdateMagento(true);
		}
		/// <summary>
		/// For each changed BcCustomers row that has a country and an email, asks the getCustomer
		/// endpoint for the shop's record, matched by email with the row's country sent as the
		/// website. It writes the returned fields into that row's magento_* columns by
		/// Datahub_RowId.
		/// </summary>
		private void GetMagentoCustomerParams()
		{
			// In SQL Server, country>'' and email>'' exclude NULL, empty and space-only values,
			// because trailing spaces are ignored when strings are compared.
			string sql = @"SELECT [Datahub_RowId], [country]
                  ,[email]
                  ,[clientState]
              FROM [DatahubMaster].[masterdb].[BcCustomers]
              WHERE country>'' AND email>'' AND [Datahub_HasChanged]=1";

			DataTable dt = dbFacade.GetDataTable(sql);
			foreach (DataRow dr in dt.Rows)
			{

				int rowId = Convert.ToInt32(dr["Datahub_RowId"]);
				string requestparams = VaultConnector.SecretsConnector.GetSecretValue("Magento-IntegrationUrl") + "getCustomer?token=<SHOP_API_TOKEN>";
				requestparams += "&email=" + dr["email"].ToString();
				requestparams += "&website=" + dr["country"].ToString();


				// The request sits outside the try, so an exception from it ends the whole loop
				// and leaves later rows unread. An empty reply just skips the row.
				string rowstring = new WebClient().DownloadString(requestparams);
				if (!string.IsNullOrEmpty(rowstring))
				{
					// A reply that fails to deserialize, or an update that throws, is dropped by
					// the empty catch. The loop moves on to the next row and leaves that row's
					// magento_* columns as they were.
					try
					{
						MagentoCustomer customer = JsonConvert.DeserializeObject<MagentoCustomer>(rowstring);

						string updateSql = @"update [DatahubMaster].[masterdb].[BcCustomers]
                                      SET
                                           [magento_country]                =@country
                                          ,[magento_type]					=@type
                                          ,[magento_cc_customer]			=@cc_customer
                                          ,[magento_cc_freight_free]		=@cc_freight_free
                                          ,[magento_cc_invoice_allowed]		=@cc_invoice_allowed
                                          ,[magento_cc_tax_class_id]		=@cc_tax_class_id
                                          ,[magento_b2bprices]				=@b2bprices
                                          ,[magento_dataset]				=@dataset
                                          ,[magento_pricelist]				= @pricelist

                                          WHERE Datahub_RowId=@rowId";

						List<SqlParameter> updateParameters = new List<SqlParameter>();
						// TextParameter turns null fields into empty strings, so missing shop
						// values overwrite these columns with '' rather than NULL.
						updateParameters.Add(TextParameter("@country", customer.country));
						updateParameters.Add(TextParameter("@type", customer.type));
						updateParameters.Add(TextParameter("@cc_customer", customer.cc_customer));
						updateParameters.Add(TextParameter("@cc_freight_free", customer.cc_freight_free));
						updateParameters.Add(TextParameter("@cc_invoice_allowed", customer.cc_invoice_allowed));
						updateParameters.Add(TextParameter("@cc_tax_class_id", customer.cc_tax_class_id));
						updateParameters.Add(TextParameter("@b2bprices", customer.b2bprices));
						updateParameters.Add(TextParameter("@dataset", customer.dataset));
						updateParameters.Add(TextParameter("@pricelist", customer.pricelist));
						updateParameters.Add(new SqlParameter("@rowId", rowId));
						dbFacade.ExecuteNonQuery(updateSql, updateParameters);

					}
					catch (Exception err)
					{

					}
				}


			}

		}
		/// <summary>
		/// Selects every BcCustomers row whose websitecode equals the argument and calls
		/// getCustomers once per customer number. Each returned login for that same website is
		/// inserted into DatahubStaging.bc_stg.BcCustomers_MagentoLogins, and
		/// pCleanMagentoCustomerStaging runs once at the end for the whole batch.
		/// </summary>
		public void GetMagentoLoginsPerCustomer(string website)
		{
			string sql = @"SELECT [Datahub_RowId], [country]
                  ,[email]
                  ,[clientState]
                    ,number
              FROM [DatahubMaster].[masterdb].[BcCustomers]
              WHERE country>'' AND email>'' and websitecode=@website ";

			List<SqlParameter> sqlParameters = new List<SqlParameter>();
			// A null website is matched as an empty string, so it selects rows whose websitecode
			// is ''.
			sqlParameters.Add(new SqlParameter("@website", website ?? ""));

			DataTable dt = dbFacade.GetDataTable(sql, sqlParameters);
			foreach (DataRow dr in dt.Rows)
			{
				string ccnumber = dr["number"].ToString();
				string requestparams = VaultConnector.SecretsConnector.GetSecretValue("Magento-IntegrationUrl") + "getCustomers?token=<SHOP_API_TOKEN>";
				requestparams += "&cc_customer=" + ccnumber + "&website=" + website;


				// As in GetMagentoCustomerParams, a failing request here is not caught. It stops
				// the loop before the final procedure call is reached.
				string rowstring = new WebClient().DownloadString(requestparams);
				if (!string.IsNullOrEmpty(rowstring))
				{
					// An exception on any login abandons the rest of that reply's logins, for
					// example a null website on a returned entry at the comparison below. Logins
					// already inserted stay in place.
					try
					{
						MagentoCustomer[] customers = JsonConvert.DeserializeObject<MagentoCustomer[]>(rowstring);

						//Our Magento Account have multiple websites per country,and have website based login intructions
						//We will only sync the logins for the mainwebsite per country, and use our MagentoEndpointlogic to get the other logins
						foreach (var customer in customers)
						{
							// The comparison ignores letter case. For example, with website "dk",
							// entries whose website is "DK" are kept and entries for any other
							// site code are skipped.
							if (customer.website.ToLower() != website.ToLower())
								continue;

							string insertSql = @"insert INTO  [DatahubStaging].[bc_stg].[BcCustomers_MagentoLogins]
                                              ([country]
                                              ,[type]
                                              ,[cc_customer]
                                              ,[cc_freight_free]
                                              ,[cc_invoice_allowed]
                                              ,[cc_tax_class_id]
                                              ,[b2bprices]
                                              ,[dataset]
                                              ,[pricelist]
                                              ,[last_visit]
                                              ,[website]
                                              ,[email]
                                              ,[MainCustomerWebsitecode])
	                                          VALUES
	                                          (
	                                          @country,
	                                          @type,
	                                          @cc_customer,
	                                          @cc_freight_free,
	                                          @cc_invoice_allowed,
	                                          @cc_tax_class_id,
	                                          @b2bprices,
	                                          @dataset,
	                                          @pricelist,
	                                          @last_visit,
	                                          @customerWebsite,
                                                @email,
                                                @mainCustomerWebsitecode
	                                          )
                                        ";

							List<SqlParameter> insertParameters = new List<SqlParameter>();
							insertParameters.Add(TextParameter("@country", customer.country));
							insertParameters.Add(TextParameter("@type", customer.type));
							insertParameters.Add(TextParameter("@cc_customer", customer.cc_customer));
							insertParameters.Add(TextParameter("@cc_freight_free", customer.cc_freight_free));
							insertParameters.Add(TextParameter("@cc_invoice_allowed", customer.cc_invoice_allowed));
							insertParameters.Add(TextParameter("@cc_tax_class_id", customer.cc_tax_class_id));
							insertParameters.Add(TextParameter("@b2bprices", customer.b2bprices));
							insertParameters.Add(TextParameter("@dataset", customer.dataset));
							insertParameters.Add(TextParameter("@pricelist", customer.pricelist));
							insertParameters.Add(TextParameter("@last_visit", customer.last_visit));
							insertParameters.Add(TextParameter("@customerWebsite", customer.website));
							insertParameters.Add(TextParameter("@email", customer.email));
							// Records the website the lookup ran for next to the entry's own
							// website; after the filter above, the two differ at most in letter
							// case.
							insertParameters.Add(TextParameter("@mainCustomerWebsitecode", website));

							dbFacade.ExecuteNonQuery(insertSql, insertParameters);
						}
					}
					catch (Exception err)
					{

					}
				}
			}

			// Runs once per call after all inserts, not once per customer.
			dbFacade.ExecuteNonQuery("EXEC DatahubMaster.[dbo].[pCleanMagentoCustomerStaging]");
		}
		/// <summary>
		/// Builds one customerupdate GET per row that has an email. Each request carries the
		/// customer number, mapped group ids, price list, VAT number and freight settings. The
		/// reply text, or the exception message, is stored with a timestamp against the row's
		/// Datahub_RowId in BcCustomers_MagentoLogins; cleanuprun chooses the source rows.
		/// </summary>
		private void UpdateMagento(bool cleanuprun)
		{
			string sql = @"SELECT [number]
                  ,[email]
                  ,[userType]
                  ,[clientState]
                  ,[WebsiteCode]
                  ,[PricelistCode]
                  ,[Datahub_HasChanged]
	              ,[vatRegistrationNo]
                  ,[freeFreightLimit]
                  ,[campaignGroup]
                  ,[Datahub_RowId]
                    ,freightAmount
              FROM [DatahubMaster].[bcprices].[vCustomer]
              WHERE [Datahub_HasChanged]=1

";
			if (cleanuprun)
			{
				// The view must supply every column read in the loop below: number, email,
				// userType, campaignGroup, clientState, WebsiteCode, PricelistCode,
				// vatRegistrationNo, freeFreightLimit, freightAmount and Datahub_RowId. A missing
				// column makes the DataRow indexer throw ArgumentException.
				sql = @"  SELECT  *  FROM [DatahubMaster].[masterdb].[vBcCustomersToMagento]";
			}


			DataTable dt = dbFacade.GetDataTable(sql);
			foreach (DataRow dr in dt.Rows)
			{



				string ccNumber = dr["number"].ToString();
				string email = dr["email"].ToString();
				string usertype = dr["userType"].ToString();
				string campaigngr = dr["campaignGroup"].ToString();
				string clientState = dr["clientState"].ToString();
				string websitecode = dr["WebsiteCode"].ToString();
				string pricelist = dr["PricelistCode"].ToString();
				string taxvatnumber = dr["vatRegistrationNo"].ToString();

				// Rows with an empty or NULL email are skipped entirely, so they get neither a
				// request nor a status update.
				if (!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(email))
				{
					string requestparams = VaultConnector.SecretsConnector.GetSecretValue("Magento-IntegrationUrl") + "customerupdate?token=<SHOP_API_TOKEN>";
					requestparams += "&email=" + email;
					requestparams += "&cc_customer=" + ccNumber;

					if (!string.IsNullOrEmpty(usertype))
					{
						// Unrecognised user types fall back to "7". Matching is case-insensitive,
						// so "b2g" sends group_id=13, and an empty userType sends no group_id at
						// all.
						string groupId = "7";

						switch (usertype.ToUpper())
						{
							case "B2C":
								groupId = "7";//this is the default Magento group for b2c
								break;
							case "B2B":
								groupId = "10";
								break;
							case "B2G":
								groupId = "13";
								break;
						}

						requestparams += "&group_id=" + groupId;
					}

					if (!string.IsNullOrEmpty(campaigngr))
					{
						// This default for unknown codes is the same id as NOCAMP. For example,
						// "magento-dk" upper-cases to MAGENTO-DK and sends 499876, while an
						// unlisted code such as "X" sends 499885.
						string groupId = "499885";

						switch (campaigngr.ToUpper())
						{
							case "B2BS":
								groupId = "499858";
								break;
							case "B2BS-EUR":
								groupId = "499849";
								break;
							case "B2BSO":
								groupId = "499861";
								break;
							case "B2BSO-DKK":
								groupId = "499852";
								break;
							case "B2BSO-EUR":
								groupId = "499855";
								break;
							case "B2GSO":
								groupId = "499870";
								break;
							case "B2GSO-DKK":
								groupId = "499864";
								break;
							case "B2GSO-EUR":
								groupId = "499867";
								break;
							case "MAGENTO":
								groupId = "499873";
								break;
							case "MAGENTO-DK":
								groupId = "499876";
								break;
							case "MAGENTO-EX":
								groupId = "499879";
								break;
							case "MAGENTO-IE":
								groupId = "499882";
								break;
							case "NOCAMP":
								groupId = "499885";
								break;
						}

						requestparams += "&cc_campaign_group=" + groupId;
					}

					if (!string.IsNullOrEmpty(pricelist))
					{
						requestparams += "&pricelist=" + pricelist;//this one we are unsure of
					}

					if (!string.IsNullOrEmpty(taxvatnumber))
					{
						requestparams += "&taxvat=" + taxvatnumber;//this one we are unsure of
					}

					// A NULL column arrives as DBNull, whose text is empty, so the parameter is
					// sent with no value, for example "&cc_freight_free=".
					requestparams += $"&cc_freight_free={dr["freeFreightLimit"]}";
					// Sends the raw campaign group text in addition to the mapped id in
					// cc_campaign_group.
					requestparams += $"&campaigngroup={dr["campaignGroup"]}";

					// Sent as true for every customer, whatever the row holds.
					requestparams += $"&cc_invoice_allowed=true";

					//our freight price for the company
					requestparams += $"&cc_cust_freight_price={dr["freightAmount"]}";

					// Starts empty so that the status written below is either the reply text or
					// the exception message.
					string sMagentoStatus = "";
					try
					{
						sMagentoStatus = new WebClient().DownloadString(requestparams);

						Logging.GetInstance().LogInformation("Customer " + email + " updated... " + sMagentoStatus);
					}
					catch (Exception err)
					{
						// A failed request still reaches the status update, with the error text as
						// the status, so failures are recorded rather than thrown.
						sMagentoStatus = err.Message;
					}

					// Writes to BcCustomers_MagentoLogins using the Datahub_RowId read from the
					// source row; GETDATE() stamps the database server's time.
					string sql1 = "UPDATE  [DatahubMaster].[masterdb].[BcCustomers_MagentoLogins] SET [MagentoUpdateTimestamp]=GETDATE() ,[mw_magento_status]=@status  WHERE Datahub_RowId=@rowId";

					List<SqlParameter> statusParameters = new List<SqlParameter>();
					statusParameters.Add(TextParameter("@status", sMagentoStatus));
					statusParameters.Add(new SqlParameter("@rowId", dr["Datahub_RowId"]));

					dbFacade.ExecuteNonQuery(sql1, statusParameters);
				}
			}
		}
		/// <summary>
		/// Loads one staging batch. It fetches the customers returned for the userType value and
		/// enriches each one from a second, full customer list fetched with defaultDimensions
		/// expanded. It inserts one row per customer into DatahubStaging.bc_stg.BcCustomers, tagged
		/// with the given clientState and Source 'BC'. It only inserts and does not run the cleanup
		/// procedure itself.
		/// </summary>
		public void SyncAllCustomers(string usertype, string clientState)
		{
			CustomerFactory customerFactory = new CustomerFactory(clientState);

			BCCustomCustomerResponse customers = customerFactory.GetCustomer("userType", usertype);

			// The full list is fetched once per call and searched by number for each customer, so
			// every customer costs a scan of that list.
			BCCustomer allcustomerinfos = customerFactory.GetAllCustomers("?$expand=defaultDimensions", "");

			foreach (var customer in customers.value)
			{
				string b2bclass = "";
				string b2bsalesChannel = "";
				string b2bindustry = "";
				string b2bdelivery = "";
				string municipality = "";
				// A customer missing from the full list, or lacking a given dimension code, keeps
				// empty strings for those fields. When a code repeats, the first match wins.
				var customeradditions = allcustomerinfos.value.Where(x => x.number == customer.number).FirstOrDefault();
				if (customeradditions != null)
				{
					var custclass = customeradditions.defaultDimensions.FirstOrDefault(x => x.dimensionCode == "B2B CLASS");
					if (custclass != null)
					{
						b2bclass = custclass.dimensionValueCode;
					}

					var custsaleschannel = customeradditions.defaultDimensions.FirstOrDefault(x => x.dimensionCode == "SALES CHANNEL");
					if (custsaleschannel != null)
					{
						b2bsalesChannel = custsaleschannel.dimensionValueCode;
					}

					var custindustry = customeradditions.defaultDimensions.FirstOrDefault(x => x.dimensionCode == "CUSTOMER INDUSTRY");
					if (custindustry != null)
					{
						b2bindustry = custindustry.dimensionValueCode;
					}
					var cusdelivery = customeradditions.defaultDimensions.FirstOrDefault(x => x.dimensionCode == "COOPERATION DELIVERY");
					if (cusdelivery != null)
					{
						b2bdelivery = cusdelivery.dimensionValueCode;
					}
					var custmunicipality = customeradditions.defaultDimensions.FirstOrDefault(x => x.dimensionCode == "MUNICIPALITY");
					if (custmunicipality != null)
					{
						municipality = custmunicipality.dimensionValueCode;
					}
				}


				string magentoFreeFreight = "";
				if (!string.IsNullOrEmpty(customer.freeFreight))
				{
					magentoFreeFreight = customer.freeFreight;

					// Replaces three escape sequences with their characters. For example,
					// "OVER_x0020_500_x002E_00" becomes "OVER 500.00". Any other sequence is left
					// unchanged, and a null or empty value stores ''.
					magentoFreeFreight = magentoFreeFreight.Replace("_x0020_", " ");
					magentoFreeFreight = magentoFreeFreight.Replace("_x002D_", "-");
					magentoFreeFreight = magentoFreeFreight.Replace("_x002E_", ".");
				}

				string sqlCommand = @"
                      insert into [DatahubStaging].[bc_stg].[BcCustomers]
                      (
                           [BCID]                               
                          ,[number]
                          ,[name]
                          ,[addressLine1]
                          ,[addressLine2]
                          ,[city]
                          ,[postCode]
                          ,[country]
                          ,[phoneNo]
                          ,[email]
                          ,[vatRegistrationNo]
                          ,[eanNumber]
                          ,[reference]
                          ,[userType]
                          ,[website]
                          ,[salespersonCode]
                          ,[blocked]
                          ,[lastModifiedDateTime]
                          ,[customerPriceGroup]
                          ,[customerDiscountGroup]
                          ,[customerSpecialPriceGroup]
                          ,[calculateWebPrices]
                          ,[campaignGroup]
                          ,[Source]
                          ,[clientState]
                        ,billToCustNo 
	                      ,subSegment 
	                      ,vipCustomer 
	                      ,printedMarketing 
	                      ,docsOutSide 
	                      ,customerOrderReference
                            ,b2bClass
                            ,salesChannel
                            ,b2bIndustry
	                        ,b2bDelivery
                            ,languageCode
                            ,vatBusPostingGroup
	                        ,freeFreightLimit
	                        ,freightAmount
                            ,municipality
                            ,freeFreight
                      )
                      VALUES(
	                       @id
                          ,@number
                          ,@name
                          ,@addressLine1
                          ,@addressLine2
                          ,@city
                          ,@postCode
                          ,@country
                          ,@phoneNo
                          ,@email
                          ,@vatRegistrationNo
                          ,@eanNumber
                          ,@reference
                          ,@userType
                          ,@website
                          ,@salespersonCode
                          , @blocked
                          , @lastModifiedDateTime
                          ,@customerPriceGroup
                          ,@customerDiscountGroup
                          ,@customerSpecialPriceGroup
                          ,@calculateWebPrices
                          , @campaignGroup
                          , 'BC'
                          ,@clientState
                          , @billToCustNo
	                      , @subSegment
	                      , @vipCustomer
	                      , @printedMarketing
	                      , @docsOutSide
	                      , @customerOrderReference
                          , @b2bClass
	                      , @salesChannel
                          , @b2bIndustry
	                      , @b2bDelivery
                        , @languageCode
                        , @vatBusPostingGroup
                        , @freeFreightLimit
                        , @freightAmount
                        , @municipality
                        , @freeFreight
                      )";

				List<SqlParameter> parameters = new List<SqlParameter>();
				parameters.Add(TextParameter("@id", customer.id));
				parameters.Add(TextParameter("@number", customer.number));
				parameters.Add(TextParameter("@name", customer.name));
				parameters.Add(TextParameter("@addressLine1", customer.addressLine1));
				parameters.Add(TextParameter("@addressLine2", customer.addressLine2));
				parameters.Add(TextParameter("@city", customer.city));
				parameters.Add(TextParameter("@postCode", customer.postCode));
				parameters.Add(TextParameter("@country", customer.country));
				parameters.Add(TextParameter("@phoneNo", customer.phoneNo));
				parameters.Add(TextParameter("@email", customer.email));
				parameters.Add(TextParameter("@vatRegistrationNo", customer.vatRegistrationNo));
				parameters.Add(TextParameter("@eanNumber", customer.eanNumber));
				parameters.Add(TextParameter("@reference", customer.reference));
				parameters.Add(TextParameter("@userType", customer.userType));
				parameters.Add(TextParameter("@website", customer.website));
				parameters.Add(TextParameter("@salespersonCode", customer.salespersonCode));
				parameters.Add(TextParameter("@blocked", customer.blocked));
				parameters.Add(new SqlParameter("@lastModifiedDateTime", customer.lastModifiedDateTime));
				parameters.Add(TextParameter("@customerPriceGroup", customer.customerPriceGroup));
				parameters.Add(TextParameter("@customerDiscountGroup", customer.customerDiscountGroup));
				parameters.Add(TextParameter("@customerSpecialPriceGroup", customer.specialPriceGroup));
				parameters.Add(TextParameter("@calculateWebPrices", customer.calculateSpecificPricesForWeb));
				parameters.Add(TextParameter("@campaignGroup", customer.campaignGroup));
				// Comes from the argument, not the customer record, so the same customer loaded
				// under two client states yields two rows that differ here.
				parameters.Add(TextParameter("@clientState", clientState));
				parameters.Add(TextParameter("@billToCustNo", customer.billToCustNo));
				parameters.Add(TextParameter("@subSegment", customer.subSegment));
				parameters.Add(TextParameter("@vipCustomer", customer.vipCustomer));
				parameters.Add(TextParameter("@printedMarketing", customer.printedMarketing));
				parameters.Add(TextParameter("@docsOutSide", customer.docsOutSide));
				parameters.Add(TextParameter("@customerOrderReference", customer.customerOrderReference));
				parameters.Add(TextParameter("@b2bClass", b2bclass));
				parameters.Add(TextParameter("@salesChannel", b2bsalesChannel));
				parameters.Add(TextParameter("@b2bIndustry", b2bindustry));
				parameters.Add(TextParameter("@b2bDelivery", b2bdelivery));
				parameters.Add(TextParameter("@languageCode", customer.languageCode));
				parameters.Add(TextParameter("@vatBusPostingGroup", customer.vatBusPostingGroup));
				// Unlike the TextParameter fields, these two store NULL when the value is missing,
				// because (object)null ?? DBNull.Value yields DBNull.
				parameters.Add(new SqlParameter("@freeFreightLimit", (object)customer.freeFreightLimit ?? DBNull.Value));
				parameters.Add(new SqlParameter("@freightAmount", (object)customer.freightAmount ?? DBNull.Value));
				parameters.Add(TextParameter("@municipality", municipality));
				parameters.Add(TextParameter("@freeFreight", magentoFreeFreight));

				dbFacade.ExecuteNonQuery(sqlCommand, parameters);
			}
		}

		/// <summary>
		/// Converts a null value to an empty string, so text columns and parameters receive ''
		/// instead of NULL. Non-null values pass through unchanged, and SqlParameter infers their
		/// type.
		/// </summary>
		private static SqlParameter TextParameter(string name, object value)
		{
			return new SqlParameter(name, value ?? string.Empty);
		}
	}

}
