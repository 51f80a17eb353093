// Stand-in for the maker's base library Jalsavo.RilNetBase (not served by any registry): RLog, a static logger
// writing to the console and/or a file through Serilog, and UseRLog, which routes host logging into it.
using Microsoft.Extensions.Hosting;
using Serilog;
using Serilog.Events;

namespace Jalsavo.RilNetBase.Logger
{
    public enum MinimumLevel { Verbose, Debug, Information, Warning, Error, Fatal }

    public class RLogOptions
    {
        public bool UseConsole { get; set; }
        public bool UseFile { get; set; }
        public MinimumLevel MinimumLevel { get; set; } = MinimumLevel.Information;
        public string LogPath { get; set; } = "";
        public string LogFilename { get; set; } = "";
    }

    public static class RLog
    {
        internal static Serilog.Core.Logger? Logger { get; private set; }

        /// <summary>Full path of the current log file; null before Initialize.</summary>
        public static string? LogFilename { get; private set; }

        public static void Initialize(RLogOptions options)
        {
            var config = new LoggerConfiguration().MinimumLevel.Is((LogEventLevel)options.MinimumLevel);
            if (options.UseConsole)
                config.WriteTo.Console();
            if (options.UseFile)
            {
                Directory.CreateDirectory(options.LogPath);
                LogFilename = Path.Combine(options.LogPath, options.LogFilename);
                // Not buffered: each event is flushed to the file at once, so readers see it.
                config.WriteTo.File(LogFilename, flushToDiskInterval: TimeSpan.FromSeconds(1));
            }
            Logger?.Dispose();
            Logger = config.CreateLogger();
        }

        public static void Info(string message) => Logger?.Information("{Message:l}", message);

        public static void Close()
        {
            Logger?.Dispose();
            Logger = null;
        }
    }
}

namespace Jalsavo.RilNetBase.Logger.Extensions
{
    public static class HostBuilderExtensions
    {
        /// <summary>Sends the host's logging to RLog's logger. makeSuffix false: the log file name stays as configured.</summary>
        public static IHostBuilder UseRLog(this IHostBuilder builder, bool makeSuffix) =>
            builder.UseSerilog(RLog.Logger, dispose: false);
    }
}
