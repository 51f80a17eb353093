using Newtonsoft.Json;
using PeterO.Cbor;
using Jalsavo.AppearanceElements.Porters.Base;
using Jalsavo.AppearanceElements.Porters.Business.Entities;
using Jalsavo.DataVault.Entities.Business.Tuples;
using Jalsavo.DataVault.Entities.Converters;
using Jalsavo.Sdk.Porter;
using Jalsavo.Sdk.Porter.Business;
using System.Buffers;

namespace Jalsavo.AppearanceElements.Porters.Business
{
    /// <summary>
    /// Provides methods to export measurement data to a file.
    /// </summary>
    public class RaeFileExporter : IExporter
    {
        /// <summary>
        /// Exports measurement data to a RAE file stored in a byte array.
        /// </summary>
        /// <param name="componentMetaTuple">The measurement data to export.</param>
        /// <param name="options">The export options.</param>
        /// <returns>
        /// A tuple containing a collection of export results and the RAE file data as a byte array.
        /// </returns>
        public async Task<(IEnumerable<ExportResult>, byte[])> ExportMeasurementsToByteArray(
            IEnumerable<MeasurementComponentMetaTuple> componentMetaTuple, RaeBinaryExportOptions options)
        {
            var dtos = new List<Dictionary<string, object>>();
            var results = new List<ExportResult>();

            foreach (var measurement in componentMetaTuple)
            {
                var result = new ExportResult() { MeasurementIdentifier = measurement.Meta.Identifier };
                try
                {
                    var dto = measurement.ToGenericDto().ToDictionary();
                    dtos.Add(dto);

                    result.Successful = true;
                }
                catch (Exception exception)
                {
                    result.Successful = false;
                    result.Exception = exception;
                }

                results.Add(result);
            }

            // Serialize the list of generic DTOs to a CBOR byte array
            var cborObject = CBORObject.FromObject(dtos);
            var dataBytes = cborObject.EncodeToBytes();

            // Check if the data should be compressed
            if (options.CompressionLevel != ExportCompressionLevel.None)
            {
                // Compress the serialized CBOR data using GZip
                dataBytes = await CompressionHelper.CompressGZip(dataBytes, options.CompressionLevel);
            }

            // Calculate the SHA256 hash of the dataBytes
            var sha256Hash = await CryptoHelper.ToSha256(dataBytes);

            // Create the RaeBinaryFile object for the file container
            var raeFile = new RaeBinaryFile
            {
                Format = "MeasurementComponentMetaTuple[]",
                Version = 1,
                Data = dataBytes,
                DataSize = dataBytes.Length,
                DataContainer = "cbor",
                Compression = options.CompressionLevel != ExportCompressionLevel.None ? "gzip" : "none",
                HashAlgorithm = "sha256",
                Hash = sha256Hash,
                EncryptionAlgorithm = "none"
            };

            // Serialize the RaeFile object to a CBOR byte array
            var cborFile = CBORObject.FromObject(raeFile);
            var cborFileData = cborFile.EncodeToBytes();

            // Container marker after the signature: CBOR\xFF
            byte[] cborMarker = "CBOR"u8.ToArray();
            byte[] cborMarkerWithSuffix = new byte[cborMarker.Length + 1];
            Buffer.BlockCopy(cborMarker, 0, cborMarkerWithSuffix, 0, cborMarker.Length);
            cborMarkerWithSuffix[cborMarker.Length] = 0xFF;

            // Combine the file header and the serialized RaeFile object
            var fileBytes = new byte[
                RaeFileSettings.MagicNumberWithVersion.Length + cborMarkerWithSuffix.Length + cborFileData.Length];
            Buffer.BlockCopy(RaeFileSettings.MagicNumberWithVersion, 0, fileBytes, 0,
                RaeFileSettings.MagicNumberWithVersion.Length);
            Buffer.BlockCopy(cborMarkerWithSuffix, 0, fileBytes, RaeFileSettings.MagicNumberWithVersion.Length,
                cborMarkerWithSuffix.Length);
            Buffer.BlockCopy(cborFileData, 0, fileBytes, RaeFileSettings.MagicNumberWithVersion.Length + cborMarkerWithSuffix.Length,
                cborFileData.Length);

            return (results, fileBytes);
        }

        /// <summary>
        /// Exports measurement data to a JSON file and returns it as a string.
        /// </summary>
        /// <param name="componentMetaTuple">The measurement data to export.</param>
        /// <param name="options">The export options.</param>
        /// <returns>
        /// A tuple containing a collection of export results and the JSON file content as a string.
        /// </returns>
        public Task<(IEnumerable<ExportResult>, string)> ExportMeasurementsToJsonString(
            IEnumerable<MeasurementComponentMetaTuple> componentMetaTuple, RaeJsonExportOptions options)
        {
            var dtos = new List<MeasurementComponentMetaTupleGenericDto>();
            var results = new List<ExportResult>();

            foreach (var measurement in componentMetaTuple)
            {
                var result = new ExportResult() { MeasurementIdentifier = measurement.Meta.Identifier };
                try
                {
                    var dto = GenericDtoConverters.ToGenericDto(measurement);
                    dtos.Add(dto);

                    result.Successful = true;
                }
                catch (Exception exception)
                {
                    result.Successful = false;
                    result.Exception = exception;
                }

                results.Add(result);
            }

            // Populate the RaeJsonFile object with necessary metadata
            var raeFile = new RaeJsonFile
            {
                Format = "MeasurementComponentMetaTuple[]",
                Version = 1,
                Data = dtos,
                DataContainer = "json"
            };

            // Serialize the RaeFile object to a JSON string
            var jsonString = JsonConvert.SerializeObject(raeFile);

            return Task.FromResult<(IEnumerable<ExportResult>, string)>((results, jsonString));
        }
    }
}
