using PeterO.Cbor;
using Jalsavo.AppearanceElements.Porters.Base;
using Jalsavo.AppearanceElements.Porters.Base.CBOR;
using Jalsavo.AppearanceElements.Porters.Business.Entities;
using Jalsavo.DataVault.Entities.Business.Tuples;
using Jalsavo.DataVault.Entities.Converters;
using Jalsavo.Sdk.Porter;
using Jalsavo.Sdk.Porter.Business;
using System.Buffers;

namespace Jalsavo.AppearanceElements.Porters.Business
{
    public class RaeFileImporter : IImporter
    {
        /// <summary>
        /// Imports measurement data from a RAE file stored in a byte array.
        /// </summary>
        /// <param name="data">The RAE file data as a byte array.</param>
        /// <returns>
        /// A tuple containing a collection of import results and a collection of imported measurements.
        /// </returns>
        /// <exception cref="IOException">Thrown when the RAE file is invalid.</exception>
        public async Task<(IEnumerable<ImportResult>, IEnumerable<MeasurementComponentMetaTuple>)> ImportMeasurementsFromByteArray(byte[] data)
        {
            // Read the RAE file header to validate the file format
            byte[] headerData = new byte[RaeFileSettings.MagicNumberWithVersion.Length];
            Array.Copy(data, 0, headerData, 0, RaeFileSettings.MagicNumberWithVersion.Length);

            // Parse the RAE file headerdata
            var headerFileId = headerData[..^1].ToArray();
            var headerFileVersion = headerData[3];

            // Validate the RAE file header
            if (!headerFileId.SequenceEqual(RaeFileSettings.MagicNumber))
            {
                throw new IOException("Invalid RAE file header.");
            }

            if (headerFileVersion != RaeFileSettings.Version)
            {
                throw new IOException("Invalid RAE file version.");
            }

            // Read the container header
            int containerStartIndex = RaeFileSettings.MagicNumberWithVersion.Length;
            var containerInfo = new List<byte>();
            for (int i = containerStartIndex; i < data.Length; i++)
            {
                if (data[i] != 0xFF)
                {
                    containerInfo.Add(data[i]);
                    continue;
                }

                // '0xFF' is the end of the header
                break;
            }

            if (!containerInfo.ToArray().SequenceEqual("CBOR"u8.ToArray()))
            {
                throw new IOException("RAE file does not contain a valid CBOR container.");
            }

            containerStartIndex = RaeFileSettings.MagicNumberWithVersion.Length + containerInfo.Count + 1;

            // Read the container bytes and deserialize the RaeFile object
            var containerBytes = data.AsSpan(containerStartIndex, data.Length - containerStartIndex).ToArray();
            var results = new List<ImportResult>();
            var cborObject = CBORObject.DecodeFromBytes(containerBytes);
            var raeFile = cborObject.ToObject<RaeBinaryFile>();
            var dataBytes = raeFile.Compression != "none" ? 
                await CompressionHelper.UncompressGZip(raeFile.Data) : raeFile.Data;

            var measurements = new List<MeasurementComponentMetaTuple>();

            // Get the data format of the RAE file and parse it accordingly
            if (raeFile.Format == "MeasurementComponentMetaTuple[]")
            {
                measurements = ImportMeasurementComponentMetaTuples(dataBytes, results);
            }

            return (results, measurements);
        }

        private List<MeasurementComponentMetaTuple> ImportMeasurementComponentMetaTuples(byte[] dataBytes, List<ImportResult> results)
        {
            // Deserialize the list of MeasurementComponentTuple data
            var cbor = CBORObject.DecodeFromBytes(dataBytes);
            var dictionaryList = cbor.ConvertToDictionary() as List<object> ?? new List<object>();
            var measurements = new List<MeasurementComponentMetaTuple>();
            foreach (var dict in dictionaryList)
            {
                var result = new ImportResult() { MeasurementIdentifier = "" };
                if (dict is Dictionary<string, object> d)
                {
                    var dto = GenericDictionaryConverters.FromDictionary(d, typeof(MeasurementComponentMetaTupleGenericDto)) as MeasurementComponentMetaTupleGenericDto;
                    if (dto is not null)
                        measurements.Add(dto.ToEntity());
                    result = result with { MeasurementIdentifier = dto?.Meta?.Identifier ?? "", Successful = dto is not null };
                }

                results.Add(result);
            }

            return measurements;
        }
    }
}
