namespace HeadlessElements.Business.Core;

/// <summary>
/// Written by hand: the AutomaticInterface generator that [GenerateAutomaticInterface] asks for is
/// not served.
/// </summary>
public interface IAppService
{
    void Initialize();
    void RegisterDeviceClasses();
}
