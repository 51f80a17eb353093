/*
 * Registers AutoMapper maps between the scan API's version-1 DTOs and the SDK's scan entities: the
 * start request maps inward, and the scan filter and active scan map outward.
 */
using AutoMapper;
using Jalsavo.Sdk.Devices.Business.Services.DevicesScan.Entities;

namespace HeadlessElements.Endpoints.Scan.Satellite;

public class DeviceScanMapperProfile : Profile
{
    public DeviceScanMapperProfile()
    {
        CreateMap<StartScanRequestV1Dto, StartScanRequest>()
            .ForMember(entity => entity.DeviceClass,
                member => { member.MapFrom(dto => dto.DeviceClass); })
            .ForMember(entity => entity.SerialNumberFilter,
                member => { member.MapFrom(dto => dto.SerialNumberFilter); });

        CreateMap<ScanFilter, ScanFilterV1Dto>()
            .ForMember(dto => dto.DeviceClass,
                member => { member.MapFrom(entity => entity.DeviceClass); })
            .ForMember(dto => dto.SerialNumberFilter,
                member => { member.MapFrom(entity => entity.SerialNumberFilter); });

        CreateMap<ActiveDeviceScan, ActiveDeviceScanV1Dto>()
            .ForMember(dto => dto.Identifier,
                member => { member.MapFrom(entity => entity.Identifier); })
            .ForMember(dto => dto.ScanFilter,
                member => { member.MapFrom(entity => entity.ScanFilter); })
            .ForMember(dto => dto.Status,
                member => { member.MapFrom(entity => entity.Status.ToString()); })
            .ForMember(dto => dto.FoundDevices,
                member => { member.MapFrom(entity => entity.FoundDevices.ToArray()); });
    }
}
