/*
 * Holds the data and log directories a client sends, both required at compile time and by
 * validation.
 */
using System.ComponentModel.DataAnnotations;

namespace HeadlessElements.Endpoints.Lifecycle.Satellite;

public record ServiceSettingsV1Dto
{
    [Required] public required string DataDirectory { get; init; }

    [Required] public required string LogDirectory { get; init; }
}
