/*
 * Round-trips measurement tuples through the RAE exporter and importer, checks the CBOR data
 * converter on a file reference, and feeds malformed headers to the importer. The shared
 * Measurement builder gives a tree with a real, a vector and an image leaf, so each kind of data
 * crosses the format. The binary test compares names, types and values after import. The JSON test
 * reads the envelope fields. The refusal test requires an IOException with an exact message.
 */
using System.Text;
using Jalsavo.AppearanceElements.Porters.Business;
using Jalsavo.AppearanceElements.Porters.Business.CBOR;
using Jalsavo.DataVault.Entities.Business.Measurements;
using Jalsavo.DataVault.Entities.Business.Meta;
using Jalsavo.DataVault.Entities.Business.Tuples;
using Jalsavo.Sdk.Porter.Business;
using Newtonsoft.Json.Linq;

namespace HeadlessElements.Tests;

public class RaeFileTests
{
    /// <summary>
    /// Builds a fresh tuple on each call, a tree whose three children hold a scalar, an array and
    /// an embedded binary file, so no test shares data with another.
    /// </summary>
    private static MeasurementComponentMetaTuple Measurement() => new()
    {
        Meta = new MeasurementMeta { Identifier = "meta-1", Name = "measure" },
        Component = new MeasurementComponent
        {
            Identifier = "tree-1",
            Name = "result",
            Type = MeasurementTypes.Tree,
            Components =
            [
                new() { Identifier = "c1", Name = "haze", Type = MeasurementTypes.Real, Data = new SingleMeasurementData { Value = 0.25 } },
                new() { Identifier = "c2", Name = "rois", Type = MeasurementTypes.Vector, Data = new SingleMeasurementData { Value = new[] { 1.5, 2.5 } } },
                new() { Identifier = "c3", Name = "image", Type = MeasurementTypes.Image, Data = new FileBinaryData { BinaryData = [1, 2, 3], MimeType = "image/png", FileIdentifier = "image" } },
            ]
        }
    };

    /// <summary>
    /// Runs once uncompressed and once with Balanced compression, and the imported content must
    /// match in both cases, so compression may change the bytes but not what is read back.
    /// </summary>
    [Theory]
    [InlineData(ExportCompressionLevel.None)]
    [InlineData(ExportCompressionLevel.Balanced)]
    public async Task BinaryExportIsImportedBackToTheSameComponents(ExportCompressionLevel compression)
    {
        var (exportResults, bytes) = await new RaeFileExporter().ExportMeasurementsToByteArray(
            [Measurement()], new RaeBinaryExportOptions { Language = "en", CompressionLevel = compression });
        // Assert.Single also fails if the exporter reports more than one result for the one
        // exported tuple.
        Assert.True(Assert.Single(exportResults).Successful);

        var (importResults, tuples) = await new RaeFileImporter().ImportMeasurementsFromByteArray(bytes);

        var imported = Assert.Single(importResults);
        Assert.True(imported.Successful);
        // The import result carries the Meta identifier "meta-1", not the component's "tree-1".
        Assert.Equal("meta-1", imported.MeasurementIdentifier);
        var tuple = Assert.Single(tuples);
        Assert.Equal("meta-1", tuple.Meta.Identifier);
        Assert.Equal(MeasurementTypes.Tree, tuple.Component.Type);
        var components = tuple.Component.Components!;
        // Order matters here: the children must come back in the order c1, c2, c3.
        Assert.Equal(["haze", "rois", "image"], components.Select(component => component.Name));
        Assert.Equal([MeasurementTypes.Real, MeasurementTypes.Vector, MeasurementTypes.Image], components.Select(component => component.Type));
        Assert.Equal(0.25, components[0].Data!.Value);
        Assert.Equal(new[] { 1.5, 2.5 }, components[1].Data!.Value);
        // The image must come back as FileBinaryData, keeping its bytes and MIME type.
        var file = Assert.IsType<FileBinaryData>(components[2].Data);
        Assert.Equal([1, 2, 3], file.BinaryData);
        Assert.Equal("image/png", file.MimeType);
    }

    [Fact]
    public async Task JsonExportCarriesFormatVersionAndData()
    {
        var (_, json) = await new RaeFileExporter().ExportMeasurementsToJsonString([Measurement()], new RaeJsonExportOptions { Language = "en" });

        var file = JObject.Parse(json);
        // The JSON envelope names the payload type, format version 1 and the container kind, and
        // its data array holds one entry for the one exported tuple.
        Assert.Equal("MeasurementComponentMetaTuple[]", (string?)file["format"]);
        Assert.Equal(1, (int?)file["version"]);
        Assert.Equal("json", (string?)file["dataContainer"]);
        Assert.Single((JArray)file["data"]!);
        // Checks the raw text as well, so the leaf names must be written into the JSON itself.
        Assert.Contains("\"haze\"", json);
    }

    [Fact]
    public void DataConverterWritesAndReadsFileReferences()
    {
        var converter = new MeasurementDataGenericDtoCborConverter<IMeasurementData>();
        var reference = new FileReferenceDataGenericDto { ClassType = "FileReferenceData", Version = 1, FileIdentifier = "file-1", Filename = "scan.png", MimeType = "image/png" };

        // A "type" entry naming the DTO class is added to the written map before it is read back,
        // and the read must yield that same class with its fields intact.
        var cbor = converter.ToCBORObject(reference);
        cbor.Add("type", nameof(FileReferenceDataGenericDto));

        var read = Assert.IsType<FileReferenceDataGenericDto>(converter.FromCBORObject(cbor));
        Assert.Equal(("file-1", "scan.png"), (read.FileIdentifier, read.Filename));
    }

    /// <summary>
    /// Each case breaks one part of the header in turn: the "RAE" magic, the version byte after it,
    /// then the container name. The message shows which check refused the file.
    /// </summary>
    [Theory]
    [InlineData("XYZ\u0001CBOR", "Invalid RAE file header.")]
    [InlineData("RAE\u0002CBOR", "Invalid RAE file version.")]
    [InlineData("RAE\u0001JSON\u00ff", "RAE file does not contain a valid CBOR container.")]
    public async Task ImporterRefusesFilesThatAreNotRae(string content, string message)
    {
        var bytes = Encoding.Latin1.GetBytes(content);

        var error = await Assert.ThrowsAsync<IOException>(() => new RaeFileImporter().ImportMeasurementsFromByteArray(bytes));

        Assert.Equal(message, error.Message);
    }
}
