/*
 * Unit, accuracy and an optional nested environment component for a measurement, in a domain form
 * and a DTO form whose generic parameter is bound to component DTOs and whose JSON keys are short.
 */
using Newtonsoft.Json;

namespace Jalsavo.DataVault.Entities.Business.Measurements;

public record Metadata<TComponent> : IMetadata<TComponent> 
    where TComponent : IMeasurementComponent<TComponent>
{
    public string? Unit { get; set; }

    public string? Accuracy { get; set; }

    public IMeasurementComponent<TComponent>? Environment { get; set; }
}

public record MetadataGenericDto<TComponentDto> : IMetadata<TComponentDto> 
    where TComponentDto : IMeasurementComponentDto<TComponentDto>
{
    [JsonProperty("unit")]
    public string? Unit { get; set; }

    [JsonProperty("accuracy")]
    public string? Accuracy { get; set; }

    [JsonProperty("env")]
    public IMeasurementComponent<TComponentDto>? Environment { get; set; }
}
