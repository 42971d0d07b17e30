using ValsaTor.Common.Models;

namespace ValsaTor.Wms
{

    /// <summary>
    /// As a record, two instances are equal when every property matches. All setters are public, so
    /// changing a property after using an instance as a dictionary key or set entry changes its
    /// hash. ClientState, Ordernumber, OrderTotal and Currency must be set on creation. The flags
    /// start false and SalesEntityCustomernumber starts null.
    /// </summary>
    internal record OrderInfo
    {
        /// <summary>
        ///   <para>Bc client state.</para>
        /// </summary>
        public required BCClientstate ClientState { get; set; }
        /// <summary>
        ///   <para>Ordernumber des Shops.</para>
        /// </summary>
        /// <value>Verwendet für: OrderRule</value>
        public required string Ordernumber { get; set; }
        /// <summary>
        ///   <para>Newsletter Abo.</para>
        /// </summary>
        /// <value>Verwendet für: OrderRule</value>
        public bool NewsletterSubscriber { get; set; } = false;
        /// <summary>
        ///   <para>ClubCC Club.</para>
        /// </summary>
        /// <value>Verwendet für: OrderRule</value>
        public bool ClubCCMember { get; set; } = false;
        /// <summary>
        ///   <para>Freier Versand.</para>
        /// </summary>
        /// <value>Verwendet für: OrderRule</value>
        public bool FreeFreight { get; set; } = false;
        /// <summary>
        ///   <para>Bestellwert.</para>
        /// </summary>
        /// <value>Verwendet für: OrderRule</value>
        public required decimal OrderTotal { get; set; }
        /// <summary>
        ///   <para>Bestellwährung.</para>
        /// </summary>
        /// <value>Verwendet für: OrderRule</value>
        public required string Currency { get; set; }
        /// <summary>
        ///   <para>VIP-Kundennummer is suffernshopmember (NewFeature).</para>
        /// </summary>
        /// <value>Verwendet für: OrderRule</value>
        public string SalesEntityCustomernumber { get; set; } = null;
    }
}
