// ReSharper disable All
namespace shippinhTest.Models.Carriers.Bring
{
  /// <summary>
  /// Root of the Bring pickup point reply; both Bring lookups deserialize into it and walk
  /// pickupPoint.
  /// </summary>
  public class BringPickuppoint
  {
    public Pickuppoint[] pickupPoint { get; set; }
  }

  public class Pickuppoint
  {
    /// <summary>
    /// The id is kept as text and copied unchanged into ServicepointID.
    /// </summary>
    public string id { get; set; }
    public string unitId { get; set; }
    public string name { get; set; }
    /// <summary>
    /// address, postalCode and city are the fields the lookups copy; the visiting fields below hold
    /// a second address that they do not read.
    /// </summary>
    public string address { get; set; }
    public string postalCode { get; set; }
    public string city { get; set; }
    public string countryCode { get; set; }
    public string visitingAddress { get; set; }
    public string visitingPostalCode { get; set; }
    public string visitingCity { get; set; }
    public string openingHoursNorwegian { get; set; }
    public string openingHoursEnglish { get; set; }
    public string openingHoursFinnish { get; set; }
    public string openingHoursDanish { get; set; }
    public string openingHoursSwedish { get; set; }
    public float latitude { get; set; }
    public float longitude { get; set; }
    public string utmX { get; set; }
    public string utmY { get; set; }
    public string googleMapsLink { get; set; }
    /// <summary>
    /// Distance arrives as text, not as a number.
    /// </summary>
    public string distanceInKm { get; set; }
    public string distanceType { get; set; }
    public int durationInMinutes { get; set; }
    public string durationType { get; set; }
    public string type { get; set; }
    public string additionalServiceCode { get; set; }
    public string routeMapsLink { get; set; }
    public object[] capabilities { get; set; }
  }
}
