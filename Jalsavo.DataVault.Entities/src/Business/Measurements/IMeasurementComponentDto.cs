namespace Jalsavo.DataVault.Entities.Business.Measurements;

/// <summary>
/// Marks the exchange (DTO) side of a measurement component family.
/// </summary>
public interface IMeasurementComponentDto<TComponentDto> : IMeasurementComponent<TComponentDto>
    where TComponentDto : IMeasurementComponentDto<TComponentDto>
{
}
