/*
 * Maps AvailableDevice to its DTO. IncludeBase reuses the base device mappings, and Discovered is
 * formatted with the round-trip "O" pattern into ISO 8601 text.
 */
using AutoMapper;
using Jalsavo.Sdk.Devices.Business.Entities;

namespace HeadlessElements.Endpoints.AvailableDevices.Satellite;

public class AvailableDeviceMapperProfile : Profile
{
    public AvailableDeviceMapperProfile()
    {
        CreateMap<AvailableDevice, AvailableDeviceV1Dto>()
           .IncludeBase<Device, Business.Entities.DeviceV1Dto>()
           .ForMember(dto => dto.Discovered, member => member.MapFrom(entity => entity.Discovered.ToString("O")));
    }
}
