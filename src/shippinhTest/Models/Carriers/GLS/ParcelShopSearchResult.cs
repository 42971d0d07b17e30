// ReSharper disable All
namespace shippinhTest.Models.Carriers.GLS
{

    [System.Serializable]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://gls.dk/webservices/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://gls.dk/webservices/", IsNullable=false)]
    public class ParcelShopSearchResult {
        
        /// <summary>
        /// Kept as text; the address lookup does not copy it into the result.
        /// </summary>
        private string accuracylevelField;
        
        /// <summary>
        /// Backing array for the parcelshops element; it stays null when the reply has no such
        /// element.
        /// </summary>
        private ParcelShopSearchResultPakkeshopData[] parcelshopsField;
        
        public string accuracylevel {
            get {
                return this.accuracylevelField;
            }
            set {
                this.accuracylevelField = value;
            }
        }
        
        /// <summary>
        /// The parcelshops element wraps items named PakkeshopData; the item name comes from this
        /// attribute, not from the class name ParcelShopSearchResultPakkeshopData. If the wrapper
        /// is missing the array stays null, and the GLS address lookup throws when it reads Length.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("PakkeshopData", IsNullable=false)]
        public ParcelShopSearchResultPakkeshopData[] parcelshops {
            get {
                return this.parcelshopsField;
            }
            set {
                this.parcelshopsField = value;
            }
        }
    }
    
    /// <summary>
    /// One shop in the search list, with the same elements as the single-shop PakkeshopData except
    /// for a wider distance field.
    /// </summary>
    [System.Serializable]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://gls.dk/webservices/")]
    public class ParcelShopSearchResultPakkeshopData {
        
        /// <summary>
        /// Shop number, 0 to 4294967295; it becomes ServicepointID as text.
        /// </summary>
        private uint numberField;
        
        private string companyNameField;
        
        private string streetnameField;
        
        private string streetname2Field;
        
        /// <summary>
        /// Zip code as ushort, 0 to 65535 with no leading zeros kept; non-numeric or larger values
        /// make Deserialize fail for the whole search reply.
        /// </summary>
        private ushort zipCodeField;
        
        private string cityNameField;
        
        /// <summary>
        /// Numeric country code in a byte, 0 to 255; the lookup copies the two-letter ISO field
        /// instead.
        /// </summary>
        private byte countryCodeField;
        
        private string countryCodeISO3166A2Field;
        
        private string telephoneField;
        
        /// <summary>
        /// Coordinates as decimal, kept exactly as written in the XML; the lookup does not copy
        /// them.
        /// </summary>
        private decimal longitudeField;
        
        private decimal latitudeField;
        
        /// <summary>
        /// ushort allows distances up to 65535 meters where PakkeshopData allows only 255; a shop
        /// 300 meters away parses here but would not in the single-shop model.
        /// </summary>
        private ushort distanceMetersAsTheCrowFliesField;
        
        private ParcelShopSearchResultPakkeshopDataWeekday[] openingHoursField;
        
        public uint Number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
        
        public string CompanyName {
            get {
                return this.companyNameField;
            }
            set {
                this.companyNameField = value;
            }
        }
        
        public string Streetname {
            get {
                return this.streetnameField;
            }
            set {
                this.streetnameField = value;
            }
        }
        
        public string Streetname2 {
            get {
                return this.streetname2Field;
            }
            set {
                this.streetname2Field = value;
            }
        }
        
        public ushort ZipCode {
            get {
                return this.zipCodeField;
            }
            set {
                this.zipCodeField = value;
            }
        }
        
        public string CityName {
            get {
                return this.cityNameField;
            }
            set {
                this.cityNameField = value;
            }
        }
        
        public byte CountryCode {
            get {
                return this.countryCodeField;
            }
            set {
                this.countryCodeField = value;
            }
        }
        
        public string CountryCodeISO3166A2 {
            get {
                return this.countryCodeISO3166A2Field;
            }
            set {
                this.countryCodeISO3166A2Field = value;
            }
        }
        
        public string Telephone {
            get {
                return this.telephoneField;
            }
            set {
                this.telephoneField = value;
            }
        }
        
        public decimal Longitude {
            get {
                return this.longitudeField;
            }
            set {
                this.longitudeField = value;
            }
        }
        
        public decimal Latitude {
            get {
                return this.latitudeField;
            }
            set {
                this.latitudeField = value;
            }
        }
        
        public ushort DistanceMetersAsTheCrowFlies {
            get {
                return this.distanceMetersAsTheCrowFliesField;
            }
            set {
                this.distanceMetersAsTheCrowFliesField = value;
            }
        }
        
        /// <summary>
        /// Each entry sits in an OpeningHours wrapper as a Weekday element, and IsNullable=false
        /// marks those items as non-nil.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Weekday", IsNullable=false)]
        public ParcelShopSearchResultPakkeshopDataWeekday[] OpeningHours {
            get {
                return this.openingHoursField;
            }
            set {
                this.openingHoursField = value;
            }
        }
    }
    
    /// <summary>
    /// One Weekday entry for a shop in the search list: day name, open interval and breaks.
    /// </summary>
    [System.Serializable]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://gls.dk/webservices/")]
    public class ParcelShopSearchResultPakkeshopDataWeekday {
        
        private string dayField;
        
        private ParcelShopSearchResultPakkeshopDataWeekdayOpenAt openAtField;
        
        /// <summary>
        /// breaks is typed object because its content has no modeled shape; whatever arrives is
        /// kept as is.
        /// </summary>
        private object breaksField;
        
        public string day {
            get {
                return this.dayField;
            }
            set {
                this.dayField = value;
            }
        }
        
        public ParcelShopSearchResultPakkeshopDataWeekdayOpenAt openAt {
            get {
                return this.openAtField;
            }
            set {
                this.openAtField = value;
            }
        }
        
        public object breaks {
            get {
                return this.breaksField;
            }
            set {
                this.breaksField = value;
            }
        }
    }
    
    /// <summary>
    /// Open interval of one day for a shop in the search list.
    /// </summary>
    [System.Serializable]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://gls.dk/webservices/")]
    public class ParcelShopSearchResultPakkeshopDataWeekdayOpenAt {
        
        /// <summary>
        /// From and To remain the text GLS sends, with no parsing into times.
        /// </summary>
        private string fromField;
        
        private string toField;
        
        public string From {
            get {
                return this.fromField;
            }
            set {
                this.fromField = value;
            }
        }
        
        public string To {
            get {
                return this.toField;
            }
            set {
                this.toField = value;
            }
        }
    }
}
