/*
 * Request body naming the measurement to trigger and its container format. Unlike those two
 * required members, Parameters may be omitted or null.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace HeadlessElements.Endpoints.ConnectedDevices.Satellite;

public record TriggerMeasurementRequestV1Dto
{
    [Required]
    public required string MeasurementKey { get; init; }

    [Required]
    public required MeasurementContainerFormats ContainerFormat { get; init; }

    public IEnumerable<DeviceCommandParameterV1Dto>? Parameters { get; init; }

}
