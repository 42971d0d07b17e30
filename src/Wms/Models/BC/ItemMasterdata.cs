using ValsaTor.BC.Models.Responses;

namespace ValsaTor.Wms.Models.BC
{
    /// <summary>
    /// An item of the ERP's standard items API. Every property is also stored as an attribute row
    /// of the item (MasterdataBroker.InsertItemMasterdata).
    /// </summary>
    public class ItemMasterdata
    {
        public string id { get; set; }
        public string number { get; set; }
        public string displayName { get; set; }
        public string gtin { get; set; }
        public string baseUnitOfMeasureCode { get; set; }
        public string itemCategoryCode { get; set; }
        public string blocked { get; set; }
        public string lastModifiedDateTime { get; set; }
        public BCItemPicture picture { get; set; }
    }
}
