/*
 * Response body for the version endpoint; Environment is always "demo" because it has no setter.
 */
namespace HeadlessElements.Endpoints.System.Satellite;

public record VersionV1Dto
{
    public required string Version { get; init; }
    public string Environment { get; } = "demo";
    public required Dictionary<string, string> ComponentVersions { get; init; }
}
