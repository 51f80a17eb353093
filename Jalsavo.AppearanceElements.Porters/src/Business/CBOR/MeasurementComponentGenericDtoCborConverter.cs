/*
 * Converts the measurement component DTO to and from CBOR by delegating both directions to
 * PeterO.Cbor's own object mapping.
 */
using PeterO.Cbor;
using Jalsavo.DataVault.Entities.Business.Measurements;

namespace Jalsavo.AppearanceElements.Porters.Business.CBOR
{
    /// <summary>
    /// CBOR converter for the generic measurement component DTO.
    /// </summary>
    public class MeasurementComponentGenericDtoCborConverter : ICBORToFromConverter<MeasurementComponentGenericDto>
    {
        public MeasurementComponentGenericDto? FromCBORObject(CBORObject obj)
        {
            // The as-cast returns null instead of throwing when the decoded result is not this DTO
            // type.
            return obj.ToObject(typeof(MeasurementComponentGenericDto)) as MeasurementComponentGenericDto;
        }

        public CBORObject ToCBORObject(MeasurementComponentGenericDto value)
        {
            return CBORObject.FromObject(value);
        }
    }
}
