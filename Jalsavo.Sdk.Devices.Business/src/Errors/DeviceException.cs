/*
 * An exception that carries an enum error code with its message.
 */
namespace Jalsavo.Sdk.Devices.Business.Errors;

public class DeviceException(Enum errorCode, string message) : Exception(message)
{
    public Enum ErrorCode { get; } = errorCode;
}
