using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Timers;

namespace ValsaTor.Wms
{
    /// <summary>
    /// Provides thread-safe metrics tracking for WMS telegram conversions.
    /// Metrics (count of telegram type + mapper class) are buffered in memory
    /// and flushed to a log file every 5 minutes or on-demand.
    /// </summary>
    public static class WmsMetricsLogger
    {
        private static readonly string LogDirectory = System.Configuration.ConfigurationManager.AppSettings["WmsMetricsLogDirectory"];
        private static readonly string LogFileName = "WmsMetrics.txt";
        private static readonly string LogFilePath = Path.Combine(LogDirectory, LogFileName);
        
        // Thread-safe dictionary to store metrics: Key = "Direction|TelegramType|MapperClass", Value = Count
        private static readonly ConcurrentDictionary<string, int> Metrics = new ConcurrentDictionary<string, int>();
        
        /// <summary>
        /// The lock serialises flushes only. LogMapping never takes it and keeps incrementing while
        /// a flush runs.
        /// </summary>
        private static readonly object FileLock = new object();
        
        // Timer to flush metrics every 5 minutes
        private static System.Threading.Timer? _flushTimer;
        private static readonly TimeSpan FlushInterval = TimeSpan.FromMinutes(5);

        /// <summary>
        /// The first timer flush happens five minutes after the class is first touched, and then
        /// every five minutes.
        /// </summary>
        static WmsMetricsLogger()
        {
            // Start the flush timer
            _flushTimer = new System.Threading.Timer(
                callback: _ => FlushMetrics(),
                state: null,
                dueTime: FlushInterval,
                period: FlushInterval
            );
        }

        /// <summary>
        /// Logs a metric for a mapper conversion.
        /// Thread-safe and buffers the metric in memory until flushed.
        /// </summary>
        /// <param name="telegramType">The WMS telegram type</param>
        /// <param name="mapperClass">The mapper class name</param>
        /// <param name="direction">Direction: "TO" for conversions TO Apport, "FROM" for conversions FROM Apport</param>
        public static void LogMapping(string telegramType, string? mapperClass, string direction)
        {
            // Calls with a null or blank argument are dropped silently and never counted.
            if (string.IsNullOrWhiteSpace(telegramType) || string.IsNullOrWhiteSpace(mapperClass) || string.IsNullOrWhiteSpace(direction))
            {
                return;
            }

            // Create composite key: "Direction|TelegramType|MapperClass"
            var key = $"{direction}|{telegramType}|{mapperClass}";

            // Increment count in thread-safe manner
            Metrics.AddOrUpdate(key, 1, (k, v) => v + 1);
        }

        /// <summary>
        /// Flushes accumulated metrics to the log file.
        /// Called automatically every 5 minutes but can be called manually.
        /// </summary>
        public static void FlushMetrics()
        {
            try
            {
                // Ensure directory exists
                if (!Directory.Exists(LogDirectory))
                {
                    Directory.CreateDirectory(LogDirectory);
                }

                lock (FileLock)
                {
                    // Get a snapshot of current metrics
                    var currentMetrics = new Dictionary<string, int>(Metrics);
                    
                    if (currentMetrics.Count == 0)
                    {
                        return; // Nothing to write
                    }

                    // Copy the metrics for merging with the file content
                    var metricsGrouped = new Dictionary<string, int>(currentMetrics);

                    // Read existing file content
                    if (File.Exists(LogFilePath))
                    {
                        // The file holds running totals. Each flush adds the buffered counts to
                        // what the file already has and rewrites it. For example, 10 in the file
                        // plus 3 buffered gives 13.
                        var existingMetrics = ReadExistingMetrics();
                        
                        // Merge existing and new metrics
                        foreach (var existingEntry in existingMetrics)
                        {
                            if (metricsGrouped.ContainsKey(existingEntry.Key))
                            {
                                metricsGrouped[existingEntry.Key] += existingEntry.Value;
                            }
                            else
                            {
                                metricsGrouped[existingEntry.Key] = existingEntry.Value;
                            }
                        }
                    }

                    // Build the output
                    var output = new StringBuilder();
                    output.AppendLine("WMS Telegram Metrics");
                    output.AppendLine($"Generated: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
                    output.AppendLine(new string('=', 60));
                    output.AppendLine();

                    // Group entries by direction and separate them
                    var toEntries = metricsGrouped
                        .Where(x => x.Key.StartsWith("TO|"))
                        .OrderBy(x => x.Key)
                        .ToList();

                    var fromEntries = metricsGrouped
                        .Where(x => x.Key.StartsWith("FROM|"))
                        .OrderBy(x => x.Key)
                        .ToList();

                    // Write "TO APPORT" section
                    if (toEntries.Any())
                    {
                        output.AppendLine("TO APPORT:");
                        output.AppendLine(new string('-', 60));
                        foreach (var entry in toEntries)
                        {
                            var parts = entry.Key.Split('|');
                            if (parts.Length == 3)
                            {
                                var telegram = parts[1];
                                var mapper = parts[2];
                                output.AppendLine($"{telegram} - {mapper} - {entry.Value}");
                            }
                        }
                        output.AppendLine();
                    }

                    // Write "FROM APPORT" section
                    if (fromEntries.Any())
                    {
                        output.AppendLine("FROM APPORT:");
                        output.AppendLine(new string('-', 60));
                        foreach (var entry in fromEntries)
                        {
                            var parts = entry.Key.Split('|');
                            if (parts.Length == 3)
                            {
                                var telegram = parts[1];
                                var mapper = parts[2];
                                output.AppendLine($"{telegram} - {mapper} - {entry.Value}");
                            }
                        }
                        output.AppendLine();
                    }

                    // Write to file
                    File.WriteAllText(LogFilePath, output.ToString(), Encoding.UTF8);

                    // Remove the flushed counts from the buffer so they are not written twice
                    foreach (var flushed in currentMetrics)
                    {
                        // Subtracting the snapshot instead of clearing keeps counts that arrived
                        // during the write. For example, a snapshot of 5 with the live value now
                        // at 7 leaves 2 for the next flush.
                        Metrics.AddOrUpdate(flushed.Key, 0, (k, v) => v - flushed.Value);
                        // The entry is removed only if it is still exactly 0, so a concurrent
                        // increment is never lost.
                        Metrics.TryRemove(new KeyValuePair<string, int>(flushed.Key, 0));
                    }
                }
            }
            catch (Exception ex)
            {
                // Don't break the main application flow
                Console.WriteLine($"Error writing WMS metrics: {ex.Message}");
            }
        }

        /// <summary>
        /// Reads existing metrics from the log file.
        /// </summary>
        private static Dictionary<string, int> ReadExistingMetrics()
        {
            var result = new Dictionary<string, int>();
            
            try
            {
                if (!File.Exists(LogFilePath))
                {
                    return result;
                }

                // Parsing depends on the exact layout written by FlushMetrics. Changing the output
                // format means changing this reader as well.
                var lines = File.ReadAllLines(LogFilePath, Encoding.UTF8);
                
                string? currentSection = null;

                foreach (var line in lines)
                {
                    var trimmed = line.Trim();
                    
                    if (trimmed.StartsWith("TO APPORT:"))
                    {
                        currentSection = "TO";
                        continue;
                    }
                    else if (trimmed.StartsWith("FROM APPORT:"))
                    {
                        currentSection = "FROM";
                        continue;
                    }

                    // Skip empty, header and separator lines
                    if (string.IsNullOrWhiteSpace(trimmed) || 
                        trimmed.StartsWith("WMS") || 
                        trimmed.StartsWith("Generated:") ||
                        trimmed.Contains("===") ||
                        trimmed.Contains("---") ||
                        currentSection == null)
                    {
                        continue;
                    }

                    // Entry line format: "Telegram - Mapper - Count"
                    var parts = trimmed.Split(new[] { " - " }, StringSplitOptions.None);
                    
                    if (parts.Length == 3)
                    {
                        var telegram = parts[0].Trim();
                        var mapper = parts[1].Trim();
                        
                        if (int.TryParse(parts[2].Trim(), out var count))
                        {
                            // Create composite key with section direction
                            var key = $"{currentSection}|{telegram}|{mapper}";
                            // If a key appears twice in one section, the later line wins rather
                            // than being added.
                            result[key] = count;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On a read error the flush is abandoned so the file is not replaced with partial
                // totals; the buffered counts stay for the next flush.
                Console.WriteLine($"Error reading existing WMS metrics: {ex.Message}");
                throw;
            }

            return result;
        }

        /// <summary>
        /// Resets all metrics.
        /// </summary>
        public static void ResetMetrics()
        {
            // This clears the in-memory buffer only. Totals already in the log file stay.
            Metrics.Clear();
        }
    }
}
