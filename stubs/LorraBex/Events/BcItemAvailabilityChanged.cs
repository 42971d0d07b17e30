// Stand-in for LorraBex.Events.BcItemAvailabilityChanged (the company's shared event contracts):
// the message published when an item's availability in the ERP has changed.
namespace LorraBex.Events
{
    public class BcItemAvailabilityChanged
    {
        public BcItemAvailabilityChanged(string sku, string clientState, Guid syncRunId, DateTime detectedAtUtc)
        {
            Sku = sku;
            ClientState = clientState;
            SyncRunId = syncRunId;
            DetectedAtUtc = detectedAtUtc;
        }

        public string Sku { get; }

        public string ClientState { get; }

        public Guid SyncRunId { get; }

        public DateTime DetectedAtUtc { get; }
    }
}
