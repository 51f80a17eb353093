/*
 * Outgoing description of a scan's filter, with a required device class and an optional
 * serial-number filter.
 */
using System.ComponentModel.DataAnnotations;

namespace HeadlessElements.Endpoints.Scan.Satellite;

public record ScanFilterV1Dto
{
    [Required]
    public required string DeviceClass { get; init; }
    public string? SerialNumberFilter { get; init; }
}
