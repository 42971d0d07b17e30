/*
 * Links one order number to a consolidation box; the JSON constructor takes only the number, and
 * neither constructor sets the date fields, so they stay null unless assigned later.
 */
namespace ValsaTor.Consignment
{
    public class ConsolidationBoxOrdernumber
    {
        [Newtonsoft.Json.JsonConstructor]
        public ConsolidationBoxOrdernumber(string ordernumber)
        {
            Ordernumber = ordernumber;
        }

        public ConsolidationBoxOrdernumber(int id, string ordernumber, int consolidationBoxId)
        {
            ID = id;
            Ordernumber = ordernumber;
            ConsolidationBoxID = consolidationBoxId;
        }

        public int? ID { get; set; }
        public int? ConsolidationBoxID { get; set; }
        public string Ordernumber { get; set; }
        public DateTime? CreatedDate { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}
