/*
 * A carrier identified by a numeric id, with code and name strings and no serializer attributes.
 */
using Newtonsoft.Json;

namespace ValsaTor.Consignment.Models.Shipmondo
{
    public class ShipmondoCarrier
    {
        public int id { get; set; }        
        public string code { get; set; }        
        public string name { get; set; }

        public ShipmondoCarrier() {}
    }
}
