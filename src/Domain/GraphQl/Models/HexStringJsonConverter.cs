/*
 * Newtonsoft converter for string properties that keeps null and values already starting with 0x,
 * in any letter case, unchanged, and otherwise parses the text as a decimal integer and returns it
 * in hex form through HexBigInteger.
 */
using System;
using System.Numerics;
using Nethereum.Hex.HexTypes;
using Newtonsoft.Json;

namespace Domain.GraphQl.Models;

internal class HexStringJsonConverter : JsonConverter<string>
{
    public override string ReadJson(JsonReader reader, Type objectType, string existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        var value = reader.Value?.ToString();
        if (value is null || value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            return value;
        // BigInteger.Parse throws FormatException for text that is neither 0x-prefixed nor a
        // decimal integer.
        return new HexBigInteger(BigInteger.Parse(value)).HexValue;
    }

    public override void WriteJson(JsonWriter writer, string value, JsonSerializer serializer) =>
        writer.WriteValue(value);
}
