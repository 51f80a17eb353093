// Stand-in for the maker's base library Jalsavo.RilNetBase (not served by any registry): the version service and
// the system check service with its entities and its concrete checks (real measurements on Linux).
using System.Globalization;
using System.Reflection;
using Jalsavo.RilNetBase.Services.SystemCheck.CheckRepository;
using Jalsavo.RilNetBase.Services.SystemCheck.Entities;

namespace Jalsavo.RilNetBase.Services.Version
{
    public interface IVersionService
    {
        string? GetCurrentVersion();
    }

    public class VersionService : IVersionService
    {
        public string? GetCurrentVersion() => Assembly.GetEntryAssembly()?.GetName().Version?.ToString();
    }
}

namespace Jalsavo.RilNetBase.Services.SystemCheck.Entities
{
    public enum SystemCheckStatus { Passed, Failed, Warning }

    public class SystemCheckOptions
    {
        public Dictionary<string, string> Options { get; } = new();
        /// <summary>A failed check is reported as a warning and does not fail the run.</summary>
        public bool ErrorIsWarning { get; set; }
    }

    public class SystemCheckResult
    {
        public int RunIdentifier { get; set; }
        public SystemCheckStatus Status { get; set; }
        public string? Details { get; set; }
    }

    public class SystemCheckRun
    {
        public int Identifier { get; init; }
        public bool Passed { get; set; }
        public List<SystemCheckResult> Results { get; } = new();
        internal List<(Type Type, SystemCheckOptions? Options, string Title)> PendingChecks { get; } = new();
    }
}

namespace Jalsavo.RilNetBase.Services.SystemCheck
{
    public interface ISystemCheckService
    {
        SystemCheckRun SpawnSystemCheckRun();
        void AddCheck(SystemCheckRun run, Type checkType, SystemCheckOptions? options, string title);
        Task RunChecks(SystemCheckRun run);
    }

    public class SystemCheckService : ISystemCheckService
    {
        private static int _lastRunIdentifier;

        public SystemCheckRun SpawnSystemCheckRun() => new() { Identifier = Interlocked.Increment(ref _lastRunIdentifier) };

        public void AddCheck(SystemCheckRun run, Type checkType, SystemCheckOptions? options, string title) =>
            run.PendingChecks.Add((checkType, options, title));

        public async Task RunChecks(SystemCheckRun run)
        {
            foreach (var (type, options, title) in run.PendingChecks)
            {
                var failed = options?.ErrorIsWarning == true ? SystemCheckStatus.Warning : SystemCheckStatus.Failed;
                var result = new SystemCheckResult { RunIdentifier = run.Identifier };
                try
                {
                    var (passed, measured) = await ((SystemCheckBase)Activator.CreateInstance(type)!).Run(options);
                    result.Status = passed ? SystemCheckStatus.Passed : failed;
                    result.Details = $"{title}: {measured}";
                }
                catch (Exception e)
                {
                    result.Status = failed;
                    result.Details = $"{title}: {e.Message}";
                }
                run.Results.Add(result);
            }
            run.PendingChecks.Clear();
            run.Passed = run.Results.All(r => r.Status != SystemCheckStatus.Failed);
        }
    }
}

namespace Jalsavo.RilNetBase.Services.SystemCheck.CheckRepository
{
    public abstract class SystemCheckBase
    {
        /// <summary>Measures, and tells whether the measurement meets the options.</summary>
        public abstract Task<(bool Passed, string Measured)> Run(SystemCheckOptions? options);
    }

    /// <summary>Compares one /proc/meminfo value with the "minimum" option, in GB.</summary>
    public abstract class MemoryCheckBase(string key, string label) : SystemCheckBase
    {
        public override Task<(bool Passed, string Measured)> Run(SystemCheckOptions? options)
        {
            var minimum = double.Parse(options?.Options.GetValueOrDefault("minimum") ?? "0", CultureInfo.InvariantCulture);
            var line = File.ReadLines("/proc/meminfo").FirstOrDefault(l => l.StartsWith(key + ":"))
                ?? throw new InvalidOperationException($"{key} not found in /proc/meminfo");
            var gb = long.Parse(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]) / 1048576.0; // kB to GB
            return Task.FromResult((gb >= minimum, string.Create(CultureInfo.InvariantCulture, $"{gb:0.0} GB {label}, minimum {minimum} GB")));
        }
    }
}

namespace Jalsavo.RilNetBase.Services.SystemCheck.CheckRepository.ConcreteTests
{
    public class MinimumMemoryCheck() : MemoryCheckBase("MemTotal", "total");

    public class FreeMemoryCheck() : MemoryCheckBase("MemAvailable", "available");

    /// <summary>Looks for a USB 3 root hub (usbN) under /sys/bus/usb/devices.</summary>
    public class UsbControllerVersion3AvailableCheck : SystemCheckBase
    {
        public override Task<(bool Passed, string Measured)> Run(SystemCheckOptions? options)
        {
            const string root = "/sys/bus/usb/devices";
            var hubs = Directory.Exists(root) ? Directory.GetFileSystemEntries(root, "usb*") : [];
            foreach (var hub in hubs)
            {
                var version = Read(Path.Combine(hub, "version"));
                var speed = Read(Path.Combine(hub, "speed"));
                if (version.StartsWith('3') || (int.TryParse(speed, out var mbps) && mbps >= 5000))
                    return Task.FromResult((true, $"{Path.GetFileName(hub)} is USB {version} ({speed} Mbit/s)"));
            }
            return Task.FromResult((false, $"no USB 3 root hub among {hubs.Length} root hubs"));
        }

        private static string Read(string path) => File.Exists(path) ? File.ReadAllText(path).Trim() : "";
    }
}
