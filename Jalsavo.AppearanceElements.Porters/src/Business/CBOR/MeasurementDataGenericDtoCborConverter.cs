using PeterO.Cbor;
using Jalsavo.DataVault.Entities.Business.Measurements;

namespace Jalsavo.AppearanceElements.Porters.Business.CBOR
{
    /// <summary>
    /// Custom converter what will be used due to polymorphism issue
    ///
    /// Default converter will not know which one of these DTOs are we using
    ///
    /// TMeasurementData is the base class and FileBinaryDataGenericDto is the derived class
    ///
    /// </summary>
    public class MeasurementDataGenericDtoCborConverter<TMeasurementData> : ICBORToFromConverter<TMeasurementData>
        where TMeasurementData : class, IMeasurementData
    {
        /// <summary>
        /// The "type" entry picks the concrete DTO to build, since the base type alone does not say
        /// which one was written.
        /// </summary>
        public TMeasurementData FromCBORObject(CBORObject obj)
        {
            var type = obj["type"].AsString();

            // A recognised DTO that is not a TMeasurementData comes back as null through "as"
            // rather than throwing.
            return type switch
            {
                "FileBinaryDataGenericDto" => obj.ToObject<FileBinaryDataGenericDto>() as TMeasurementData,
                "SingleMeasurementDataGenericDto" => obj.ToObject<SingleMeasurementDataGenericDto>() as TMeasurementData,
                "FileReferenceDataGenericDto" => obj.ToObject<FileReferenceDataGenericDto>() as TMeasurementData,

                _ => throw new InvalidOperationException($"Unknown class type: {type}")
            };
        }

        public CBORObject ToCBORObject(TMeasurementData value)
        {
            // Each case serialises the concrete type, so its own members are written rather than
            // only those of TMeasurementData.
            switch (value)
            {
                case FileBinaryDataGenericDto fileBinaryDataGenericDto:
                    return CBORObject.FromObject(fileBinaryDataGenericDto);

                case SingleMeasurementDataGenericDto singleMeasurementDataGenericDto:
                    return CBORObject.FromObject(singleMeasurementDataGenericDto);

                case FileReferenceDataGenericDto fileReferenceDataGenericDto:
                    return CBORObject.FromObject(fileReferenceDataGenericDto);
                // Any other implementation of IMeasurementData cannot be exported and fails here.
                default:
                    throw new InvalidOperationException($"Unknown data type: {value.GetType().Name}");
            }
        }
    }
}
