/*
 * Creates and posts general journals in Business Central through its v1.0 REST API. A BcConnect
 * built from the client state supplies the company id and makes every HTTP call. GetAccount looks
 * up a G/L account by number. A journal is then created with a balancing account and returns its
 * id, lines are added under that id, and PostJournal posts it. Each write serialises an anonymous
 * object to JSON and reads back only the id of the created record.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net.Http;
using System.Text;
using System.Xml.Serialization;
using ValsaTor.Connections;
using ValsaTor.Helpers;
using Newtonsoft.Json;

namespace ValsaTor.BC.FactoryClasses;

public class FinanceFactory
{
    private readonly BcConnect conn;

    /// <summary>
    /// Every request goes through this connection, and every URL is scoped to the company guid it
    /// returns.
    /// </summary>
    public FinanceFactory(string clientState)
    {
        conn = new BcConnect(clientState);
    }

    /// <summary>
    /// Only code inside the class can call this, and it leaves conn unset.
    /// </summary>
    private FinanceFactory()
    {

    }

    /// <summary>
    /// The number filter yields an OData collection, so the result is an Account wrapper whose
    /// value list holds the matches and is empty when nothing matches.
    /// </summary>
    public Account GetAccount(string accountNumber)
    {
        var url = $"api/v1.0/companies({conn.GetCompanyGuid()})/accounts?$filter=number eq '{accountNumber}'";
        var account = JsonConvert.DeserializeObject<Account>(conn.Get(url, new List<string[]>(), "json", new List<string[]>()).Content);
        return account;
    }

    /// <summary>
    /// Returns the new journal's id, which CreateJournalLine and PostJournal take as journalId in
    /// their URLs. The balancing account is passed as an account id, not an account number.
    /// </summary>
    public string CreateJournalAndReturnGuid(string code, string displayname, string balancingAccountId)
    {
        var url = $"api/v1.0/companies({conn.GetCompanyGuid()})/journals";
        var anonymous = new
        {
            code,
            displayName = displayname,
            balancingAccountId,
        };
        var jsonString = JsonConvert.SerializeObject(anonymous);

        var content = new StringContent(jsonString, Encoding.UTF8, "application/json");
        var res = conn.Post(url, new List<string[]>(), "json", content);

        var responseObject = JsonConvert.DeserializeObject<JournalPostResponse>(res.Content);
        return responseObject.id;
    }

    /// <summary>
    /// Adds a line to the journal named by journalId and reads the new line's id through
    /// JournalPostResponse. postingdate is sent exactly as given, documentType and
    /// externalDocumentNumber as empty strings, and amount as a JSON number, so 125.5 is sent as
    /// 125.5.
    /// </summary>
    public string CreateJournalLine(string journalId, 
        string postingdate, 
        double amount, 
        string accountGuid, 
        string description, 
        string documentNumber)
    {
        var url = $"api/v1.0/companies({conn.GetCompanyGuid()})/journals({journalId})/journalLines";
        var anonymous = new
        {
            accountId = accountGuid,
            postingDate = postingdate,
            documentNumber,
            documentType = "",
            amount,
            description,
            externalDocumentNumber = ""
        };
        var jsonString = JsonConvert.SerializeObject(anonymous);

        var content = new StringContent(jsonString, Encoding.UTF8, "application/json");
        var res = conn.Post(url, new List<string[]>(), "json", content);

        var responseObject = JsonConvert.DeserializeObject<JournalPostResponse>(res.Content);
        return responseObject.id;
    }

    /// <summary>
    /// Calls the bound post action on the journal with no body. Only the HTTP status comes back, so
    /// a refused posting shows as false with no reason.
    /// </summary>
    public bool PostJournal(string journalId)
    {
        var url = $"api/v1.0/companies({conn.GetCompanyGuid()})/journals({journalId})/Microsoft.NAV.post";
        var res = conn.Post(url, new List<string[]>());

        return res.IsSuccessStatusCode;
    }
}

#region Classes

/// <summary>
/// Shape of the collection returned by the accounts query: the matching accounts sit in value.
/// </summary>
public class Account
{
    [JsonProperty("@odata.context")]
    public string odatacontext { get; set; }

    [JsonProperty("value")]
    public List<AccountValue> value { get; set; }
}

public class AccountValue
{
    [JsonProperty("@odata.etag")]
    public string odataetag { get; set; }

    [JsonProperty("id")]
    public string id { get; set; }

    [JsonProperty("number")]
    public string number { get; set; }

    [JsonProperty("displayName")]
    public string displayName { get; set; }

    [JsonProperty("category")]
    public string category { get; set; }

    [JsonProperty("subCategory")]
    public string subCategory { get; set; }

    [JsonProperty("blocked")]
    public bool blocked { get; set; }

    [JsonProperty("lastModifiedDateTime")]
    public DateTime lastModifiedDateTime { get; set; }
}

/// <summary>
/// Response of a journal create. Journal lines are read through it too, and then only the fields
/// the line response shares, such as id, are filled.
/// </summary>
public class JournalPostResponse
{
    [JsonProperty("@odata.context")]
    public string odatacontext { get; set; }

    [JsonProperty("@odata.etag")]
    public string odataetag { get; set; }

    [JsonProperty("id")]
    public string id { get; set; }

    [JsonProperty("code")]
    public string code { get; set; }

    [JsonProperty("displayName")]
    public string displayName { get; set; }

    [JsonProperty("lastModifiedDateTime")]
    public DateTime lastModifiedDateTime { get; set; }

    [JsonProperty("balancingAccountId")]
    public string balancingAccountId { get; set; }

    [JsonProperty("balancingAccountNumber")]
    public string balancingAccountNumber { get; set; }
}

#endregion
