/*
 * Registers an AutoMapper map from the version-1 service settings DTO to the ServiceSettings
 * entity, naming the data and log directory members explicitly.
 */
using AutoMapper;
using HeadlessElements.Endpoints.Lifecycle.Satellite;
using Jalsavo.Sdk.Devices.Business.Entities;

namespace HeadlessElements.Endpoints.Lifecycle.Satellite;

public class LifecycleMapperProfile : Profile
{
    public LifecycleMapperProfile() 
    {
        CreateMap<ServiceSettingsV1Dto, ServiceSettings>()
            .ForMember(entity => entity.DataDirectory, member => member.MapFrom(dto => dto.DataDirectory))
            .ForMember(entity => entity.LogDirectory, member => member.MapFrom(dto => dto.LogDirectory));
    }
}
