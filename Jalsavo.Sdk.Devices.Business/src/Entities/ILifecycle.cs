/*
 * Start and stop contract for the devices and scan services; InitializeService receives the data
 * and log directories.
 */
namespace Jalsavo.Sdk.Devices.Business.Entities;

public interface ILifecycle
{
    Task InitializeService(ServiceSettings settings);
    Task ShutdownService();
}

public record ServiceSettings
{
    public string DataDirectory { get; set; } = string.Empty;
    public string LogDirectory { get; set; } = string.Empty;
}
