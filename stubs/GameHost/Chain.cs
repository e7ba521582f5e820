// Stand-in for the game's Ethereum node: answers JSON-RPC from the seed in data/chain.json and records transactions.
using System.Numerics;
using System.Reflection;
using Nethereum.Hex.HexConvertors.Extensions;
using Nethereum.Hex.HexTypes;
using Nethereum.Model;
using Nethereum.Signer;
using Nethereum.Util;
using Newtonsoft.Json.Linq;

namespace GameHost;

/// <summary>
/// Answers Ethereum JSON-RPC from a seed, where contract and account names become $-placeholders.
/// eth_call replies come from seeded entries chosen by selector, contract and arguments. Each sent
/// transaction is recorded in a new block of its own, with seeded events and with effects that add
/// call answers. Unlike a real node, it runs no contract code, checks no balance or gas, and every
/// receipt reports success.
/// </summary>
public class Chain
{
    /// <summary>
    /// One fixed price answers the gas price, the priority fee, every base fee and every
    /// fee-history reward, where a node reports changing market values.
    /// </summary>
    const string GasPrice = "0x3b9aca00";
    /// <summary>
    /// Unknown selectors and unseeded calls get 64 zero words, so the caller sees zeros instead of
    /// a revert.
    /// </summary>
    static readonly string ZeroWords = "0x" + new string('0', 64 * 64);

    readonly object _lock = new();
    readonly Abi _abi;
    readonly Dictionary<string, string> _contracts = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, string> _keys = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, BigInteger> _balances = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, JToken> _names = new();
    readonly List<JObject> _calls = new();
    readonly JObject _transactionSeeds;
    readonly List<JObject> _transactions = new();
    long _block;

    public int ChainId { get; }
    public string PlayerAddress { get; }

    public Chain(JObject seed)
    {
        _abi = new Abi(Assembly.Load("Domain"));
        ChainId = (int)seed["chainId"]!;
        _block = (long)seed["blockNumber"]!;
        foreach (var c in (JObject)seed["contracts"]!)
        {
            _contracts[c.Key] = c.Value!.ToString();
            _names["$" + c.Key] = c.Value.ToString();
        }
        foreach (var a in (JObject)seed["accounts"]!)
        {
            var address = a.Value!["address"]!.ToString();
            _names["$" + a.Key] = address;
            if (a.Value["privateKey"] != null) _keys[address] = a.Value["privateKey"]!.ToString();
            _balances[address] = Abi.ToBigInteger(a.Value["balance"] ?? 0);
        }
        PlayerAddress = seed["accounts"]!["player"]!["address"]!.ToString();
        foreach (var call in (JArray)Substitute(seed["calls"]!, _names))
            _calls.Add(Resolve((JObject)call));
        _transactionSeeds = (JObject)Substitute(seed["transactions"]!, _names);
    }

    public JToken Handle(JToken request)
    {
        if (request is JArray batch) return new JArray(batch.Select(Handle));
        var id = request["id"];
        var p = request["params"] as JArray ?? new JArray();
        try
        {
            lock (_lock)
                return new JObject { ["jsonrpc"] = "2.0", ["id"] = id, ["result"] = Dispatch(request["method"]!.ToString(), p) };
        }
        catch (Exception e)
        {
            // Every failure, including an unknown method, is reported as -32000 with the exception
            // text, whereas JSON-RPC 2.0 reserves -32601 for an unknown method.
            return new JObject { ["jsonrpc"] = "2.0", ["id"] = id, ["error"] = new JObject { ["code"] = -32000, ["message"] = e.Message } };
        }
    }

    /// <summary>
    /// Gas estimates and code are fixed values. Any block tag that is not a hex number gives the
    /// current block, and so does any block hash.
    /// </summary>
    JToken Dispatch(string method, JArray p) => method switch
    {
        "eth_chainId" => new HexBigInteger(ChainId).HexValue,
        "net_version" => ChainId.ToString(),
        "eth_blockNumber" => new HexBigInteger(_block).HexValue,
        "eth_getBlockByNumber" => Block(p[0]!.ToString() is var tag && tag.StartsWith("0x") ? (long)new HexBigInteger(tag).Value : _block, p.Count > 1 && (bool)p[1]!),
        "eth_getBlockByHash" => Block(_block),
        "eth_gasPrice" or "eth_maxPriorityFeePerGas" => GasPrice,
        "eth_feeHistory" => FeeHistory((int)Abi.ToBigInteger(p[0]!), (p.Count > 2 ? p[2] as JArray : null)?.Count ?? 0),
        "eth_estimateGas" => "0x7a120",
        "eth_getTransactionCount" => new HexBigInteger(Nonce(p[0]!.ToString())).HexValue,
        "eth_getCode" => _contracts.Values.Concat(Deployed()).Contains(p[0]!.ToString(), StringComparer.OrdinalIgnoreCase) ? "0x6080604052" : "0x",
        "eth_accounts" => new JArray(_keys.Keys),
        "eth_getBalance" => new HexBigInteger(_balances.GetValueOrDefault(p[0]!.ToString())).HexValue,
        "eth_call" => Call(p[0]!["to"]?.ToString(), (p[0]!["data"] ?? p[0]!["input"])!.ToString()),
        "eth_sendTransaction" => SendTransaction(p[0]!),
        "eth_sendRawTransaction" => SendRawTransaction(p[0]!.ToString()),
        "eth_getTransactionReceipt" => Find(p[0]!.ToString()) is { } tx ? Receipt(tx) : JValue.CreateNull(),
        "eth_getTransactionByHash" => Find(p[0]!.ToString()) is { } tx ? TransactionObject(tx) : JValue.CreateNull(),
        "personal_sign" => Sign(p[1]!.ToString(), p[0]!.ToString()),
        "eth_sign" => Sign(p[0]!.ToString(), p[1]!.ToString()),
        "web3_clientVersion" => "GameHost",
        _ => throw new InvalidOperationException($"the method {method} does not exist/is not available")
    };

    public JArray Transactions()
    {
        lock (_lock) return new JArray(_transactions.Select(t => t.DeepClone()));
    }

    public int Nonce(string address) => _transactions.Count(t => string.Equals(t["from"]!.ToString(), address, StringComparison.OrdinalIgnoreCase));

    IEnumerable<string> Deployed() => _transactions.Where(t => t["contractAddress"]?.Type == JTokenType.String).Select(t => t["contractAddress"]!.ToString());

    string Sign(string address, string message)
    {
        var key = _keys.GetValueOrDefault(address) ?? throw new InvalidOperationException($"unknown account {address}");
        var bytes = message.IsHex() && message.StartsWith("0x") ? message.HexToByteArray() : System.Text.Encoding.UTF8.GetBytes(message);
        return new EthereumMessageSigner().Sign(bytes, new EthECKey(key));
    }

    // eth_call: the seeded answer for the selector (this contract first, then any), ABI-encoded; unknown selector -> zero words.
    string Call(string? to, string data)
    {
        var function = Function(to, data);
        if (function == null) return ZeroWords;
        var args = SafeDecode(function, data).Ordered;
        if (function.Signature == "aggregate((address,bytes)[])" && function.OutputDto != null) return Aggregate(function, args);
        var entry = _calls
            .Select((c, i) => (c, i))
            .Where(x => x.c["function"]!.ToString() == function.Signature
                        && (x.c["contract"] == null || string.Equals(x.c["contract"]!.ToString(), to, StringComparison.OrdinalIgnoreCase))
                        && (x.c["args"] == null || ArgsMatch((JArray)x.c["args"]!, args)))
            .OrderByDescending(x => (x.c["contract"] != null ? 2 : 0) + (x.c["args"] != null ? 1 : 0))
            .ThenByDescending(x => x.i)
            .Select(x => x.c)
            .FirstOrDefault();
        return entry == null ? ZeroWords : Abi.EncodeOutput(function, Substitute(entry["result"]!, Times()));
    }

    // $now and $yesterday: the time the call or transaction is answered.
    static Dictionary<string, JToken> Times() => new()
    {
        ["$now"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["$yesterday"] = DateTimeOffset.UtcNow.AddDays(-1).ToUnixTimeSeconds()
    };

    // Multicall: each inner call answered as eth_call would answer it.
    string Aggregate(FunctionInfo function, List<object?> args)
    {
        var results = new JArray();
        foreach (var call in (System.Collections.IEnumerable)args[0]!)
        {
            var target = Abi.ParameterValues(call);
            results.Add(Call((string?)target[0], ((byte[])target[1]!).ToHex(true)));
        }
        var names = Abi.ParameterNames(function.OutputDto!);
        return Abi.EncodeOutput(function, new JObject { [names[0]] = _block, [names[1]] = results });
    }

    FunctionInfo? Function(string? to, string data)
    {
        if (data.Length < 10 || !_abi.BySelector.TryGetValue(data.Substring(0, 10), out var candidates)) return null;
        var contractName = _contracts.FirstOrDefault(c => string.Equals(c.Value, to, StringComparison.OrdinalIgnoreCase)).Key;
        return candidates.FirstOrDefault(f => contractName != null && (f.Message.Namespace ?? "").Split('.').Contains(contractName)) ?? candidates[0];
    }

    static (JObject Named, List<object?> Ordered) SafeDecode(FunctionInfo f, string data)
    {
        try { return Abi.DecodeInput(f, data); }
        catch { return (new JObject(), new List<object?>()); }
    }

    static bool ArgsMatch(JArray seeded, List<object?> actual) =>
        seeded.Select((s, i) => s.Type == JTokenType.Null || (i < actual.Count && Normalize(actual[i]) == s.ToString().ToLowerInvariant())).All(x => x);

    static string Normalize(object? v) => v switch
    {
        byte[] b => b.ToHex(true),
        _ => Abi.ToJson(v).ToString().ToLowerInvariant()
    };

    /// <summary>
    /// Takes the sender from the request with no key or signature check, and ignores any gas or
    /// nonce fields in the request.
    /// </summary>
    string SendTransaction(JToken tx) =>
        Record(tx["from"]!.ToString(), (string?)tx["to"], tx["value"] is { } v ? new HexBigInteger(v.ToString()).Value : 0,
            (tx["data"] ?? tx["input"])?.ToString() ?? "0x", null);

    string SendRawTransaction(string raw)
    {
        var signed = TransactionFactory.CreateTransaction(raw);
        var from = TransactionVerificationAndRecovery.GetSenderAddress(signed);
        (string? to, BigInteger value, string? data) = signed switch
        {
            LegacyTransaction l => (l.ReceiveAddress?.ToHex(true), Unsigned(l.Value), l.Data?.ToHex(true)),
            LegacyTransactionChainId c => (c.ReceiveAddress?.ToHex(true), Unsigned(c.Value), c.Data?.ToHex(true)),
            Transaction1559 t => (t.ReceiverAddress, t.Amount ?? 0, t.Data),
            _ => throw new NotSupportedException(signed.TransactionType.ToString())
        };
        return Record(from, string.IsNullOrEmpty(to) || to == "0x" ? null : to, value, data ?? "0x", Sha3Keccack.Current.CalculateHash(raw.HexToByteArray()).ToHex(true));
    }

    static BigInteger Unsigned(byte[]? bytes) => bytes == null ? 0 : new BigInteger(bytes, isUnsigned: true, isBigEndian: true);

    string Record(string from, string? to, BigInteger value, string data, string? hash)
    {
        if (!data.StartsWith("0x")) data = "0x" + data;
        var nonce = Nonce(from);
        // Each transaction is mined at once in a new block of its own, and no balance is moved. A
        // hash that does not come from raw bytes is a keccak of these fields, not of an encoded
        // transaction.
        _block++;
        hash ??= Sha3Keccack.Current.CalculateHash($"{from}{to}{nonce}{data}{_block}").EnsureHexPrefix();
        var record = new JObject
        {
            ["hash"] = hash, ["from"] = from, ["to"] = to, ["value"] = value.ToString(), ["nonce"] = nonce,
            ["blockNumber"] = _block, ["function"] = null, ["arguments"] = null, ["contractAddress"] = null, ["input"] = data
        };
        var logs = new JArray();
        if (to == null)
        {
            record["contractAddress"] = ContractUtils.CalculateContractAddress(from, nonce);
        }
        else if (Function(to, data) is { } function)
        {
            var (named, ordered) = SafeDecode(function, data);
            record["function"] = function.Signature;
            record["arguments"] = named;
            var values = new Dictionary<string, JToken>(_names.Concat(Times())) { ["$from"] = from, ["$to"] = to, ["$value"] = new JValue(value), ["$hash"] = hash };
            for (var i = 0; i < ordered.Count; i++) values["$arg" + i] = Abi.ToJson(ordered[i]);
            foreach (var arg in named) values["$" + arg.Key] = arg.Value!;
            if (_transactionSeeds[function.Signature] is JObject seed)
            {
                seed = (JObject)Substitute(seed, values);
                foreach (var e in seed["events"] as JArray ?? new JArray())
                {
                    var info = _abi.FindEvent(e["event"]!.ToString());
                    if (info == null)
                    {
                        Console.Error.WriteLine($"GameHost: no event {e["event"]} in Domain");
                        continue;
                    }
                    var (topics, encoded) = Abi.EncodeEvent(info, e["values"] ?? new JObject());
                    logs.Add(new JObject
                    {
                        ["address"] = e["contract"] != null ? ContractAddress(e["contract"]!.ToString()) : to,
                        ["topics"] = new JArray(topics), ["data"] = encoded, ["event"] = info.Signature
                    });
                }
                foreach (var effect in seed["effects"] as JArray ?? new JArray())
                    _calls.Add(Resolve((JObject)effect));
            }
        }
        record["logs"] = logs;
        _transactions.Add(record);
        return hash;
    }

    JObject Resolve(JObject call)
    {
        if (call["contract"] != null) call["contract"] = ContractAddress(call["contract"]!.ToString());
        return call;
    }

    string ContractAddress(string nameOrAddress) => _contracts.GetValueOrDefault(nameOrAddress) ?? nameOrAddress;

    static JToken Substitute(JToken token, IReadOnlyDictionary<string, JToken> values) => token switch
    {
        JValue { Type: JTokenType.String } v when values.TryGetValue(v.ToString(), out var replacement) => replacement.DeepClone(),
        JArray a => new JArray(a.Select(x => Substitute(x, values))),
        JObject o => new JObject(o.Properties().Select(x => new JProperty(x.Name, Substitute(x.Value, values)))),
        _ => token.DeepClone()
    };

    JObject? Find(string hash) => _transactions.FirstOrDefault(t => string.Equals(t["hash"]!.ToString(), hash, StringComparison.OrdinalIgnoreCase));

    static string BlockHash(long number) => Sha3Keccack.Current.CalculateHash("block" + number).EnsureHexPrefix();

    JObject Receipt(JObject tx)
    {
        var block = (long)tx["blockNumber"]!;
        var logs = new JArray(((JArray)tx["logs"]!).Select((l, i) => new JObject
        {
            ["address"] = l["address"], ["topics"] = l["topics"], ["data"] = l["data"],
            ["blockNumber"] = new HexBigInteger(block).HexValue, ["blockHash"] = BlockHash(block), ["transactionHash"] = tx["hash"],
            ["transactionIndex"] = "0x0", ["logIndex"] = new HexBigInteger(i).HexValue, ["removed"] = false
        }));
        // Every receipt reports success with the same fixed gas, type 0 and an empty bloom,
        // whatever the transaction did.
        return new JObject
        {
            ["transactionHash"] = tx["hash"], ["transactionIndex"] = "0x0", ["blockHash"] = BlockHash(block),
            ["blockNumber"] = new HexBigInteger(block).HexValue, ["from"] = tx["from"], ["to"] = tx["to"],
            ["cumulativeGasUsed"] = "0x5208", ["gasUsed"] = "0x5208", ["effectiveGasPrice"] = GasPrice,
            ["contractAddress"] = tx["contractAddress"], ["logs"] = logs, ["logsBloom"] = "0x" + new string('0', 512),
            ["status"] = "0x1", ["type"] = "0x0"
        };
    }

    JObject TransactionObject(JObject tx)
    {
        var block = (long)tx["blockNumber"]!;
        return new JObject
        {
            ["hash"] = tx["hash"], ["from"] = tx["from"], ["to"] = tx["to"], ["input"] = tx["input"],
            ["value"] = new HexBigInteger(BigInteger.Parse(tx["value"]!.ToString())).HexValue,
            ["nonce"] = new HexBigInteger((int)tx["nonce"]!).HexValue, ["blockNumber"] = new HexBigInteger(block).HexValue,
            ["blockHash"] = BlockHash(block), ["transactionIndex"] = "0x0", ["gas"] = "0x7a120", ["gasPrice"] = GasPrice, ["type"] = "0x0"
        };
    }

    /// <summary>
    /// The timestamp is the current time for any block number, and hashes derive only from the
    /// number.
    /// </summary>
    JObject Block(long number, bool withTransactions = false) => new()
    {
        ["number"] = new HexBigInteger(number).HexValue, ["hash"] = BlockHash(number), ["parentHash"] = BlockHash(number - 1),
        ["nonce"] = "0x0000000000000000", ["sha3Uncles"] = "0x" + new string('0', 64), ["logsBloom"] = "0x" + new string('0', 512),
        ["transactionsRoot"] = "0x" + new string('0', 64), ["stateRoot"] = "0x" + new string('0', 64), ["receiptsRoot"] = "0x" + new string('0', 64),
        ["miner"] = "0x0000000000000000000000000000000000000000", ["difficulty"] = "0x0", ["totalDifficulty"] = "0x0", ["extraData"] = "0x",
        ["size"] = "0x3e8", ["gasLimit"] = "0x1c9c380", ["gasUsed"] = "0x0",
        ["timestamp"] = new HexBigInteger(DateTimeOffset.UtcNow.ToUnixTimeSeconds()).HexValue,
        ["transactions"] = new JArray(_transactions.Where(t => (long)t["blockNumber"]! == number)
            .Select(t => withTransactions ? (JToken)TransactionObject(t) : t["hash"]!.ToString())),
        ["uncles"] = new JArray(), ["baseFeePerGas"] = GasPrice
    };

    JObject FeeHistory(int count, int percentiles) => new()
    {
        ["oldestBlock"] = new HexBigInteger(Math.Max(0, _block - count + 1)).HexValue,
        ["baseFeePerGas"] = new JArray(Enumerable.Repeat(GasPrice, count + 1)),
        ["gasUsedRatio"] = new JArray(Enumerable.Repeat(0.5, count)),
        ["reward"] = new JArray(Enumerable.Range(0, count).Select(_ => new JArray(Enumerable.Repeat(GasPrice, percentiles))))
    };
}
