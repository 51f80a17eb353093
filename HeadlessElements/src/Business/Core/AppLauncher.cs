/*
 * Holds the startup steps for the web host. Launch fixes the process culture to en-US and sets up
 * the logger from configuration. ConfigureServices registers MVC with the image formatter placed
 * first, versioned API exploration, Swagger generation, the application services and the mapper.
 * UseSwagger serves Swagger UI with one endpoint for each API version and redirects the bare root
 * to it. The log folder comes from AppService.LocalAppData.
 */
using System.Diagnostics;
using System.Globalization;
using System.Runtime.Versioning;
using Microsoft.AspNetCore.Http.Json;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Jalsavo.RilNetBase.Logger;
using HeadlessElements.Base.Aspects;
using HeadlessElements.Business.Mapper;
using HeadlessElements.Business.OutputFormatters;
using HeadlessElements.Host;
using Microsoft.Extensions.Options;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace HeadlessElements.Business.Core;

public static class AppLauncher
{
    [Log]
    public static void Launch(string[] args, ConfigurationManager configuration)
    {
        // A fixed culture keeps number and date formatting the same on every machine, for example
        // a decimal point rather than a comma.
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        CultureInfo.CurrentUICulture = CultureInfo.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = CultureInfo.CurrentCulture;
        Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;

        InitializeLogging(configuration);
    }

    [Log]
    private static void InitializeLogging(ConfigurationManager configuration)
    {
        var logPath = Path.Combine(AppService.LocalAppData, "Logs");
        // The level is matched without regard to case; a missing key or unknown text such as
        // "Trace" becomes Information.
        var minimumLogLevel = (configuration["Logging:LogLevel:Default"] ?? "Information").ToLowerInvariant() switch
        {
            "verbose" => MinimumLevel.Verbose,
            "debug" => MinimumLevel.Debug,
            "information" => MinimumLevel.Information,
            "warning" => MinimumLevel.Warning,
            "error" => MinimumLevel.Error,
            "fatal" => MinimumLevel.Fatal,
            _ => MinimumLevel.Information,
        };

        // Logs go to both the console and a file under LocalAppData\Logs. The file name carries
        // the UTC start time to the second, so each launch writes a new file.
        var options = new RLogOptions
        {
            UseConsole = true,
            UseFile = true,
            MinimumLevel = minimumLogLevel,
            LogPath = logPath,
            LogFilename = $"{DateTime.UtcNow:yyyyMMdd-HHmmss}-he.log"
        };

        RLog.Initialize(options);
    }

    /// <summary>
    /// Registers the controllers, API versioning, Swagger, the services and the mapper.
    /// </summary>
    [Log]
    public static void ConfigureServices(WebApplicationBuilder builder)
    {
        // Image bytes are answered as they are, ahead of the JSON formatter.
        builder.Services.AddControllers(options => options.OutputFormatters.Insert(0, new ImageOutputFormatter()));
        // 'v'VVV gives group names such as v1 or v1.1, which become the Swagger document names.
        // SubstituteApiVersionInUrl writes the concrete version into the documented route paths.
        builder.Services.AddApiVersioning().AddMvc().AddApiExplorer(options =>
        {
            options.GroupNameFormat = "'v'VVV";
            options.SubstituteApiVersionInUrl = true;
        });
        // Transient registration lets ConfigureSwaggerOptions configure SwaggerGenOptions whenever
        // those options are built.
        builder.Services.AddTransient<IConfigureOptions<SwaggerGenOptions>, ConfigureSwaggerOptions>();
        builder.Services.AddSwaggerGen(options => options.OperationFilter<SwaggerDefaultValues>());

        ServiceRegistration.RegisterServices(builder.Services);
        MapperRegistration.Register(builder.Services);
    }

    [Log]
    public static void UseSwagger(WebApplication webApplication)
    {
        webApplication.UseSwagger();
        webApplication.UseSwaggerUI(options =>
        {
            // The provider is resolved inside the UI callback, after the application's service
            // provider exists.
            var descriptions = webApplication.Services.GetRequiredService<Asp.Versioning.ApiExplorer.IApiVersionDescriptionProvider>();
            foreach (var description in descriptions.ApiVersionDescriptions)
            {
                // Group v1 maps to /swagger/v1/swagger.json, the same name the API explorer's
                // GroupNameFormat produced.
                options.SwaggerEndpoint($"/swagger/{description.GroupName}/swagger.json", $"Jalsavo Headless Elements {description.GroupName}");
            }
        });

        // Redirect root URL to /swagger/
        webApplication.Use(async (context, next) =>
        {
            // Only the exact root path is redirected, and the pipeline stops there; every other
            // path continues to the next middleware.
            if (context.Request.Path == "/")
            {
                context.Response.Redirect("/swagger/");
            }
            else
            {
                await next();
            }
        });
    }
}
