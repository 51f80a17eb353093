using Jalsavo.DataVault.Entities.Business.Tuples;
using Jalsavo.Sdk.Porter.Business;

namespace Jalsavo.Sdk.Porter;

/// <summary>
/// A wrapper of foundation import logic
/// </summary>
public interface IImporter
{
    /// <summary>
    /// imports a collection of measurements from a rae binary result (byte array)
    /// </summary>
    /// <param name="data">the byte array data to read</param>
    /// <returns>a collection of measurement import results, and the collection of measurements imported</returns>
    Task<(IEnumerable<ImportResult> ImportResults, IEnumerable<MeasurementComponentMetaTuple> ComponentMetaTuples)> ImportMeasurementsFromByteArray(byte[] data);
}
