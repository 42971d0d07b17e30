/*
 * One product image: its type label ("main" or "alternative"), image number and full URL.
 */
using System;
using System.Xml.Serialization;

namespace ValsaTor.ShoppingFeed.Models
{
    public class ShoppingFeedImage
    {
        public string Type { get; set; }
        public int ImageNumber { get; set; }
        public string Url { get; set; }
    }
}
