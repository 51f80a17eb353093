/*
 * The outcome of one check in the check response; Details may be null.
 */
namespace HeadlessElements.Endpoints.SystemCheck;

public record SystemCheckResultDtoV1
{
    public required int RunIdentifier { get; init; }
    public required string Status { get; init; }
    public string? Details { get; init; }
}
