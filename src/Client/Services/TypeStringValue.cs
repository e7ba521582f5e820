/*
 * Stores a nullable value that is set from text and read back either as T or as a string.
 */
using Client.Extensions;
using System;
using System.Numerics;

namespace Client.Services
{
    public struct TypeStringValue<T> where T : struct
    {
        private T? _value;

        public T Value { get => _value.GetValueOrDefault(); }

        public string? StringValue
        {
            get => _value.ToString();
            set
            {
                // BigInteger goes through ToBigInteger and other types through
                // IConvertible.ToType. Null clears the value, after which Value gives default(T)
                // and StringValue gives an empty string.
                if (value is not null)
                    _value = typeof(T) == typeof(BigInteger) ? (T)(object)value.ToBigInteger() : (T)((IConvertible)value).ToType(typeof(T), null);
                else _value = null;
            }
        }
    }
}
