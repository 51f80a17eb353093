/*
 * Maps the device SDK's command entities to the v1 DTOs: definitions go out to clients, and
 * parameter values come in from requests.
 */
using AutoMapper;
using Jalsavo.Sdk.Devices.Business.Entities;

namespace HeadlessElements.Endpoints.ConnectedDevices.Satellite;

public class ConnectedDeviceMapperProfile : Profile
{
    public ConnectedDeviceMapperProfile()
    {
        // The parameter type goes out as the enum member's name.
        CreateMap<DeviceCommandParameterDefinition, DeviceCommandParameterDefinitionV1Dto>()
            .ForMember(dto => dto.Type, member => member.MapFrom(entity => entity.Type.ToString()));
        CreateMap<DeviceCommandDefinition, DeviceCommandDefinitionV1Dto>();
        // Inbound only: measurement request parameters become SDK parameters here.
        CreateMap<DeviceCommandParameterV1Dto, DeviceCommandParameter>();
    }
}
