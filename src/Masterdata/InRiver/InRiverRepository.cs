/*
 * Keeps items and products in an inRiver PIM in step with item data read from SQL views, over one
 * remoting context opened in the constructor. CreateEntity and UpdateEntity read attribute rows
 * through GetItemData and convert each value with GetSafeValue. UpdateEntity then calls
 * CheckProductItemRelation, which uses AddProductToItem to create the product and its ProductItem
 * link when needed. CVL keys are stripped by RemoveSpecialCharacters and looked up or added
 * through CheckCvlList, which caches value lists in a static table shared by every instance.
 */
using ValsaTor.Helpers;
using inRiver.Remoting;
using inRiver.Remoting.Extension;
using inRiver.Remoting.Log;
using inRiver.Remoting.Objects;
using inRiver.Remoting.Security;
using Newtonsoft.Json;
using Serilog;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace ValsaTor.Masterdata.InRiver
{
    public class InRiverRepository
    {
        /// <summary>
        /// Assigned on connect; the other members in this class reach the PIM through context.
        /// </summary>
        RemoteManager manager;
        inRiverContext context;
        /// <summary>
        /// Endpoint and key are read from the secrets connector once per instance, during field
        /// initialization and before the constructor body runs.
        /// </summary>
        string apiendpoint = VaultConnector.SecretsConnector.GetSecretValue("InRiver-RemotingUrl");
        string apikey = VaultConnector.SecretsConnector.GetSecretValue("InRiver-ApiKey");

        public InRiverRepository()
        {
            // context is always null on a new instance, so every construction opens a fresh
            // connection.
            if (context == null)
                GetApiConnection();

        }
        /// <summary>
        /// Always returns null when it succeeds. Any failure while creating the context is rethrown
        /// as a plain Exception whose message starts with "No connection to InRiver: ", so the
        /// original exception type is lost.
        /// </summary>
        private AuthenticationTicket GetApiConnection()
        {

            manager = new RemoteManager(apiendpoint);
            try
            {
                context = new inRiverContext(RemoteManager.CreateInstance(apiendpoint, apikey), new ConsoleLogger());

                return null;
            }
            catch (Exception ex)
            {


                throw new Exception("No connection to InRiver: " + ex.Message);
            }



        }


        /// <summary>
        /// Items are looked up by their unique ItemNumber field and products by their unique
        /// ProductId field. Any other entity type leaves entity null.
        /// </summary>
        public Entity GetEntity(string itemnumber, InRiverEntity entityType, LoadLevel loadLevel)
        {
            Entity entity = null;

            if (entityType == InRiverEntity.Item)
            {
                entity = context.ExtensionManager.DataService.GetEntityByUniqueValue("ItemNumber", itemnumber, loadLevel);
            }
            if (entityType == InRiverEntity.Product)
            {
                entity = context.ExtensionManager.DataService.GetEntityByUniqueValue("ProductId", itemnumber, loadLevel);
            }
            return entity;
        }
        /// <summary>
        /// Returns an existing item unchanged when one already has this item number, so calling it
        /// twice adds nothing. Otherwise it builds a new item from all rows for the number, of
        /// every data type, and adds it.
        /// </summary>
        public Entity CreateEntity(string itemnumber)
        {




            var entity = GetEntity(itemnumber, InRiverEntity.Item, LoadLevel.DataAndFieldValues);
            if (entity != null) return entity;

            entity = Entity.CreateEntity(GetEntityTypeByName("Item"));
            entity.GetField("ItemNumber").Data = itemnumber;
            DataTable dt = GetItemData(itemnumber, false);

            // Rows without a destination field name are skipped. Their value is still converted
            // first.
            foreach (DataRow dr in dt.Rows)
            {


                string destinationFieldName = dr["destinationFieldName"].ToString();
                var inriverDatatype = dr["inriverDatatype"].ToString();
                var inrivercvlname = dr["inrivercvlname"].ToString();
                object safeValue = GetSafeValue(dr["AttributeValue"].ToString(), inriverDatatype, inrivercvlname);


                if (!string.IsNullOrEmpty(destinationFieldName))
                {
                    entity.GetField(destinationFieldName).Data = safeValue;

                }

            }


            // If AddEntity throws, the exception is passed on to the caller.
            context.ExtensionManager.DataService.AddEntity(entity);


            return entity;
        }
        /// <summary>
        /// When productId is null it is looked up in the master database. If that lookup also finds
        /// nothing, the product lookup and creation below run with a null id.
        /// </summary>
        public void AddProductToItem(string itemnumber, string? productId)
        {
            productId = productId ?? GetProductItemRelation(itemnumber);


            EntityType product = GetEntityTypeByName("Product");
            EntityType item = GetEntityTypeByName("Item");

            Entity productEntity = GetEntity(productId, InRiverEntity.Product, LoadLevel.DataAndFieldValues);
            Entity itemEntity = GetEntity(itemnumber, InRiverEntity.Item, LoadLevel.DataAndFieldValues);
            // A missing product is created with only its ProductId set, and the entity returned by
            // AddEntity is kept so that its Id is filled in for the link check.
            if (productEntity == null)
            {
                productEntity = Entity.CreateEntity(product);


                productEntity.GetField("ProductId").Data = productId;
                productEntity = context.ExtensionManager.DataService.AddEntity(productEntity);

            }

            // The ProductItem link is added only when the product has no such link to this item
            // yet, so repeated calls add no duplicates.
            if (!context.ExtensionManager.DataService.LinkAlreadyExists(productEntity.Id, itemEntity.Id, null, "ProductItem"))
            {
                LinkType linkType = context.ExtensionManager.ModelService.GetLinkType("ProductItem");
                Link newLink = new Link
                {
                    Source = productEntity,
                    Target = itemEntity,
                    LinkType = linkType
                };
                if (!context.ExtensionManager.DataService.LinkAlreadyExists(newLink.Source.Id, newLink.Target.Id, null, "ProductItem"))
                {
                    context.ExtensionManager.DataService.AddLinkLast(newLink);
                }
            }
        }
        public void AddLinkToItem(Entity entity, Link link)
        {
            var linktype = link.LinkType;

            // The link is looked up by source id, target id and link type id; only a link not yet
            // present is added at the end of the source's links.
            if (!context.ExtensionManager.DataService.LinkAlreadyExists(link.Source.Id, link.Target.Id, null, linktype.Id))
            {
                context.ExtensionManager.DataService.AddLinkLast(link);
            }
        }
        public void RemoveLinkFromItem(Entity entity, Link link)
        {
            var linktype = link.LinkType;

            // The link is deleted by its own Id, and only when a link with the same source, target
            // and type exists.
            if (context.ExtensionManager.DataService.LinkAlreadyExists(link.Source.Id, link.Target.Id, null, linktype.Id))
            {
                context.ExtensionManager.DataService.DeleteLink(link.Id);
            }
        }
        public void UpdateEntity(string itemnumber, Entity item = null)
        {
            {



                // Only rows whose inriverdatatype is String are read here. An item number with no
                // such rows throws before the PIM is touched.
                DataTable fields = GetItemData(itemnumber, true);


                if (fields.Rows.Count == 0)
                    throw new Exception("Itemnumber not found in BC");

                if (item == null) item = GetEntity(itemnumber, InRiverEntity.Item, LoadLevel.FieldValuesOnly);
                List<Field> fieldsToSave = new List<Field>();
                foreach (DataRow dr in fields.Rows)
                {


                    string inriverdatatype = dr["inriverdatatype"].ToString();
                    string destinationFieldName = dr["destinationFieldName"].ToString();
                    var inriverDatatype = dr["inriverDatatype"].ToString();
                    var inrivercvlname = dr["inrivercvlname"].ToString();
                    object safeValue = GetSafeValue(dr["AttributeValue"].ToString(), inriverDatatype, inrivercvlname);
                    // For rows that name a CVL, the converted string is swapped for the CVLValue
                    // returned by CheckCvlList when that call returns one. Otherwise the string is
                    // kept.
                    if (!string.IsNullOrEmpty(inrivercvlname))
                    {
                       var cvlvalue= CheckCvlList((string)safeValue, inrivercvlname);
                        if(cvlvalue!=null)
                        {
                            safeValue = cvlvalue;
                        }


                    }

                    if (!string.IsNullOrEmpty(destinationFieldName))
                    {
                        Field fieldToSave = item.GetField(destinationFieldName);
                        fieldToSave.Data = safeValue;

                        fieldsToSave.Add(fieldToSave);
                    }

                }

                try
                {
                    Stopwatch watch = new Stopwatch();
                    watch.Start();

                    // All collected fields are sent in one call, and the product relation is only
                    // checked after that call succeeds.
                    context.ExtensionManager.DataService.UpdateFieldsForEntity(fieldsToSave);
                    watch.Stop();
                    Console.WriteLine($"updated 1 item with {fieldsToSave.Count} fields on {watch.ElapsedMilliseconds} ms");


                    CheckProductItemRelation(item, itemnumber);

                    Logging.GetInstance().LogInformation($"Created item and product in PIM");

                }
                catch (ArgumentException ex)
                {
                    throw ex;



                }

                catch (Exception ex)
                {


                    throw ex;
                
                }
            }
        }

        /// <summary>
        /// First tries the static cache, where keys match case-sensitively. It then loads the whole
        /// list from the server, where keys match case-insensitively, and adds a value whose key
        /// and value are the stripped key when no match is found. The returned value is the cached
        /// match or the newly added one. A key already present on the server returns null. The
        /// server list is cached only the first time this CVL id is seen.
        /// </summary>
        private CVLValue CheckCvlList(string cvlKey, string cvlId)
        {
            cvlKey = RemoveSpecialCharacters(cvlKey);
            if (listOfCvlValues.ContainsKey(cvlId))

            {
                var tempvalue = ((List<CVLValue>)listOfCvlValues[cvlId]).Where(z => z.Key == cvlKey).FirstOrDefault();

                if (tempvalue != null)
                {
                    return tempvalue;

                }
            }


            CVL cvl = context.ExtensionManager.ModelService.GetCVL(cvlId);
            var test = context.ExtensionManager.ModelService.GetCVLValueByKey(cvlKey, cvlId);
            List<CVLValue> cvllist = context.ExtensionManager.ModelService.GetCVLValuesForCVL(cvl.Id.ToString(), false);
            CVLValue cvlValue = cvllist.Where(z => z.Key.ToLower() == cvlKey.ToLower()).FirstOrDefault();
            CVLValue value = null;
            if (cvlValue == null)
            {
                CVLValue newCvlValue = new CVLValue
                {
                    CVLId =cvlId,
                    Key = cvlKey,

                };
                newCvlValue.Value = cvlKey;
                cvlValue = context.ExtensionManager.ModelService.AddCVLValue(newCvlValue);
                cvllist.Add(cvlValue);
                value=cvlValue;

            }

            if (!listOfCvlValues.ContainsKey(cvlId))
            {
                listOfCvlValues.Add(cvlId, cvllist);

            }
            return value;

        }

        /// <summary>
        /// Reloads the item with its links and compares its inbound ProductItem links with the
        /// product id from the master database. For example, one link whose source display name is
        /// "P100" while the database holds "P200" is deleted and replaced by a link to P200. Zero
        /// links add one, and two or more are all deleted before one link is added. An empty
        /// product id throws before any change is made.
        /// </summary>
        public   void CheckProductItemRelation(Entity item, string itemnumber)
        {
            if (item == null) item = context.ExtensionManager.DataService.GetEntityByUniqueValue("ItemNumber", itemnumber, LoadLevel.DataAndLinks);
            else item = context.ExtensionManager.DataService.GetEntity(item.Id, LoadLevel.DataAndLinks);
            var productItemLink = context.ExtensionManager.ModelService.GetLinkType("ProductItem");


            List<Link> linsk = item.InboundLinks.Where(x => x.LinkType.Id == productItemLink.Id).ToList();
            string productId = GetProductItemRelation(itemnumber);

            

            if (string.IsNullOrEmpty(productId)) throw new Exception("Productid cannot be empty... Itemno: "+ itemnumber);

            if (linsk.Count == 0)
            {
                AddProductToItem(itemnumber, productId);

            }
            else if (linsk.Count == 1)
            {
                var link = linsk.First();
                // The product id is compared with the text of the linked product's display name.
                if (link.Source.DisplayName.Data.ToString() != productId)
                {

                    context.ExtensionManager.DataService.DeleteLink(link.Id);
                    AddProductToItem(itemnumber, productId);



                }
            }
            else if (linsk.Count > 1)
            {
                foreach (var link in linsk)
                {
                    context.ExtensionManager.DataService.DeleteLink(link.Id);
                }
                AddProductToItem(itemnumber, productId);

            }
        }
        public EntityType GetEntityTypeByName(string name)
        {
            return context.ExtensionManager.ModelService.GetEntityType(name);
        }
        public LinkType GetLinkTypeByName(string name)
        {
            return context.ExtensionManager.ModelService.GetLinkType(name);
        }
        /// <summary>
        /// Converts a raw text value by the target data type. String is trimmed. Boolean maps "1"
        /// and "True" to true, and "0" and "False" to false. CVL is stripped of special characters.
        /// LocaleString is stored under da-DK. Boolean text outside those four values, an empty CVL
        /// value and any other type all return null.
        /// </summary>
        private object GetSafeValue(string attributeValue, string InRiverDatatype, String? CVLid = "")
        {


            if (InRiverDatatype == "String")
            {

                return attributeValue.Trim() ?? InRiverDatatype ?? "";

            }
            if (InRiverDatatype == "Boolean")
            {
                if ((attributeValue.Trim() ?? "") == "1") return true;
                if ((attributeValue.Trim() ?? "") == "0") return false;

                if (attributeValue.Trim() == "True") return true;
                if ((attributeValue.Trim() ?? "") == "False") return false;
            }
            if (InRiverDatatype == "CVL" && CVLid != "" && !string.IsNullOrEmpty(attributeValue))
            {
                attributeValue = RemoveSpecialCharacters(attributeValue);
                return attributeValue;


            }
            if (InRiverDatatype == "LocaleString")
            {
                LocaleString localeText = new LocaleString();
                CultureInfo ci = new CultureInfo("da-DK");
                localeText.Languages.Add(ci);
                localeText[ci] = attributeValue;

                return localeText;
            }




            return null;
        }

        /// <summary>
        /// Loads every value of the CVL, adds a value whose key and value are cvlKey when none
        /// matches case-insensitively, and returns the whole list, including any added value.
        /// Unlike CheckCvlList it neither strips the key nor uses the cache.
        /// </summary>
        public List<CVLValue> GetCvlValues(string cvlKey, string cvlId)
        {
            

            List<CVLValue> cvllist = context.ExtensionManager.ModelService.GetCVLValuesForCVL(cvlId, false);
            CVLValue cvlValue = cvllist.Where(z => z.Key.ToLower() == cvlKey.ToLower()).FirstOrDefault();

            if (cvlValue==null)
            {
                CVLValue newCvlValue = new CVLValue
                {
                    CVLId = cvlId,
                    Key = cvlKey,

                };
                newCvlValue.Value = cvlKey;
                cvlValue = context.ExtensionManager.ModelService.AddCVLValue(newCvlValue);
                cvllist.Add(cvlValue);
                
            }
            return cvllist;

            
        }

        /// <summary>
        /// Removes every character except ASCII letters, digits and underscores, and also an "s"
        /// that follows a quote or apostrophe. For example "Men's Blue-Green 2" becomes
        /// "MenBlueGreen2".
        /// </summary>
        public static string RemoveSpecialCharacters(string input)
        {
            Regex r = new Regex("(?:[^a-z0-9_]|(?<=['\"])s)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
            return r.Replace(input, String.Empty);
        }

        /// <summary>
        /// Single quotes in the item number are doubled so that the value stays inside the SQL
        /// string literal. onlyStrings limits the result to rows whose inriverdatatype is String.
        /// </summary>
        private DataTable GetItemData(string itemnumber, bool onlyStrings)
        {
            string sql = @"SELECT  [Itemnumber]
                          ,[Attribute]
                          ,[destinationFieldName]
                          ,[AttributeValue]
                          ,[Source]
                          ,[inriverdatatype]
                          ,[inrivercvlname]
                          ,[Lastchanged]
                          ,[CompanyCode]
                            ,LanguageCode
                      FROM [DatahubSubscriber_InRiver].[dbo].[vBcItemDataForPIM]
                      where Itemnumber = '" + itemnumber?.Replace("'", "''") + @"' ";

            if (onlyStrings)
            {
                sql += " AND inriverdatatype='String'";
            }
            DBFacade facade = new DBFacade(false);

            return facade.GetDataTable(sql, null);

        }

        /// <summary>
        /// Returns the first bcPimId for the item number, as text, or null when no row exists.
        /// </summary>
        private string GetProductItemRelation(string itemnumber)
        {
            string sql = @"SELECT TOP (1)[bcPimId]
                    FROM [DatahubMaster].[masterdb].[BcPimItems]
              where Itemnumber='" + itemnumber?.Replace("'", "''") + "'";

            DBFacade facade = new DBFacade(false);
            var data = facade.ExecuteScalar(sql, null, true);
            if (data != null)
            {
                return data.ToString();
            }
            return null;
        }
        /// <summary>
        /// Static, so every repository instance in the process shares it. It maps a CVL id to its
        /// List of CVLValue, and the shown code never removes an entry.
        /// </summary>
        private static Hashtable listOfCvlValues = new Hashtable();

    }

    /// <summary>
    /// Passed to the inRiver context so that extension log calls write to the console.
    /// </summary>
    public class ConsoleLogger :  IExtensionLog
    {
        public ConsoleLogger()
        {
        }

        public void Log(LogLevel level, string message)
        {
            Console.WriteLine($"{level} - {message}");
        }

        /// <summary>
        /// Prints the level and message, then the exception text set off by blank lines.
        /// </summary>
        public void Log(LogLevel level, string message, Exception ex)
        {
            Console.WriteLine($"{level} - {message}");
            Console.WriteLine();
            Console.WriteLine(ex);
            Console.WriteLine();
        }
    }

}
