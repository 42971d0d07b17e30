// Stand-in for CCUtilities.Logging.Events.LoggingEventOrderFlow and its category enum (company
// logging library): an order-flow custom event carrying its category, key, id, error flag and details.
using CCUtilities.Logging.EventCategories;

namespace CCUtilities.Logging.EventCategories
{
    public enum OrderFlowEventCategoryEnum
    {
        Ok,
        DebugStandard,
        ErrorHandled,
        PackingStation,
    }
}

namespace CCUtilities.Logging.Events
{
    public class LoggingEventOrderFlow : LoggingEventBase
    {
        public LoggingEventOrderFlow(string message, OrderFlowEventCategoryEnum category, string key, string id, bool isError, string details)
            : base(message, new Dictionary<string, string>
            {
                { "Category", category.ToString() },
                { "Key", key },
                { "Id", id },
                { "IsError", isError.ToString() },
                { "Details", details },
            })
        {
        }
    }
}
