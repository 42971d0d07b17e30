/*
 * Binds an OData reply listing migration sales orders with their status, link to a sales entity
 * order, shipping agent codes and audit stamps.
 */
namespace ValsaTor.BC.Models.Responses;

using Newtonsoft.Json;
using System;
using System.Collections.Generic;

[JsonObject("Root")]
public class BCMigrationSalesOrders
{
    [JsonProperty("@odata.context")]
    public string? odatacontext { get; set; }

    public List<BCMigrationSalesOrder> value { get; set; }
}

[JsonObject("value")]
public class BCMigrationSalesOrder
{
    [JsonProperty("@odata.etag")]
    public string odataetag { get; set; }
    public string id { get; set; }
    public string number { get; set; }
    public string status { get; set; }
    public string salesEntityOrderNo { get; set; }
    public string salesEntity { get; set; }
    /// <summary>
    /// The audit stamps are DateTime, so Json.NET parses the date text of the reply on binding, and
    /// a missing key leaves DateTime.MinValue.
    /// </summary>
    public DateTime systemCreatedAt { get; set; }
    public string systemCreatedBy { get; set; }
    public DateTime systemModifiedAt { get; set; }
    public string systemModifiedBy { get; set; }
    /// <summary>
    /// The shipping agent codes stay plain strings and are left null when absent.
    /// </summary>
    public string shippingAgentCode { get; set; }
    public string shippingAgentServiceCode { get; set; }
}
