/*
 * Builds one Swagger document for each API version the description provider reports. Each document
 * is titled with its version and gets a note in its description when that version is deprecated.
 * It also sets schema ids so that type names lose a trailing V1Dto.
 */
using Asp.Versioning.ApiExplorer;
using Microsoft.Extensions.Options;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace HeadlessElements.Host;

public class ConfigureSwaggerOptions : IConfigureOptions<SwaggerGenOptions>
{
    private readonly IApiVersionDescriptionProvider _provider;

    public ConfigureSwaggerOptions(IApiVersionDescriptionProvider provider) => _provider = provider;

    public void Configure(SwaggerGenOptions options)
    {
        foreach (var description in _provider.ApiVersionDescriptions)
        {
            options.SwaggerDoc(description.GroupName,
                new OpenApiInfo
                {
                    Title = "Jalsavo Headless Elements",
                    Version = description.ApiVersion.ToString(),
                    Description = description.IsDeprecated ? "This API version is deprecated." : ""
                });

            // Extension because ViewModels are A is A so it always appends V1Dto etc
            options.CustomSchemaIds(
                type =>
                {
                    // Example: VersionV1Dto becomes Version, while SystemCheckRunDtoV1 keeps its
                    // name because it ends in DtoV1. The check ignores case. Because this runs
                    // inside the loop, each version sets the same selector again.
                    string name = type.Name;
                    return name.EndsWith("V1Dto", StringComparison.OrdinalIgnoreCase)
                       ? name[..^"V1Dto".Length]
                       : name;
                });
        }
    }
}
