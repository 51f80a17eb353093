/*
 * Copies property values between objects of possibly different types by matching public property
 * names, using the declared generic types rather than the runtime types.
 */
using System;
using System.Linq;

namespace Jalsavo.DataVault.Entities.Helpers {
    public static class RecordHelper {
        public static TOut? CopyRecord<TIn, TOut>(TIn? input) where TIn: class? where TOut: class? {
            if (input == null) return null;

            // TOut needs a public parameterless constructor, and each matched value is set as-is,
            // so same-named properties must have assignable types or SetValue throws
            // ArgumentException.
            var output = Activator.CreateInstance<TOut>();

            var inputProperties = typeof(TIn).GetProperties();
            var outputProperties = typeof(TOut).GetProperties();

            foreach (var inputProperty in inputProperties) {
                var outputProperty = outputProperties.FirstOrDefault(p => p.Name == inputProperty.Name);
                if (outputProperty != null)
                    outputProperty.SetValue(output, inputProperty.GetValue(input));
            }

            return output;
        }

        public static TSelf? Apply<TSelf, TOther>(this TSelf? self, TOther? other) where TSelf: class? where TOther: class? {
            if (other == null) return self;

            var selfProperties = typeof(TSelf).GetProperties();
            var otherProperties = typeof(TOther).GetProperties();

            // Null values in other overwrite self as well, since every readable match is copied;
            // only a null other leaves self untouched.
            foreach (var selfProperty in selfProperties) {
                var otherProperty = otherProperties.FirstOrDefault(p => p.Name == selfProperty.Name);
                if (otherProperty != null && otherProperty.CanRead && selfProperty.CanWrite) {
                    var value = otherProperty.GetValue(other);
                    selfProperty.SetValue(self, value);
                }
            }

            return self;
        }
    }
}
