/*
 * Computes application-wide identity values once from assembly attributes, including the per-user
 * data folder used for logs. It also registers device scanners and device classes under string
 * keys with the injected scan and device services. Initialize performs that registration.
 */
using System.Reflection;
using AutomaticInterface;
using HeadlessElements.Business.Core;
using Jalsavo.Sdk.Devices.Aesthetix.Business;
using Jalsavo.Sdk.Devices.Aesthetix.Business.Mock;
using Jalsavo.Sdk.Devices.Business.Services.Devices;
using Jalsavo.Sdk.Devices.Business.Services.DevicesScan;
using Jalsavo.Sdk.Devices.Id.Business.IdInline;
using Jalsavo.Sdk.Devices.Id.Business.Mock;

namespace HeadlessElements.Business.Core;

[GenerateAutomaticInterface]
public class AppService : IAppService
{
    private readonly IDevicesScanService _devicesScanService;
    private readonly IDevicesService _devicesService;

    public AppService(IDevicesScanService devicesScanService, IDevicesService devicesService)
    {
        _devicesScanService = devicesScanService;
        _devicesService = devicesService;
    }

    public static readonly Assembly CurrentAssembly = Assembly.GetExecutingAssembly();
    /// <summary>
    /// Falls back to a fixed company name when the assembly has no AssemblyCompanyAttribute;
    /// ProductName below does the same.
    /// </summary>
    public static readonly string CompanyName = (CurrentAssembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false).FirstOrDefault() as AssemblyCompanyAttribute)?.Company ?? "Jalsavo Instruments Ltd.";
    public static readonly string ProductName = (CurrentAssembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false).FirstOrDefault() as AssemblyProductAttribute)?.Product ?? "Jalsavo Headless Elements";
    public static string Category => "demo";
    /// <summary>
    /// Static readonly fields initialize in textual order, so this must stay below CompanyName and
    /// ProductName. With the fallbacks, dots are removed from the company name and Category "demo"
    /// is not "release". The result is LocalApplicationData\Jalsavo Instruments Ltd\Jalsavo
    /// Headless Elements - demo.
    /// </summary>
    public static readonly string LocalAppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), CompanyName.Replace(".", ""), $"{ProductName}{(Category == "release" ? string.Empty : $" - {Category.Replace("#", "").Replace("category", "devmachine")}")}");

    public void Initialize()
    {
        RegisterDeviceClasses();
    }

    public void RegisterDeviceClasses()
    {
        // A scanner and a device class share each key, and mock variants use a separate "-mock"
        // key.
        _devicesScanService.RegisterDeviceScanner<AesthetixDeviceScanner>("aesthetix");
        _devicesService.RegisterDeviceClass<AesthetixDevice>("aesthetix");

        _devicesScanService.RegisterDeviceScanner<AesthetixMockDeviceScanner>("aesthetix-mock");
        _devicesService.RegisterDeviceClass<AesthetixMockDevice>("aesthetix-mock");

        _devicesScanService.RegisterDeviceScanner<IdInlineDeviceScanner>("id-inline");
        _devicesService.RegisterDeviceClass<IdInlineDevice>("id-inline");

        _devicesScanService.RegisterDeviceScanner<IdInlineMockDeviceScanner>("id-inline-mock");
        _devicesService.RegisterDeviceClass<IdInlineMockDevice>("id-inline-mock");
    }
}
