// Stand-in for LanriNia.Services.ICacheService (company helper library) and an in-memory
// implementation of it: values kept per key until their time to live (in seconds) has passed.
using System.Collections.Concurrent;

namespace LanriNia.Services
{
    public interface ICacheService
    {
        bool TryGetValue(string key, out object value);

        void InsertValue(string key, object value, int timeToLiveSeconds);
    }

    public class MemoryCacheService : ICacheService
    {
        private readonly ConcurrentDictionary<string, (object Value, DateTime Expires)> entries = new ConcurrentDictionary<string, (object Value, DateTime Expires)>();

        public bool TryGetValue(string key, out object value)
        {
            value = null;
            if (!entries.TryGetValue(key, out var entry) || entry.Expires <= DateTime.UtcNow)
            {
                return false;
            }

            value = entry.Value;
            return true;
        }

        public void InsertValue(string key, object value, int timeToLiveSeconds)
        {
            entries[key] = (value, DateTime.UtcNow.AddSeconds(timeToLiveSeconds));
        }
    }
}
