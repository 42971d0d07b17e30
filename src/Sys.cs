/// <summary>
/// Plain data holders: one pairs a file name with an order number, the other describes one taxed
/// item by tariff, quantity, amount, country and weight.
/// </summary>
public class UsedFile
{
    public string? Filename { get; set; }
    public string? Ordernumber { get; set; }
}
public class TaxItem
{
    public string? tariffno { get; set; }
    public string description { get; set; }
    public double quantity { get; set; }
    public double amount { get; set; }
    public string country { get; set; }
    public double weight { get; set; }
}
