/*
 * One catalogue entry that GenerateFeed fills from attribute rows and WriteXml writes out. Every
 * value is kept as the string read from the database, price and weight included. Attributes hold
 * rows whose names match no fixed property, and Images come from GetImages.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.ShoppingFeed.Models
{
    public class ShoppingFeedProduct
    {
        public string Reference { get; set; }
        public string GTIN { get; set; }
        public string Name { get; set; }
        public string Price { get; set; }
        public string Weight { get; set; }
        public string Brand { get; set; }
        public string CategoryOne { get; set; }
        public string CategoryTwo { get; set; }
        public string CategoryThree { get; set; }
        public string DescriptionLong { get; set; }
        public string DescriptionShort { get; set; }
        public List<ShoppingFeedAttribute> Attributes { get; set; }
        public List<ShoppingFeedImage> Images { get; set; }
    }
}
