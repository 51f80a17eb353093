using PeterO.Cbor;

namespace Jalsavo.AppearanceElements.Porters.Base.CBOR
{
    public static class CborHelper
    {
        public static object ConvertToDictionary(this CBORObject cbor)
        {
            if (cbor.IsNumber)
            {
                var number = cbor.AsNumber();

                // This is checked before the integer branches, so every integer that a double
                // holds exactly comes back as a double: 5 becomes 5.0, not an int.
                if (number.CanFitInDouble())
                {
                    return cbor.AsDouble();
                }

                // Only integers too large for a double reach this point, for example 2^53 + 1,
                // which is returned as a long.
                if (number.IsInteger())
                {
                    if (number.CanFitInInt32())
                    {
                        return cbor.AsInt32Value();
                    }
                    else if (number.CanFitInInt64())
                    {
                        return cbor.AsInt64Value();
                    }
                }

                if (number.CanFitInSingle())
                {
                    return cbor.AsSingle();
                }

                return cbor.AsDouble();
            }

            switch (cbor.Type)
            {
                case CBORType.Map:
                    var dict = new Dictionary<string, object>();
                    foreach (var key in cbor.Keys)
                    {
                        // Map keys must be text strings, since AsString throws on other key types.
                        dict[key.AsString()] = ConvertToDictionary(cbor[key]);
                    }

                    return dict;
                case CBORType.Array:
                    return cbor.Values.Select(ConvertToDictionary).ToList();
                case CBORType.TextString:
                    return cbor.AsString();
                case CBORType.Boolean:
                    return cbor.AsBoolean();
                case CBORType.ByteString:
                    return cbor.GetByteString();
                default:
                    // Other types, such as null, are left to the library's default conversion.
                    return cbor.ToObject<object>();

            }
        }
    }
}
