using System.Collections.Generic;

namespace ValsaTor.BC.Models.Requests.Item
{
    /// <summary>
    /// A page of the ERP's standard items API.
    /// </summary>
    public class BcItems
    {
        public List<BcItem> value { get; set; }
    }

    public class BcItem
    {
        public string id { get; set; }
        public string number { get; set; }
    }
}
