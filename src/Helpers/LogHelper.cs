/*
 * Turns a log level name from configuration into a Serilog level. The match ignores case and
 * surrounding spaces, so " Warning " gives Warning. A blank value gives Debug and an unknown name
 * gives Information.
 */
using System;
using Serilog.Events;

using Microsoft.Extensions.Configuration;

namespace ValsaTor.Helpers
{
    public class LogHelper
    {
        public static LogEventLevel LogLevelFromConfig(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return LogEventLevel.Debug;

            string level = str.ToLower().Trim();
            if ("verbose".Equals(level)) return LogEventLevel.Verbose;
            if ("debug".Equals(level)) return LogEventLevel.Debug;
            if ("information".Equals(level)) return LogEventLevel.Information;
            if ("warning".Equals(level)) return LogEventLevel.Warning;
            if ("error".Equals(level)) return LogEventLevel.Error;
            if ("fatal".Equals(level)) return LogEventLevel.Fatal;
            return LogEventLevel.Information;
        }
    }
}
