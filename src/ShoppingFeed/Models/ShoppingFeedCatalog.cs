/*
 * In-memory list of products that GenerateFeed fills and WriteXml writes out.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ValsaTor.ShoppingFeed.Models
{
    public class ShoppingFeedCatalog
    {
        public List<ShoppingFeedProduct> Products;
    }
}
