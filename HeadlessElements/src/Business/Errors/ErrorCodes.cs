/*
 * The numbers in the names have gaps, and the enum values are implicit 0 to 7 rather than those
 * numbers.
 */
namespace HeadlessElements.Business.Errors;

public enum ErrorCodes
{
    E1DeviceScanNotFound,

    E2DeviceScanPropertyNotFound,

    E3AvailableDeviceNotFound,

    E4DevicePropertyNotFound,

    E5ConnectedDeviceNotFound,

    E8UnableToConnectToDevice,

    E15MeasurementTriggerNotFound,

    E16ContainerFormatNotRecognized
}
