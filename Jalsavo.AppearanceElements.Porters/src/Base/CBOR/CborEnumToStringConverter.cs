using PeterO.Cbor;

namespace Jalsavo.AppearanceElements.Porters.Base.CBOR
{
    /// <summary>
    /// Custom converter that will convert Enum to string and back
    ///
    /// By default enums are converted to a numeric value which is not ideal
    ///
    /// </summary>
    public class CborEnumToStringConverter<TEnum> : ICBORToFromConverter<TEnum> where TEnum : struct, Enum
    {
        public TEnum FromCBORObject(CBORObject obj)
        {
            var str = obj.AsString();

            // Parsing is case-sensitive and throws for unknown names, so a renamed enum member
            // breaks older data.
            return Enum.Parse<TEnum>(str);
        }

        public CBORObject ToCBORObject(TEnum value)
        {
            // A value with no named member is written as its number, which Enum.Parse also
            // accepts.
            return CBORObject.FromObject(value.ToString());
        }
    }
}
