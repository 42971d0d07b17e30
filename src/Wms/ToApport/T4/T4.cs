/*
 * Maps a Header XML message whose Type attribute must be "4" onto classes that XmlSerializer can
 * read and write. The root carries the order, pick, delivery, customer and address data as
 * attributes and holds three repeatable child elements, Headerinformation, Detail and
 * InterfaceMessage, each mapped to its own class. The header's constructor creates the three
 * lists, and because those list properties have no setter, the serializer fills them in place when
 * reading and callers add to them before writing. Optional value-typed attributes are paired with
 * XmlIgnore'd Specified flags that decide whether the attribute is written, so a caller must set
 * the flag as well as the value. The DataAnnotations attributes only take effect when something
 * runs validation over these objects; XmlSerializer ignores them.
 */
#pragma warning disable CS8632 // The annotation for nullable reference types should only be used in code within a '#nullable' annotations context.
namespace ValsaTor.Wms.ToApport.T4 {

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("HeaderType", Namespace="")]
    [System.Xml.Serialization.XmlRootAttribute("Header", Namespace="")]
    public partial class SalesOrderInformationHeader {
        
        /// <summary>
        /// Backing list for the Headerinformation elements. It is assigned only in the constructor
        /// and has no setter path, so it is never null and the Specified getter below can read its
        /// Count without a check.
        /// </summary>
        private System.Collections.Generic.List<SalesOrderInformationHeaderInformation> headerinformationField;
        
        /// <summary>
        /// Backing list for the Detail elements. Like the other two lists it is created once in the
        /// constructor and then only mutated, so references handed out by the Detail getter stay
        /// valid for the object's lifetime.
        /// </summary>
        private System.Collections.Generic.List<SalesOrderInformationDetail> detailField;
        
        /// <summary>
        /// Backing list for the InterfaceMessage elements, created in the constructor and never
        /// replaced.
        /// </summary>
        private System.Collections.Generic.List<InterfaceMessageType> interfaceMessageField;
        
        private string typeField;
        
        private string typenameField;
        
        /// <summary>
        /// A DateTime with no Specified partner, so XmlSerializer always writes a Created
        /// attribute; if no value was assigned, DateTime's default of 0001-01-01T00:00:00 is
        /// written.
        /// </summary>
        private System.DateTime createdField;
        
        private string erpDocIdField;
        
        private string ordertypeField;
        
        private string orderField;
        
        private string picknoteField;
        
        /// <summary>
        /// Only written to the XML when pickdateFieldSpecified is true; otherwise any value stored
        /// here is ignored on output.
        /// </summary>
        private System.DateTime pickdateField;
        
        /// <summary>
        /// Starts false, so Pickdate stays out of the XML until a caller sets PickdateSpecified.
        /// When reading, XmlSerializer sets it to true if the Pickdate attribute was present, which
        /// lets a reader tell a missing date from a real one.
        /// </summary>
        private bool pickdateFieldSpecified;
        
        private string priorityField;
        
        /// <summary>
        /// Unlike pickdateField, this DateTime has no Specified flag, so a Deliverydate attribute
        /// is always emitted, holding the default DateTime when never set.
        /// </summary>
        private System.DateTime deliverydateField;
        
        private string deliverytypeField;
        
        private string deliverypriorityField;
        
        private string deliveryrouteField;
        
        private string driverField;
        
        private string deliverynumberField;
        
        private bool materialsubstField;
        
        /// <summary>
        /// Gate for materialsubstField. A bool cannot be null, so without this flag false and
        /// absent would be indistinguishable; with it, Specified true and value false writes
        /// Materialsubst="false", while Specified false omits the attribute.
        /// </summary>
        private bool materialsubstFieldSpecified;
        
        private bool collectCodeField;
        
        /// <summary>
        /// Gate for collectCodeField, working the same way as the other Specified flags: false by
        /// default, set by the serializer on read when the attribute exists.
        /// </summary>
        private bool collectCodeFieldSpecified;
        
        private string warehouseField;
        
        private string pickareaField;
        
        /// <summary>
        /// A string that still has a Specified partner. XmlSerializer honours the flag for any
        /// member type, so even a non-null value here is left out of the XML unless
        /// reductionPermittedFieldSpecified is true.
        /// </summary>
        private string reductionPermittedField;
        
        private bool reductionPermittedFieldSpecified;
        
        private bool afterpickPermittedField;
        
        private bool afterpickPermittedFieldSpecified;
        
        private bool collectPackagingField;
        
        private bool collectPackagingFieldSpecified;
        
        private string packagingGroupField;
        
        /// <summary>
        /// A decimal, so it cannot express absence by itself; maxWeightFieldSpecified decides
        /// whether MaxWeight is written, and a stored 0 is emitted as MaxWeight="0" only when that
        /// flag is set.
        /// </summary>
        private decimal maxWeightField;
        
        private bool maxWeightFieldSpecified;
        
        private string infoField;
        
        private string customField1Field;
        
        private string customField2Field;
        
        private string customField3Field;
        
        private string orderrespField;
        
        /// <summary>
        /// Another string gated by a Specified flag; setting only this field writes nothing for
        /// Printcontentlabel.
        /// </summary>
        private string printcontentlabelField;
        
        private bool printcontentlabelFieldSpecified;
        
        /// <summary>
        /// Unlike printcontentlabelField, this string has no Specified flag: a null value omits
        /// Printdeliverynote and any non-null value, including an empty string, is written.
        /// </summary>
        private string printdeliverynoteField;
        
        private string customerOrderField;
        
        private string customerField;
        
        private string customernameField;
        
        private string customerDeliveryField;
        
        private string address1Field;
        
        private string address2Field;
        
        private string address3Field;
        
        private string streetField;
        
        private string zipcodeField;
        
        private string cityField;
        
        private string countrycodeField;
        
        private string contactField;
        
        private string phoneNoField;
        
        private string emailField;
        
        private string faxNoField;
        
        private string customerAddress1Field;
        
        private string customerAddress2Field;
        
        private string customerAddress3Field;
        
        private string customerZipcodeField;
        
        private string customerCityField;
        
        private string customerCountrycodeField;
        
        private string dropShippingNameField;
        
        private string dropShippingAddress1Field;
        
        private string dropShippingAddress2Field;
        
        private string dropShippingAddress3Field;
        
        private string dropShippingStreetField;
        
        private string dropShippingZipcodeField;
        
        private string dropShippingCityField;
        
        private string dropShippingCountryField;
        
        private string dropPointCostNoField;
        
        private string dropPointNameField;
        
        private string dropPointAddress1Field;
        
        private string dropPointAddress2Field;
        
        private string dropPointAddress3Field;
        
        private string dropPointStreetField;
        
        private string dropPointZipcodeField;
        
        private string dropPointCityField;
        
        private string dropPointCountryField;
        
        private string transportModeField;
        
        private bool transportInTankField;
        
        private bool transportInTankFieldSpecified;
        
        private string declarantNameField;
        
        private string messageToCarrierField;
        
        private string messageToReceiverField;
        
        private string messageToDriverField;
        
        private string messageToPackerField;
        
        private bool printInvoiceField;
        
        private bool printInvoiceFieldSpecified;
        
        private string crossDockingField;
        
        /// <summary>
        /// Creating all three lists here is required because their properties are get-only:
        /// XmlSerializer deserializes into a get-only collection by calling Add on the existing
        /// instance and would fail on a null one, and the two Specified getters read Count. Order
        /// of the three assignments does not matter.
        /// </summary>
        public SalesOrderInformationHeader() {
            this.interfaceMessageField = new System.Collections.Generic.List<InterfaceMessageType>();
            this.detailField = new System.Collections.Generic.List<SalesOrderInformationDetail>();
            this.headerinformationField = new System.Collections.Generic.List<SalesOrderInformationHeaderInformation>();
        }
        
        /// <summary>
        /// Reports true when at least one Headerinformation entry exists, for example false right
        /// after construction and true after one Add. It has no setter, so nothing can set it, and
        /// XmlIgnore keeps it out of the XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool HeaderinformationSpecified { get { return this.headerinformationField.Count != 0; } }
        
        /// <summary>
        /// Same rule as HeaderinformationSpecified, applied to the InterfaceMessage list: true only
        /// when Count is above zero.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool InterfaceMessageSpecified { get { return this.interfaceMessageField.Count != 0; } }
        
        /// <summary>
        /// Each entry becomes one unqualified Headerinformation child element; an empty list writes
        /// none. Callers add entries to the returned list, since the property cannot be reassigned.
        /// </summary>
        [System.Xml.Serialization.XmlElement("Headerinformation", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<SalesOrderInformationHeaderInformation> Headerinformation {
            get {
                return this.headerinformationField;
            }
        }
        
        /// <summary>
        /// Required checks only for null on a non-string value, and the list is never null, so this
        /// always passes, even with zero Detail entries. Each entry is written as one unqualified
        /// Detail element.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlElement("Detail", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<SalesOrderInformationDetail> Detail {
            get {
                return this.detailField;
            }
        }
        
        /// <summary>
        /// Entries are written as unqualified InterfaceMessage elements; deserialization appends to
        /// this list, so reusing an instance for a second read would add to entries already
        /// present.
        /// </summary>
        [System.Xml.Serialization.XmlElement("InterfaceMessage", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<InterfaceMessageType> InterfaceMessage {
            get {
                return this.interfaceMessageField;
            }
        }
        
        /// <summary>
        /// RegularExpressionAttribute requires the whole value to match, so "4" passes while "44"
        /// or "14" fail. An empty string also passes, because that attribute accepts null or empty
        /// input and Required here allows empty strings; only null fails.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RegularExpressionAttribute("4")]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Type")]
        public string Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <summary>
        /// Required with AllowEmptyStrings false rejects null, the empty string and whitespace-only
        /// text such as "   ". MinLength(1) adds nothing beyond that; MaxLength(50) makes a
        /// 51-character name fail.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MinLengthAttribute(1)]
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=false)]
        [System.Xml.Serialization.XmlAttributeAttribute("Typename")]
        public string Typename {
            get {
                return this.typenameField;
            }
            set {
                this.typenameField = value;
            }
        }
        
        /// <summary>
        /// Required on a DateTime always passes because a value type is never null, so validation
        /// cannot catch an unset Created; the default date is serialized instead.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Created", DataType="dateTime")]
        public System.DateTime Created {
            get {
                return this.createdField;
            }
            set {
                this.createdField = value;
            }
        }
        
        /// <summary>
        /// MaxLength treats null as valid, so an absent ERPDocID passes; a 21-character value fails
        /// the 20-character limit.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
        [System.Xml.Serialization.XmlAttributeAttribute("ERPDocID")]
        public string ErpDocId {
            get {
                return this.erpDocIdField;
            }
            set {
                this.erpDocIdField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("Ordertype")]
        public string Ordertype {
            get {
                return this.ordertypeField;
            }
            set {
                this.ordertypeField = value;
            }
        }
        
        /// <summary>
        /// Required with AllowEmptyStrings true fails only on null: Order="" passes, and a
        /// 21-character order fails the MaxLength(20) check.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Order")]
        public string Order {
            get {
                return this.orderField;
            }
            set {
                this.orderField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
        [System.Xml.Serialization.XmlAttributeAttribute("Picknote")]
        public string Picknote {
            get {
                return this.picknoteField;
            }
            set {
                this.picknoteField = value;
            }
        }
        
        /// <summary>
        /// Serialized with the xsd dateTime format and only when PickdateSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("Pickdate", DataType="dateTime")]
        public System.DateTime Pickdate {
            get {
                return this.pickdateField;
            }
            set {
                this.pickdateField = value;
            }
        }
        
        /// <summary>
        /// Set this to true together with Pickdate, otherwise the date is dropped on output.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PickdateSpecified {
            get {
                return this.pickdateFieldSpecified;
            }
            set {
                this.pickdateFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Whole-value match of zero to two digits: "", "7" and "12" pass, "123" fails both the
        /// pattern and MaxLength(2), and "a1" fails the pattern.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(2)]
        [System.ComponentModel.DataAnnotations.RegularExpressionAttribute("[0-9]{0,2}")]
        [System.Xml.Serialization.XmlAttributeAttribute("Priority")]
        public string Priority {
            get {
                return this.priorityField;
            }
            set {
                this.priorityField = value;
            }
        }
        
        /// <summary>
        /// Required cannot fail on a DateTime, so a header built without a Deliverydate validates
        /// and serializes with the default date.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Deliverydate", DataType="dateTime")]
        public System.DateTime Deliverydate {
            get {
                return this.deliverydateField;
            }
            set {
                this.deliverydateField = value;
            }
        }
        
        /// <summary>
        /// Null fails validation, an empty string passes, and more than 20 characters fail.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Deliverytype")]
        public string Deliverytype {
            get {
                return this.deliverytypeField;
            }
            set {
                this.deliverytypeField = value;
            }
        }
        
        /// <summary>
        /// Carries no length or pattern rule; a null value simply omits the attribute.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("Deliverypriority")]
        public string Deliverypriority {
            get {
                return this.deliverypriorityField;
            }
            set {
                this.deliverypriorityField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
        [System.Xml.Serialization.XmlAttributeAttribute("Deliveryroute")]
        public string Deliveryroute {
            get {
                return this.deliveryrouteField;
            }
            set {
                this.deliveryrouteField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("Driver")]
        public string Driver {
            get {
                return this.driverField;
            }
            set {
                this.driverField = value;
            }
        }
        
        /// <summary>
        /// No validation attributes apply here, so any length of text is accepted and written.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("Deliverynumber")]
        public string Deliverynumber {
            get {
                return this.deliverynumberField;
            }
            set {
                this.deliverynumberField = value;
            }
        }
        
        /// <summary>
        /// Written only when MaterialsubstSpecified is true; XmlSerializer writes bools as "true"
        /// or "false".
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("Materialsubst")]
        public bool Materialsubst {
            get {
                return this.materialsubstField;
            }
            set {
                this.materialsubstField = value;
            }
        }
        
        /// <summary>
        /// Exposes materialsubstFieldSpecified; XmlIgnore keeps the flag itself out of the XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaterialsubstSpecified {
            get {
                return this.materialsubstFieldSpecified;
            }
            set {
                this.materialsubstFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Written only when CollectCodeSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("CollectCode")]
        public bool CollectCode {
            get {
                return this.collectCodeField;
            }
            set {
                this.collectCodeField = value;
            }
        }
        
        /// <summary>
        /// Set to true alongside CollectCode to emit the attribute; the serializer sets it when
        /// reading a document that contains CollectCode.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CollectCodeSpecified {
            get {
                return this.collectCodeFieldSpecified;
            }
            set {
                this.collectCodeFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Up to 20 characters; null passes validation and omits the attribute.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
        [System.Xml.Serialization.XmlAttributeAttribute("Warehouse")]
        public string Warehouse {
            get {
                return this.warehouseField;
            }
            set {
                this.warehouseField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("Pickarea")]
        public string Pickarea {
            get {
                return this.pickareaField;
            }
            set {
                this.pickareaField = value;
            }
        }
        
        /// <summary>
        /// Although this is a string, the attribute is emitted only when
        /// ReductionPermittedSpecified is also true.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("ReductionPermitted")]
        public string ReductionPermitted {
            get {
                return this.reductionPermittedField;
            }
            set {
                this.reductionPermittedField = value;
            }
        }
        
        /// <summary>
        /// Must be set for ReductionPermitted to appear in the output, even when ReductionPermitted
        /// is non-null.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReductionPermittedSpecified {
            get {
                return this.reductionPermittedFieldSpecified;
            }
            set {
                this.reductionPermittedFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Written only when AfterpickPermittedSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("AfterpickPermitted")]
        public bool AfterpickPermitted {
            get {
                return this.afterpickPermittedField;
            }
            set {
                this.afterpickPermittedField = value;
            }
        }
        
        /// <summary>
        /// Gate for AfterpickPermitted, following the same Specified rule as the other optional
        /// bools.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AfterpickPermittedSpecified {
            get {
                return this.afterpickPermittedFieldSpecified;
            }
            set {
                this.afterpickPermittedFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Written only when CollectPackagingSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("CollectPackaging")]
        public bool CollectPackaging {
            get {
                return this.collectPackagingField;
            }
            set {
                this.collectPackagingField = value;
            }
        }
        
        /// <summary>
        /// Gate for CollectPackaging; false by default, so the attribute is left out until set.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CollectPackagingSpecified {
            get {
                return this.collectPackagingFieldSpecified;
            }
            set {
                this.collectPackagingFieldSpecified = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
        [System.Xml.Serialization.XmlAttributeAttribute("PackagingGroup")]
        public string PackagingGroup {
            get {
                return this.packagingGroupField;
            }
            set {
                this.packagingGroupField = value;
            }
        }
        
        /// <summary>
        /// Emitted only when MaxWeightSpecified is true; no range is enforced, so negative values
        /// pass validation.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("MaxWeight")]
        public decimal MaxWeight {
            get {
                return this.maxWeightField;
            }
            set {
                this.maxWeightField = value;
            }
        }
        
        /// <summary>
        /// Set with MaxWeight to write it; on read, true means the document carried a MaxWeight
        /// attribute.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxWeightSpecified {
            get {
                return this.maxWeightFieldSpecified;
            }
            set {
                this.maxWeightFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Up to 1000 characters; a 1001-character value fails validation.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(1000)]
        [System.Xml.Serialization.XmlAttributeAttribute("Info")]
        public string Info {
            get {
                return this.infoField;
            }
            set {
                this.infoField = value;
            }
        }
        
        /// <summary>
        /// CustomField1 to CustomField3 share the same 200-character limit and are all optional.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(200)]
        [System.Xml.Serialization.XmlAttributeAttribute("CustomField1")]
        public string CustomField1 {
            get {
                return this.customField1Field;
            }
            set {
                this.customField1Field = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(200)]
        [System.Xml.Serialization.XmlAttributeAttribute("CustomField2")]
        public string CustomField2 {
            get {
                return this.customField2Field;
            }
            set {
                this.customField2Field = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(200)]
        [System.Xml.Serialization.XmlAttributeAttribute("CustomField3")]
        public string CustomField3 {
            get {
                return this.customField3Field;
            }
            set {
                this.customField3Field = value;
            }
        }
        
        /// <summary>
        /// Up to 60 characters, optional.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(60)]
        [System.Xml.Serialization.XmlAttributeAttribute("Orderresp")]
        public string Orderresp {
            get {
                return this.orderrespField;
            }
            set {
                this.orderrespField = value;
            }
        }
        
        /// <summary>
        /// Both this value and PrintcontentlabelSpecified must be set for the attribute to be
        /// written.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("Printcontentlabel")]
        public string Printcontentlabel {
            get {
                return this.printcontentlabelField;
            }
            set {
                this.printcontentlabelField = value;
            }
        }
        
        /// <summary>
        /// Gate for Printcontentlabel, working like the bool Specified flags even though the value
        /// is a string.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PrintcontentlabelSpecified {
            get {
                return this.printcontentlabelFieldSpecified;
            }
            set {
                this.printcontentlabelFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("Printdeliverynote")]
        public string Printdeliverynote {
            get {
                return this.printdeliverynoteField;
            }
            set {
                this.printdeliverynoteField = value;
            }
        }
        
        /// <summary>
        /// The XML attribute name, Customer_order, differs from the property name, so searches for
        /// the attribute text should use the string in the XmlAttribute argument.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
        [System.Xml.Serialization.XmlAttributeAttribute("Customer_order")]
        public string CustomerOrder {
            get {
                return this.customerOrderField;
            }
            set {
                this.customerOrderField = value;
            }
        }
        
        /// <summary>
        /// Null fails, empty passes; more than 20 characters fail.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Customer")]
        public string Customer {
            get {
                return this.customerField;
            }
            set {
                this.customerField = value;
            }
        }
        
        /// <summary>
        /// Optional, up to 40 characters.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(40)]
        [System.Xml.Serialization.XmlAttributeAttribute("Customername")]
        public string Customername {
            get {
                return this.customernameField;
            }
            set {
                this.customernameField = value;
            }
        }
        
        /// <summary>
        /// XML name Customer_delivery; null fails, empty passes, up to 20 characters.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Customer_delivery")]
        public string CustomerDelivery {
            get {
                return this.customerDeliveryField;
            }
            set {
                this.customerDeliveryField = value;
            }
        }
        
        /// <summary>
        /// Address1 through Email all use Required with empty strings allowed, so each must be
        /// non-null for validation to pass but may be "".
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Address1")]
        public string Address1 {
            get {
                return this.address1Field;
            }
            set {
                this.address1Field = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Address2")]
        public string Address2 {
            get {
                return this.address2Field;
            }
            set {
                this.address2Field = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Address3")]
        public string Address3 {
            get {
                return this.address3Field;
            }
            set {
                this.address3Field = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(80)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Street")]
        public string Street {
            get {
                return this.streetField;
            }
            set {
                this.streetField = value;
            }
        }
        
        /// <summary>
        /// Up to 10 characters; a value like "12345-6789" is exactly 10 and passes.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(10)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Zipcode")]
        public string Zipcode {
            get {
                return this.zipcodeField;
            }
            set {
                this.zipcodeField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("City")]
        public string City {
            get {
                return this.cityField;
            }
            set {
                this.cityField = value;
            }
        }
        
        /// <summary>
        /// At most two characters, so "SE" passes and "SWE" fails; the content itself is not
        /// checked.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(2)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Countrycode")]
        public string Countrycode {
            get {
                return this.countrycodeField;
            }
            set {
                this.countrycodeField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(80)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Contact")]
        public string Contact {
            get {
                return this.contactField;
            }
            set {
                this.contactField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("PhoneNo")]
        public string PhoneNo {
            get {
                return this.phoneNoField;
            }
            set {
                this.phoneNoField = value;
            }
        }
        
        /// <summary>
        /// Up to 100 characters and must not be null; its format is not checked.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(100)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Email")]
        public string Email {
            get {
                return this.emailField;
            }
            set {
                this.emailField = value;
            }
        }
        
        /// <summary>
        /// Unlike PhoneNo and Email, FaxNo is optional: null passes validation and omits the
        /// attribute.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("FaxNo")]
        public string FaxNo {
            get {
                return this.faxNoField;
            }
            set {
                this.faxNoField = value;
            }
        }
        
        /// <summary>
        /// The Customer_ address group from here to Customer_Countrycode is entirely optional, with
        /// the same length limits as the required delivery address fields above.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("Customer_address1")]
        public string CustomerAddress1 {
            get {
                return this.customerAddress1Field;
            }
            set {
                this.customerAddress1Field = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("Customer_address2")]
        public string CustomerAddress2 {
            get {
                return this.customerAddress2Field;
            }
            set {
                this.customerAddress2Field = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("Customer_address3")]
        public string CustomerAddress3 {
            get {
                return this.customerAddress3Field;
            }
            set {
                this.customerAddress3Field = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(10)]
        [System.Xml.Serialization.XmlAttributeAttribute("Customer_zipcode")]
        public string CustomerZipcode {
            get {
                return this.customerZipcodeField;
            }
            set {
                this.customerZipcodeField = value;
            }
        }
        
        /// <summary>
        /// Note the mixed-case XML name Customer_City; attribute names are case-sensitive, so it
        /// must match the incoming document exactly.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("Customer_City")]
        public string CustomerCity {
            get {
                return this.customerCityField;
            }
            set {
                this.customerCityField = value;
            }
        }
        
        /// <summary>
        /// At most two characters, optional.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(2)]
        [System.Xml.Serialization.XmlAttributeAttribute("Customer_Countrycode")]
        public string CustomerCountrycode {
            get {
                return this.customerCountrycodeField;
            }
            set {
                this.customerCountrycodeField = value;
            }
        }
        
        /// <summary>
        /// The DropShipping group from here to DropShippingCountry is optional; every field is
        /// null-tolerant and only length-checked.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("DropShippingName")]
        public string DropShippingName {
            get {
                return this.dropShippingNameField;
            }
            set {
                this.dropShippingNameField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("DropShippingAddress1")]
        public string DropShippingAddress1 {
            get {
                return this.dropShippingAddress1Field;
            }
            set {
                this.dropShippingAddress1Field = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("DropShippingAddress2")]
        public string DropShippingAddress2 {
            get {
                return this.dropShippingAddress2Field;
            }
            set {
                this.dropShippingAddress2Field = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("DropShippingAddress3")]
        public string DropShippingAddress3 {
            get {
                return this.dropShippingAddress3Field;
            }
            set {
                this.dropShippingAddress3Field = value;
            }
        }
        
        /// <summary>
        /// DropShippingStreet allows 50 characters, fewer than the 80 allowed for Street.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("DropShippingStreet")]
        public string DropShippingStreet {
            get {
                return this.dropShippingStreetField;
            }
            set {
                this.dropShippingStreetField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(10)]
        [System.Xml.Serialization.XmlAttributeAttribute("DropShippingZipcode")]
        public string DropShippingZipcode {
            get {
                return this.dropShippingZipcodeField;
            }
            set {
                this.dropShippingZipcodeField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("DropShippingCity")]
        public string DropShippingCity {
            get {
                return this.dropShippingCityField;
            }
            set {
                this.dropShippingCityField = value;
            }
        }
        
        /// <summary>
        /// At most two characters.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(2)]
        [System.Xml.Serialization.XmlAttributeAttribute("DropShippingCountry")]
        public string DropShippingCountry {
            get {
                return this.dropShippingCountryField;
            }
            set {
                this.dropShippingCountryField = value;
            }
        }
        
        /// <summary>
        /// The DropPoint group from here to DropPointCountry is optional and follows the same
        /// limits as the DropShipping group, except DropPointCostNo allows 20.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
        [System.Xml.Serialization.XmlAttributeAttribute("DropPointCostNo")]
        public string DropPointCostNo {
            get {
                return this.dropPointCostNoField;
            }
            set {
                this.dropPointCostNoField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("DropPointName")]
        public string DropPointName {
            get {
                return this.dropPointNameField;
            }
            set {
                this.dropPointNameField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("DropPointAddress1")]
        public string DropPointAddress1 {
            get {
                return this.dropPointAddress1Field;
            }
            set {
                this.dropPointAddress1Field = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("DropPointAddress2")]
        public string DropPointAddress2 {
            get {
                return this.dropPointAddress2Field;
            }
            set {
                this.dropPointAddress2Field = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("DropPointAddress3")]
        public string DropPointAddress3 {
            get {
                return this.dropPointAddress3Field;
            }
            set {
                this.dropPointAddress3Field = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("DropPointStreet")]
        public string DropPointStreet {
            get {
                return this.dropPointStreetField;
            }
            set {
                this.dropPointStreetField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(10)]
        [System.Xml.Serialization.XmlAttributeAttribute("DropPointZipcode")]
        public string DropPointZipcode {
            get {
                return this.dropPointZipcodeField;
            }
            set {
                this.dropPointZipcodeField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("DropPointCity")]
        public string DropPointCity {
            get {
                return this.dropPointCityField;
            }
            set {
                this.dropPointCityField = value;
            }
        }
        
        /// <summary>
        /// At most two characters.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(2)]
        [System.Xml.Serialization.XmlAttributeAttribute("DropPointCountry")]
        public string DropPointCountry {
            get {
                return this.dropPointCountryField;
            }
            set {
                this.dropPointCountryField = value;
            }
        }
        
        /// <summary>
        /// Up to 20 characters, optional.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
        [System.Xml.Serialization.XmlAttributeAttribute("TransportMode")]
        public string TransportMode {
            get {
                return this.transportModeField;
            }
            set {
                this.transportModeField = value;
            }
        }
        
        /// <summary>
        /// Written only when TransportInTankSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("TransportInTank")]
        public bool TransportInTank {
            get {
                return this.transportInTankField;
            }
            set {
                this.transportInTankField = value;
            }
        }
        
        /// <summary>
        /// Gate for TransportInTank; false by default.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TransportInTankSpecified {
            get {
                return this.transportInTankFieldSpecified;
            }
            set {
                this.transportInTankFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Up to 30 characters, optional.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(30)]
        [System.Xml.Serialization.XmlAttributeAttribute("DeclarantName")]
        public string DeclarantName {
            get {
                return this.declarantNameField;
            }
            set {
                this.declarantNameField = value;
            }
        }
        
        /// <summary>
        /// MessageToCarrier, MessageToReceiver, MessageToDriver and MessageToPacker each allow up
        /// to 200 characters and are optional.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(200)]
        [System.Xml.Serialization.XmlAttributeAttribute("MessageToCarrier")]
        public string MessageToCarrier {
            get {
                return this.messageToCarrierField;
            }
            set {
                this.messageToCarrierField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(200)]
        [System.Xml.Serialization.XmlAttributeAttribute("MessageToReceiver")]
        public string MessageToReceiver {
            get {
                return this.messageToReceiverField;
            }
            set {
                this.messageToReceiverField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(200)]
        [System.Xml.Serialization.XmlAttributeAttribute("MessageToDriver")]
        public string MessageToDriver {
            get {
                return this.messageToDriverField;
            }
            set {
                this.messageToDriverField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(200)]
        [System.Xml.Serialization.XmlAttributeAttribute("MessageToPacker")]
        public string MessageToPacker {
            get {
                return this.messageToPackerField;
            }
            set {
                this.messageToPackerField = value;
            }
        }
        
        /// <summary>
        /// Written only when PrintInvoiceSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("PrintInvoice")]
        public bool PrintInvoice {
            get {
                return this.printInvoiceField;
            }
            set {
                this.printInvoiceField = value;
            }
        }
        
        /// <summary>
        /// Gate for PrintInvoice; set it whenever PrintInvoice should be sent, including when the
        /// value is false.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PrintInvoiceSpecified {
            get {
                return this.printInvoiceFieldSpecified;
            }
            set {
                this.printInvoiceFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Up to 20 characters, optional.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
        [System.Xml.Serialization.XmlAttributeAttribute("CrossDocking")]
        public string CrossDocking {
            get {
                return this.crossDockingField;
            }
            set {
                this.crossDockingField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("HeaderinformationType", Namespace="")]
    public partial class SalesOrderInformationHeaderInformation {
        
        private string deliveryinfoField;

        /// <summary>
        /// The only member of a Headerinformation element: null fails validation, an empty string
        /// passes, and more than 1000 characters fail.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(1000)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Deliveryinfo")]
        public string Deliveryinfo {
            get {
                return this.deliveryinfoField;
            }
            set {
                this.deliveryinfoField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("DetailType", Namespace="")]
    public partial class SalesOrderInformationDetail {
        
        private string erpRecIdField;
        
        private string orderitemField;
        
        private string materialField;
        
        private decimal qtyreqField;
        
        private decimal weightField;
        
        private bool weightFieldSpecified;
        
        private string batchField;
        
        private string descField;
        
        private string lineTypeField;
        
        private string bundleItemField;
        
        private string infoField;
        
        private string reductionPermittedField;
        
        private bool reductionPermittedFieldSpecified;
        
        private bool afterpickPermittedField;
        
        private bool afterpickPermittedFieldSpecified;
        
        private string warehouseField;
        
        private string autoStoreServiceField;
        
        private string materialVariantField;
        
        private System.DateTime minBestbeforedateField;
        
        private bool minBestbeforedateFieldSpecified;
        
        private string addedInfoField;
        
        /// <summary>
        /// Up to 20 characters, optional.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
        [System.Xml.Serialization.XmlAttributeAttribute("ERPRecID")]
        public string ErpRecId {
            get {
                return this.erpRecIdField;
            }
            set {
                this.erpRecIdField = value;
            }
        }
        
        /// <summary>
        /// Must be non-null, but has no length or pattern limit.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Orderitem")]
        public string Orderitem {
            get {
                return this.orderitemField;
            }
            set {
                this.orderitemField = value;
            }
        }
        
        /// <summary>
        /// Rejects null, empty and whitespace-only values; up to 30 characters, so a 31-character
        /// material fails.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MinLengthAttribute(1)]
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(30)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=false)]
        [System.Xml.Serialization.XmlAttributeAttribute("Material")]
        public string Material {
            get {
                return this.materialField;
            }
            set {
                this.materialField = value;
            }
        }
        
        /// <summary>
        /// A decimal with no Specified flag, so Qtyreq is always written, as 0 when never set;
        /// Required cannot fail on it.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Qtyreq")]
        public decimal Qtyreq {
            get {
                return this.qtyreqField;
            }
            set {
                this.qtyreqField = value;
            }
        }
        
        /// <summary>
        /// Written only when WeightSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("Weight")]
        public decimal Weight {
            get {
                return this.weightField;
            }
            set {
                this.weightField = value;
            }
        }
        
        /// <summary>
        /// Gate for Weight; false by default.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WeightSpecified {
            get {
                return this.weightFieldSpecified;
            }
            set {
                this.weightFieldSpecified = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
        [System.Xml.Serialization.XmlAttributeAttribute("Batch")]
        public string Batch {
            get {
                return this.batchField;
            }
            set {
                this.batchField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(80)]
        [System.Xml.Serialization.XmlAttributeAttribute("Desc")]
        public string Desc {
            get {
                return this.descField;
            }
            set {
                this.descField = value;
            }
        }
        
        /// <summary>
        /// The whole value must match one alternative, so "1", "4" and "5" pass while "14" fails,
        /// because only its first character matches; an empty value or null also passes.
        /// </summary>
        [System.ComponentModel.DataAnnotations.RegularExpressionAttribute("1|4|5")]
        [System.Xml.Serialization.XmlAttributeAttribute("Line_type")]
        public string LineType {
            get {
                return this.lineTypeField;
            }
            set {
                this.lineTypeField = value;
            }
        }
        
        /// <summary>
        /// No validation attributes; null omits the attribute.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("BundleItem")]
        public string BundleItem {
            get {
                return this.bundleItemField;
            }
            set {
                this.bundleItemField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(1000)]
        [System.Xml.Serialization.XmlAttributeAttribute("Info")]
        public string Info {
            get {
                return this.infoField;
            }
            set {
                this.infoField = value;
            }
        }
        
        /// <summary>
        /// As on the header, this string is written only when ReductionPermittedSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("ReductionPermitted")]
        public string ReductionPermitted {
            get {
                return this.reductionPermittedField;
            }
            set {
                this.reductionPermittedField = value;
            }
        }
        
        /// <summary>
        /// Gate for the line's ReductionPermitted.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReductionPermittedSpecified {
            get {
                return this.reductionPermittedFieldSpecified;
            }
            set {
                this.reductionPermittedFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Written only when AfterpickPermittedSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("AfterpickPermitted")]
        public bool AfterpickPermitted {
            get {
                return this.afterpickPermittedField;
            }
            set {
                this.afterpickPermittedField = value;
            }
        }
        
        /// <summary>
        /// Gate for the line's AfterpickPermitted.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AfterpickPermittedSpecified {
            get {
                return this.afterpickPermittedFieldSpecified;
            }
            set {
                this.afterpickPermittedFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// Up to 20 characters, optional, matching the header's Warehouse limit.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(20)]
        [System.Xml.Serialization.XmlAttributeAttribute("Warehouse")]
        public string Warehouse {
            get {
                return this.warehouseField;
            }
            set {
                this.warehouseField = value;
            }
        }
        
        /// <summary>
        /// Up to 50 characters, optional.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(50)]
        [System.Xml.Serialization.XmlAttributeAttribute("AutoStoreService")]
        public string AutoStoreService {
            get {
                return this.autoStoreServiceField;
            }
            set {
                this.autoStoreServiceField = value;
            }
        }
        
        /// <summary>
        /// Up to 30 characters, the same limit as Material.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(30)]
        [System.Xml.Serialization.XmlAttributeAttribute("MaterialVariant")]
        public string MaterialVariant {
            get {
                return this.materialVariantField;
            }
            set {
                this.materialVariantField = value;
            }
        }
        
        /// <summary>
        /// Written with the xsd dateTime format only when MinBestbeforedateSpecified is true.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("MinBestbeforedate", DataType="dateTime")]
        public System.DateTime MinBestbeforedate {
            get {
                return this.minBestbeforedateField;
            }
            set {
                this.minBestbeforedateField = value;
            }
        }
        
        /// <summary>
        /// Gate for MinBestbeforedate; on read, true means the attribute was present.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinBestbeforedateSpecified {
            get {
                return this.minBestbeforedateFieldSpecified;
            }
            set {
                this.minBestbeforedateFieldSpecified = value;
            }
        }
        
        /// <summary>
        /// No length limit or other validation.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("AddedInfo")]
        public string AddedInfo {
            get {
                return this.addedInfoField;
            }
            set {
                this.addedInfoField = value;
            }
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute("InterfaceMessageType", Namespace="")]
    public partial class InterfaceMessageType {
        
        private string serverField;
        
        private string dateTimeField;
        
        private string textField;

        /// <summary>
        /// Server, DateTime and Text each must be non-null, may be empty, and allow up to 1000
        /// characters.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(1000)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Server")]
        public string Server {
            get {
                return this.serverField;
            }
            set {
                this.serverField = value;
            }
        }
        
        /// <summary>
        /// Held as a string rather than System.DateTime, so the value is passed through without
        /// date parsing or formatting.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(1000)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("DateTime")]
        public string DateTime {
            get {
                return this.dateTimeField;
            }
            set {
                this.dateTimeField = value;
            }
        }
        
        [System.ComponentModel.DataAnnotations.MaxLengthAttribute(1000)]
        [System.ComponentModel.DataAnnotations.RequiredAttribute(AllowEmptyStrings=true)]
        [System.Xml.Serialization.XmlAttributeAttribute("Text")]
        public string Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
    }
}

#pragma warning restore CS8632
