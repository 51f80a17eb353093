/*
 * Inbound shape mapped to the SDK's StartScanRequest, where DeviceClass is required and
 * SerialNumberFilter may be null.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Http;

namespace HeadlessElements.Endpoints.Scan.Satellite;

public record StartScanRequestV1Dto
{
    [Required]
    public required string DeviceClass { get; init; }
    public string? SerialNumberFilter { get; init; }
}
