// Stand-in for CCUtilities.Logging.Events.LoggingEventBase (company logging library):
// a named custom event with its data pairs, as Logging.LogCustomEvent reads it.
namespace CCUtilities.Logging.Events
{
    public class LoggingEventBase
    {
        public LoggingEventBase(string eventName, Dictionary<string, string> eventData = null)
        {
            EventName = eventName;
            EventData = eventData ?? new Dictionary<string, string>();
        }

        public string EventName { get; set; }

        public Dictionary<string, string> EventData { get; set; }
    }
}
