/*
 * Builds a new CBORTypeMapper with converters for the measurement type enum, the measurement data
 * DTOs and the measurement component DTO. Each call returns its own mapper, so callers share no
 * registration state.
 */
using PeterO.Cbor;
using Jalsavo.AppearanceElements.Porters.Base.CBOR;
using Jalsavo.DataVault.Entities.Business.Measurements;

namespace Jalsavo.AppearanceElements.Porters.Business.CBOR
{
    /// <summary>
    /// Registers custom CBOR converters for the Jalsavo DataVault entities.
    /// </summary>
    public static class ConverterRegistration
    {

        public static CBORTypeMapper CreateMapper()
        {
            var cborMapper = new CBORTypeMapper();

            cborMapper.AddConverter(typeof(MeasurementTypes), new CborEnumToStringConverter<MeasurementTypes>());

            // The interface and each concrete measurement data DTO get separate entries, each with
            // the same generic converter closed over that registered type.
            cborMapper.AddConverter(typeof(IMeasurementData), new MeasurementDataGenericDtoCborConverter<IMeasurementData>());
            cborMapper.AddConverter(typeof(MeasurementDataGenericDto), new MeasurementDataGenericDtoCborConverter<MeasurementDataGenericDto>());
            cborMapper.AddConverter(typeof(SingleMeasurementDataGenericDto), new MeasurementDataGenericDtoCborConverter<SingleMeasurementDataGenericDto>());
            cborMapper.AddConverter(typeof(FileBinaryDataGenericDto), new MeasurementDataGenericDtoCborConverter<FileBinaryDataGenericDto>());
            cborMapper.AddConverter(typeof(FileReferenceDataGenericDto), new MeasurementDataGenericDtoCborConverter<FileReferenceDataGenericDto>());

            // The component DTO uses its own non-generic converter, which hands both directions to
            // the library's reflection-based mapping.
            cborMapper.AddConverter(typeof(MeasurementComponentGenericDto), new MeasurementComponentGenericDtoCborConverter());

            return cborMapper;
        }
    }
}
