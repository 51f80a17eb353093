// Imports a .rae binary file with RaeFileImporter and prints its measurements.
// Usage: dotnet run --project examples/RaeImport -- file.rae
using Jalsavo.AppearanceElements.Porters.Business;
using Jalsavo.DataVault.Entities.Business.Measurements;

// Exit codes: 2 for wrong usage, 1 when reading or importing fails, 0 on success.
if (args.Length != 1)
{
    Console.Error.WriteLine("Usage: RaeImport <file.rae>");
    return 2;
}

try
{
    // The whole file is read into memory; the first tuple element is ignored.
    var (_, measurements) = await new RaeFileImporter().ImportMeasurementsFromByteArray(await File.ReadAllBytesAsync(args[0]));
    foreach (var measurement in measurements)
    {
        Console.WriteLine($"Measurement {measurement.Meta.Identifier}");
        Print(measurement.Component, "  ");
    }
    return 0;
}
catch (Exception exception)
{
    Console.Error.WriteLine($"Cannot import {args[0]}: {exception.Message}");
    return 1;
}

static void Print(MeasurementComponent component, string indent)
{
    // Order matters: file data reports its type and size, not its bytes. A string is itself
    // enumerable, so it is excluded from the list case; a value of 1, 2 and 3 prints as "[1, 2,
    // 3]". Null data prints nothing.
    var value = component.Data switch
    {
        FileBinaryData file => $"{file.MimeType}, {file.BinaryData.Length} bytes",
        { Value: System.Collections.IEnumerable values and not string } => $"[{string.Join(", ", values.Cast<object>())}]",
        { } data => $"{data.Value}",
        null => ""
    };
    Console.WriteLine($"{indent}{component.Name} ({component.Type}) {value}");
    // Null Components counts as empty; each level of children is indented two more spaces.
    foreach (var child in component.Components ?? [])
    {
        Print(child, indent + "  ");
    }
}
