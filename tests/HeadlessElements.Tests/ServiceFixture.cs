using Microsoft.AspNetCore.Mvc.Testing;

namespace HeadlessElements.Tests;

/// <summary>
/// One service started through Program.Main, as the start command does, shared by the test classes
/// of the "service" collection: the program registers its converters once per process.
/// </summary>
[CollectionDefinition("service")]
public class ServiceCollection : ICollectionFixture<ServiceFixture>;

public sealed class ServiceFixture : IDisposable
{
    private readonly WebApplicationFactory<Program> _factory = new();

    public HttpClient CreateClient() => _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

    public void Dispose() => _factory.Dispose();
}
