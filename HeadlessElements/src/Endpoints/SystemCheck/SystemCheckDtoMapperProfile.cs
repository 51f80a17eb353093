/*
 * AutoMapper profile that turns system check entities into version 1 DTOs. Each SystemCheckResult
 * becomes a SystemCheckResultDtoV1, and a SystemCheckRun becomes a SystemCheckRunDtoV1 whose Runs
 * list is filled from the entity's Results through the first map.
 */
using AutoMapper;
using Jalsavo.RilNetBase.Services.SystemCheck.Entities;

namespace HeadlessElements.Endpoints.SystemCheck;

public class SystemCheckDtoMapperProfile : Profile
{
    public SystemCheckDtoMapperProfile()
    {
        CreateMap<SystemCheckResult, SystemCheckResultDtoV1>()
           .ForMember(
                dto => dto.Status,
                opt => opt.MapFrom(entity => entity.Status))
           .ForMember(
                dto => dto.RunIdentifier,
                opt => opt.MapFrom(entity => entity.RunIdentifier))
           .ForMember(
                dto => dto.Details,
                opt => opt.MapFrom(entity => entity.Details));
        CreateMap<SystemCheckRun, SystemCheckRunDtoV1>()
           .ForMember(
                dto => dto.Passed,
                opt => opt.MapFrom(entity => entity.Passed))
           .ForMember(
                dto => dto.Runs,
                opt => opt.MapFrom(entity => entity.Results));
    }
}
