/*
 * Registers the application and device services as singletons, so each interface resolves to one
 * shared instance for the container's lifetime. AppService receives the devices-scan and devices
 * services registered here through its constructor.
 */
using Microsoft.Extensions.DependencyInjection;
using Jalsavo.RilNetBase.Services.SystemCheck;
using Jalsavo.RilNetBase.Services.Version;
using Jalsavo.AppearanceElements.Porters.Business;
using Jalsavo.Sdk.Porter;
using Jalsavo.Sdk.Devices.Business.Services.Devices;
using Jalsavo.Sdk.Devices.Business.Services.DevicesCommands;
using Jalsavo.Sdk.Devices.Business.Services.DevicesScan;

namespace HeadlessElements.Business.Core;

public static class ServiceRegistration
{
    public static void RegisterServices(IServiceCollection services)
    {
        services.AddSingleton<IVersionService, VersionService>();
        services.AddSingleton<IAppService, AppService>();
        services.AddSingleton<ISystemCheckService, SystemCheckService>();

        services.AddSingleton<IDevicesService, DevicesService>();
        services.AddSingleton<IDevicesScanService, DevicesScanService>();
        services.AddSingleton<IDevicesCommandsService, DevicesCommandsService>();
        // RaeFileExporter is the only IExporter registered here.
        services.AddSingleton<IExporter, RaeFileExporter>();
    }
}
