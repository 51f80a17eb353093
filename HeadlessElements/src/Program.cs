/*
 * Starts the web host. AppLauncher reads the args and configuration and registers services, the
 * app is built, and the app service is resolved from the container and initialized. Controllers
 * and Swagger are then mapped, Run blocks until shutdown, and finally the log is closed.
 */
using HeadlessElements.Business.Core;
using Jalsavo.RilNetBase.Logger;
using Jalsavo.RilNetBase.Logger.Extensions;

internal class Program
{
    private static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        
        AppLauncher.Launch(args, builder.Configuration);
        RLog.Info("Initializing " + AppService.ProductName + "...");
        builder.Host.UseRLog(makeSuffix: false);
        AppLauncher.ConfigureServices(builder);
        
        var app = builder.Build();
        var appService = app.Services.GetRequiredService<IAppService>();
        appService.Initialize();
        
        app.MapControllers();
        AppLauncher.UseSwagger(app);
        
        RLog.Info("Initialization completed, starting server...");
        app.Run();
        
        RLog.Info(AppService.ProductName + " stopped.");
        // finish writes etc before exiting
        RLog.Close();
    }
}
