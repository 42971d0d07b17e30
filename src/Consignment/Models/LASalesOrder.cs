/*
 * Object model for XmlSerializer that reads or writes an ImportFile document of sales-order
 * telegrams. The nesting goes ImportFile, then one TelegramList, then repeated Telegram elements,
 * with each Telegram mapped to one flat LASalesOrderTelegram. That single type holds order-header
 * values such as the receiver, shipping product and hold code, order-line values such as part
 * number, quantity and prices, and drop point details. Every element lives in the same namespace
 * and every value is a string, so dates, quantities and flags pass through exactly as written in
 * the file.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.Consignment.Models
{
    /// <summary>
    /// The XmlRoot here only applies when a Telegram is serialised on its own, and when it is
    /// nested the XmlElement on the list decides the name.
    /// </summary>
    [XmlRoot(ElementName = "Telegram", Namespace = "http://www.warehouse-partner.example")]
    public class LASalesOrderTelegram
    {
        /// <summary>
        /// Each ElementName repeats the property name, so a property can be renamed only if its
        /// ElementName stays the same, or the XML element name changes with it.
        /// </summary>
        [XmlElement(ElementName = "ResultMessage", Namespace = "http://www.warehouse-partner.example")]
        public string ResultMessage { get; set; }
        [XmlElement(ElementName = "OwnerCode", Namespace = "http://www.warehouse-partner.example")]
        public string OwnerCode { get; set; }
        [XmlElement(ElementName = "WaveName", Namespace = "http://www.warehouse-partner.example")]
        public string WaveName { get; set; }
        [XmlElement(ElementName = "CustomerNumber", Namespace = "http://www.warehouse-partner.example")]
        public string CustomerNumber { get; set; }
        [XmlElement(ElementName = "OrderNumber", Namespace = "http://www.warehouse-partner.example")]
        public string OrderNumber { get; set; }
        [XmlElement(ElementName = "CustomerId1", Namespace = "http://www.warehouse-partner.example")]
        public string CustomerId1 { get; set; }
        [XmlElement(ElementName = "CustomerId2", Namespace = "http://www.warehouse-partner.example")]
        public string CustomerId2 { get; set; }
        [XmlElement(ElementName = "CustomerId3", Namespace = "http://www.warehouse-partner.example")]
        public string CustomerId3 { get; set; }
        [XmlElement(ElementName = "LanguageCode", Namespace = "http://www.warehouse-partner.example")]
        public string LanguageCode { get; set; }
        [XmlElement(ElementName = "ReceiverName", Namespace = "http://www.warehouse-partner.example")]
        public string ReceiverName { get; set; }
        [XmlElement(ElementName = "ReceiverAddress1", Namespace = "http://www.warehouse-partner.example")]
        public string ReceiverAddress1 { get; set; }
        [XmlElement(ElementName = "ReceiverAddress2", Namespace = "http://www.warehouse-partner.example")]
        public string ReceiverAddress2 { get; set; }
        [XmlElement(ElementName = "ReceiverAddress3", Namespace = "http://www.warehouse-partner.example")]
        public string ReceiverAddress3 { get; set; }
        [XmlElement(ElementName = "ReceiverZip", Namespace = "http://www.warehouse-partner.example")]
        public string ReceiverZip { get; set; }
        [XmlElement(ElementName = "ReceiverCity", Namespace = "http://www.warehouse-partner.example")]
        public string ReceiverCity { get; set; }
        [XmlElement(ElementName = "ReceiverCountry", Namespace = "http://www.warehouse-partner.example")]
        public string ReceiverCountry { get; set; }
        /// <summary>
        /// ShipDate is kept as text, so the date format is whatever the file holds and is not
        /// checked here.
        /// </summary>
        [XmlElement(ElementName = "ShipDate", Namespace = "http://www.warehouse-partner.example")]
        public string ShipDate { get; set; }
        [XmlElement(ElementName = "ReceiverEmail", Namespace = "http://www.warehouse-partner.example")]
        public string ReceiverEmail { get; set; }
        [XmlElement(ElementName = "ShippingProductCode", Namespace = "http://www.warehouse-partner.example")]
        public string ShippingProductCode { get; set; }
        /// <summary>
        /// AutoRelease is a string rather than a bool, so values like "1" or "true" are kept as
        /// written.
        /// </summary>
        [XmlElement(ElementName = "AutoRelease", Namespace = "http://www.warehouse-partner.example")]
        public string AutoRelease { get; set; }
        [XmlElement(ElementName = "OrderTypeId", Namespace = "http://www.warehouse-partner.example")]
        public string OrderTypeId { get; set; }
        [XmlElement(ElementName = "ShopCode", Namespace = "http://www.warehouse-partner.example")]
        public string ShopCode { get; set; }
        [XmlElement(ElementName = "ReceiverContactPerson", Namespace = "http://www.warehouse-partner.example")]
        public string ReceiverContactPerson { get; set; }
        /// <summary>
        /// HoldCode and HoldReason are plain optional strings, and an element that is absent leaves
        /// the property null.
        /// </summary>
        [XmlElement(ElementName = "HoldCode", Namespace = "http://www.warehouse-partner.example")]
        public string HoldCode { get; set; }
        [XmlElement(ElementName = "HoldReason", Namespace = "http://www.warehouse-partner.example")]
        public string HoldReason { get; set; }
        [XmlElement(ElementName = "ReceiverPhoneFax", Namespace = "http://www.warehouse-partner.example")]
        public string ReceiverPhoneFax { get; set; }
        [XmlElement(ElementName = "ShippingProductCodeParameters", Namespace = "http://www.warehouse-partner.example")]
        public string ShippingProductCodeParameters { get; set; }
        [XmlElement(ElementName = "ShippingInstructionReceiver", Namespace = "http://www.warehouse-partner.example")]
        public string ShippingInstructionReceiver { get; set; }
        [XmlElement(ElementName = "PickingInstruction", Namespace = "http://www.warehouse-partner.example")]
        public string PickingInstruction { get; set; }
        [XmlElement(ElementName = "PackingInstruction", Namespace = "http://www.warehouse-partner.example")]
        public string PackingInstruction { get; set; }
        [XmlElement(ElementName = "PartDelivery", Namespace = "http://www.warehouse-partner.example")]
        public string PartDelivery { get; set; }

        /// <summary>
        /// Type is an attribute on the Telegram element and has no namespace set, so it is written
        /// as an unprefixed Type attribute and not in the telegram namespace.
        /// </summary>
        [XmlAttribute(AttributeName = "Type")]
        public string Type { get; set; }
        /// <summary>
        /// From here on the properties describe an order line, but each is a single string on the
        /// same flat type, so one Telegram maps just one value per element name.
        /// </summary>
        [XmlElement(ElementName = "OrderLine", Namespace = "http://www.warehouse-partner.example")]
        public string OrderLine { get; set; }
        [XmlElement(ElementName = "PartNumber", Namespace = "http://www.warehouse-partner.example")]
        public string PartNumber { get; set; }
        [XmlElement(ElementName = "ProductDescription", Namespace = "http://www.warehouse-partner.example")]
        public string ProductDescription { get; set; }
        [XmlElement(ElementName = "ProductBarcode", Namespace = "http://www.warehouse-partner.example")]
        public string ProductBarcode { get; set; }
        [XmlElement(ElementName = "ProductVariant1", Namespace = "http://www.warehouse-partner.example")]
        public string ProductVariant1 { get; set; }
        [XmlElement(ElementName = "ProductVariant2", Namespace = "http://www.warehouse-partner.example")]
        public string ProductVariant2 { get; set; }
        [XmlElement(ElementName = "ProductVariant3", Namespace = "http://www.warehouse-partner.example")]
        public string ProductVariant3 { get; set; }
        [XmlElement(ElementName = "ProductVariant4", Namespace = "http://www.warehouse-partner.example")]
        public string ProductVariant4 { get; set; }
        [XmlElement(ElementName = "ProductVariant5", Namespace = "http://www.warehouse-partner.example")]
        public string ProductVariant5 { get; set; }
        /// <summary>
        /// Qty, CostPrice and SalesPrice stay as text, so number formatting and the decimal
        /// separator follow the source document.
        /// </summary>
        [XmlElement(ElementName = "Qty", Namespace = "http://www.warehouse-partner.example")]
        public string Qty { get; set; }
        [XmlElement(ElementName = "CostPrice", Namespace = "http://www.warehouse-partner.example")]
        public string CostPrice { get; set; }
        [XmlElement(ElementName = "SalesPrice", Namespace = "http://www.warehouse-partner.example")]
        public string SalesPrice { get; set; }
        [XmlElement(ElementName = "CustomerReference", Namespace = "http://www.warehouse-partner.example")]
        public string CustomerReference { get; set; }
        [XmlElement(ElementName = "PackagingType", Namespace = "http://www.warehouse-partner.example")]
        public string PackagingType { get; set; }
        [XmlElement(ElementName = "PapirType", Namespace = "http://www.warehouse-partner.example")]
        public string PapirType { get; set; }
        [XmlElement(ElementName = "Fra", Namespace = "http://www.warehouse-partner.example")]
        public string Fra { get; set; }
        [XmlElement(ElementName = "Til", Namespace = "http://www.warehouse-partner.example")]
        public string Til { get; set; }
        [XmlElement(ElementName = "TXT1", Namespace = "http://www.warehouse-partner.example")]
        public string TXT1 { get; set; }
        [XmlElement(ElementName = "TXT2", Namespace = "http://www.warehouse-partner.example")]
        public string TXT2 { get; set; }
        [XmlElement(ElementName = "TXT3", Namespace = "http://www.warehouse-partner.example")]
        public string TXT3 { get; set; }
        [XmlElement(ElementName = "TXT4", Namespace = "http://www.warehouse-partner.example")]
        public string TXT4 { get; set; }
        [XmlElement(ElementName = "TXT5", Namespace = "http://www.warehouse-partner.example")]
        public string TXT5 { get; set; }

        [XmlElement(ElementName = "ServiceType", Namespace = "http://www.warehouse-partner.example")]
        public string ServiceType { get; set; }

        /// <summary>
        /// The drop point fields sit in the same flat telegram, and they stay null when the
        /// elements are absent.
        /// </summary>
        [XmlElement(ElementName = "DroppointName", Namespace = "http://www.warehouse-partner.example")]
        public string DroppointName { get; set; }
        [XmlElement(ElementName = "DroppointAddress", Namespace = "http://www.warehouse-partner.example")]
        public string DroppointAddress { get; set; }
        [XmlElement(ElementName = "DroppointZip", Namespace = "http://www.warehouse-partner.example")]
        public string DroppointZip { get; set; }
        [XmlElement(ElementName = "DroppointCity", Namespace = "http://www.warehouse-partner.example")]
        public string DroppointCity { get; set; }
        [XmlElement(ElementName = "DroppointCountry", Namespace = "http://www.warehouse-partner.example")]
        public string DroppointCountry { get; set; }
    }

    /// <summary>
    /// Wraps the repeated Telegram elements under a single TelegramList element.
    /// </summary>
    [XmlRoot(ElementName = "TelegramList", Namespace = "http://www.warehouse-partner.example")]
    public class LASalesOrderTelegramList
    {
        /// <summary>
        /// XmlElement on a List makes each Telegram appear directly inside TelegramList, with no
        /// extra wrapper element around the items.
        /// </summary>
        [XmlElement(ElementName = "Telegram", Namespace = "http://www.warehouse-partner.example")]
        public List<LASalesOrderTelegram> Telegram { get; set; }
    }

    /// <summary>
    /// Root of the document, and its element name ImportFile must match for deserialisation to
    /// accept the file.
    /// </summary>
    [XmlRoot(ElementName = "ImportFile", Namespace = "http://www.warehouse-partner.example")]
    public class LASalesOrder
    {
        [XmlElement(ElementName = "TelegramList", Namespace = "http://www.warehouse-partner.example")]
        public LASalesOrderTelegramList TelegramList { get; set; }

        /// <summary>
        /// Attributes in the xmlns namespace line up with the xmlns:xsi and xmlns:xsd declarations
        /// on the root element.
        /// </summary>
        [XmlAttribute(AttributeName = "xsi", Namespace = "http://www.w3.org/2000/xmlns/")]
        public string Xsi { get; set; }
        [XmlAttribute(AttributeName = "xsd", Namespace = "http://www.w3.org/2000/xmlns/")]
        public string Xsd { get; set; }
        /// <summary>
        /// The xmlns attribute is given no namespace, so it is mapped by its plain name to a string
        /// property.
        /// </summary>
        [XmlAttribute(AttributeName = "xmlns")]
        public string Xmlns { get; set; }
    }
}
