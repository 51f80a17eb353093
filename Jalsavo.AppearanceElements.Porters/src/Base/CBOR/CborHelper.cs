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

                // Floating-point values that a double holds come back as a double; CBOR integers
                // go on to the integer branches, so 5 becomes an int, not 5.0.
                if (number.CanFitInDouble() && cbor.Type != CBORType.Integer)
                {
                    return cbor.AsDouble();
                }

                // Integers come back as an int or, when too large for one, a long.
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
