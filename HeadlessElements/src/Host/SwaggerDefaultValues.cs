/*
 * Operation filter that marks deprecated operations as deprecated. It also fills each parameter's
 * missing description and required flag from the API explorer's matching parameter description.
 */
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace HeadlessElements.Host;

public class SwaggerDefaultValues : IOperationFilter
{
    public void Apply(OpenApiOperation operation, OperationFilterContext context)
    {
        var apiDescription = context.ApiDescription;

        if (apiDescription.IsDeprecated()) operation.Deprecated = true;

        if (operation.Parameters == null) return;

        // REF: https://github.com/domaindrivendev/Swashbuckle.AspNetCore/issues/412
        // REF: https://github.com/domaindrivendev/Swashbuckle.AspNetCore/pull/413
        foreach (var parameter in operation.Parameters)
        {
            // Parameters are matched by name. A parameter with no API explorer entry is left
            // unchanged.
            var description = apiDescription.ParameterDescriptions.FirstOrDefault(p => p.Name == parameter.Name);
            if (description == null) continue;

            // An existing description is kept, and Required can only be switched on here, never
            // cleared.
            parameter.Description ??= description.ModelMetadata.Description;
            parameter.Required |= description.IsRequired;
        }
    }
} 
