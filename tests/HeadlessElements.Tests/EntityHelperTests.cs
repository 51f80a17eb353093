using Jalsavo.DataVault.Entities.Base.Helpers;
using Jalsavo.DataVault.Entities.Helpers;
using Newtonsoft.Json;

namespace HeadlessElements.Tests;

/// <summary>
/// The data-vault helpers that measurement values pass through. In the "service" collection: the
/// serializer maps are static and the service registers its point converters into them.
/// </summary>
[Collection("service")]
public class EntityHelperTests(ServiceFixture service)
{
    [Fact]
    public async Task GenericTypesThatDifferInTheirSecondArgumentKeepTheirOwnSerializers()
    {
        TypeSerializationHelper.AddCustomSerialization<Tuple<Guid, sbyte>>(_ => "sbyte", _ => "sbyte");
        TypeSerializationHelper.AddCustomSerialization<Tuple<Guid, byte>>(_ => "byte", _ => "byte");

        Assert.Equal("byte", TypeSerializationHelper.SerializeValue(Tuple.Create(Guid.Empty, (byte)1), new JsonSerializerSettings()));
        // A stored type name with its arguments written apart comes to the same short name.
        // On a thread of its own, so a normalization that never ends fails by the timeout.
        var lookup = Task.Factory.StartNew(() => TypeSerializationHelper.DeserializeValue("1", "System.Tuple`2[[System.Guid]], [[System.SByte]]"), TaskCreationOptions.LongRunning);
        Assert.Equal("sbyte", await lookup.WaitAsync(TimeSpan.FromSeconds(10)));
    }

    [Fact]
    public void StoredPointsWithFractionalCoordinatesAreRead()
    {
        service.CreateClient();

        Assert.Equal(new System.Drawing.Point(4, 2), TypeSerializationHelper.DeserializeValue("\"3.5,2.25\"", "System.Windows.Point"));
        Assert.Equal([new System.Drawing.Point(1, 2)], (System.Drawing.Point[])TypeSerializationHelper.DeserializeValue("[\"1.0,2.0\"]", "System.Windows.Point[]")!);
    }

    private class Settings
    {
        public string? Name { get; set; }
    }

    private class Source
    {
        public string Name => "id-inline";
    }

    [Fact]
    public void ApplyCopiesReadOnlySourceProperties()
    {
        Assert.Equal("id-inline", new Settings().Apply(new Source())!.Name);
    }
}
