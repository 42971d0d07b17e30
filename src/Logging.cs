/*
 * Sets up process-wide Serilog logging, and optionally Application Insights telemetry, behind one
 * shared Logging instance held in a static field. GetInstance creates that instance with console
 * and rolling-file sinks. InitializeApplicationInsights instead creates or reuses the instance,
 * stores a telemetry client, and rebuilds the global logger so warnings also go to Application
 * Insights. It also adds a separate logger for custom events. CloseAndFlush tears all of this down
 * and clears the instance.
 */
using ValsaTor.Helpers;
using CCUtilities.Logging.Events;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System;
using System.Diagnostics;
using System.IO;

namespace ValsaTor
{
    public class Logging
    {
        /// <summary>
        /// Shared instance; it is null until GetInstance or InitializeApplicationInsights runs, and
        /// CloseAndFlush resets it to null.
        /// </summary>
        private static Logging logging;
        /// <summary>
        /// Only InitializeApplicationInsights sets this; while it is null, LogCustomEvent writes to
        /// the global Log.Logger instead.
        /// </summary>
        private Serilog.ILogger customEventLogger;
        private TelemetryClient telemetryClient;
        private TelemetryConfiguration telemetryConfiguration;
        private bool shouldLogToConsole = true;

        private Logging()
        {
        }


        /// <summary>
        /// An existing instance is returned as is, so calling this after
        /// InitializeApplicationInsights keeps the Application Insights sinks.
        /// </summary>
        public static Logging GetInstance()
        {
            if (logging == null)
            {
                logging = new Logging();
                logging.InitializeLogging();
                return logging;
            }
            else
            {
                return logging;
            }
        }

        public static Logging InitializeApplicationInsights(string connectionString, string roleName, string roleInstance)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(connectionString);
            ArgumentException.ThrowIfNullOrWhiteSpace(roleName);
            ArgumentException.ThrowIfNullOrWhiteSpace(roleInstance);

            Logging loggingInstance = logging ?? (logging = new Logging());
            TelemetryConfiguration config = TelemetryConfiguration.CreateDefault();
            config.ConnectionString = connectionString;

            TelemetryClient client = new TelemetryClient(config);
            client.Context.Cloud.RoleName = roleName;
            client.Context.Cloud.RoleInstance = roleInstance;

            loggingInstance.telemetryConfiguration = config;
            loggingInstance.telemetryClient = client;

            // Runs only after the telemetry fields are stored, because InitializeLogging adds the
            // Application Insights sink only when telemetryClient is non-null.
            loggingInstance.InitializeLogging();

            // Sends entries to Application Insights as events rather than traces, separately from
            // the global logger.
            loggingInstance.customEventLogger = new LoggerConfiguration()
                .WriteTo.ApplicationInsights(client, Serilog.TelemetryConverter.Events)
                .CreateLogger();

            return loggingInstance;
        }

        public void LogCustomEvent(LoggingEventBase loggingEvent)
        {
            ArgumentNullException.ThrowIfNull(loggingEvent, nameof(loggingEvent));

            // Each ForContext call returns a new logger with one more property, so two EventData
            // pairs give one entry carrying both properties.
            var logger = customEventLogger ?? Log.Logger;

            foreach (var data in loggingEvent.EventData)
            {
                logger = logger.ForContext(data.Key, data.Value);
            }

            logger.Information(loggingEvent.EventName);
        }

        public static void CloseAndFlush()
        {
            // Teardown runs in this order: the custom event logger, then the global logger, then a
            // flush of the telemetry client, and last the disposal of its configuration.
            if (logging?.customEventLogger is IDisposable disposable)
            {
                disposable.Dispose();
            }

            Log.CloseAndFlush();
            logging?.telemetryClient?.Flush();
            logging?.telemetryConfiguration?.Dispose();
            // Clearing the field makes the next GetInstance build a fresh instance and logger.
            logging = null;
        }

        public void LogDebug(string message, string key = null)
        {
            Log.Debug(message);
        }

        public void LogInformation(string message, string key = null)
        {
            Log.Information(message);
        }

        public void LogError(string message, string key = null)
        {
            Log.Error(message);
            if (!string.IsNullOrEmpty(key))
            {
                LogToDb(key, message, "Error");
            }
        }

        public void LogError(Exception exception, string message, string key = null)
        {
            ArgumentNullException.ThrowIfNull(exception);
            Log.Error(exception, message);
            if (!string.IsNullOrEmpty(key))
            {
                LogToDb(key, message, "Error");
            }
        }
        private void LogToDb(string key, string message, string level)
        {
            
        }
      

        private void InitializeLogging()
        {
            var baseLogDir = AppDomain.CurrentDomain.BaseDirectory + "\\Logs";

            if (!Directory.Exists(baseLogDir))
            {
                Directory.CreateDirectory(baseLogDir);
            }

            string env = "release";
            string loggingLevel = "information";

            // Passes the fixed level name to LogHelper.LogLevelFromConfig to get the minimum
            // level; FromLogContext adds properties pushed onto the log context.
            var loggerConfiguration = new LoggerConfiguration()
                .Enrich.FromLogContext()
                .Enrich.WithProperty("app", "applog-BCMessageBroker")
                .Enrich.WithProperty("env", env)
                .MinimumLevel.ControlledBy(new LoggingLevelSwitch(LogHelper.LogLevelFromConfig(loggingLevel)))
                .WriteTo.Console();

            // Only warnings and above reach Application Insights; lower levels go only to the
            // console and the file.
            if (telemetryClient is not null)
            {
                loggerConfiguration
                    .WriteTo.ApplicationInsights(
                        telemetryClient,
                        TelemetryConverter.Traces,
                        LogEventLevel.Warning
                    );
            }

            // With env "release" this is
            // BaseDirectory\Logs\BCMessageBroker\release\log-{Date}.txt, and the rolling-file sink
            // starts one file per day.
            var logFileDir = Path.Combine(baseLogDir, "BCMessageBroker", env, "log-{Date}.txt");

            // Each file is capped at 1024 * 1024 * 1024 = 1,073,741,824 bytes, and the newest 31
            // files are kept.
            loggerConfiguration
                .WriteTo.RollingFile(
                    logFileDir,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}",
                    fileSizeLimitBytes: 1024 * 1024 * 1024,
                    retainedFileCountLimit: 31
                );

            // Replaces the global logger used by LogDebug, LogInformation and LogError, so a
            // second call supersedes the first configuration.
            Log.Logger = loggerConfiguration.CreateLogger();
            Log.Debug("Log created");

        }

    }
}
