// Stand-in for CCBc.Events.PostedSalesInvoiceEvent (company ERP library): the event data telling
// subscribers that a sales invoice of an order was posted in the ERP.
namespace CCBc.Events
{
    public class PostedSalesInvoiceEvent
    {
        public PostedSalesInvoiceEvent(string clientstate, string salesOrderNo, string salesInvoiceNo, string orderBroker)
        {
            Clientstate = clientstate;
            SalesOrderNo = salesOrderNo;
            SalesInvoiceNo = salesInvoiceNo;
            OrderBroker = orderBroker;
        }

        public string Clientstate { get; set; }

        public string SalesOrderNo { get; set; }

        public string SalesInvoiceNo { get; set; }

        public string OrderBroker { get; set; }
    }
}
