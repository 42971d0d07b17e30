/*
 * Maps one line of a delimited order file to strings through CsvHelper, binding each property to a
 * fixed column position rather than to a header name. Positions run without gaps from 0 to 74,
 * which gives 75 columns covering the order and receiver, the sender, return, drop point, shipper
 * and a block of reserved slots. Every column is kept as text, so any number or flag conversion
 * happens in the code that reads the row. FileInfo is left out of column mapping and can be used
 * to carry the source file next to the parsed values.
 */
using CsvHelper.Configuration.Attributes;
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace ValsaTor.Consignment.Models
{
    public class CsvData
    {
        /// <summary>
        /// Binding is by zero-based position, so a file whose columns are inserted or reordered
        /// shifts every later property onto the wrong data, whatever the header row says.
        /// </summary>
        [Index(0)]
        public string OrderNumber { get; set; }

        [Index(1)]
        public string Name1 { get; set; }

        [Index(2)]
        public string Name2 { get; set; }

        [Index(3)]
        public string Street { get; set; }

        [Index(4)]
        public string Name3 { get; set; }

        [Index(5)]
        public string PostalCode { get; set; }

        [Index(6)]
        public string City { get; set; }

        [Index(7)]
        public string PostalBoxPostalCode { get; set; }

        [Index(8)]
        public string PostalBoxCity { get; set; }

        [Index(9)]
        public string PostalBox { get; set; }

        [Index(10)]
        public string CountryCode { get; set; }

        [Index(11)]
        public string PhoneNo { get; set; }

        [Index(12)]
        public string FaxNo { get; set; }

        [Index(13)]
        public string ShipToNumber { get; set; }

        [Index(14)]
        public string EmailAddress { get; set; }

        [Index(15)]
        public string ContactPerson { get; set; }

        [Index(16)]
        public string CustomerRef { get; set; }

        /// <summary>
        /// FreightValue, NumberOfColli, Weight and Volume are read as raw text, so decimal
        /// separators and empty cells reach the consumer unchanged.
        /// </summary>
        [Index(17)]
        public string FreightValue { get; set; }

        [Index(18)]
        public string Printer { get; set; }

        [Index(19)]
        public string NumberOfColli { get; set; }

        [Index(20)]
        public string PackagingType { get; set; }

        [Index(21)]
        public string Weight { get; set; }

        [Index(22)]
        public string Volume { get; set; }

        [Index(23)]
        public string CarrierCode { get; set; }

        [Index(24)]
        public string BookingNo { get; set; }

        [Index(25)]
        public string KlientAlias { get; set; }

        /// <summary>
        /// Flexlevering, like the other flag-like columns, is left as text rather than parsed to a
        /// bool.
        /// </summary>
        [Index(26)]
        public string Flexlevering { get; set; }

        [Index(27)]
        public string SenderName { get; set; }

        [Index(28)]
        public string SenderAddress1 { get; set; }

        [Index(29)]
        public string SenderAddress2 { get; set; }

        [Index(30)]
        public string SenderPostNo { get; set; }

        [Index(31)]
        public string SenderCity { get; set; }

        [Index(32)]
        public string SenderPhoneNo { get; set; }

        [Index(33)]
        public string SenderCountry { get; set; }

        [Index(34)]
        public string RecycleType { get; set; }

        [Index(35)]
        public string RecycleCnt { get; set; }

        [Index(36)]
        public string ReturnName { get; set; }

        [Index(37)]
        public string ReturnAddress1 { get; set; }

        [Index(38)]
        public string ReturnAddress2 { get; set; }

        [Index(39)]
        public string ReturnPostNo { get; set; }

        [Index(40)]
        public string ReturnCity { get; set; }

        [Index(41)]
        public string ReturnPhone { get; set; }

        [Index(42)]
        public string ReturnCountry { get; set; }

        [Index(43)]
        public string MobileNo { get; set; }

        [Index(44)]
        public string BoxInfo { get; set; }

        [Index(45)]
        public string DropPointName { get; set; }

        [Index(46)]
        public string DropPointAddress1 { get; set; }

        [Index(47)]
        public string DropPointAddress2 { get; set; }

        [Index(48)]
        public string DropPointPostNo { get; set; }

        [Index(49)]
        public string DropPointCity { get; set; }

        [Index(50)]
        public string DropPointCountry { get; set; }

        [Index(51)]
        public string DropPointNo { get; set; }

        [Index(52)]
        public string KasseID { get; set; }

        [Index(53)]
        public string SortingCode { get; set; }

        [Index(54)]
        public string OrderPriority { get; set; }

        [Index(55)]
        public string Hazardous { get; set; }

        /// <summary>
        /// The number in each reserved name is the one-based column position: index 56 plus one
        /// gives ReservedField57, and this holds through index 64 and ReservedField65.
        /// </summary>
        [Index(56)]
        public string ReservedField57 { get; set; }

        [Index(57)]
        public string ReservedField58 { get; set; }

        [Index(58)]
        public string ReservedField59 { get; set; }

        [Index(59)]
        public string ReservedField60 { get; set; }

        [Index(60)]
        public string ReservedField61 { get; set; }

        [Index(61)]
        public string ReservedField62 { get; set; }

        [Index(62)]
        public string ReservedField63 { get; set; }

        [Index(63)]
        public string ReservedField64 { get; set; }

        [Index(64)]
        public string ReservedField65 { get; set; }

        /// <summary>
        /// The columns after the reserved block continue the same numbering, from 65 up to the last
        /// shipper column at 74.
        /// </summary>
        [Index(65)]
        public string PostNordBookingNumber { get; set; }

        [Index(66)]
        public string ShipperName1 { get; set; }

        [Index(67)]
        public string ShipperName2 { get; set; }

        [Index(68)]
        public string ShipperAddress1 { get; set; }

        [Index(69)]
        public string ShipperAddress2 { get; set; }

        [Index(70)]
        public string ShipperPostCode { get; set; }

        [Index(71)]
        public string ShipperCity { get; set; }

        [Index(72)]
        public string ShipperCountry { get; set; }

        [Index(73)]
        public string ShipperEmail { get; set; }

        [Index(74)]
        public string ShipperPhone { get; set; }

        /// <summary>
        /// Ignore keeps this property out of reading and writing, so it is never filled from a
        /// column and stays null unless code assigns it.
        /// </summary>
        [Ignore]
        public FileSystemInfo FileInfo { get; set; }
    }
}
