/*
 * Maps the SDK device entity to DeviceV1Dto by copying its identifier, device class and serial
 * number, and AvailableDeviceMapperProfile reuses this map as its base.
 */
using AutoMapper;

namespace HeadlessElements.Business.Entities;

public class DeviceMapperProfile : Profile
{
    public DeviceMapperProfile()
    {
        CreateMap<Jalsavo.Sdk.Devices.Business.Entities.Device, DeviceV1Dto>()
        .ForMember(dto => dto.Identifier, member => member.MapFrom(entity => entity.Identifier))
        .ForMember(dto => dto.DeviceClass, member => member.MapFrom(entity => entity.DeviceClass))
        .ForMember(dto => dto.SerialNumber, member => member.MapFrom(entity => entity.SerialNumber));
    }
}
