// Stand-in chain's ABI table: the Domain library's Nethereum function messages and event DTOs, encoded and decoded as the client does.
using System.Collections;
using System.Numerics;
using System.Reflection;
using Nethereum.ABI.FunctionEncoding;
using Nethereum.ABI.FunctionEncoding.Attributes;
using Nethereum.ABI.Model;
using Nethereum.Contracts;
using Nethereum.Hex.HexConvertors.Extensions;
using Nethereum.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameHost;

public record FunctionInfo(Type Message, FunctionABI Abi, string Signature, string Selector, Type? OutputDto);

public record EventInfo(Type Dto, EventABI Abi, string Signature, string Topic);

public class Abi
{
    public readonly Dictionary<string, List<FunctionInfo>> BySelector = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, EventInfo> Events = new();

    public Abi(Assembly domain)
    {
        foreach (var type in LoadableTypes(domain).Where(t => t is { IsClass: true, IsAbstract: false, IsGenericTypeDefinition: false }))
        {
            try
            {
                if (typeof(FunctionMessage).IsAssignableFrom(type) && type.GetCustomAttribute<FunctionAttribute>() != null)
                {
                    var abi = ABITypedRegistry.GetFunctionABI(type);
                    var signature = CanonicalSignature(abi.Name, abi.InputParameters);
                    var info = new FunctionInfo(type, abi, signature, "0x" + abi.Sha3Signature.Substring(0, 8).ToLowerInvariant(),
                        type.GetCustomAttribute<FunctionAttribute>()!.DTOReturnType);
                    if (!BySelector.TryGetValue(info.Selector, out var list)) BySelector[info.Selector] = list = new();
                    list.Add(info);
                }
                else if (type.GetCustomAttribute<EventAttribute>() != null)
                {
                    var abi = ABITypedRegistry.GetEvent(type);
                    var signature = CanonicalSignature(abi.Name, abi.InputParameters);
                    Events.TryAdd(signature, new EventInfo(type, abi, signature, "0x" + abi.Sha3Signature.ToLowerInvariant()));
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"GameHost: skipped {type.FullName}: {e.Message}");
            }
        }
    }

    static IEnumerable<Type> LoadableTypes(Assembly assembly)
    {
        try { return assembly.GetTypes(); }
        catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null)!; }
    }

    public static string CanonicalSignature(string name, Parameter[] parameters) =>
        $"{name}({string.Join(",", parameters.OrderBy(p => p.Order).Select(CanonicalType))})";

    static string CanonicalType(Parameter p)
    {
        if (!p.Type.StartsWith("tuple")) return p.Type;
        var components = ((Nethereum.ABI.TupleType)ElementType(p.ABIType)).Components;
        return "(" + string.Join(",", components.OrderBy(c => c.Order).Select(CanonicalType)) + ")" + p.Type.Substring("tuple".Length);
    }

    static Nethereum.ABI.ABIType ElementType(Nethereum.ABI.ABIType type) =>
        type is Nethereum.ABI.ArrayType array ? ElementType(array.ElementType) : type;

    public EventInfo? FindEvent(string signatureOrName) =>
        Events.TryGetValue(signatureOrName, out var e) ? e : Events.Values.FirstOrDefault(x => x.Abi.Name == signatureOrName);

    // ABI-encodes a seeded answer: an object goes into the output DTO, a single value is encoded by its ABI type.
    public static string EncodeOutput(FunctionInfo f, JToken value)
    {
        if (f.OutputDto != null)
        {
            var dto = FillDefaults(value.ToObject(f.OutputDto, Serializer)!);
            return new ParametersEncoder().EncodeParametersFromTypeAttributes(f.OutputDto, dto).ToHex(true);
        }
        var outputs = f.Abi.OutputParameters;
        if (outputs == null || outputs.Length == 0) return "0x";
        var values = outputs.Length == 1 ? new[] { ToAbiValue(value, outputs[0].Type) }
            : outputs.Select((p, i) => ToAbiValue(value[i]!, p.Type)).ToArray();
        return new ParametersEncoder().EncodeParameters(outputs, values).ToHex(true);
    }

    // Builds the log of a seeded event: topic0 = keccak of the signature, indexed values as topics, the rest as data.
    public static (List<string> Topics, string Data) EncodeEvent(EventInfo e, JToken values)
    {
        var dto = FillDefaults(values.ToObject(e.Dto, Serializer)!);
        var encoder = new ParametersEncoder();
        var attributeValues = encoder.GetParameterAttributeValues(e.Dto, dto).OrderBy(v => v.ParameterAttribute.Order).ToList();
        var topics = new List<string> { e.Topic };
        foreach (var v in attributeValues.Where(v => v.ParameterAttribute.Parameter.Indexed))
        {
            var p = v.ParameterAttribute.Parameter;
            topics.Add(p.Type is "string" or "bytes" || p.Type.EndsWith("]")
                ? Sha3Keccack.Current.CalculateHash(encoder.EncodeParameters(new[] { p }, new[] { v.Value })).ToHex(true)
                : encoder.EncodeParameters(new[] { p }, new[] { v.Value }).ToHex(true));
        }
        var data = attributeValues.Where(v => !v.ParameterAttribute.Parameter.Indexed).ToList();
        var encoded = data.Count == 0 ? "0x" : encoder.EncodeParameters(data.Select(v => v.ParameterAttribute.Parameter).ToArray(), data.Select(v => v.Value).ToArray()).ToHex(true);
        return (topics, encoded);
    }

    // Decodes call data into the function message; answers its arguments by property name and in order.
    public static (JObject Named, List<object?> Ordered) DecodeInput(FunctionInfo f, string data)
    {
        var message = Activator.CreateInstance(f.Message)!;
        var decode = typeof(FunctionCallDecoder).GetMethods()
            .Single(m => m.Name == nameof(FunctionCallDecoder.DecodeFunctionInput) && m.IsGenericMethodDefinition && m.GetParameters().Length == 3)
            .MakeGenericMethod(f.Message);
        decode.Invoke(new FunctionCallDecoder(), new[] { message, f.Selector, data });
        var named = new JObject();
        var ordered = new List<object?>();
        foreach (var (prop, attr) in ParameterProperties(f.Message))
        {
            var v = prop.GetValue(message);
            named[prop.Name] = ToJson(v);
            ordered.Add(v);
        }
        return (named, ordered);
    }

    public static List<string> ParameterNames(Type type) => ParameterProperties(type).Select(x => x.Item1.Name).ToList();

    public static List<object?> ParameterValues(object value) => ParameterProperties(value.GetType()).Select(x => x.Item1.GetValue(value)).ToList();

    static IEnumerable<(PropertyInfo, ParameterAttribute)> ParameterProperties(Type type) =>
        type.GetProperties()
            .Select(p => (p, p.GetCustomAttribute<ParameterAttribute>(true)))
            .Where(x => x.Item2 != null)
            .OrderBy(x => x.Item2!.Order)!;

    public static JToken ToJson(object? v) => v switch
    {
        null => JValue.CreateNull(),
        byte[] b => b.ToHex(true),
        string s => s,
        BigInteger i => new JValue(i),
        bool or int or long or uint or ulong or short or ushort or byte or sbyte => new JValue(v),
        IEnumerable list => new JArray(list.Cast<object?>().Select(ToJson)),
        _ when ParameterProperties(v.GetType()).Any() => new JObject(ParameterProperties(v.GetType()).Select(x => new JProperty(x.Item1.Name, ToJson(x.Item1.GetValue(v))))),
        _ => JToken.FromObject(v)
    };

    public static object ToAbiValue(JToken v, string type)
    {
        if (type.EndsWith("]"))
        {
            var element = type.Substring(0, type.LastIndexOf('['));
            return ((JArray)v).Select(x => ToAbiValue(x, element)).ToList();
        }
        if (type == "bool") return v.Type == JTokenType.Boolean ? (bool)v : bool.Parse(v.ToString());
        if (type == "address" || type == "string") return v.ToString();
        if (type.StartsWith("bytes")) return v.ToString().HexToByteArray();
        if (type.StartsWith("uint") || type.StartsWith("int")) return ToBigInteger(v);
        throw new NotSupportedException($"ABI type {type} as a single value");
    }

    public static BigInteger ToBigInteger(JToken v)
    {
        var s = v.ToString();
        return s.StartsWith("0x") ? new Nethereum.Hex.HexTypes.HexBigInteger(s).Value : BigInteger.Parse(s, System.Globalization.NumberStyles.Float);
    }

    // Seeded objects may leave members out: strings, lists, byte arrays and nested structs get empty values so they encode.
    public static object FillDefaults(object dto)
    {
        foreach (var (prop, attr) in ParameterProperties(dto.GetType()))
        {
            var t = prop.PropertyType;
            var value = prop.GetValue(dto);
            if (value == null && prop.CanWrite)
            {
                if (t == typeof(string)) prop.SetValue(dto, attr.Type == "address" ? "0x0000000000000000000000000000000000000000" : "");
                else if (t == typeof(byte[])) prop.SetValue(dto, attr.Type == "bytes" ? Array.Empty<byte>() : new byte[32]);
                else if (t.GetConstructor(Type.EmptyTypes) != null) prop.SetValue(dto, Activator.CreateInstance(t));
                value = prop.GetValue(dto);
            }
            if (value is IEnumerable items and not string and not byte[])
            {
                foreach (var item in items)
                    if (item != null && ParameterProperties(item.GetType()).Any()) FillDefaults(item);
            }
            else if (value != null && ParameterProperties(t).Any()) FillDefaults(value);
        }
        return dto;
    }

    public static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
    {
        Converters = { new HexBytesConverter(), new BigIntegerConverter() }
    });

    // Seeds may write big numbers as JSON numbers or as decimal / 0x-hex strings.
    class BigIntegerConverter : JsonConverter<BigInteger>
    {
        public override BigInteger ReadJson(JsonReader reader, Type objectType, BigInteger existingValue, bool hasExistingValue, JsonSerializer serializer) =>
            reader.Value == null ? BigInteger.Zero : ToBigInteger(new JValue(reader.Value));

        public override void WriteJson(JsonWriter writer, BigInteger value, JsonSerializer serializer) => writer.WriteValue(value);
    }

    // Seeds write byte arrays (bytes32 ...) as 0x-hex strings.
    class HexBytesConverter : JsonConverter<byte[]>
    {
        public override byte[]? ReadJson(JsonReader reader, Type objectType, byte[]? existingValue, bool hasExistingValue, JsonSerializer serializer) =>
            reader.Value is string s ? s.HexToByteArray() : null;

        public override void WriteJson(JsonWriter writer, byte[]? value, JsonSerializer serializer) =>
            writer.WriteValue(value?.ToHex(true));
    }
}
