using AutoMapper;

namespace HeadlessElements.Business.Entities;

public class DeviceMapperProfile : Profile
{
    public DeviceMapperProfile()
    {
        // The available-device map includes this one through IncludeBase, so these member settings
        // also apply to AvailableDeviceV1Dto.
        CreateMap<Jalsavo.Sdk.Devices.Business.Entities.Device, DeviceV1Dto>()
        .ForMember(entity => entity.Identifier, member => member.MapFrom(dto => dto.Identifier))
        .ForMember(entity => entity.DeviceClass, member => member.MapFrom(dto => dto.DeviceClass))
        .ForMember(entity => entity.SerialNumber, member => member.MapFrom(dto => dto.SerialNumber));
    }
}
