/*
 * Defines the XmlSerializer classes for parts of an inventory report: header dates, the set of
 * parties, and report lines with item, date, quantity, price and ordered details. Each class only
 * holds private backing fields behind get/set properties, and every class shares one XML
 * namespace. Elements are written in unqualified form. Some value-type members have a companion
 * bool ending in Specified and marked XmlIgnore, which the serializer checks to decide whether to
 * write the element. Reference members left null are omitted from the output.
 */
namespace ValsaTor.Catalogues.Models
{
    /// <summary>
    /// Holds the dates of a report header; AnonymousType=true makes this an anonymous schema type
    /// nested in the element that uses it, rather than a named type.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://Edi-Portal/SynoTec/Documents/InventoryReport")]
    public class InventoryReportHeaderDate {
        
        /// <summary>
        /// DocumentDate has no Specified partner, so it is always written; left unset, it holds
        /// DateTime.MinValue and comes out as 0001-01-01.
        /// </summary>
        private System.DateTime documentDateField;
        
        /// <summary>
        /// A plain string, written as given; null omits the element.
        /// </summary>
        private string documentTimeField;
        
        private System.DateTime inventoryReportDateField;
        
        /// <summary>
        /// False by default, so InventoryReportDate is left out of the XML until a caller sets
        /// InventoryReportDateSpecified to true.
        /// </summary>
        private bool inventoryReportDateFieldSpecified;
        
        private System.DateTime dateOfShipmentField;
        
        private bool dateOfShipmentFieldSpecified;
        
        /// <summary>
        /// DataType="date" writes only the date part in yyyy-MM-dd form, and any time of day in the
        /// value is dropped.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="date")]
        public System.DateTime DocumentDate {
            get {
                return this.documentDateField;
            }
            set {
                this.documentDateField = value;
            }
        }
        
        /// <summary>
        /// Time is kept as free text, separate from DocumentDate, because the date element carries
        /// no time.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DocumentTime {
            get {
                return this.documentTimeField;
            }
            set {
                this.documentTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="date")]
        public System.DateTime InventoryReportDate {
            get {
                return this.inventoryReportDateField;
            }
            set {
                this.inventoryReportDateField = value;
            }
        }
        
        /// <summary>
        /// The serializer pairs this flag with InventoryReportDate by the name pattern member name
        /// plus "Specified", so renaming either property breaks the pairing; XmlIgnore keeps the
        /// flag itself out of the XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InventoryReportDateSpecified {
            get {
                return this.inventoryReportDateFieldSpecified;
            }
            set {
                this.inventoryReportDateFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Written in yyyy-MM-dd form like the other header dates, but only when
        /// DateOfShipmentSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="date")]
        public System.DateTime DateOfShipment {
            get {
                return this.dateOfShipmentField;
            }
            set {
                this.dateOfShipmentField = value;
            }
        }
        
        /// <summary>
        /// Defaults to false, so DateOfShipment stays out of the XML unless it is set.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DateOfShipmentSpecified {
            get {
                return this.dateOfShipmentFieldSpecified;
            }
            set {
                this.dateOfShipmentFieldSpecified = value;
            }
        }
    }
    
    /// <summary>
    /// Groups the parties of the report header. The mapper fills the supplier, buyer,
    /// inventory-reporting, ship-to and warehouse roles and leaves ShipFromParty and SenderParty
    /// null, so those two are omitted. A PartyType object assigned to several properties is written
    /// in full under each element, since XmlSerializer does not track shared references.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://Edi-Portal/SynoTec/Documents/InventoryReport")]
    public class InventoryReportHeaderParties {
        
        private PartyType supplierPartyField;
        
        private PartyType buyerPartyField;
        
        private PartyType inventoryReportingPartyField;
        
        private PartyType shipFromPartyField;
        
        private PartyType shipToPartyField;
        
        /// <summary>
        /// Unlike the other roles, the sender uses SenderPartyType, so it cannot take a PartyType
        /// object directly.
        /// </summary>
        private SenderPartyType senderPartyField;
        
        private PartyType wareHouseField;
        
        /// <summary>
        /// Form=Unqualified writes the element name without a namespace prefix, as for every
        /// element in these classes.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PartyType SupplierParty {
            get {
                return this.supplierPartyField;
            }
            set {
                this.supplierPartyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PartyType BuyerParty {
            get {
                return this.buyerPartyField;
            }
            set {
                this.buyerPartyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PartyType InventoryReportingParty {
            get {
                return this.inventoryReportingPartyField;
            }
            set {
                this.inventoryReportingPartyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PartyType ShipFromParty {
            get {
                return this.shipFromPartyField;
            }
            set {
                this.shipFromPartyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PartyType ShipToParty {
            get {
                return this.shipToPartyField;
            }
            set {
                this.shipToPartyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SenderPartyType SenderParty {
            get {
                return this.senderPartyField;
            }
            set {
                this.senderPartyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public PartyType WareHouse {
            get {
                return this.wareHouseField;
            }
            set {
                this.wareHouseField = value;
            }
        }
    }
    
    /// <summary>
    /// One line of the report, one per stock item. The mapper sets LineNumber, Item, Date and
    /// Quantity; Price, Ordered, WarehouseId, PlantId and ShippingMarks stay null and are omitted.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://Edi-Portal/SynoTec/Documents/InventoryReport")]
    public class InventoryReportInventoryReportLine {
        
        /// <summary>
        /// Kept as text; the mapper stores the 1-based row position, such as "1" or "2".
        /// </summary>
        private string lineNumberField;
        
        private InventoryReportInventoryReportLineItem itemField;
        
        private InventoryReportInventoryReportLineDate dateField;
        
        private InventoryReportInventoryReportLineQuantity quantityField;
        
        /// <summary>
        /// Price details are a separate nested element whose members are both strings, so any
        /// number formatting happens before assignment.
        /// </summary>
        private InventoryReportInventoryReportLinePrice priceField;
        
        private InventoryReportInventoryReportLineOrdered orderedField;
        
        private string warehouseIdField;
        
        private string plantIdField;
        
        private string shippingMarksField;
        
        /// <summary>
        /// As a string, the serializer applies no numeric format or check; the value is written
        /// exactly as assigned.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string LineNumber {
            get {
                return this.lineNumberField;
            }
            set {
                this.lineNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public InventoryReportInventoryReportLineItem Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public InventoryReportInventoryReportLineDate Date {
            get {
                return this.dateField;
            }
            set {
                this.dateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public InventoryReportInventoryReportLineQuantity Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public InventoryReportInventoryReportLinePrice Price {
            get {
                return this.priceField;
            }
            set {
                this.priceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public InventoryReportInventoryReportLineOrdered Ordered {
            get {
                return this.orderedField;
            }
            set {
                this.orderedField = value;
            }
        }
        
        /// <summary>
        /// Warehouse, plant and shipping marks are plain text elements written only when non-null.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string WarehouseId {
            get {
                return this.warehouseIdField;
            }
            set {
                this.warehouseIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PlantId {
            get {
                return this.plantIdField;
            }
            set {
                this.plantIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ShippingMarks {
            get {
                return this.shippingMarksField;
            }
            set {
                this.shippingMarksField = value;
            }
        }
    }
    
    /// <summary>
    /// Identifies the item on a line. The mapper sets SupplierItemId from the item number,
    /// ItemDescription from the Swedish name and BuyersItemId to ""; Ean, AlternateId and
    /// BatchNumber remain null and are omitted.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://Edi-Portal/SynoTec/Documents/InventoryReport")]
    public class InventoryReportInventoryReportLineItem {
        
        private string supplierItemIdField;
        
        private string eanField;
        
        private string buyersItemIdField;
        
        private string alternateIdField;
        
        private string batchNumberField;
        
        private string itemDescriptionField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SupplierItemId {
            get {
                return this.supplierItemIdField;
            }
            set {
                this.supplierItemIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Ean {
            get {
                return this.eanField;
            }
            set {
                this.eanField = value;
            }
        }
        
        /// <summary>
        /// An empty string here still produces an empty element, while null leaves the element out
        /// entirely.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BuyersItemId {
            get {
                return this.buyersItemIdField;
            }
            set {
                this.buyersItemIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string AlternateId {
            get {
                return this.alternateIdField;
            }
            set {
                this.alternateIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BatchNumber {
            get {
                return this.batchNumberField;
            }
            set {
                this.batchNumberField = value;
            }
        }
        
        /// <summary>
        /// Carries the item name text; an empty string yields an empty element rather than none.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ItemDescription {
            get {
                return this.itemDescriptionField;
            }
            set {
                this.itemDescriptionField = value;
            }
        }
    }
    
    /// <summary>
    /// Dates for one line. Only StockCountDate is a DateTime, with a Specified flag; the others are
    /// strings written verbatim, so their format is set by whoever assigns them.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://Edi-Portal/SynoTec/Documents/InventoryReport")]
    public class InventoryReportInventoryReportLineDate {
        
        private System.DateTime stockCountDateField;
        
        /// <summary>
        /// The mapper sets this to true on every line, so StockCountDate is always written in the
        /// report it builds.
        /// </summary>
        private bool stockCountDateFieldSpecified;
        
        private string expireDateField;
        
        private string productionDateField;
        
        private string leadTimeField;
        
        private string stockAvailableDateField;
        
        /// <summary>
        /// Without DataType="date", the value is written as a full date and time, so the mapper's
        /// DateTime.Now includes the time of day.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.DateTime StockCountDate {
            get {
                return this.stockCountDateField;
            }
            set {
                this.stockCountDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StockCountDateSpecified {
            get {
                return this.stockCountDateFieldSpecified;
            }
            set {
                this.stockCountDateFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Expiry and production dates are free text, not DateTime, so no date format is enforced
        /// on them.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ExpireDate {
            get {
                return this.expireDateField;
            }
            set {
                this.expireDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ProductionDate {
            get {
                return this.productionDateField;
            }
            set {
                this.productionDateField = value;
            }
        }
        
        /// <summary>
        /// Lead time is free text; the mapper leaves it null, so it is omitted.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string LeadTime {
            get {
                return this.leadTimeField;
            }
            set {
                this.leadTimeField = value;
            }
        }
        
        /// <summary>
        /// The mapper stores the query's CalculatedLeadtime here, for example a yyyy-MM-dd date for
        /// a zero-stock item or "" otherwise, giving an empty element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string StockAvailableDate {
            get {
                return this.stockAvailableDateField;
            }
            set {
                this.stockAvailableDateField = value;
            }
        }
    }
    
    /// <summary>
    /// Quantities for one line. The three decimal quantities each have a Specified flag; the mapper
    /// sets only QuantityStock, its flag and QuantityStockStatus, so QuantityReturned and
    /// QuantityInventoryMovement are omitted despite defaulting to 0.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://Edi-Portal/SynoTec/Documents/InventoryReport")]
    public class InventoryReportInventoryReportLineQuantity {
        
        /// <summary>
        /// Decimal values are written in invariant form, so 12 from the inventory column is written
        /// as 12, with no culture-specific separator.
        /// </summary>
        private decimal quantityStockField;
        
        private bool quantityStockFieldSpecified;
        
        private decimal quantityReturnedField;
        
        private bool quantityReturnedFieldSpecified;
        
        private decimal quantityInventoryMovementField;
        
        private bool quantityInventoryMovementFieldSpecified;
        
        private string measurementUnitCodeField;
        
        private string quantityStockStatusField;
        
        private string weightField;
        
        private string weightUnitField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public decimal QuantityStock {
            get {
                return this.quantityStockField;
            }
            set {
                this.quantityStockField = value;
            }
        }
        
        /// <summary>
        /// If false, QuantityStock is left out even when it holds a non-zero value.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QuantityStockSpecified {
            get {
                return this.quantityStockFieldSpecified;
            }
            set {
                this.quantityStockFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Returned quantity is written only when QuantityReturnedSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public decimal QuantityReturned {
            get {
                return this.quantityReturnedField;
            }
            set {
                this.quantityReturnedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QuantityReturnedSpecified {
            get {
                return this.quantityReturnedFieldSpecified;
            }
            set {
                this.quantityReturnedFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Movement quantity is written only when QuantityInventoryMovementSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public decimal QuantityInventoryMovement {
            get {
                return this.quantityInventoryMovementField;
            }
            set {
                this.quantityInventoryMovementField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QuantityInventoryMovementSpecified {
            get {
                return this.quantityInventoryMovementFieldSpecified;
            }
            set {
                this.quantityInventoryMovementFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Unit code is text and is omitted when null; the mapper does not set it.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MeasurementUnitCode {
            get {
                return this.measurementUnitCodeField;
            }
            set {
                this.measurementUnitCodeField = value;
            }
        }
        
        /// <summary>
        /// The mapper passes the query's EdiStatusComment here: "Expired" for expired items,
        /// otherwise "", which gives an empty element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string QuantityStockStatus {
            get {
                return this.quantityStockStatusField;
            }
            set {
                this.quantityStockStatusField = value;
            }
        }
        
        /// <summary>
        /// Weight and its unit are both strings, so numeric formatting is up to the caller.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Weight {
            get {
                return this.weightField;
            }
            set {
                this.weightField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string WeightUnit {
            get {
                return this.weightUnitField;
            }
            set {
                this.weightUnitField = value;
            }
        }
    }
    
    /// <summary>
    /// Amount is a string rather than a decimal, so the caller decides its number format; Currency
    /// is written next to it as text.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://Edi-Portal/SynoTec/Documents/InventoryReport")]
    public class InventoryReportInventoryReportLinePrice {
        
        private string amountField;
        
        private string currencyField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Amount {
            get {
                return this.amountField;
            }
            set {
                this.amountField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Currency {
            get {
                return this.currencyField;
            }
            set {
                this.currencyField = value;
            }
        }
    }
    
    /// <summary>
    /// Ordered quantity and delivery date are both strings, unlike the decimal quantities in the
    /// quantity class, so the serializer neither checks nor formats them.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://Edi-Portal/SynoTec/Documents/InventoryReport")]
    public class InventoryReportInventoryReportLineOrdered {
        
        private string quantityField;
        
        private string deliveryDateField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DeliveryDate {
            get {
                return this.deliveryDateField;
            }
            set {
                this.deliveryDateField = value;
            }
        }
    }
}
