using System;
using Serilog.Events;

using Microsoft.Extensions.Configuration;

namespace ValsaTor.Helpers
{
    public class LogHelper
    {
        public static LogEventLevel LogLevelFromConfig(string str)
        {
            // An empty or blank setting falls back to Debug, while an unrecognised value falls
            // back to Information.
            if (string.IsNullOrWhiteSpace(str))
                return LogEventLevel.Debug;

            string test = str.ToLower().Trim();
            if ("verbose".Equals(test)) return LogEventLevel.Verbose;
            if ("debug".Equals(test)) return LogEventLevel.Debug;
            if ("information".Equals(test)) return LogEventLevel.Information;
            if ("warning".Equals(test)) return LogEventLevel.Warning;
            if ("error".Equals(test)) return LogEventLevel.Error;
            if ("fatal".Equals(test)) return LogEventLevel.Fatal;
            return LogEventLevel.Information;
        }
    }
}
