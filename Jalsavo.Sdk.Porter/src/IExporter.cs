using Jalsavo.DataVault.Entities.Business.Tuples;
using Jalsavo.Sdk.Porter.Business;

namespace Jalsavo.Sdk.Porter;

/// <summary>
/// A wrapper of foundation export logic
/// </summary>
public interface IExporter
{
	/// <summary>
	/// Export a collection of measurements to a rae binary result (byte array)
	/// </summary>
	/// <param name="componentMetaTuple">the measurements to export</param>
	/// <param name="options">customisable rae export settings</param>
	/// <returns>a collection of measurement export results, and the byte array data</returns>
	Task<(IEnumerable<ExportResult> ExportResults, byte[] Result)> ExportMeasurementsToByteArray(IEnumerable<MeasurementComponentMetaTuple> componentMetaTuple, RaeBinaryExportOptions options);

	/// <summary>
	/// Export a collection of measurements to a rae json string
	/// </summary>
	/// <param name="componentMetaTuple">the measurements to export</param>
	/// <param name="options">customisable rae export settings</param>
	/// <returns>a collection of measurement export results, and the rae json string</returns>
	Task<(IEnumerable<ExportResult> ExportResults, string Result)> ExportMeasurementsToJsonString(IEnumerable<MeasurementComponentMetaTuple> componentMetaTuple, RaeJsonExportOptions options);
}
