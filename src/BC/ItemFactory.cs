/*
 * Reads and writes BC item data over HTTP. It covers standard items, pim items with their
 * translations, comments, references and units of measure, warehouse apport items and their
 * details, item substitutions, attribute mappings, item journal lines and item pictures. Every
 * request goes through the BcConnect built in the constructor, and Newtonsoft.Json turns each
 * response body into a model type. Collection readers follow the OData next link by calling
 * themselves, adding each page to an instance field that only the first call (empty nextLink)
 * resets, so only one walk per reader should run on an instance at a time. Update methods usually
 * turn an item number into a BC id first, then PATCH or POST a JSON body built from an anonymous
 * object or a dictionary.
 */
using System.Drawing;
using ValsaTor.Wms.Models.BC;
using Newtonsoft.Json;
using ValsaTor.BC.Models.Requests.Item;
using ValsaTor.Models;
using ValsaTor.Exceptions;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Helpers;

namespace ValsaTor.BC;

/// <summary>
/// Holds one connection used by every request, plus one accumulator field for each paging reader so
/// that different readers do not overwrite each other's pages.
/// </summary>
public class ItemFactory : FactoryClasses.Factory
{
    /// <summary>
    /// Connection bound to one client state; every request below goes through its Get, Post, Patch
    /// or Delete, and the pim, warehouse and sales paths embed its GetCompanyGuid() as the company
    /// key.
    /// </summary>
    BcConnect conn;
    /// <summary>
    /// Page accumulator for LookupItemCollection; replaced on the first call and filled by the
    /// recursive page calls.
    /// </summary>
    private ItemMasterdataList deltaItemMasterdataList;
    /// <summary>
    /// Page accumulator for GetAllPimItems, and so also for GetAllAutoItems, which delegates to it.
    /// </summary>
    private BcPimItems extendedList;
    /// <summary>
    /// Page accumulator for GetAllPimItemsWithSpecificAttributes, kept apart from extendedList so
    /// the two pim readers can run one after the other without mixing results.
    /// </summary>
    private BcPimItems extendedList2;
    /// <summary>
    /// Page accumulator for GetAllItems.
    /// </summary>
    private ItemMasterdataList extendedItemList;
    /// <summary>
    /// Page accumulator for GetAllItemIds.
    /// </summary>
    private ItemMasterdataList extendedItemIdsList;
    /// <summary>
    /// Page accumulator for GetDeltaItems.
    /// </summary>
    private BCItemReferences deltaItemList;
    /// <summary>
    /// Page accumulator for LookupApportItemCollection.
    /// </summary>
    private BCApportItems deltaApportItemList;
    /// <summary>
    /// Page accumulator for LookupPimItemReferenceCollection.
    /// </summary>
    private BCItemReferences deltaItemReferencesList;
    /// <summary>
    /// Page accumulator for LookupPimItemUomCollection.
    /// </summary>
    private BCItemUOMcollection deltaPimItemUomList;
    /// <summary>
    /// Page accumulator for LookupBcItemSubstitutionCollection.
    /// </summary>
    private BCItemSubstitutions bcItemSubstitutions;

    /// <summary>
    /// A null or empty client state falls back to the HQ client state, so passing "" targets HQ.
    /// </summary>
    public ItemFactory(string clientState)
    {
        if (string.IsNullOrEmpty(clientState))
        {
            clientState = Common.StaticVariables.CurrentHqClientState;
        }

        conn = new BcConnect(clientState);
    }

    /// <summary>
    /// Creates an instance with no connection; because it is private, outside code cannot get an
    /// instance without one.
    /// </summary>
    private ItemFactory()
    {
        
    }

    //filters on blokced false
    public BcItems GetAllUnblockedItems()
    {
        // Filter
        string resource = "/items?$filter=blocked eq false";
        // Only one response is read and no next link is followed, so the result holds whatever the
        // server returns on the first page.
        var requestresult = conn.Get(resource , new List<string[]>(), "json", new List<string[]>());
        BcItems items = JsonConvert.DeserializeObject<BcItems>(requestresult.Content);
        return items;
    }

    /// <summary>
    /// This Method will lookup a single item from itemnumber
    /// </summary>
    /// <param name="itemnumber"></param>
    /// <returns></returns>
    public BcItem LookupItemFromItemnumber(string itemnumber)
    {
        // Filters by exact number; the answer is a collection even though one item is expected.
        string resource = "/items/?$filter=number eq '" + itemnumber + "'";
        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        
        BcItems items =JsonConvert.DeserializeObject<BcItems>(requestresult.Content);

        // A null body and an empty value list both count as not found; when several items match,
        // the first one is taken.
        if (items != null && items.value.Count>0)
        {
            return items.value[0];
        }
        else
        {
            // The update methods rely on this exception, not a null, to stop before they send any
            // write request.
            throw new ItemNotFoundException("Itemnumber: " + itemnumber + " not found in BC");
        }
        
    }
    
    /// <summary>
    /// This Method will lookup a list of items from resourcestring
    /// </summary>
    /// <param name="resource"></param>
    /// <returns></returns>
    public ItemMasterdataList LookupListOfItemFromResourceString(string resource)
    {
        // The company id is read from the incoming URL before any rewrite, so the rebuilt items
        // URL stays in the same company.
        var companyId = GetBCCompanyIDFromResourceUrl(resource);
        // The three Contains checks run in turn on the current resource. A rewrite replaces it
        // with a plain items(...) URL, so later checks stop matching. For example,
        // ".../pimItemReferences(r1)" reads the reference, takes its itemNo, resolves that number
        // to an id g, and becomes "api/v2.0/companies(c)/items(g)".
        if (resource.Contains("pimItemReferences"))//used by deltaitemreference
        {
            var itemReference = LookupPimItemReferenceFromResource(resource);
            var item = LookupItemFromItemnumber(itemReference.itemNo);
            resource = $"api/v2.0/companies({companyId})/items({item.id})";
        }
        
        // Same route for a unit of measure: the record's itemNo is resolved to the item id and the
        // resource becomes that item's URL.
        if (resource.Contains("pimItemUnitOfMeasures")) //used by deltaitem-uom
        {
            var itemUom = LookupPimItemUomFromResource(resource);
            var item = LookupItemFromItemnumber(itemUom.itemNo);
            resource = $"api/v2.0/companies({companyId})/items({item.id})";
        }

        // For a comment, the comment record's no field is the item number that gets resolved to an
        // item id.
        if (resource.Contains("pimItemComments")) //used by pimItem comment change-
        {
            var itemnumber = GetPimItemFromComment(resource).no;
            var item = LookupItemFromItemnumber(itemnumber);
            resource = $"api/v2.0/companies({companyId})/items({item.id})";
        }
        
        
        // The request uses the resource after any rewrite, so a notification about a reference,
        // unit or comment returns the owning item.
        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        
        // A lowercased "filter" in the URL means a collection comes back; a keyed URL returns one
        // entity, which is wrapped in a one-element list so callers always get a list.
        if (resource.ToLower().Contains("filter"))
        {
            ItemMasterdataList itemmasterdata = JsonConvert.DeserializeObject<ItemMasterdataList>(requestresult.Content);
            if (itemmasterdata != null)
            {
                return itemmasterdata;
            }
        }
        else
        {
            ItemMasterdata itemmasterdata = JsonConvert.DeserializeObject<ItemMasterdata>(requestresult.Content);
            var itemmasterdataList = new ItemMasterdataList()
            {
                value = new List<ItemMasterdata>()
                {
                    itemmasterdata
                }
            };
            return itemmasterdataList ;
        }

        
        // Reached only when a filter query's body deserializes to null.
        return null;
    }

    /// <summary>
    /// The resource is used as the full URL; a null body raises a plain Exception, not
    /// ItemNotFoundException.
    /// </summary>
    public PimItemComment GetPimItemFromComment(string resource)
    {
        string fullUrl = $"{resource}";
        var requestresult = conn.Get(fullUrl, new List<string[]>(), "json", new List<string[]>());
        
        PimItemComment result = JsonConvert.DeserializeObject<PimItemComment>(requestresult.Content);
        if (result == null)
        {
            throw new Exception("Item not found...");
        }
        else
        {
            return result;
        }
    }

    /// <summary>
    /// This Method will lookup a single item from resourcestring
    /// </summary>
    /// <param name="resource"></param>
    /// <returns></returns>
    public BCApportItem LookupApportItemFromResourceString(string resource)
    {
        // Appends its own query string starting with "?", so the resource passed in must not
        // already carry one.
        string resourceString = resource + "?$expand=details($expand=detailInformation)";
        var requestresult = conn.Get(resourceString, new List<string[]>(), "json", new List<string[]>());
        BCApportItem? item = JsonConvert.DeserializeObject<BCApportItem>(requestresult.Content);
        if (item!=null)
        {
            return item;
        }
        return null;
    }

    /// <summary>
    /// This Method will lookup a single item from BCID
    /// </summary>
    /// <param name="bcid"></param>
    /// <returns></returns>
    public ItemMasterdata LookupItemFromBCID(string bcid)
    {
        // Looks the item up by its BC id using key syntax; unlike LookupItemFromItemnumber, it
        // returns null rather than throwing when the body deserializes to null.
        string resource = "/items(" + bcid + ")";
        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        ItemMasterdata item = JsonConvert.DeserializeObject<ItemMasterdata>(requestresult.Content);
        if (item!=null)
        {
            return item;
        }
        return null;
    }
    
    
    /// <summary>
    /// THis method will lookup all items in BC
    /// </summary>
    /// <returns></returns>
    public ItemMasterdataList LookupItemCollection(string nextLink = "")
    {
        // An empty nextLink marks the first call; only then is the accumulator replaced, so later
        // recursive calls add to the same list.
        if (string.IsNullOrEmpty(nextLink))
        {
            deltaItemMasterdataList = new ItemMasterdataList();
            deltaItemMasterdataList.value = new List<ItemMasterdata>();
        }
            
        string resource = "/items";
            
        if (!string.IsNullOrEmpty(nextLink))
        {
            // FixNextLink adjusts the server's next link, which then replaces the whole resource;
            // any query options travel inside that link.
            nextLink = Common.StaticVariables.FixNextLink(nextLink);
            resource = nextLink;
        }

        ItemMasterdataList itemmasterdataList;
        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        itemmasterdataList = JsonConvert.DeserializeObject<ItemMasterdataList>(requestresult.Content);
       
        // Each page's records are appended in server order.
        deltaItemMasterdataList.value.AddRange(itemmasterdataList.value);
            
        if (itemmasterdataList.odatanextLink!=null)
        {

            // The recursive call's return value is ignored because it fills the same field; the
            // recursion goes one level deeper per extra page.
            LookupItemCollection(itemmasterdataList.odatanextLink);
        }

        // Returns the shared field, which by now holds every page.
        return deltaItemMasterdataList;
    }

    /// <summary>
    /// This method will return all pim items in BC
    /// </summary>
    /// <param name="expandTranslations"></param> if true, the translations will be expanded
    /// <returns></returns>
    public BcPimItems GetAllPimItems(bool expandTranslations=false, string filterOptions = "", string nextLink = "")
    {
        // The first call replaces extendedList; recursive calls keep adding to it.
        if (string.IsNullOrEmpty(nextLink))
        {
            extendedList = new BcPimItems();
            extendedList.value = new List<BcPimItem>();
        }

        // $schemaversion opens the query string, so every later option is appended with "&".
        string resource = "/api/pritelin/pim/v1.0/companies(" + conn.GetCompanyGuid() + ")/pimItems?$schemaversion=1.0";

        // Comments are expanded in both branches; translations are expanded only when
        // expandTranslations is true.
        if (expandTranslations)
        {
            resource += "&$expand=pimItemTranslations,pimItemComments";
        }
        else
        {
            //lets just get the comments instead
            resource += "&$expand=pimItemComments";
        }

        // filterOptions is appended raw, so it must begin with "&", as in "&$filter=assemblyPolicy
        // eq 'Assemble-to-Order'" from GetAllAutoItems.
        if (!string.IsNullOrEmpty(filterOptions))
        {
            resource += filterOptions;
        }

        // On later pages the next link replaces everything built above, so the expand and filter
        // come from the server's link.
        if (!string.IsNullOrEmpty(nextLink))
        {
            nextLink = Common.StaticVariables.FixNextLink(nextLink);
            resource = nextLink;
        }
        
        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        var bcPimItems = JsonConvert.DeserializeObject<BcPimItems>(requestresult.Content);
        extendedList.value.AddRange(bcPimItems.value);
            
        if (bcPimItems.odatanextLink!=null)
        {
            // Each next link is logged before it is fetched, one log line per extra page.
            Logging.GetInstance().LogInformation(bcPimItems.odatanextLink);
            // The flags are passed along unchanged, but on this call the next link alone decides
            // the request.
            GetAllPimItems(expandTranslations,filterOptions, bcPimItems.odatanextLink);
        }
        
        if (extendedList != null)
        {
            return extendedList;
            
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Returns pim items whose assemblyPolicy is Assemble-to-Order, with comments expanded and no
    /// translations, read through GetAllPimItems and its extendedList accumulator.
    /// </summary>
    public BcPimItems GetAllAutoItems(bool expandTranslations = false, string nextLink = "")
    {
        return GetAllPimItems(false, "&$filter=assemblyPolicy eq 'Assemble-to-Order'");
    }
    
    /// <summary>
    /// This Method will return all pim Items with specific attributes
    /// </summary>
    /// <param name="attrbutes"></param>
    public BcPimItems GetAllPimItemsWithSpecificAttributes(string attrbutes, string nextLink="")
    {
        // The first call replaces extendedList2; recursive page calls keep adding to it.
        if (string.IsNullOrEmpty(nextLink))
        {
            extendedList2 = new BcPimItems();
            extendedList2.value = new List<BcPimItem>();
        }

        // attrbutes goes straight into $select, so a value like "itemNo,description" returns only
        // those fields per record.
        string fullUrl = "/api/pritelin/pim/v1.0/companies(" + conn.GetCompanyGuid() +
                         ")/pimItems?$select=" +attrbutes;
            
        if (!string.IsNullOrEmpty(nextLink))
        {
            nextLink = Common.StaticVariables.FixNextLink(nextLink);
            fullUrl = nextLink;
        }
        
        var requestresult = conn.Get(fullUrl, new List<string[]>(), "json", new List<string[]>());
        var bcPimItems = JsonConvert.DeserializeObject<BcPimItems>(requestresult.Content);
        // Records arrive with only the selected fields filled; the other properties keep their
        // default values after deserialization.
        extendedList2.value.AddRange(bcPimItems.value);
            
        if (bcPimItems.odatanextLink!=null)
        {
            // Recurses with the next link until the server stops sending one.
            GetAllPimItemsWithSpecificAttributes(attrbutes, bcPimItems.odatanextLink);
        }
        
        if (extendedList2 != null)
        {
            return extendedList2;
            
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// This Method will return one pim item from itemnumber
    /// </summary>
    /// <param name="itemnumber"></param>
    /// <returns></returns>
    public BcPimItem GetPimItem(string itemnumber)
    {
        // Expands translations and comments; UpdatePimTranslationDynamic relies on
        // pimItemTranslations being present in this result.
        string fullUrl = $"/api/pritelin/pim/v1.0/companies({conn.GetCompanyGuid()})/pimItems?$filter=itemNo eq '{itemnumber}'&$expand=pimItemTranslations,pimItemComments";
        BcPimItems? result;
        var requestresult = conn.Get(fullUrl, new List<string[]>(), "json", new List<string[]>());
        result = JsonConvert.DeserializeObject<BcPimItems>(requestresult.Content);
        // Exactly one match is required: a null body or zero matches raises "Item not found...",
        // and more than one raises "Too many items found...".
        if (result == null)
        {
            throw new Exception("Item not found...");
        }
        else if (result.value.Count == 0)
        {
            throw new Exception("Item not found...");
        }
        else if (result.value.Count == 1)
        {
            return result.value[0];
        }
        else if(result.value.Count > 1)
        {
            throw new Exception("Too many items found...");
        }

        return null;
    }

    
    /// <summary>
    /// This method will return all items in BC, 
    /// we have set id whcih will be used for apport item
    /// we have set nuber whcih will be used for apport itemnumber
    /// we have set category code which we will need to know if the item is an automatistation item
    /// we have set picture->width to true as we need to know if there is a picture attached to the product
    /// </summary>
    /// <param name="nextLink"></param>
    /// <returns></returns>
    public ItemMasterdataList GetAllItems(bool expandImages = false, string nextLink = "")
    {
        // The first call replaces extendedItemList; later page calls add to it.
        if (string.IsNullOrEmpty(nextLink))
        {
            extendedItemList = new ItemMasterdataList();
            extendedItemList.value = new List<ItemMasterdata>();
        }
        
        string resource = "/items";

        // With expandImages, each record carries only id, number, itemCategoryCode and the
        // picture's width. Without it, full item records come back and no picture is expanded.
        if (expandImages)
        {
            resource += "?$expand=picture($select=width)&$select=id,number,itemCategoryCode";
        }

        if (!string.IsNullOrEmpty(nextLink))
        {
            nextLink = Common.StaticVariables.FixNextLink(nextLink);
            resource = nextLink;
        }
        
        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        var itemmasterdata = JsonConvert.DeserializeObject<ItemMasterdataList>(requestresult.Content);
        extendedItemList.value.AddRange(itemmasterdata.value);
            
        if (itemmasterdata.odatanextLink!=null)
        {
            // expandImages is passed along, but the next link alone decides the request.
            GetAllItems(expandImages,itemmasterdata.odatanextLink);
        }
        
        if (extendedItemList != null)
        {
            return extendedItemList;
            
        }
        else
        {
            return null;
        }
    }
    
    /// <summary>
    /// This method will return all item ids and numbers from BC
    /// </summary>
    /// <param name="nextLink"></param>
    /// <returns></returns>
    public ItemMasterdataList GetAllItemIds( string nextLink = "")
    {
        // The first call replaces extendedItemIdsList; later page calls add to it.
        if (string.IsNullOrEmpty(nextLink))
        {
            extendedItemIdsList = new ItemMasterdataList();
            extendedItemIdsList.value = new List<ItemMasterdata>();
        }
            
        // Selecting only id and number keeps each page small when the caller just needs a
        // number-to-id mapping.
        string resource = "/items?$select=id,number";
            
        if (!string.IsNullOrEmpty(nextLink))
        {
            nextLink = Common.StaticVariables.FixNextLink(nextLink);
            resource = nextLink;
        }
        
        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        var itemmasterdata = JsonConvert.DeserializeObject<ItemMasterdataList>(requestresult.Content);
        extendedItemIdsList.value.AddRange(itemmasterdata.value);
            
        if (itemmasterdata.odatanextLink != null)
        {
            GetAllItemIds(itemmasterdata.odatanextLink);
        }

        if (extendedItemIdsList != null)
        {
            return extendedItemIdsList;
        }

        return null;
    }

    /// <summary>
    /// This Method will return all items that have been changed since last sync
    /// </summary>
    /// <param name="filter"></param>
    /// <param name="nextLink"></param>
    /// <returns></returns>
    public BCItemReferences GetDeltaItems(string filter,string nextLink = "")
    {
        // The first call replaces deltaItemList; later page calls add to it.
        if (string.IsNullOrEmpty(nextLink))
        {
            deltaItemList = new BCItemReferences();
            deltaItemList.value = new List<BCItemReference>();
        }
            
        // filter is appended right after the entity set name, so it must start with "?", for
        // example "?$filter=...".
        string resource = "/api/pritelin/pim/v1.0/companies(" + conn.GetCompanyGuid() +
                          ")/pimItemReferences"+filter;
           
            
        if (!string.IsNullOrEmpty(nextLink))
        {
            nextLink = Common.StaticVariables.FixNextLink(nextLink);
            resource = nextLink;
        }
        
        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        var deltaItemReferences = JsonConvert.DeserializeObject<BCItemReferences>(requestresult.Content);
        deltaItemList.value.AddRange(deltaItemReferences.value);
            
        if (deltaItemReferences.odatanextLink!=null)
        {
            // The filter is passed again, but the next link already holds it.
            GetDeltaItems(filter, deltaItemReferences.odatanextLink);
        }

        if (deltaItemList != null)
        {
            return deltaItemList;
        }
        return null;
    }

    public RestfulResponse InsertItemReference(BCItemReference bci)
    {
        string resource = "/api/pritelin/pim/v1.0/companies(" + conn.GetCompanyGuid() +
                          ")/pimItemReferences";
        
        
        // referenceType is always sent as "Customer", whatever the incoming object holds; only
        // these five fields are posted.
        var insert = new
        {
            itemNo = bci.itemNo,
            referenceType = "Customer",
            referenceTypeNo = bci.referenceTypeNo,
            referenceNo = bci.referenceNo,
            description = bci.description
        };
        
        var content = new StringContent(JsonConvert.SerializeObject(insert), System.Text.Encoding.UTF8,
            "application/json");

        // Returns the POST response as it is, so the caller checks its status.
        var requestresult =  conn.Post(resource, new List<string[]>(), "json", content, new List<string[]>());
        // Payload holds the JSON that was sent, serialized again from the same object, so the
        // caller can log it next to the response.
        requestresult.Payload = JsonConvert.SerializeObject(insert);
			
        return requestresult;
    }

    public BCItemReferences GetCustomerItemReferences(string customernumber)
    {
        // Returns all Customer-type references for one customer number in a single request; no
        // next link is followed.
        string resource = $"/api/pritelin/pim/v1.0/companies({conn.GetCompanyGuid()})/pimItemReferences?$filter=referenceType eq 'Customer' and referenceTypeNo eq '{customernumber}' ";
        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        BCItemReferences? dtos = JsonConvert.DeserializeObject<BCItemReferences>(requestresult.Content);

        if (dtos != null)
        {
            return dtos;
        }

        return null;
    }
    
    /// <summary>
    /// This Method will return one item from itempumber
    /// </summary>
    /// <param name="itemnumber"></param>
    /// <returns></returns>
    public ItemMasterdataList GetOneItem(string itemnumber, bool expandPicture = false)
    {
        // Unlike LookupItemFromItemnumber, this returns the whole collection, which may be empty,
        // and does not throw when the item is missing.
        string resource = "/items/?$filter=number eq '" + itemnumber + "' ";

        if (expandPicture)
        {
            // "&$expand=picture" can follow directly because the filter has already opened the
            // query with "?".
            resource += "&$expand=picture";
        }

        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        var result = JsonConvert.DeserializeObject<ItemMasterdataList>(requestresult.Content);
        if (result != null)
        {
            return result;
        }
        else
        {
            return null;
        }
    }
    
    /// <summary>
    /// This Method will return one item from itemnumber
    /// </summary>
    /// <param name="itemnumber"></param>
    /// <returns></returns>
    public RestfulResponse GetOneItemId(string itemnumber)
    {
        // Returns the raw response; the caller reads the id from its Content.
        string resource = "/items/?$filter=number eq '" + itemnumber + "' &$select=id";
        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        
        return requestresult;
    }
    
    /// <summary>
    /// This method will return an item picture from item id
    /// </summary>
    /// <param name="companyid"></param>
    /// <param name="id"></param>
    /// <returns></returns>
    public BCItemPicture GetItemPicture(string companyid, string id)
    {
        // Reads the picture metadata stored under the item's key.
        string resource = $"/items({id})/picture";
        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        BCItemPicture? item = JsonConvert.DeserializeObject<BCItemPicture>(requestresult.Content);
        if (item!=null)
        {
            return item;
        }
        return null;
    }
    
    /// <summary>
    /// This Method will return one item from id
    /// </summary>
    /// <param name="bcid"></param>
    /// <returns></returns>
    public BCApportItem LookupApportItemFromBCID(string bcid)
    {
        // Reads an apport item by BC id, with details and their detailInformation expanded.
        // UpdateApportItem calls this with the standard item's id, so both records share that key.
        string resource = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/apportItems({bcid})?$expand=details($expand=detailInformation)";
        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        BCApportItem? item = JsonConvert.DeserializeObject<BCApportItem>(requestresult.Content);
        if (item!=null)
        {
            return item;
        }
        return null;
    }
    
    /// <summary>
    /// This Method will return one item from itemnumber
    /// </summary>
    /// <param name="itemnumber"></param>
    /// <returns></returns>
    public BCApportItem LookupApportItemFromItemnumber(string itemnumber)
    {
        // Matches apport items on material; an empty result yields null through FirstOrDefault,
        // and any further matches are ignored.
        string resource = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/apportItems?$expand=details($expand=detailInformation)&$filter=material eq '{itemnumber}'";
        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        var items = JsonConvert.DeserializeObject<BCApportItems>(requestresult.Content);
        if (items!=null)
        {
            return items.value.FirstOrDefault();
        }
        return null;
    }
    
    /// <summary>
    /// This method will lookup all apport items in BC
    /// </summary>
    /// <param name="nextLink"></param>
    /// <returns></returns>
    public BCApportItems LookupApportItemCollection(string nextLink = "")
    {
        // The first call replaces deltaApportItemList; later page calls add to it.
        if (string.IsNullOrEmpty(nextLink))
        {
            deltaApportItemList = new BCApportItems();
            deltaApportItemList.value = new List<BCApportItem>();
        }
            
        // Details and their detailInformation are expanded on every page.
        string resource = "/api/pritelin/warehouse/v1.0/companies(" + conn.GetCompanyGuid() +
                          ")/apportItems?$expand=details($expand=detailInformation)";
           
            
        if (!string.IsNullOrEmpty(nextLink))
        {
            nextLink = Common.StaticVariables.FixNextLink(nextLink);
            resource = nextLink;
        }

        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        var apportItems = JsonConvert.DeserializeObject<BCApportItems>(requestresult.Content);
        deltaApportItemList.value.AddRange(apportItems.value);
            
        if (apportItems.odatanextLink!=null)
        {
            // Recurses until no next link remains.
            LookupApportItemCollection(apportItems.odatanextLink);
        }

        if (deltaApportItemList != null)
        {
            return deltaApportItemList;
        }

        return null;
    }

    public BCItemReferences LookupPimItemReferenceCollection( string nextLink = "")
    {
        // The first call replaces deltaItemReferencesList; later page calls add to it.
        if (string.IsNullOrEmpty(nextLink))
        {
            deltaItemReferencesList = new BCItemReferences();
            deltaItemReferencesList.value = new List<BCItemReference>();
        }
            
        // Reads every pim item reference in the company without a filter, unlike GetDeltaItems,
        // which appends one to the same entity set.
        string resource = "api/pritelin/pim/v1.0/companies(" + conn.GetCompanyGuid() +
                          ")/pimItemReferences";
            
        if (!string.IsNullOrEmpty(nextLink))
        {
            nextLink = Common.StaticVariables.FixNextLink(nextLink);
            resource = nextLink;
        }
        
        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        var pimItemReferences = JsonConvert.DeserializeObject<BCItemReferences>(requestresult.Content);
        deltaItemReferencesList.value.AddRange(pimItemReferences.value);
            
        if (pimItemReferences.odatanextLink!=null)
        {
            LookupPimItemReferenceCollection(pimItemReferences.odatanextLink);
        }

        if (deltaItemReferencesList != null)
        {
            return deltaItemReferencesList;
        }

        return null;
    }
    
    public BCItemUOMcollection LookupPimItemUomCollection( string nextLink = "")
    {
        // The first call replaces deltaPimItemUomList; later page calls add to it.
        if (string.IsNullOrEmpty(nextLink))
        {
            deltaPimItemUomList = new BCItemUOMcollection();
            deltaPimItemUomList.value = new List<BCItemUOM>();
        }
            
        // Reads every pim unit of measure in the company, page by page.
        string resource = "api/pritelin/pim/v1.0/companies(" + conn.GetCompanyGuid() +
                          ")/pimItemUnitOfMeasures";
            
        if (!string.IsNullOrEmpty(nextLink))
        {
            nextLink = Common.StaticVariables.FixNextLink(nextLink);
            resource = nextLink;
        }
        
        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        var pimItemUoms = JsonConvert.DeserializeObject<BCItemUOMcollection>(requestresult.Content);
        deltaPimItemUomList.value.AddRange(pimItemUoms.value);
            
        if (pimItemUoms.odatanextLink!=null)
        {
            LookupPimItemUomCollection(pimItemUoms.odatanextLink);
        }

        if (deltaPimItemUomList != null)
        {
            return deltaPimItemUomList;
        }

        return null;
    }

    public BCItemSubstitutions LookupBcItemSubstitutionCollection(string nextLink = "")
    {
        // The first call replaces bcItemSubstitutions; later page calls add to it.
        if (string.IsNullOrEmpty(nextLink))
        {
            bcItemSubstitutions = new BCItemSubstitutions();
            bcItemSubstitutions.value = new List<BCItemSubstitution>();
        }
            
        // Substitutions are read from the sales API group.
        string resource = "api/pritelin/sales/v1.0/companies(" + conn.GetCompanyGuid() +
                          ")/itemSubstitutions";
            
        if (!string.IsNullOrEmpty(nextLink))
        {
            nextLink = Common.StaticVariables.FixNextLink(nextLink);
            resource = nextLink;
        }
        
        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        var bcItemSubstitution = JsonConvert.DeserializeObject<BCItemSubstitutions>(requestresult.Content);
        bcItemSubstitutions.value.AddRange(bcItemSubstitution.value);
            
        if (bcItemSubstitution.odatanextLink!=null)
        {
            LookupBcItemSubstitutionCollection(bcItemSubstitution.odatanextLink);
        }

        if (bcItemSubstitutions != null)
        {
            return bcItemSubstitutions;
        }

        return null;
    }

    public RestfulResponse AddItemSubstitution(string itemnumber, string substituteItem)
    {
        RestfulResponse? requestresult = new RestfulResponse();
        
        // substituteType is fixed to Item, and both variant codes are sent as empty strings.
        var data = new
        {
            no = itemnumber,
            substituteNo = substituteItem,
            substituteType = "Item",
            variantCode = "",
            substituteVariantCode = "",
        };

        string resource = "api/pritelin/sales/v1.0/companies(" + conn.GetCompanyGuid() +")/itemSubstitutions";
        var content = new StringContent(JsonConvert.SerializeObject(data), System.Text.Encoding.UTF8,
            "application/json");
        // The POST response is returned as it is, so the caller checks its status.
        requestresult = conn.Post(resource, new List<string[]>(), "json", content, new List<string[]>());
        BCApportItem? item = JsonConvert.DeserializeObject<BCApportItem>(requestresult.Content);
        return requestresult;
    }

    public RestfulResponse DeleteItemSubstitution(string id)
    {
        RestfulResponse? requestresult = new RestfulResponse();
            
        // id is the substitution record's own key, such as one read through
        // LookupBcItemSubstitutionCollection.
        string resource = $"api/pritelin/sales/v1.0/companies({conn.GetCompanyGuid()})/itemSubstitutions({id})";
        // No body is sent; null is passed in the content position.
        requestresult =  conn.Delete(resource, new List<string[]>(), "json", null);
        BCApportItem? item = JsonConvert.DeserializeObject<BCApportItem>(requestresult.Content);
        return requestresult;
    }
    
    /// <summary>
    /// This Method will return one item from id
    /// </summary>
    /// <param name="bcid"></param>
    /// <returns></returns>
    public BcPimItem LookupPimItemFromBCID(string bcid)
    {
        // Reads one pim item by BC id with translations and comments expanded; it returns null
        // only when the body deserializes to null.
        string resource = $"api/pritelin/pim/v1.0/companies({conn.GetCompanyGuid()})/pimItems({bcid})?$expand=pimItemTranslations,pimItemComments";
        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        BcPimItem? item = JsonConvert.DeserializeObject<BcPimItem>(requestresult.Content);
        if (item!=null)
        {
            return item;
        }
        return null;
    }
    
    public BCItemReferences LookupPimItemReferenceFromItemnumber(string itemnumber)
    {
   
        // Returns every pim reference for one item number; the value list may be empty.
        string resource = $"api/pritelin/pim/v1.0/companies({conn.GetCompanyGuid()})/pimItemReferences?$filter=itemNo eq '{itemnumber}'";
        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        var items = JsonConvert.DeserializeObject<BCItemReferences>(requestresult.Content);
        
        if (items!=null)
        {
            return items;
        }
        return null;
    }

    public BCItemReference LookupPimItemReferenceFromResource(string resource)
    {
        // The resource is used unchanged as the full URL, so it must already point at a single
        // reference; LookupListOfItemFromResourceString passes its incoming URL here.
        string fullUrl = resource;
        var requestresult = conn.Get(fullUrl, new List<string[]>(), "json", new List<string[]>());
        var item = JsonConvert.DeserializeObject<BCItemReference>(requestresult.Content);
        if (item != null)
        {
            return item;
        }

        return null;
    }

    public BCItemUOMcollection LookupPimItemUomFromItemnumber(string itemnumber)
    {
   
        // Returns every pim unit of measure for one item number; the value list may be empty.
        string resource = $"api/pritelin/pim/v1.0/companies({conn.GetCompanyGuid()})/pimItemUnitOfMeasures?$filter=itemNo eq '{itemnumber}'";
        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        var items = JsonConvert.DeserializeObject<BCItemUOMcollection>(requestresult.Content);
        
        if (items!=null)
        {
            return items;
        }
        return null;
    }

    public BCItemUOM LookupPimItemUomFromResource(string resource)
    {
        // The resource is used unchanged, so it must point at a single unit-of-measure record, as
        // it does when LookupListOfItemFromResourceString passes it in.
        string fullUrl = resource;
        var requestresult = conn.Get(fullUrl, new List<string[]>(), "json", new List<string[]>());
        var item = JsonConvert.DeserializeObject<BCItemUOM>(requestresult.Content);
        if (item != null)
        {
            return item;
        }

        return null;
    }
    /// <summary>
    /// This method will lookup an item with attributes from BC
    /// </summary>
    /// <param name="bcid"></param>
    /// <param name="companyid"></param>
    /// <returns></returns>
    public BCApportItem LookupApportItemWithAttributes(string bcid, string companyid)
    {
        // Expands attributes instead of details, and takes the company from the companyid argument
        // rather than from conn.
        string resource = $"/api/pritelin/warehouse/v1.0/companies({companyid})/apportItems({bcid})?$expand=attributes";
        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        BCApportItem? item = JsonConvert.DeserializeObject<BCApportItem>(requestresult.Content);
        if (item!=null)
        {
            return item;
        }
        return null;
    }
    
    /// <summary>
    /// This method will read an url string and parse out the ID of an Item in BC
    /// </summary>
    /// <param name="resource"></param>
    /// <returns></returns>
    public string GetBCIDFromResourceUrl(string resource)
    {
        // A null or empty resource returns "" without parsing.
        if (!string.IsNullOrEmpty(resource))
        {
            resource = resource.ToLower();
            // If "/items" does not appear, IndexOf returns -1 and the Substring call that follows
            // throws ArgumentOutOfRangeException.
            var startposition = resource.IndexOf("/items");

            resource = resource.Substring(startposition, resource.Length - startposition);

            // Takes the text between the first "(" and the next ")". For example,
            // "api/v2.0/companies(C1)/items(AB-12)" becomes "/items(ab-12)", so start is 7, end is
            // 12 and the result is "ab-12", already in lowercase.
            var start = resource.IndexOf("(") + 1;
            var end = resource.IndexOf(")", start);

            return resource.Substring(start, end - start);
        }
        else
        {
            return "";
        }
    }

    public void UpdateOrInsertApportItemAttribute(BCApportItem item, int attributeID, string attributevalue)
    {
        // Matches on attributeId; Find returns null when no attribute has that id, and
        // item.attributes must already be loaded, as LookupApportItemWithAttributes provides.
        var attr = item.attributes.Find(x => x.attributeId == attributeID);
        if (attr != null)
        {
            var update = new
            {
                value = attributevalue
            };
        }
    }

    /// <summary>
    /// This method will Update an apport item in BC
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public List<RestfulResponse> UpdateApportItem(BCApportItem item)
    {
        var id = "";
        List<RestfulResponse> responses = new List<RestfulResponse>();
        try
        {
            // The standard item's id doubles as the apport item key; an unknown material raises
            // ItemNotFoundException before any change is sent.
            id = LookupItemFromItemnumber(item.material).id;
            var existingitem = LookupApportItemFromBCID(id);

            //resourceapport
            foreach (Detail detail in item.details)
            {
                var uomresource = detail.uom;
                // Units are matched without regard to case, so an incoming "pcs" finds an existing
                // "PCS"; the first matching existing detail is the one patched.
                var lookup = existingitem.details.Where(x => x.uom.ToLower() == detail.uom.ToLower()).FirstOrDefault();
                if (lookup!=null)
                {
                    var detailID = lookup.id;
                    var update = new
                    {
                        width = detail.length,
                        height = detail.width,
                        depth = detail.height,
                        weight = detail.weight
                    };
                    // Each matched detail is patched through its own id under the warehouse
                    // details set, with one request per unit.
                    var fullurl = $"/api/pritelin/warehouse/v1.0/companies({conn.GetCompanyGuid()})/details({detailID})";
                    var content = new StringContent(JsonConvert.SerializeObject(update), System.Text.Encoding.UTF8,
                        "application/json");
                    var result = conn.Patch(fullurl, new List<string[]>(), "json", content, new List<string[]>());
                    responses.Add(result);
                }
                else//uom not found
                {
                    // Throwing here ends the loop, but details patched on earlier passes have
                    // already been sent and keep their new values.
                    throw new Exception("UOM "+uomresource+" not found in BC ofr this item: "+item.material);
                }
            }
        }
        catch (Exception e)
        {
            throw e;
        }

        // Responses are in the order of item.details, so the caller can pair them by index.
        return responses;
    }

    /// <summary>
    /// this method will update the display name of an item
    /// </summary>
    /// <param name="itemnumber"></param>
    /// <param name="attributeValue"></param>
    /// <param name="companyGuid"></param>
    /// <returns></returns>
    public RestfulResponse UpdateItemDisplayname(string itemnumber, string attributeValue, string companyGuid)
    {
        var result = new RestfulResponse();
        var id = "";
        try
        {
            // An unknown item number throws ItemNotFoundException before the PATCH is built.
            id = LookupItemFromItemnumber(itemnumber).id;
            var update = new
            {
                displayName = attributeValue,
            };
            
            // Patches the api/v1.0 items entity in the company given by companyGuid, changing only
            // displayName.
            var fullurl =  $"api/v1.0/companies({companyGuid})/items({id})";
            var content = new StringContent(JsonConvert.SerializeObject(update), System.Text.Encoding.UTF8,
                "application/json");
            result = conn.Patch(fullurl, new List<string[]>(), "json", content, new List<string[]>());

            var resultstring = JsonConvert.DeserializeObject<BCApportItem>(result.Content);
        }
        catch (Exception e)
        {
            throw e;
        }

        return result;
    }
    /// <summary>
    /// this method will insert or update an attribute in BC
    /// </summary>
    /// <param name="itemnumber"></param>
    /// <param name="attribute"></param>
    /// <param name="attributevalue"></param>
    /// <param name="companyGuid"></param>
    /// <param name="bcAttributeID"></param>
    /// <returns></returns>
    public RestfulResponse UpdateAttributes(string itemnumber, string attribute, string attributevalue, string companyGuid, int bcAttributeID)
    {
        var result = new RestfulResponse();
        try
        {
            // Posts the item number, attribute id and value to itemAttributeMappings in the
            // companyGuid company; the item is named by number, so no id lookup is needed.
            var update = new
            {
                itemNumber = itemnumber,
                attributeId = bcAttributeID,
                value = attributevalue
            };

            var json = JsonConvert.SerializeObject(update);
            var fullurl =  $"/api/pritelin/warehouse/v1.0/companies("+companyGuid+")/itemAttributeMappings";
            var content = new StringContent(json, System.Text.Encoding.UTF8,
                "application/json");
            result = conn.Post(fullurl, new List<string[]>(), "json", content, new List<string[]>());

            var resultstring = JsonConvert.DeserializeObject<BCApportItem>(result.Content);
        }
        catch (Exception e)
        {
            throw e;
        }

        return result;
    }

    /// <summary>
    /// this method updates info per UOM level in BC
    /// </summary>
    /// <param name="itemnumber"></param>
    /// <param name="uom"></param>
    /// <param name="text"></param>
    /// <returns></returns>
    public RestfulResponse UpdatePimItemUnitOfMeasuresText(string itemnumber, string uom, string text)
    {
        string resource = "";
        // With no uom, every unit except INNER and MASTER qualifies; with a uom, only that code
        // does.
        if (string.IsNullOrEmpty(uom))
        {
            resource = ($"/api/pritelin/pim/v1.0/companies({conn.GetCompanyGuid()})/pimItemUnitOfMeasures?$filter=itemNo eq '{itemnumber}' and code ne 'INNER' and code ne 'MASTER'");
        }
        else
        {
            resource = ($"/api/pritelin/pim/v1.0/companies({conn.GetCompanyGuid()})/pimItemUnitOfMeasures?$filter=itemNo eq '{itemnumber}' and code eq '{uom}'");
        }

        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        BCItemUOMcollection? uoms = JsonConvert.DeserializeObject<BCItemUOMcollection>(requestresult.Content);
        // When no unit matches, the GET response is returned and no PATCH is sent.
        if (uoms.value.Count == 0)
        {
            return requestresult;
        }
        else
        {
            var update = new
            {
                displayName = text
            };

            var json = JsonConvert.SerializeObject(update);
            // Only the first matching unit is patched; with several qualifying units, the others
            // keep their text.
            var fullurl =  $"/api/pritelin/pim/v1.0/companies({conn.GetCompanyGuid()})/pimItemUnitOfMeasures({uoms.value[0].id})";
            var content = new StringContent(json, System.Text.Encoding.UTF8,
                "application/json");
            requestresult = conn.Patch(fullurl, new List<string[]>(), "json", content, new List<string[]>());
        }
        return requestresult;
    }
    
    public RestfulResponse UpdatePimItemUnitOfMeasuresDimensions(string itemnumber, string uom, string value, string attribute)
    {
        string resource = "";
        if (string.IsNullOrEmpty(uom))
        {
            // Same unit selection as UpdatePimItemUnitOfMeasuresText: no uom means any code except
            // INNER and MASTER.
            resource = ($"/api/pritelin/pim/v1.0/companies({conn.GetCompanyGuid()})/pimItemUnitOfMeasures?$filter=itemNo eq '{itemnumber}' and code ne 'INNER' and code ne 'MASTER'");
        }
        else
        {
            resource = ($"/api/pritelin/pim/v1.0/companies({conn.GetCompanyGuid()})/pimItemUnitOfMeasures?$filter=itemNo eq '{itemnumber}' and code eq '{uom}'");
        }

        var requestresult = conn.Get(resource, new List<string[]>(), "json", new List<string[]>());
        BCItemUOMcollection? uoms = JsonConvert.DeserializeObject<BCItemUOMcollection>(requestresult.Content);
        // No match returns the GET response and sends no PATCH.
        if (uoms.value.Count == 0)
        {
            return requestresult;
        }
        else
        {
            // A comma is turned into a decimal point before parsing with the invariant culture, so
            // "12.5" and "12,5" both read as 12.5 on every machine.
            var convertedvalue = Convert.ToDouble(value.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
            
            // attribute becomes the JSON property name and must match a field on the unit record;
            // for example, attribute "length" with value "2,5" sends {"length":2.5}.
            var update = new Dictionary<string, object>
            {
                { attribute, convertedvalue }
            };
            var json = JsonConvert.SerializeObject(update).Replace(",",".");
            // Only the first matching unit receives the new number.
            var fullurl =  $"/api/pritelin/pim/v1.0/companies({conn.GetCompanyGuid()})/pimItemUnitOfMeasures({uoms.value[0].id})";
            var content = new StringContent(json, System.Text.Encoding.UTF8,
                "application/json");
            requestresult = conn.Patch(fullurl, new List<string[]>(), "json", content, new List<string[]>());
        }
        return requestresult;
    }
    public RestfulResponse UpdateHqDynamic(string itemnumber, string attribute, string attributeValue, string fieldtype)
    {
        var result = new RestfulResponse();
        var id = "";
        try
        {
            // Resolving the item first makes an unknown number throw ItemNotFoundException before
            // either branch runs.
            var dto = LookupItemFromItemnumber(itemnumber);
            id = dto.id;
            
            // fieldtype picks the write: "field" patches the pim item property named by attribute,
            // and "attribute" posts an attribute mapping. Any other value sends nothing and
            // returns the empty RestfulResponse created above.
            if(fieldtype == "field"){
            
                // The property name comes from the caller, so attribute "X" with value "Y" sends
                // {"X":"Y"} to the pim item with this id.
                var update = new Dictionary<string, object>
                {
                    { attribute, attributeValue }
                };

                var json = JsonConvert.SerializeObject(update);
                //patch hq record
                var fullurl =  $"/api/pritelin/pim/v1.0/companies({conn.GetCompanyGuid()})/pimItems({id})";
                var content = new StringContent(json, System.Text.Encoding.UTF8,
                    "application/json");
                result = conn.Patch(fullurl, new List<string[]>(), "json", content, new List<string[]>());
                var resultstring = JsonConvert.DeserializeObject<BCApportItem>(result.Content);
            }

            if (fieldtype == "attribute")
            {
                //update or insert attribute 
                Dictionary<string, object> dd = new Dictionary<string, object>();
                dd.Add(attribute,attributeValue);

                // attributeId is fixed at 1 and the attribute name is not sent; only the item's
                // number and the value go out.
                var update = new
                {
                    itemNumber = dto.number,
                    attributeId = 1,
                    value = attributeValue
                };
                var fullurl =  $"/api/pritelin/warehouse/v1.0/companies("+conn.GetCompanyGuid()+")//itemAttributeMappings";
                var content = new StringContent(JsonConvert.SerializeObject(update), System.Text.Encoding.UTF8,
                    "application/json");
                result = conn.Post(fullurl, new List<string[]>(), "json", content, new List<string[]>());

                var resultstring = JsonConvert.DeserializeObject<BCApportItem>(result.Content);
            }
            
        }
        catch (Exception e)
        {
            throw e;
        }
        return result;
    }

    public RestfulResponse UpdatePimTranslationDynamic(string itemnumber, string attribute, string attributeValue, string language)
    {
        var result = new RestfulResponse();
        try
        {
            // GetPimItem throws unless exactly one pim item matches, and its expand supplies
            // pimItemTranslations.
            var dto = GetPimItem(itemnumber);
            var id = dto.id;

            // Language codes are compared exactly, including case, so "DE" and "de" count as
            // different translations.
            var translation = dto.pimItemTranslations.Find(t => t.languageCode == language);
            //needs an insert statementns
            if (translation == null)
            {
                // A missing translation is inserted with the item number, language and the one
                // changed property. If attribute is "itemNo" or "languageCode", the initializer
                // throws ArgumentException for the duplicate key.
                var data = new Dictionary<string, object>
                {
                    { "itemNo", itemnumber },
                    { "languageCode", language },
                    { attribute, attributeValue }
                };
                var fullurl =  $"/api/pritelin/pim/v1.0/companies("+conn.GetCompanyGuid()+")/pimItemTranslations";
                var content = new StringContent(JsonConvert.SerializeObject(data), System.Text.Encoding.UTF8,
                    "application/json");
                result = conn.Post(fullurl, new List<string[]>(), "json", content, new List<string[]>());
               
            }
            else
            {
                // An existing translation is patched by its id, sending only the changed property.
                var update = new Dictionary<string, object>
                {
                    { attribute, attributeValue }
                };
                var json = JsonConvert.SerializeObject(update);
                //patch hq record
                var fullurl =  $"/api/pritelin/pim/v1.0/companies({conn.GetCompanyGuid()})/pimItemTranslations({translation.id})";
                var content = new StringContent(json, System.Text.Encoding.UTF8,
                    "application/json");
                result = conn.Patch(fullurl, new List<string[]>(), "json", content, new List<string[]>());
                var resultstring = JsonConvert.DeserializeObject<BCApportItem>(result.Content);
            }
        }
        catch (Exception e)
        {
            throw e;
        }
        return result;
    }

    public RestfulResponse UpdateItemJournal(BCItemJournal bCItemJournal)
    {
        string resource = "/api/pritelin/warehouse/v1.0/companies(" + conn.GetCompanyGuid() +
                          ")/itemJournalLines";

        // The whole BCItemJournal is serialized as the line body, so its property names must match
        // the itemJournalLines fields.
        var content = new StringContent(JsonConvert.SerializeObject(bCItemJournal), System.Text.Encoding.UTF8,
            "application/json");

        var requestresult =  conn.Post(resource, new List<string[]>(), "json", content, new List<string[]>());
        // Payload keeps the sent JSON for the caller's log, serialized again from the same object.
        requestresult.Payload = JsonConvert.SerializeObject(bCItemJournal);
			
        return requestresult;
    }
	
	/// <summary>
	/// Shared by every instance for image downloads; the 30-second timeout ends a stalled download
	/// with TaskCanceledException, which GetResizedItemImage treats as a failed source.
	/// </summary>
	private static readonly HttpClient _itemImageHttpClient = new HttpClient
    {
        Timeout = TimeSpan.FromSeconds(30)
    };

    /// <summary>
    /// Downloads a product image by SKU, resizes it to 280x280 and patches it onto the item picture.
    /// </summary>
    public RestfulResponse PatchItemWithImage(string itemnumber, string itemid)
    {
        // null means neither source produced a usable image; in that case no PATCH is made and
        // null is returned.
        byte[] imageBytes = GetResizedItemImage(itemnumber);
        if (imageBytes == null)
        {
            return null;
        }

        using (var content = new ByteArrayContent(imageBytes))
        {
            // Declared as JPEG to match the format GetResizedItemImage encodes.
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("image/jpeg");
            // The raw image bytes go to pictureContent under the item's id, not as JSON.
            string resource = $"/items({itemid})/picture/pictureContent";
            return conn.Patch(resource, new List<string[]>(), "json", content, new List<string[]>());
        }
    }

    private static byte[] GetResizedItemImage(string itemnumber)
    {
        // The System.Drawing image classes used below are supported only on Windows, so the method
        // fails before any download on other platforms.
        if (!OperatingSystem.IsWindowsVersionAtLeast(6, 1))
        {
            throw new PlatformNotSupportedException("Business Central item image resizing requires Windows 7 or later.");
        }

        // Escaping stops spaces or slashes in the SKU from breaking the path or query; "AB 1/2"
        // becomes "AB%201%2F2".
        var escapedItemNumber = Uri.EscapeDataString(itemnumber);
        // Sources are tried in this order. Both base URLs come from the secrets connector and have
        // the path appended directly, so each must end with a slash.
        var imageUrls = new[]
        {
            $"{VaultConnector.SecretsConnector.GetSecretValue("ProductImageService-BaseUrl")}ProductMasterData/GetImageBySku/{escapedItemNumber}",
            $"{VaultConnector.SecretsConnector.GetSecretValue("Webshop-BaseUrl")}wimage?sku={escapedItemNumber}"
        };

        foreach (var imageUrl in imageUrls)
        {
            // Only HttpRequestException, TaskCanceledException and ArgumentException move on to
            // the next source; any other exception leaves the method.
            try
            {
                // Blocks on the async call because this method is synchronous.
                using var response = _itemImageHttpClient.GetAsync(imageUrl).GetAwaiter().GetResult();
                // A non-success status skips to the next source without reading the body.
                if (!response.IsSuccessStatusCode)
                {
                    continue;
                }

                // Image.FromStream throws ArgumentException for bytes that are not an image, which
                // the catch filter handles by trying the next source.
                using var sourceStream = new MemoryStream(response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
                using Image sourceImage = Image.FromStream(sourceStream);
                // This Bitmap constructor stretches the image to exactly 280 by 280 without
                // keeping the aspect ratio, so an 800 by 400 source is scaled by 0.35 across and
                // 0.7 down.
                using var resizedImage = new Bitmap(sourceImage, 280, 280);
                using var resizedStream = new MemoryStream();
                // Encodes the result as JPEG in memory; ToArray then copies out exactly the bytes
                // written.
                resizedImage.Save(resizedStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                return resizedStream.ToArray();
            }
            catch (Exception e) when (e is HttpRequestException or TaskCanceledException or ArgumentException)
            {
                // Try next URL
            }
        }

        // Reached only when every source failed or returned a non-success status.
        return null;
    }
}
